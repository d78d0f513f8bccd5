/*
 * Three spacing modes; Length is 0, the default for unset fields.
 */
namespace Spine {

	public enum SpacingMode {
		Length, Fixed, Percent
	}
}
