/*
 * Runs an endless level. It spawns pooled obstacle waves ahead of the player, raises the speed
 * over time, and schedules rockets, power-ups and a daily item. Awake picks the character saved
 * under PlayerID from UIManager's list and sorts power-ups into free, purchase-gated and
 * button-only groups. Update lowers the spawn cursor LastX by the current speed and counts down
 * the power-up and rocket timers. When LastX comes within WaveSpace of the player, Update places
 * the next wave at LastX and moves LastX past that wave's right end. EnablePowerUP turns effects
 * on and sets their timers, and Update turns them off when the timers run out.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelManager : MonoBehaviour {

	[System.Serializable]
	public class WaveVars
	{
		public string Name;
		public GameObject Obj;
	}
	/// <summary>
	/// Instances of one wave prefab; WavePool uses the same index as Wave.
	/// </summary>
	public class WavePoolVars
	{
		public GameObject[] Obj;
	}
	[System.Serializable]
	public class PowerUPVars
	{
		public string Name;
		public GameObject Obj;
		/// <summary>
		/// In Awake, SpawnInGame takes precedence over PurchaseAndSpawnInGame. A power-up with
		/// neither flag never spawns and only gets the button slide logic in Update.
		/// </summary>
		public bool SpawnInGame = true, ShowOnStartOnly, PurchaseAndSpawnInGame;
		public Sprite Icon;
		public int ButtonDisplayTime = 4;
		public string Description;
		public bool Speed;
		public int SpeedMultiplier;
		public bool OneHitProtection;
		public bool FullProtection;
		public bool CoinMagnet;
		public bool DoubleCoins;
		public int CoinMultiplier;
		public int Price = 1000;
		public int MaxLevel = 4;
		public int DefaultTime = 4;
		public int TimeToAdd = 1;
		public bool LastAllGame = true;
		
		[HideInInspector]
		public float Timer;
		[HideInInspector]
		public bool Active;
		
		public Image MenuImage;
		public Text UpgradeText;
		[SerializeField]
		public Button UpgradeButton;
		public Text UpgradeButtonText;
		
		[HideInInspector]
		public float ButtonY;
		[HideInInspector]
		public float ButtonTimer;
		[HideInInspector]
		public bool Used;
	}
	/// <summary>
	/// CountDown counts whole seconds down from ChangeEvery. Each time it reaches zero,
	/// CurrentValue rises by ChangeValue, capped at Max.
	/// </summary>
	[System.Serializable]
	public class SpeedVars
	{
		public bool Changeable;
		[HideInInspector]
		public bool Change;
		[HideInInspector]
		public float CountDown;
		[HideInInspector]
		public float CurrentValue;
		public float Default = 1;
		public float Max = 5;
		public float ChangeValue;
		public int ChangeEvery = 30;
	}
	
	/// <summary>
	/// ItemScore is the score at which the next daily item is due.
	/// </summary>
	public int ItemMinScore, ItemMaxScore;
	[HideInInspector]
	public int ItemScore;
	
	public float StartSpace = 30, WaveSpace = 20;
	
	public GameObject DailyItem;
	
	[HideInInspector]
	public bool CreateDailyItem;
	[HideInInspector]
	public GameObject[] Players;
	[HideInInspector]
	public GameObject Player;
	[HideInInspector]
	public float LastX;
	
	/// <summary>
	/// Index of the last spawned wave, or -1 before the first wave. Update uses it so the same wave
	/// is never picked twice in a row when more than one wave exists.
	/// </summary>
	int LastWave = -1;
	public WaveVars[] Wave;
	
	[HideInInspector]
	public WaveVars[] MainWaves;
	public WavePoolVars[] WavePool;

	public GameObject Rocket, RocketAlert;
	[HideInInspector]
	public float RocketTimer;
	public float RocketReload;
	public int RocketChance;
	public PowerUPVars[] PowerUP;
	[HideInInspector]
	public int[] SpawnablePowerUP;
	[HideInInspector]
	public int[] SpawnablePowerUP2;
	[HideInInspector]
	public int[] SpawnablePowerUP2Count;
	[HideInInspector]
	public int[] UnSpawnablePowerUP;
	[HideInInspector]
	public bool SpeedON, FullProtectionON, OneHitProtectionON, CoinMagnetON, DoubleCoinsON;
	[HideInInspector]
	public int CoinMultiplier;

	public float PowerUPReload = 10;
	public int PowerUPChance = 10;
	[HideInInspector]
	public float PowerUPTimer;
	[HideInInspector]
	public GameObject[] PowerUPs;
	[HideInInspector]
	public bool CreatePowerUP, NeededPowerUP;
	[HideInInspector]
	public int PowerUPID = -1;
	
	public SpeedVars Speed;
	public float BoostSpeed = 50;
	[HideInInspector]
	public float LastSpeed;
	[HideInInspector]
	public float PlayerSpeed;
	[HideInInspector]
	public float NormalSpeed;
	[HideInInspector]
	public PlayerMovement Controller;
	[HideInInspector]
	public UIManager MainMenu;
	
	public GameObject UpLimit;

	void Awake()
	{
		// Update indexes WavePool by wave number, so LoadWavePool must fill it before the first
		// wave spawns.
		WavePool = new WavePoolVars[0];
		
		MainMenu = FindObjectOfType(typeof(UIManager)) as UIManager;
		
		// Players mirrors UIManager's character list, so the saved PlayerID indexes into it.
		if(MainMenu.Players.Length > 0)
		{
			Players = new GameObject[MainMenu.Players.Length];
			for(int i = 0; i < MainMenu.Players.Length; i++)
			{
				Players[i] = MainMenu.Players[i].Obj;
			}
		}
		// This must run before the lines below, which read Player and Controller.
		LoadCharacter();
		
		MainWaves = Wave;
		
		for(int i=0; i < PowerUP.Length; i++){
			
			if(PowerUP[i].SpawnInGame == true){
				PowerUP[i].Obj.GetComponent<LevelObj>().PowerUPID = i;
				List <int> Aux = new List <int> (SpawnablePowerUP);
				Aux.Add(i);
				SpawnablePowerUP = Aux.ToArray();
				
			}else if(PowerUP[i].PurchaseAndSpawnInGame == true){
				PowerUP[i].Obj.GetComponent<LevelObj>().PowerUPID = i;
				List <int> Aux2 = new List <int> (SpawnablePowerUP2);
				Aux2.Add(i);
				SpawnablePowerUP2 = Aux2.ToArray();
				
			}else{
				List <int> Aux = new List <int> (UnSpawnablePowerUP);
				Aux.Add(i);
				UnSpawnablePowerUP = Aux.ToArray();
				// ButtonY starts at Screen.height + Size, the hidden end of its range. Update
				// moves it between that value and Screen.height - Size.
				PowerUP[i].ButtonY = Screen.height + MainMenu.Size;
			}
		}
		
		
		Speed.CurrentValue = Speed.Default;
		Speed.CountDown = Speed.ChangeEvery;
		LastSpeed = Speed.CurrentValue;
		if(Speed.Changeable == true){
			Speed.Change = true;
		}
		
		// From here on, SecondUpdate runs once per second to step the speed countdown.
		InvokeRepeating("SecondUpdate", 0, 1);
		
		RocketTimer = RocketReload;
		
		PowerUPTimer = PowerUPReload;
		
		// Integer Random.Range excludes its upper bound, so the first item is due at a score from
		// ItemMinScore to ItemMaxScore - 1.
		ItemScore = Random.Range(ItemMinScore, ItemMaxScore);
		
		// The first wave starts StartSpace ahead of the player's starting x.
		LastX = Player.transform.position.x + StartSpace;

		if(UpLimit != null){
			if(Controller.GameControl == PlayerMovement.GameControls.RunAndJump){
				Instantiate(UpLimit, new Vector3(0, Controller.MaxY, 0), Quaternion.identity);
			}
		}
	}

	/// <summary>
	/// Destroys every pooled wave instance and leaves WavePool empty.
	/// </summary>
	public void ClearWavePool()
	{
		if(WavePool.Length > 0){
			for(int i=0; i < WavePool.Length; i++){
				if(WavePool[i].Obj.Length > 0){
					foreach(GameObject WaveObj in WavePool[i].Obj){
						Destroy(WaveObj);
					}
				}
			}
		}
		WavePool = new WavePoolVars[0];
	}
	public void LoadWavePool()
	{
		ClearWavePool();
		
		// Creates one inactive instance per wave. Update adds more instances to a wave's pool when
		// all of its instances are still in use.
		WavePool = new WavePoolVars[Wave.Length];
		for(int i=0; i < WavePool.Length; i++){
			WavePool[i] = new WavePoolVars();
			WavePool[i].Obj = new GameObject[1];
			WavePool[i].Obj[0] = Instantiate(Wave[i].Obj, Wave[i].Obj.transform.position, Quaternion.identity);
			WavePool[i].Obj[0].SetActive(false);
		}
	}
	public void LoadCharacter()
	{
		// PlayerID defaults to 0, and any saved value must be a valid index into Players.
		Player = Players[PlayerPrefs.GetInt("PlayerID", 0)];
		Controller = Player.GetComponent<PlayerMovement>();
	}
	void SecondUpdate()
	{
		// The countdown only ticks while the run is live, so paused or losing time does not count
		// toward the next speed step.
		if(Speed.CountDown > 0 && Controller.IsRunning == true && Controller.IsPaused == false && Controller.IsLoosing == false){
			Speed.CountDown--;
		}
		
		if(Speed.CountDown <= 0)
		{
			Speed.CountDown = 0;
			if(Speed.Change == true && Speed.Changeable == true && Speed.CurrentValue < Speed.Max){
				
				// Example: CurrentValue 4.5 with ChangeValue 1 and Max 5 gives 5 and leaves
				// CountDown at 0. Later calls then skip, because CurrentValue is no longer below
				// Max. Speed.Change is false during a speed boost, which holds the steps.
				if(Speed.CurrentValue + Speed.ChangeValue > Speed.Max){
					Speed.CurrentValue = Speed.Max;
				}else{
					Speed.CurrentValue = Speed.CurrentValue + Speed.ChangeValue;
					Speed.CountDown = Speed.ChangeEvery;
				}
			}
		}
	}

	void Update()
	{
		//SPEED
		if(Controller.IsPaused == false && Controller.IsLoosing == false && Controller.IsRunning == true){
			// LastX falls by LastSpeed units per second during play. Wave creation below fires
			// once it comes within WaveSpace of the player's x.
			LastX -= (Time.deltaTime * LastSpeed);
		}

		//AUTOSHOW POWERUPS BUTTONS
		if(Controller.IsPaused == false && Controller.IsLoosing == false && Controller.IsRunning == true && CreatePowerUP == false){
			for(int i=0; i < UnSpawnablePowerUP.Length; i++){
				
				if(PowerUP[UnSpawnablePowerUP[i]].ButtonTimer > 0){
					PowerUP[UnSpawnablePowerUP[i]].ButtonTimer -= Time.deltaTime;
				}
				if(PowerUP[UnSpawnablePowerUP[i]].ButtonTimer < 0){
					PowerUP[UnSpawnablePowerUP[i]].ButtonTimer = 0;
				}
				
				if(PowerUP[UnSpawnablePowerUP[i]].ShowOnStartOnly == true){
					if(PowerUP[UnSpawnablePowerUP[i]].ButtonTimer > 0 && PowerUP[UnSpawnablePowerUP[i]].ButtonY > Screen.height - MainMenu.Size){
						PowerUP[UnSpawnablePowerUP[i]].ButtonY -= (MainMenu.Size/20);
						if(PowerUP[UnSpawnablePowerUP[i]].ButtonY <= Screen.height - MainMenu.Size){
							PowerUP[UnSpawnablePowerUP[i]].ButtonY = Screen.height - MainMenu.Size;
						}
					}
					if(PowerUP[UnSpawnablePowerUP[i]].ButtonTimer == 0 && Controller.IsRunning == true){
						PowerUP[UnSpawnablePowerUP[i]].ButtonY += (MainMenu.Size/20);
						if(PowerUP[UnSpawnablePowerUP[i]].ButtonY >= Screen.height + MainMenu.Size){
							PowerUP[UnSpawnablePowerUP[i]].ButtonY = Screen.height + MainMenu.Size;
						}
					}
				}else{
					if(PowerUP[UnSpawnablePowerUP[i]].ButtonY > Screen.height - MainMenu.Size){
						PowerUP[UnSpawnablePowerUP[i]].ButtonY -= (MainMenu.Size/20);
						if(PowerUP[UnSpawnablePowerUP[i]].ButtonY <= Screen.height - MainMenu.Size){
							PowerUP[UnSpawnablePowerUP[i]].ButtonY = Screen.height - MainMenu.Size;
						}
					}
				}
			}
		}
		
		//COUNTER POWER UP CREATION
		if(PowerUPTimer > 0 && Controller.IsPaused == false && Controller.IsLoosing == false && Controller.IsRunning == true && CreatePowerUP == false){
			PowerUPTimer -= Time.deltaTime;
		}
		//ITEM
		if(Controller.Score >= ItemScore && SpeedON == false && PlayerPrefs.GetInt("ChallengeItems", 0) < 3){
			PowerUPTimer = PowerUPReload;
			CreatePowerUP = true;
			CreateDailyItem = true;
			ItemScore = Random.Range(ItemScore + ItemMinScore, ItemScore + ItemMaxScore);
			
		//POWER UP
		}else if(PowerUPTimer < 0){
		
			// Num1 picks a list slot, and Num2 picks the free list (1) or the purchase list (0).
			// If Num1 is past the chosen list's length, nothing spawns this round. For example,
			// PowerUPChance 10 with 3 free power-ups gives 3 in 10, times the 1 in 2 list choice.
			PowerUPTimer = PowerUPReload;
			int Num1 = Random.Range(0, PowerUPChance);
			int Num2 = Random.Range(0, 2);

			if(Num1 < SpawnablePowerUP.Length && Num2 != 0){
				
				// Half the time, the saved NeededPowerUP spawns instead, but only while the
				// NeededPowerUP flag is still false; this branch then sets the flag.
				if(Random.Range(0, 2) == 0 && PlayerPrefs.GetInt("NeededPowerUP", -1) != -1 && NeededPowerUP == false){
					CreatePowerUP = true;
					PowerUPID = PlayerPrefs.GetInt("NeededPowerUP", -1);
					
					NeededPowerUP = true;
				}else{
					CreatePowerUP = true;
					PowerUPID = SpawnablePowerUP[Num1];
				}
			}
			
			if(Num1 < SpawnablePowerUP2.Length && Num2 == 0){
				
				if(Random.Range(0, 2) == 0 && PlayerPrefs.GetInt("NeededPowerUP", -1) != -1 && NeededPowerUP == false){
					CreatePowerUP = true;
					PowerUPID = PlayerPrefs.GetInt("NeededPowerUP", -1);
					
					NeededPowerUP = true;
				}else{
					// A purchase-gated power-up spawns only if its saved Name + "Amount" count is
					// above zero, and spawning uses one up.
					if(PlayerPrefs.GetInt(PowerUP[SpawnablePowerUP2[Num1]].Name + "Amount", 0) > 0){
						CreatePowerUP = true;
						PowerUPID = SpawnablePowerUP2[Num1];
		
						PlayerPrefs.SetInt(PowerUP[SpawnablePowerUP2[Num1]].Name + "Amount", PlayerPrefs.GetInt(PowerUP[SpawnablePowerUP2[Num1]].Name + "Amount", 0) - 1);
					}
				}
			}
		}

		//COUNTER POWER UP ON SCREEN
		for(int i=0; i < PowerUP.Length; i++)
		{
			// Timers tick only while not paused. On the frame a timer drops below zero, it is set
			// to exactly 0 and each effect flagged on that power-up is switched off.
			if(PowerUP[i].Timer > 0 && Controller.IsPaused == false)
			{
				PowerUP[i].Timer -= Time.deltaTime;
			}
			else if(PowerUP[i].Timer < 0 && Controller.IsPaused == false)
			{
				PowerUP[i].Timer = 0;
				PowerUP[i].Active = false;
				
				if(PowerUP[i].Speed == true)
				{
					SpeedON = false;
					// Restores the speed saved in EnablePowerUP and lets the per-second speed
					// steps resume.
					Speed.CurrentValue = NormalSpeed;
					LastSpeed = Speed.CurrentValue;
					Speed.Change = true;
					if(Controller.HeadStartFlame != null){
						Controller.HeadStartFlame.active = false;
					}
					if(!Controller.GoingDown && !Controller.IsPaused && !Controller.IsLoosing && !Controller.Lost){
						Controller.Protection = 3;
					}
				}
				if(PowerUP[i].OneHitProtection == true)
				{
					if(Controller.Bubble != null){
						Controller.Bubble.active = false;
					}
					OneHitProtectionON = false;
					if(!Controller.GoingDown && !Controller.IsPaused && !Controller.IsLoosing && !Controller.Lost){
						Controller.Protection = 3;
					}
				}
				if(PowerUP[i].FullProtection == true)
				{
					if(Controller.Bubble != null){
						Controller.Bubble.active = false;
					}
					FullProtectionON = false;
					if(!Controller.GoingDown && !Controller.IsPaused && !Controller.IsLoosing && !Controller.Lost){
						Controller.Protection = 3;
					}
				}
				
				if(PowerUP[i].CoinMagnet == true)
				{
					CoinMagnetON = false;
				}
				
				if(PowerUP[i].DoubleCoins == true)
				{
					DoubleCoinsON = false;
					CoinMultiplier = 0;
				}
			}
		}
		
		//COUNTER SHOOT
		if(RocketTimer > 0 && Controller.IsPaused == false && Controller.IsLoosing == false && Controller.IsRunning == true){
			RocketTimer -= Time.deltaTime;
		}
		// On each reload, a rocket fires with a 1 in RocketChance chance. It appears at a random
		// whole Y from MinY to MaxY - 1, 120 units ahead of the player, with an alert 2 units
		// inside the right screen edge.
		if(RocketTimer < 0 && Controller.IsPaused == false && Controller.IsLoosing == false && Controller.IsRunning == true){
			RocketTimer = RocketReload;
			int Num = Random.Range(0, RocketChance);
			if(Num == 0){
				int Y = Random.Range((int)Controller.MinY, (int)Controller.MaxY);
				Vector3 p = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0f, 0f));
				GameObject NewRocket = Instantiate(Rocket, new Vector3(Player.gameObject.transform.position.x + 120, Y, 0), Rocket.transform.rotation);
				GameObject Alert = Instantiate(RocketAlert, new Vector3(p.x - 2, Y, 0), Quaternion.identity);
				NewRocket.gameObject.GetComponent<LevelObj>().RocketAlert = Alert;
				Controller.PlaySound(Controller.AudioScript.AlertSound);
			}
		}
		
		//WAVE CREATION
		if(LastX < Player.transform.position.x + WaveSpace && Controller.IsRunning == true){
			
			bool DoPowerUP = CreatePowerUP;
			
			// The speed used to move LastX is refreshed only when a wave spawns.
			LastSpeed = Speed.CurrentValue;
			
			int Num = 0;
			float MaxX = 0, MinX = 0;
			// Example: with 4 waves and LastWave 2, it picks 3, or 0 or 1, with equal chance
			// between the two ranges.
			if(Wave.Length == 1 || LastWave == -1){
				Num = 0;
			}else if(LastWave == 0){
				Num = Random.Range(1, Wave.Length);
			}else if(LastWave == Wave.Length - 1){
				Num = Random.Range(0, Wave.Length - 1);
			}else if(Random.Range(0, 2) == 0){
				Num = Random.Range(LastWave + 1, Wave.Length);
			}else{
				Num = Random.Range(0, LastWave);
			}
			
			LastWave = Num;
			GameObject CreatedWave = null;
			int WaveID = 0;
			bool FoundWave = false;
			//Make Pooling
			for(int i=0; i < WavePool[Num].Obj.Length; i++){
				
				// An active instance whose children are all inactive is switched off first. The
				// first inactive instance is then placed at LastX, and its LevelObj and
				// PowerUPSpawn parts are put back at their DefaultPosition.
				if(FoundWave == false){
					if(WavePool[Num].Obj[i].gameObject.active == true &&
					   WavePool[Num].Obj[i].gameObject.GetComponent<WaveSettings>().AreAllChildrenObjsInActive() == true){
						WavePool[Num].Obj[i].gameObject.SetActive(false);
					}
					
					if(WavePool[Num].Obj[i].gameObject.active == false){
						
						WaveID = i;
						FoundWave = true;
						
						CreatedWave = WavePool[Num].Obj[WaveID];
						
						CreatedWave.transform.position = new Vector3(LastX, Wave[Num].Obj.GetComponent<WaveSettings>().PosY, 0);
						
						CreatedWave.SetActive(true);

						Transform[] Obj = CreatedWave.GetComponentsInChildren<Transform>(true);
						
						foreach (Transform AllObj in Obj)
						{
							
							if(AllObj.gameObject.GetComponent<LevelObj>()){
								AllObj.transform.position = AllObj.gameObject.GetComponent<LevelObj>().DefaultPosition;
							}
							
							if(AllObj.gameObject.GetComponent<PowerUPSpawn>()){
								AllObj.transform.position = AllObj.gameObject.GetComponent<PowerUPSpawn>().DefaultPosition;
								// Spawn points are collected in PowerUPs so a queued power-up can
								// be placed at one of them.
								List <GameObject> Pus = new List <GameObject> (PowerUPs);
								Pus.Add(AllObj.gameObject);
								PowerUPs = Pus.ToArray();
							}
						}
					}
				}
			}
			
			//No Found New Wave At Pool - Max Pool Size Reached, Instantiate New Wave
			if(FoundWave == false){
				// Every instance is still in use, so a new one is appended to this wave's pool;
				// pools only grow.
				WaveID = WavePool[Num].Obj.Length;
				CreatedWave = Instantiate(Wave[Num].Obj, Wave[Num].Obj.transform.position, Quaternion.identity);
				List <GameObject> Aux = new List <GameObject> (WavePool[Num].Obj);
				Aux.Add(CreatedWave);
				WavePool[Num].Obj = Aux.ToArray();
				
				CreatedWave.SetActive(true);
				CreatedWave.transform.position = new Vector3(LastX, Wave[Num].Obj.GetComponent<WaveSettings>().PosY, 0);
			}
			
			// Passing true includes inactive descendants, so parts switched off earlier are found
			// and turned back on along with their renderer and collider.
			Transform[] Obj2 = CreatedWave.GetComponentsInChildren<Transform>(true);
			
			CreatedWave.gameObject.SetActive(true);
			
			foreach (Transform AllObj in Obj2)
			{
				AllObj.gameObject.SetActive(true);
				if(AllObj.gameObject.GetComponent<SpriteRenderer>()){
					AllObj.gameObject.GetComponent<SpriteRenderer>().enabled = true;
				}
				if(AllObj.gameObject.GetComponent<Collider2D>()){
					AllObj.gameObject.GetComponent<Collider2D>().enabled = true;
				}
				
				// MinX ends as the x of the last descendant, in hierarchy order, that lies left of
				// LastX.
				if(AllObj.position.x < LastX){
					MinX = AllObj.position.x;
				}
			}
			
			// A part sticking out left of LastX shifts the wave right by that overhang. For
			// example, LastX 100 with MinX 95 moves the wave to x 105. A MinX of exactly 0 counts
			// as no overhang.
			if(MinX != 0){
				LastX = LastX + (LastX - MinX);
				CreatedWave.transform.position = new Vector3(LastX, CreatedWave.transform.position.y, CreatedWave.transform.position.z);
			}
			
			// MaxX becomes the rightmost x among LevelObj and PowerUPSpawn parts, starting from 0.
			foreach (Transform AllObj in Obj2)
			{
				if(AllObj.gameObject.GetComponent<LevelObj>()){
					if(AllObj.position.x > MaxX){
						MaxX = AllObj.position.x;
					}
				}else if(AllObj.gameObject.GetComponent<PowerUPSpawn>()){
					if(AllObj.position.x > MaxX){
						MaxX = AllObj.position.x;
					}
					List <GameObject> Pus = new List <GameObject> (PowerUPs);
					Pus.Add(AllObj.gameObject);
					PowerUPs = Pus.ToArray();
				}
			}
			
			// The queued item goes to one random spawn point. If the chosen power-up has no
			// prefab, the request is dropped. With no spawn points, the request stays queued for
			// the next wave.
			if(DoPowerUP == true && PowerUPs.Length > 0){
				int NumPUObj = Random.Range(0, PowerUPs.Length);

				GameObject NewPower = null;
				if(CreateDailyItem == true){
					NewPower = Instantiate(DailyItem, PowerUPs[NumPUObj].transform.position, Quaternion.identity);
					CreatePowerUP = false;
					CreateDailyItem = false;
				}else if(PowerUP[PowerUPID].Obj != null){
					NewPower = Instantiate(PowerUP[PowerUPID].Obj, PowerUPs[NumPUObj].transform.position, Quaternion.identity);
					CreatePowerUP = false; 
					NewPower.gameObject.GetComponent<LevelObj>().PowerUPID = PowerUPID;
				}else{
					CreatePowerUP = false;
				}
			}
			// Every spawn point is hidden and the list emptied, so each wave collects its own.
			foreach(GameObject PUp in PowerUPs){
				PUp.gameObject.SetActive(false);
			}
			List<GameObject> Wps = new List<GameObject>(PowerUPs);
			Wps.Clear();
			PowerUPs = Wps.ToArray();
			
			// The next wave starts WaveSpace past this wave's rightmost part.
			LastX = MaxX + WaveSpace;
		}
	}
	
	/// <summary>
	/// Zeroes the saved MissionUse counter of every power-up.
	/// </summary>
	public void ResetPowerUPMissions()
	{
		for(int i=0; i < PowerUP.Length; i++){
			PlayerPrefs.SetInt("MissionUse" + PowerUP[i].Name, 0);
		}
	}
	/// <summary>
	/// Returns the index of the first power-up whose Name matches exactly, or -1.
	/// </summary>
	public int GetPowerUPID(string Name)
	{
		for(int i=0; i < PowerUP.Length; i++){
			if(Name == PowerUP[i].Name){
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Turns on every effect flagged on PowerUP[ID], so a power-up with several flags applies them
	/// all, then sets its timer.
	/// </summary>
	public void EnablePowerUP(int ID)
	{
		if(PowerUP[ID].Speed == true)
		{
			if(SpeedON == false){
				// NormalSpeed is saved only when no boost is on, so stacked boosts still restore
				// the pre-boost speed.
				NormalSpeed = Speed.CurrentValue;
			}
			SpeedON = true;
			Speed.Change = false;
			
			// Example: speed 2 with SpeedMultiplier 3 sets CurrentValue to 6 and LastSpeed to 18.
			// LastSpeed keeps that value until the next wave spawns.
			Speed.CurrentValue = Speed.CurrentValue * PowerUP[ID].SpeedMultiplier;
			LastSpeed = Speed.CurrentValue * PowerUP[ID].SpeedMultiplier;
			Controller.Protection = 0;
			Controller.gameObject.GetComponent<SpriteRenderer>().enabled = true;

			if(Controller.HeadStartFlame != null){
				Controller.HeadStartFlame.active = true;
			}
		}
		if(PowerUP[ID].OneHitProtection == true)
		{
			OneHitProtectionON = true;
			Controller.Protection = 0;
			Controller.gameObject.GetComponent<SpriteRenderer>().enabled = true;
			// The bubble is shown only when no speed boost is on.
			if(Controller.Bubble != null  &&  SpeedON == false){
				Controller.Bubble.active = true;
			}
		}
		if(PowerUP[ID].FullProtection == true)
		{
			
			FullProtectionON = true;
			Controller.Protection = 0;
			Controller.gameObject.GetComponent<SpriteRenderer>().enabled = true;
			if(Controller.Bubble != null  &&  SpeedON == false){
				Controller.Bubble.active = true;
			}
		}
		if(PowerUP[ID].CoinMagnet == true)
		{
			CoinMagnetON = true;
		}
		
		if(PowerUP[ID].DoubleCoins == true)
		{
			DoubleCoinsON = true;
			CoinMultiplier = PowerUP[ID].CoinMultiplier;
		}
		
		// Timed power-ups read their saved Name + "Time" duration, falling back to DefaultTime.
		// LastAllGame power-ups get 9999 seconds.
		if(!PowerUP[ID].LastAllGame){
			PowerUP[ID].Timer = PlayerPrefs.GetInt(PowerUP[ID].Name + "Time", PowerUP[ID].DefaultTime);
		}else{
			PowerUP[ID].Timer = 9999;
		}
		
		PowerUP[ID].Active = true;
	}
	
}
