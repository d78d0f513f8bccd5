/*
 * Declares a skeleton holder that has a LateUpdate method and three bone-update events, and each
 * event's handlers receive an ISkeletonAnimation.
 */
using Spine;

namespace Spine.Unity {
    public delegate void UpdateBonesDelegate (ISkeletonAnimation animated);

	public interface ISkeletonAnimation {
	    event UpdateBonesDelegate UpdateLocal;
        event UpdateBonesDelegate UpdateWorld;
        event UpdateBonesDelegate UpdateComplete;

        void LateUpdate ();
        
        Skeleton Skeleton { get; }
    }
}
