/*
 * Drives the player during a run, once per frame: a start or revive countdown, blinking while
 * protected, the drop to the floor after a fatal hit, hold-to-fly or tap-to-jump control, distance
 * as score, the coin magnet and the check of the current mission's goals. Trigger contacts with
 * LevelObj pieces collect coins, power-ups and daily challenge items, or start the fatal drop on
 * obstacles and rockets. The level, UI, missions and audio managers are looked up once in Awake
 * and used from then on. Progress that outlives a run (coin bank, mission counters, challenge
 * items) is kept in PlayerPrefs keys that the goal check reads back.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerMovement : MonoBehaviour {

	public enum GameControls
	{
		HoldToFly,
		RunAndJump
	}
	public GameControls GameControl;
	
	public float MinY = -4, MaxY = 4;
	public float RiseSpeed = 8;
	public float JumpForce = 10;
	public float MagnetRange = 5;
	public int ChallengeReward = 100;
	public GameObject DeathEffect;
	public GameObject HeadStartFlame, Bubble;
	public bool Animate;
	public Animator animator;
	public Text MissionMsg, ChallengeMsg;
	
	[HideInInspector]
	public bool IsRunning, IsPaused, IsLoosing, Lost, GoingDown, Reviving;
	[HideInInspector]
	public int Score, Coins;
	[HideInInspector]
	public float CountDown, LoosingCountDown, Protection;
	[HideInInspector]
	public int TimesToRevive = 1;
	[HideInInspector]
	public AudioManager AudioScript;
	[HideInInspector]
	public bool NewHighScore, AnnounceScore, LevelUP, LevelingUP, ChallengeFinished;
	
	/// <summary>
	/// Distance keeps the fractional progress that the whole-number Score drops, so slow speeds
	/// still add up frame by frame.
	/// </summary>
	float Distance, LastY, NotificationTimer;
	int PowerUPs;
	Rigidbody2D Body;
	LevelManager Level;
	UIManager MainMenu;
	MissionsManager Manager;
	
	void Awake()
	{
		Level = FindObjectOfType(typeof(LevelManager)) as LevelManager;
		MainMenu = FindObjectOfType(typeof(UIManager)) as UIManager;
		Manager = FindObjectOfType(typeof(MissionsManager)) as MissionsManager;
		AudioScript = FindObjectOfType(typeof(AudioManager)) as AudioManager;
		Body = GetComponent<Rigidbody2D>();
	}
	
	void Update()
	{
		//COUNTDOWN
		if(CountDown > 0 && IsPaused == false){
			CountDown -= Time.deltaTime;
			// When the countdown ends the run starts. After a revive this gives 3 seconds of
			// protection. Otherwise it is a new game: it counts toward PlayGames goals, and
			// NeededPowerUP stores the id of a still-open UsePowerUP goal's power-up, or -1 if
			// there is none. If several such goals exist, the last one wins.
			if(CountDown <= 0){
				CountDown = 0;
				IsRunning = true;
				MainMenu.CountDownText.gameObject.SetActive(false);
				MainMenu.OpenGameMenu();
				if(Reviving == true){
					PlaySound(AudioScript.ReviveSound);
					Reviving = false;
					Protection = 3;
				}else{
					PlayerPrefs.SetInt("MissionPlayGames", PlayerPrefs.GetInt("MissionPlayGames", 0) + 1);
					int Needed = -1;
					foreach(MissionsManager.GoalsVars Goal in Manager.Missions[Manager.MissionID].Goal){
						if(Goal.UsePowerUP != 0 && Goal.Unlocked == false){
							Needed = Level.GetPowerUPID(Goal.PowerUPName);
						}
					}
					PlayerPrefs.SetInt("NeededPowerUP", Needed);
				}
			}
		}
		
		//LOOSING
		if(IsLoosing == true){
			LoosingCountDown -= Time.deltaTime;
			if(LoosingCountDown <= 0){
				MainMenu.SkipRevive();
			}
		}
		
		//PROTECTION
		if(Protection > 0 && IsPaused == false){
			Protection -= Time.deltaTime;
			// Blinks every tenth of a second. At Protection 2.95, 29 is odd and the sprite is
			// hidden; at 2.85, 28 is even and it shows. Once protection has run out the sprite
			// stays visible.
			GetComponent<SpriteRenderer>().enabled = Protection <= 0 || (int)(Protection * 10) % 2 == 0;
		}
		
		//FALLING AFTER A HIT
		if(GoingDown == true){
			// Sinks at RiseSpeed. At 8 units per second and a 0.02 s step that is 0.16 per frame,
			// so a fall from 4 to -4 takes 50 frames. The return below skips control, score and
			// goals until the player lands.
			transform.position = new Vector3(transform.position.x, transform.position.y - RiseSpeed * Time.deltaTime, transform.position.z);
			if(transform.position.y <= MinY){
				transform.position = new Vector3(transform.position.x, MinY, transform.position.z);
				GoingDown = false;
				IsLoosing = true;
				LoosingCountDown = MainMenu.LoosingCountDownTimer;
				MainMenu.OpenLoosingMenu();
			}
			return;
		}
		
		//GROUND
		if(transform.position.y < MinY){
			// Keeps a jumping player on the floor and stops the body. The jump check below needs y
			// at or below MinY.
			transform.position = new Vector3(transform.position.x, MinY, transform.position.z);
			Body.velocity = Vector2.zero;
		}
		
		if(IsRunning == false || IsPaused == true || IsLoosing == true || Lost == true){
			return;
		}
		
		//CONTROL
		if(GameControl == GameControls.RunAndJump){
			// Only the frame the press begins counts, and only on the ground, so holding the touch
			// or pressing in mid-air gives no further jump.
			if(Input.GetMouseButtonDown(0) && transform.position.y <= MinY){
				Body.velocity = new Vector2(0, JumpForce);
			}
		}else{
			// Rises while held and sinks otherwise, clamped to the band. For example, 3.9 + 0.16
			// held is clamped to 4.
			float Move = Input.GetMouseButton(0) ? RiseSpeed : -RiseSpeed;
			transform.position = new Vector3(transform.position.x, Mathf.Clamp(transform.position.y + Move * Time.deltaTime, MinY, MaxY), transform.position.z);
		}
		if(Animate == true){
			animator.SetBool("GoingUP", transform.position.y > LastY);
			animator.SetBool("GoingDown", transform.position.y < LastY);
			animator.SetBool("Idle", transform.position.y == LastY);
		}
		LastY = transform.position.y;
		
		//SCORE
		Distance += Level.LastSpeed * Time.deltaTime;
		// Points is the whole units crossed this frame. With Score 9 and Distance going from 9.9
		// to 10.1 it is 1. It feeds the total-distance and blank-score counters.
		int Points = (int)Distance - Score;
		Score = (int)Distance;
		PlayerPrefs.SetInt("MissionTotalDistance", PlayerPrefs.GetInt("MissionTotalDistance", 0) + Points);
		// The blank score is set back to 0 only when a coin is taken, so it measures distance
		// covered since the last coin.
		PlayerPrefs.SetInt("MissionBlankScore", PlayerPrefs.GetInt("MissionBlankScore", 0) + Points);
		MainMenu.ScoreInfo.text = Score.ToString();
		MainMenu.CoinsInfo.text = Coins.ToString();
		
		//COIN MAGNET
		if(Level.CoinMagnetON == true){
			foreach(LevelObj Obj in FindObjectsOfType<LevelObj>()){
				// Coins within MagnetRange are flagged to stop and are pulled toward the player at
				// twice the level speed.
				if(Obj.Coin == true && Vector3.Distance(Obj.transform.position, transform.position) < MagnetRange){
					Obj.Stop = true;
					Obj.transform.position = Vector3.MoveTowards(Obj.transform.position, transform.position, Level.LastSpeed * 2 * Time.deltaTime);
				}
			}
		}
		
		//GOALS
		if(NotificationTimer > 0){
			NotificationTimer -= Time.deltaTime;
			if(NotificationTimer <= 0){
				MainMenu.MissionNotification.SetActive(false);
			}
		}
		// Checks three goals of the current mission. A goal is met when any of its nonzero targets
		// is reached; fields left at 0 set no target. BeatScore compares the run's score with the
		// stored HighScore.
		for(int i=0; i < 3; i++){
			MissionsManager.GoalsVars Goal = Manager.Missions[Manager.MissionID].Goal[i];
			if(Goal.Unlocked == false && (Goal.OneDistance != 0 && Score >= Goal.OneDistance
			   || Goal.TotalDistance != 0 && PlayerPrefs.GetInt("MissionTotalDistance", 0) >= Goal.TotalDistance
			   || Goal.OneCoins != 0 && Coins >= Goal.OneCoins
			   || Goal.TotalCoins != 0 && PlayerPrefs.GetInt("MissionTotalCoins", 0) >= Goal.TotalCoins
			   || Goal.OnePowerUPs != 0 && PowerUPs >= Goal.OnePowerUPs
			   || Goal.TotalPowerUPs != 0 && PlayerPrefs.GetInt("MissionTotalPowerUPs", 0) >= Goal.TotalPowerUPs
			   || Goal.UsePowerUP != 0 && PlayerPrefs.GetInt("MissionUse" + Goal.PowerUPName, 0) >= Goal.UsePowerUP
			   || Goal.BlankScore != 0 && PlayerPrefs.GetInt("MissionBlankScore", 0) >= Goal.BlankScore
			   || Goal.PlayGames != 0 && PlayerPrefs.GetInt("MissionPlayGames", 0) >= Goal.PlayGames
			   || Goal.BeatScore != 0 && Score > PlayerPrefs.GetInt("HighScore", 0))){
				
				Goal.Unlocked = true;
				// Stores completion as, for example, "Mission2Goal0" for the second goal of
				// mission 0.
				PlayerPrefs.SetInt("Mission" + (i + 1) + "Goal" + Manager.MissionID, 1);
				// The notification shows the goal's description up to its first colon.
				MissionMsg.text = "Goal completed: " + MainMenu.MissionUI[i].MissionDescription.text.Split(':')[0];
				MainMenu.MissionNotification.SetActive(true);
				NotificationTimer = 3;
				PlaySound(AudioScript.GoalSound);
				
				// If the refresh raised LevelUPMsg, the flag is consumed here and passed on as
				// LevelUP and LevelingUP.
				MainMenu.RefreshMissions();
				if(MainMenu.LevelUPMsg == true){
					MainMenu.LevelUPMsg = false;
					LevelUP = true;
					LevelingUP = true;
				}
			}
		}
	}
	
	void OnTriggerEnter2D(Collider2D Other)
	{
		LevelObj Obj = Other.GetComponent<LevelObj>();
		// Contacts count only while the run is live and the player is neither falling nor losing.
		if(Obj == null || IsRunning == false || GoingDown == true || IsLoosing == true || Lost == true){
			return;
		}
		
		if(Obj.Coin == true){
			// Stars give 1, or CoinMultiplier while a coin power-up is on (3 under TripleCoins).
			// The same amount goes to the run, the coin bank and the mission total.
			int Amount = 1;
			if(Level.DoubleCoinsON == true){
				Amount = Level.CoinMultiplier;
			}
			Coins += Amount;
			PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins", 0) + Amount);
			PlayerPrefs.SetInt("MissionTotalCoins", PlayerPrefs.GetInt("MissionTotalCoins", 0) + Amount);
			PlayerPrefs.SetInt("MissionBlankScore", 0);
			PlaySound(AudioScript.CoinSound);
			Obj.gameObject.SetActive(false);
			
		}else if(Obj.PowerUP == true){
			Level.EnablePowerUP(Obj.PowerUPID);
			PowerUPs++;
			PlayerPrefs.SetInt("MissionTotalPowerUPs", PlayerPrefs.GetInt("MissionTotalPowerUPs", 0) + 1);
			PlayerPrefs.SetInt("TotalPowerUPs", PlayerPrefs.GetInt("TotalPowerUPs", 0) + 1);
			// Counts per power-up name, for example "MissionUseMagnet", which UsePowerUP goals
			// read.
			PlayerPrefs.SetInt("MissionUse" + Level.PowerUP[Obj.PowerUPID].Name, PlayerPrefs.GetInt("MissionUse" + Level.PowerUP[Obj.PowerUPID].Name, 0) + 1);
			PlaySound(AudioScript.PowerUPSound);
			Obj.gameObject.SetActive(false);
			
		}else if(Obj.DailyItem == true){
			PlayerPrefs.SetInt("ChallengeItems", PlayerPrefs.GetInt("ChallengeItems", 0) + 1);
			// Items accumulate across runs. Only on exactly the third is the reward paid:
			// ChallengeReward times the reward day, for example 100 × 2 = 200 coins. The next
			// challenge date is then set to tomorrow in local time.
			if(PlayerPrefs.GetInt("ChallengeItems", 0) == 3){
				ChallengeFinished = true;
				int Reward = ChallengeReward * PlayerPrefs.GetInt("ChallengeRewardDay", 1);
				PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins", 0) + Reward);
				ChallengeMsg.text = "Reward: " + Reward + " coins.";
				PlayerPrefs.SetInt("ChallengeON", 0);
				System.DateTime Tomorrow = System.DateTime.Now.AddDays(1);
				PlayerPrefs.SetInt("ChallengeNextDateDay", Tomorrow.Day);
				PlayerPrefs.SetInt("ChallengeNextDateMonth", Tomorrow.Month);
				PlayerPrefs.SetInt("ChallengeNextDateYear", Tomorrow.Year);
			}
			PlaySound(AudioScript.GoalSound);
			Obj.gameObject.SetActive(false);
			
		}else if(Obj.Obstacle == true || Obj.Rocket == true){
			// Speed, full protection or revive protection let obstacles and rockets pass
			// harmlessly.
			if(Level.SpeedON == true || Level.FullProtectionON == true || Protection > 0){
				return;
			}
			// A shield takes the hit instead. Each active one-hit power-up gets its timer set to
			// -1, and the obstacle is removed.
			if(Level.OneHitProtectionON == true){
				for(int i=0; i < Level.PowerUP.Length; i++){
					if(Level.PowerUP[i].OneHitProtection == true && Level.PowerUP[i].Active == true){
						Level.PowerUP[i].Timer = -1;
					}
				}
				Obj.gameObject.SetActive(false);
				return;
			}
			
			// A fatal hit. The sprite is hidden and the collider becomes a trigger. A runner's
			// body is made kinematic and stopped, so that Update's fall alone moves the player.
			GoingDown = true;
			PlaySound(AudioScript.DeathSound);
			if(Animate == true){
				animator.SetBool("Dead", true);
			}
			GetComponent<SpriteRenderer>().enabled = false;
			GetComponent<Collider2D>().isTrigger = true;
			if(GameControl == GameControls.RunAndJump){
				Body.isKinematic = true;
			}
			Body.velocity = Vector2.zero;
			if(DeathEffect != null){
				Instantiate(DeathEffect, transform.position, Quaternion.identity);
			}
		}
	}
	
	/// <summary>
	/// Every effect plays through the AudioManager object's AudioSource, and only while sound is
	/// on.
	/// </summary>
	public void PlaySound(AudioClip Sound)
	{
		if(AudioScript.IsSoundON == true){
			AudioScript.gameObject.GetComponent<AudioSource>().PlayOneShot(Sound);
		}
	}
	
	public void DestroyObstacles()
	{
		foreach(LevelObj Obj in FindObjectsOfType<LevelObj>()){
			if(Obj.Obstacle == true || Obj.Rocket == true){
				if(Obj.RocketAlert != null){
					Destroy(Obj.RocketAlert);
				}
				Obj.gameObject.SetActive(false);
			}
		}
	}
}
