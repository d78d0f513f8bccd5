/*
 * Three rotate modes; Tangent is 0, so it is the default value.
 */
namespace Spine {

	public enum RotateMode {
		Tangent, Chain, ChainScale
	}
}
