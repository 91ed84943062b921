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
	
	public void PlaySound(AudioClip Sound)
	{
		if(AudioScript.IsSoundON == true){
			AudioScript.gameObject.GetComponent<AudioSource>().PlayOneShot(Sound);
		}
	}
	
	public void DestroyObstacles()
	{
	}
}
