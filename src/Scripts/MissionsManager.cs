/*
 * Tracks a list of missions, each with three goals whose targets are scaled by the saved mission
 * stage, and keeps their completion flags in PlayerPrefs. Awake loads the stage scaling and the
 * flags, then picks the first mission still locked as MissionID, which Update recomputes every
 * frame. UnlockMissions starts a new stage: it rescales every goal from the previous stage to the
 * current one and clears all saved completion flags. Goal targets are multiplied in place, so the
 * inspector values act as stage-1 bases and the scaling holds only when applied once per load.
 */
using UnityEngine;

public class MissionsManager : MonoBehaviour {
	
	public MissionsVars[] Missions;

	public int MissionUnlockPrice = 500;
	public int MissionsReward = 750;
	
	/// <summary>
	/// Index of the first mission not yet marked Unlocked; it keeps its previous value (0 at start)
	/// when every mission is unlocked, since the search then assigns nothing.
	/// </summary>
	[HideInInspector]
	public int MissionID;
	
	/// <summary>
	/// Update does nothing until this is set; Awake sets it before loading.
	/// </summary>
	[HideInInspector]
	public bool Loaded;
	
	// Use this for initialization
	void Awake () {
		
		Loaded = true;
		
		LoadMissions ();
		
		for (int i = 0; i < Missions.Length; i ++) {
			if (!Missions[i].Unlocked) {
				MissionID = i;
				break;
			}
		}
	
	}
	
	/// <summary>
	/// Multiplies each of the three goals' targets by the saved MissionStage (1 when none is
	/// saved), so a OneCoins of 100 at stage 3 becomes 300, then restores the goal and mission
	/// Unlocked flags stored under keys ending in the mission index. Each mission needs at least
	/// three Goal entries.
	/// </summary>
	void LoadMissions () {
		
		for (int i = 0; i < Missions.Length; i ++) {
			Missions[i].Goal[0].OneDistance *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[0].TotalDistance *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[0].OneCoins *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[0].TotalCoins *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[0].OnePowerUPs *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[0].TotalPowerUPs *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[0].UsePowerUP *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[0].BlankScore *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[0].PlayGames *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[0].BeatScore *= PlayerPrefs.GetInt("MissionStage", 1);
			
			Missions[i].Goal[1].OneDistance *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[1].TotalDistance *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[1].OneCoins *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[1].TotalCoins *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[1].OnePowerUPs *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[1].TotalPowerUPs *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[1].UsePowerUP *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[1].BlankScore *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[1].PlayGames *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[1].BeatScore *= PlayerPrefs.GetInt("MissionStage", 1);
			
			Missions[i].Goal[2].OneDistance *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[2].TotalDistance *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[2].OneCoins *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[2].TotalCoins *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[2].OnePowerUPs *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[2].TotalPowerUPs *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[2].UsePowerUP *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[2].BlankScore *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[2].PlayGames *= PlayerPrefs.GetInt("MissionStage", 1);
			Missions[i].Goal[2].BeatScore *= PlayerPrefs.GetInt("MissionStage", 1);
			
			
			// Keys number goals from 1 while Goal indexes from 0: Mission1Goal2 is Goal[0] of the
			// mission at index 2.
			if (PlayerPrefs.GetInt("Mission1Goal"+i,0) == 1) {
				Missions[i].Goal[0].Unlocked = true;
			}
			
			if (PlayerPrefs.GetInt("Mission2Goal"+i,0) == 1) {
				Missions[i].Goal[1].Unlocked = true;
			}
			
			if (PlayerPrefs.GetInt("Mission3Goal"+i,0) == 1) {
				Missions[i].Goal[2].Unlocked = true;
			}
			
			if (PlayerPrefs.GetInt("MissionUnlocked"+i,0) == 1) {
				Missions[i].Unlocked = true;
			}
				
			
		}
		
		Loaded = true;
		
	}
	
	// Update is called once per frame
	void Update () {
		
		if (!Loaded)
			return;
		
		// Repeats the search from Awake every frame, so a mission marked Unlocked elsewhere moves
		// MissionID on to the next locked one.
		for (int i = 0; i < Missions.Length; i ++) {
			if (!Missions[i].Unlocked) {
				MissionID = i;
				break;
			}
		}
		
	}
	
