/*
 * Records a transform hierarchy at one moment and replays it onto another. Each node stores a
 * name, world position and rotation, local scale and children, and a frame adds the capture time.
 * ApplyTransformTreesToTransform places the target root. CopyNodes then matches children by name,
 * level by level, and sets rigidbody velocities from the two frames.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransformTreeNode
{
	public Vector3 position;
	public Vector3 scale;
	public Quaternion rotation;
	public List<TransformTreeNode> children;
	public string name;
	
	public TransformTreeNode (Transform t)
	{
		name = t.name;
		children = new List<TransformTreeNode>();
		
		position = t.position;
		rotation = t.rotation;
		scale = t.localScale;
		
		foreach (Transform e in t)
		{
			children.Add(new TransformTreeNode(e));
		}
	}
	
	public TransformTreeNode Find (string name)
	{
		foreach (TransformTreeNode node in children)
		{
			// Only direct children are searched, and the first one with the name is returned.
			if (name == node.name)
				return node;
		}
		return null;
	}
}

public class TransformTreeFrame
{
	TransformTreeNode rootNode;
	
	float time;
	
	public TransformTreeFrame (Transform root)
	{
		time = Time.time;
		rootNode = new TransformTreeNode(root);
	}
	
	public static void CopyNodes (TransformTreeNode previous, TransformTreeNode current, Transform to, float dT, float modifier)
	{
		foreach (TransformTreeNode ttNode in current.children)
		{
			TransformTreeNode prev_ttNode = previous.Find(ttNode.name);			
			Transform trans = to.Find(ttNode.name);
			
			// A child missing from the target is skipped together with its whole subtree.
			if (trans == null)
			{
				continue;
			}
			
			// Only world position and rotation are written; the recorded scale is not applied.
			trans.position = ttNode.position;
			trans.rotation = ttNode.rotation;
						
			Rigidbody rb = trans.rigidbody;
			if (rb != null)
			{
				// Velocity comes from the finite difference between frames. For example, 0.5 units
				// over a dT of 0.1 s with modifier 1 gives 5 units/s. Frames taken at the same
				// Time.time give a dT of zero and no velocity.
				rb.velocity = dT > 0 ? modifier * (ttNode.position - prev_ttNode.position) / dT : Vector3.zero;
				UnityEngine.Debug.DrawLine(ttNode.position,prev_ttNode.position,UnityEngine.Color.red);
			}
			
			CopyNodes(prev_ttNode,ttNode,trans,dT,modifier);
		}
	}
	
	public static void ApplyTransformTreesToTransform (TransformTreeFrame previous, TransformTreeFrame current, Transform ragdoll, float modifier)
	{
		ragdoll.position = current.rootNode.position;
		ragdoll.rotation = current.rootNode.rotation;
		
		// The two frames' capture times give the dT used for the velocities.
		CopyNodes(previous.rootNode, current.rootNode, ragdoll, current.time - previous.time, modifier);
	}
}
