/*
 * Bundles a vertex count, position, UV and color arrays and a MeshGenerator into one delegate
 * argument. As a struct it is copied when passed, but the arrays inside remain shared references.
 */
using UnityEngine;
using Spine.Unity;

namespace Spine.Unity {
	public struct MeshGeneratorBuffers {
		public int vertexCount;
		public Vector3[] vertexBuffer;
		public Vector2[] uvBuffer;
		public Color32[] colorBuffer;
		public MeshGenerator meshGenerator;
	}
	public delegate void MeshGeneratorDelegate (MeshGeneratorBuffers buffers);
}
