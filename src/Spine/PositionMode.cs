/*
 * Two position modes; Fixed is 0, the default for unset fields.
 */
namespace Spine {

	public enum PositionMode {
		Fixed, Percent
	}
}
