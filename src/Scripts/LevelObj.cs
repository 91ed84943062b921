/*
 * Scrolls a level object leftward at a speed taken from the LevelManager and recycles it once the
 * player has passed it. Update first finds the tagged player's PlayerMovement, then switches
 * colliders with the losing state, sets the speed, recycles passed objects, and moves last.
 * Backgrounds keep their own speed and are leapfrogged ahead of their BackgroundManager pool
 * instead of being disabled.
 */
using UnityEngine;

public class LevelObj : MonoBehaviour {
	
	public bool DailyItem;
	public bool Coin;
	public bool Obstacle;
	public bool PowerUP;
	public bool Rocket;
	public bool Background;
	public bool ObstacleBackground;
	public bool Effect;
	
	[HideInInspector]
	public GameObject RocketAlert;
	
	[HideInInspector]
	public GameObject Player;
	
	[HideInInspector]
	public Vector3 DefaultPosition;

	[HideInInspector]
	public GameObject PEffect;

	[HideInInspector]
	public int BGID = -1;

	[HideInInspector]
	public int PowerUPID = -1;

	[HideInInspector]
	public bool Stop;

	[HideInInspector]
	public Transform MyTransform;
	
	[HideInInspector]
	public float Distance;

	[HideInInspector]
	public PlayerMovement Controller;

	[HideInInspector]
	public LevelManager Manager;
	
	[HideInInspector]
	public float Speed = 10;
	public float BackgroundSpeed = 0.5f;
	
	[HideInInspector]
	public BackgroundManager BG;
	
	// Use this for initialization
	void Awake () {
		DefaultPosition = transform.position;
		MyTransform = gameObject.transform;

		Manager = FindObjectOfType (typeof(LevelManager)) as LevelManager;
		BG = FindObjectOfType (typeof(BackgroundManager)) as BackgroundManager;
		
		if (Background) {
			// Pure backgrounds keep this speed; every other object has Speed overwritten from
			// Manager.LastSpeed each Update.
			Speed = BackgroundSpeed;
		}


		if (PEffect != null)
			PEffect.gameObject.SetActive (true);
	}
	
	// Update is called once per frame
	void Update () {
		
		// Until an active tagged Player is found, the object neither moves nor recycles, and the
		// search repeats every frame.
		if (Controller == null || !Controller.gameObject.active) {

			Player = GameObject.FindGameObjectWithTag ("Player");

			if (Player != null)
				Controller = Player.GetComponent<PlayerMovement> ();
			
			return;
		}

		if (Stop)
			if (!Manager.CoinMagnetON)
				Stop = false;

		
		if (!Background || Background && ObstacleBackground) {
			if (Controller.IsLoosing) {
				
				// A losing player meets solid obstacles; otherwise they stay triggers. Coins,
				// effects and power-ups are left as they are.
				if (gameObject.GetComponent<Collider2D> () != null && !Coin && !Effect && !PowerUP) {
					gameObject.GetComponent<Collider2D> ().isTrigger = false;
					gameObject.GetComponent<Rigidbody2D> ().isKinematic = true;
				}
			
			} else if (gameObject.GetComponent<Collider2D> () && !Coin && !Effect && !PowerUP) {
				
				gameObject.GetComponent<Collider2D>().isTrigger = true;
				gameObject.GetComponent<Rigidbody2D> ().isKinematic = true;
			
			}

			
			if (!Rocket) {
				
				Speed = Manager.LastSpeed;

			} else if (Rocket) {
				
				// Rockets move at twice the level speed, and their warning object is destroyed
				// once the rocket is within 10 units of it.
				Speed = Manager.LastSpeed * 2;
				
				if (RocketAlert != null)
					if (Vector3.Distance (MyTransform.position, RocketAlert.transform.position) < 10) {
						Destroy (RocketAlert.gameObject);
					}

			}
			
		}


		// Once more than 40 units behind the player, a background jumps ObjSpace beyond the pool
		// object at PoolObjID, which then advances cyclically (with PoolSize 3, index 2 wraps to
		// 0); other objects are disabled.
		if (MyTransform.position.x + 40 < Manager.Player.transform.position.x || MyTransform.position.y + 40 < Manager.Player.transform.position.y) {
			
			if (transform.position.x <= -1)
				if (Background) {
					gameObject.transform.position = new Vector3 (BG.Background [BGID].Pool [BG.Background [BGID].PoolObjID].transform.position.x + BG.Background [BGID].ObjSpace, gameObject.transform.position.y, gameObject.transform.position.z);
					if (BG.Background [BGID].PoolObjID + 1 == BG.Background [BGID].PoolSize) {
						BG.Background [BGID].PoolObjID = 0;
					} else {
						BG.Background [BGID].PoolObjID += 1;
					}
				} else {
					gameObject.SetActive (false);
				}
			
		}
		
		if (!Controller.IsPaused && !Controller.IsLoosing && !Controller.GoingDown && Controller.IsRunning && !Stop) {
			// Speed 10 at a deltaTime of 0.02 moves the object 0.2 units left.
			MyTransform.position = new Vector3 (MyTransform.position.x - Time.deltaTime * Speed, MyTransform.position.y, MyTransform.position.z);
		}
	}
}
