/*
 * Lets a component expose both a SkeletonDataAsset and a Skeleton through read-only properties.
 */
using Spine;

namespace Spine.Unity {
	public interface ISkeletonComponent {
		SkeletonDataAsset SkeletonDataAsset { get; }
        Skeleton Skeleton { get; }
	}
}
