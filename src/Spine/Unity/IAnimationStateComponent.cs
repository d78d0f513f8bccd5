/*
 * Lets a component expose its AnimationState through one read-only property.
 */
using Spine;

namespace Spine.Unity {
	public interface IAnimationStateComponent {
		AnimationState AnimationState { get; }
	}
}
