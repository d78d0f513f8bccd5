/*
 * Three mixing poses; Setup is 0, so an unset MixPose is Setup.
 */
namespace Spine {

	public enum MixPose {
		Setup,
		Current,
		CurrentLayered
	}
}
