using UnityEngine;

public static class RagdollUtils
{
	/// <summary>
	/// Puts every bone under target in the pose of the bone of the same name under source, all
	/// the way down; bones that one tree has and the other lacks are skipped with their children.
	/// </summary>
	public static void CopyBones(Transform source, Transform target)
	{
		foreach (Transform bone in source)
		{
			Transform copy = target.Find(bone.name);
			if (copy == null)	continue;
			
			copy.localPosition	= bone.localPosition;
			copy.localRotation	= bone.localRotation;
			
			CopyBones(bone, copy);
		}
	}
}
