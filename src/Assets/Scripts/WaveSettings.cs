/*
 * Reports whether every LevelObj under this wave, active or not, is switched off.
 */
using UnityEngine;

public class WaveSettings : MonoBehaviour {

	public float PosY;

	public bool AreAllChildrenObjsInActive()
	{
		foreach(LevelObj Obj in GetComponentsInChildren<LevelObj>(true)){
			if(Obj.gameObject.activeSelf == true){
				return false;
			}
		}
		return true;
	}
}
