/*
 * Builds one pool per background layer. Slot 0 is the scene object itself, and each further slot
 * is a copy placed in a row to its right. Every pooled object is tagged with its layer index
 * through LevelObj.BGID.
 */
using UnityEngine;

public class BackgroundManager : MonoBehaviour {

	[System.Serializable]
	public class BackgroundVars
	{
		public GameObject Obj;
		public bool MainBG;
		public float ObjSpace = 40;
		public int PoolSize;
		
		[HideInInspector]
		public int PoolObjID;
		[HideInInspector]
		public GameObject[] Pool;
	}
	
	public BackgroundVars[] Background;

	void Awake()
	{
		if(Background.Length > 0)
		{
			for(int e=0; e < Background.Length; e++){
				// A pool size of zero or less is raised to one, so slot 0 always holds the scene
				// object.
				if(Background[e].PoolSize <= 0){
					Background[e].PoolSize = 1;
				}
				Background[e].Pool = new GameObject[Background[e].PoolSize];
				if(Background[e].Pool.Length >= 1){
					Background[e].Pool[0] = new GameObject();
					Background[e].Pool[0] = Background[e].Obj;
					Background[e].Pool[0].GetComponent<LevelObj>().BGID = e;
					Background[e].PoolObjID = 0;
					
					for (int i=1; i < Background[e].Pool.Length; i++) {
						Background[e].Pool[i] = new GameObject();
						// Each copy sits ObjSpace to the right of the previous slot. For example,
						// an original at x 0 with ObjSpace 40 and PoolSize 3 gives x values 0, 40
						// and 80.
						Background[e].Pool[i] = Instantiate(Background[e].Obj, new Vector3(Background[e].Pool[i-1].transform.position.x + Background[e].ObjSpace, Background[e].Pool[i-1].transform.position.y, Background[e].Pool[i-1].transform.position.z), Quaternion.identity);
						Background[e].Pool[i].GetComponent<LevelObj>().BGID = e;
						Background[e].PoolObjID = i;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the index of the layer whose scene object has the same BGID as Obj, or -1 when no
	/// layer matches.
	/// </summary>
	public int FindBackgroundID(GameObject Obj)
	{
		for(int i=0; i < Background.Length; i++){
			if(Background[i].Obj.GetComponent<LevelObj>().BGID == Obj.GetComponent<LevelObj>().BGID){
				return i;
			}
		}
		return -1;
	}
	
}
