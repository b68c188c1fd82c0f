// Stand-in for the Spine runtime (spine-unity): no skeleton is loaded; every animation lasts a plain 1 s.
using UnityEngine;

namespace Spine
{
	public class Animation
	{
		public float duration;
	}

	public class SkeletonData
	{
		public Animation FindAnimation(string animationName)
		{
			return new Animation { duration = 1f };
		}
	}
}

public class SkeletonDataAsset : Object
{
	Spine.SkeletonData data = new Spine.SkeletonData();

	public Spine.SkeletonData GetSkeletonData(bool quiet)
	{
		return data;
	}
}

public class SkeletonRenderer : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset;
}

public class SkeletonAnimation : SkeletonRenderer
{
	public string AnimationName;

	// Restarts the skeleton: nothing to rebuild here.
	public void Reset()
	{
	}
}
