/*
 * A camera that fills a position and look vector through ref, with an active flag and a debugName.
 */
using UnityEngine;

public interface CameraScript {
	void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward);
	bool isActive {
		get;
		set;
	}	
	string debugName {
		get;
	}
}