	/// <summary>
	/// Expects MissionStage in PlayerPrefs to already hold the new stage, because it reads that
	/// value and treats the current targets as scaled by the stage below it. At stage 3, a base
	/// OneCoins of 100 stored as 200 becomes 200 / 2 * 3 = 300; the integer division is done before
	/// the multiply.
	/// </summary>
	public void UnlockMissions () {
		
		// The goals hold the previous stage's scaling: rescale them from it to the new stage.
		int Stage = PlayerPrefs.GetInt("MissionStage", 1);
		
		for (int i = 0; i < Missions.Length; i ++) {
			
			Missions[i].Goal[0].OneDistance = Missions[i].Goal[0].OneDistance / (Stage - 1) * Stage;
			Missions[i].Goal[0].TotalDistance = Missions[i].Goal[0].TotalDistance / (Stage - 1) * Stage;
			Missions[i].Goal[0].OneCoins = Missions[i].Goal[0].OneCoins / (Stage - 1) * Stage;
			Missions[i].Goal[0].TotalCoins = Missions[i].Goal[0].TotalCoins / (Stage - 1) * Stage;
			Missions[i].Goal[0].OnePowerUPs = Missions[i].Goal[0].OnePowerUPs / (Stage - 1) * Stage;
			Missions[i].Goal[0].TotalPowerUPs = Missions[i].Goal[0].TotalPowerUPs / (Stage - 1) * Stage;
			Missions[i].Goal[0].UsePowerUP = Missions[i].Goal[0].UsePowerUP / (Stage - 1) * Stage;
			Missions[i].Goal[0].BlankScore = Missions[i].Goal[0].BlankScore / (Stage - 1) * Stage;
			Missions[i].Goal[0].PlayGames = Missions[i].Goal[0].PlayGames / (Stage - 1) * Stage;
			Missions[i].Goal[0].BeatScore = Missions[i].Goal[0].BeatScore / (Stage - 1) * Stage;
			
			Missions[i].Goal[1].OneDistance = Missions[i].Goal[1].OneDistance / (Stage - 1) * Stage;
			Missions[i].Goal[1].TotalDistance = Missions[i].Goal[1].TotalDistance / (Stage - 1) * Stage;
			Missions[i].Goal[1].OneCoins = Missions[i].Goal[1].OneCoins / (Stage - 1) * Stage;
			Missions[i].Goal[1].TotalCoins = Missions[i].Goal[1].TotalCoins / (Stage - 1) * Stage;
			Missions[i].Goal[1].OnePowerUPs = Missions[i].Goal[1].OnePowerUPs / (Stage - 1) * Stage;
			Missions[i].Goal[1].TotalPowerUPs = Missions[i].Goal[1].TotalPowerUPs / (Stage - 1) * Stage;
			Missions[i].Goal[1].UsePowerUP = Missions[i].Goal[1].UsePowerUP / (Stage - 1) * Stage;
			Missions[i].Goal[1].BlankScore = Missions[i].Goal[1].BlankScore / (Stage - 1) * Stage;
			Missions[i].Goal[1].PlayGames = Missions[i].Goal[1].PlayGames / (Stage - 1) * Stage;
			Missions[i].Goal[1].BeatScore = Missions[i].Goal[1].BeatScore / (Stage - 1) * Stage;
			
			Missions[i].Goal[2].OneDistance = Missions[i].Goal[2].OneDistance / (Stage - 1) * Stage;
			Missions[i].Goal[2].TotalDistance = Missions[i].Goal[2].TotalDistance / (Stage - 1) * Stage;
			Missions[i].Goal[2].OneCoins = Missions[i].Goal[2].OneCoins / (Stage - 1) * Stage;
			Missions[i].Goal[2].TotalCoins = Missions[i].Goal[2].TotalCoins / (Stage - 1) * Stage;
			Missions[i].Goal[2].OnePowerUPs = Missions[i].Goal[2].OnePowerUPs / (Stage - 1) * Stage;
			Missions[i].Goal[2].TotalPowerUPs = Missions[i].Goal[2].TotalPowerUPs / (Stage - 1) * Stage;
			Missions[i].Goal[2].UsePowerUP = Missions[i].Goal[2].UsePowerUP / (Stage - 1) * Stage;
			Missions[i].Goal[2].BlankScore = Missions[i].Goal[2].BlankScore / (Stage - 1) * Stage;
			Missions[i].Goal[2].PlayGames = Missions[i].Goal[2].PlayGames / (Stage - 1) * Stage;
			Missions[i].Goal[2].BeatScore = Missions[i].Goal[2].BeatScore / (Stage - 1) * Stage;
			
			
			// Clears both the saved flags and the in-memory ones, so the reset holds in this
			// session and after a reload.
			PlayerPrefs.SetInt("Mission1Goal"+i,0);
			Missions[i].Goal[0].Unlocked = false;
			PlayerPrefs.SetInt("Mission2Goal"+i,0);
			Missions[i].Goal[1].Unlocked = false;
			PlayerPrefs.SetInt("Mission3Goal"+i,0);
			Missions[i].Goal[2].Unlocked = false;
			
			PlayerPrefs.SetInt("MissionUnlocked"+i,0);
			Missions[i].Unlocked = false;
			
			Debug.Log ("hi");
		}
		
		// All missions are locked again: the first one is the current one.
		MissionID = 0;
	}
	
	/// <summary>
	/// One mission: its Goal array, of which three entries are read, and whether the mission as a
	/// whole is unlocked, restored from MissionUnlocked plus its index.
	/// </summary>
	[System.Serializable]
	public class MissionsVars {
		
		public GoalsVars[] Goal;
		
		[HideInInspector]
		public bool Unlocked;
		
		
	}

	/// <summary>
	/// Targets for one goal; LoadMissions and UnlockMissions scale every int here by the stage,
	/// while PowerUPName is left unscaled.
	/// </summary>
	[System.Serializable]
	public class GoalsVars {
	
		public int OneDistance;
		public int TotalDistance;
		public int OneCoins;
		public int TotalCoins;
		public int OnePowerUPs;
		public int TotalPowerUPs;
		public int UsePowerUP;
		public int BlankScore;
		public int PlayGames;
		public int BeatScore;
		
		public string PowerUPName = string.Empty;
		
		/// <summary>
		/// Restored from and reset in PlayerPrefs rather than set in the inspector.
		/// </summary>
		[HideInInspector]
		public bool Unlocked;
	
	}
}
