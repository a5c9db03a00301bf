/*
 * An entity with a position and a range, told when another entity enters or leaves that range.
 */
using UnityEngine;

public interface RangeEntity {
	Vector3 position { get; }
	float range { get; }
	
	void OnEnterRange(RangeEntity other);
	void OnExitRange(RangeEntity other);
}
