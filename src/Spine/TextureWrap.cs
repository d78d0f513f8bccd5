/*
 * Three texture wrap modes; MirroredRepeat is 0, so it is the default.
 */
namespace Spine {

	public enum TextureWrap {
		MirroredRepeat, ClampToEdge, Repeat
	}
}
