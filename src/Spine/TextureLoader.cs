/*
 * Texture loader contract: Load takes an AtlasPage and a path, and Unload takes the texture as
 * object.
 */
namespace Spine {
	public interface TextureLoader {
		void Load (AtlasPage page, string path);

		void Unload (object texture);
	}
}
