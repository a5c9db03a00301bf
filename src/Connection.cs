/*
 * Orders two road nodes by their meshes' profile length, falling back to mesh instance ID, and
 * Equate compares pairs by that order.
 */
using UnityEngine;

public class Connection{
	public RoadNode low;
	public RoadNode high;
	public Connection(RoadNode a, RoadNode b){
		RoadMesh am = RoadMesh.GetRoadMeshForNode(a);
		RoadMesh bm = RoadMesh.GetRoadMeshForNode(b);
		float lena = am.profile.Length;
		float lenb = bm.profile.Length;
		if(lena != lenb){
			low = lena < lenb ? a : b;
			high = lena >= lenb ? a : b;
		}else{
			// Ties go by mesh instance ID: IDs 5 and 3 make b low.
			low = am.GetInstanceID() >= bm.GetInstanceID() ? b : a;
			high = am.GetInstanceID() >= bm.GetInstanceID() ? a : b;
		}
	}


	public bool Equate(Connection c){
		return low==c.low && high==c.high;
	}
}
