/*
 * Two mixing directions, In and Out; In is 0, the enum's default.
 */
namespace Spine {

	public enum MixDirection {
		In, Out
	}
}
