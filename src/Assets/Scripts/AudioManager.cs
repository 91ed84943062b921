/*
 * Holds the game's sound clips and the sound and music switches. Awake loads both switches from
 * PlayerPrefs and Update writes them back every frame. Music plays through the AudioSource on this
 * same object.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {

	public AudioClip Music, ClickSound, ErrorSound, CountDownSound, HighScoreSound, ObstacleSound, CoinSound, PowerUPSound, AlertSound, GoalSound, DeathSound, UpgradeSound, ReviveSound;
	
	[HideInInspector]
	public AudioClip MainCoinSound, MainPowerUPSound, MainDeathSound, MainReviveSound;
	
	[HideInInspector]
	public bool IsSoundON;
	[HideInInspector]
	public bool IsMusicON;
	
	void Awake()
	{
		MainCoinSound = CoinSound;
		MainPowerUPSound = PowerUPSound;
		MainDeathSound = DeathSound;
		MainReviveSound = ReviveSound;
		
		// A stored 0 means on, and so does a missing key, because GetInt then returns 0; any other
		// value means off.
		if(PlayerPrefs.GetInt("SoundON") == 0)
		{
			IsSoundON = true;
		}
		else
		{
			IsSoundON = false;
		}
		if(PlayerPrefs.GetInt("MusicON") == 0)
		{
			IsMusicON = true;
			PlayMusic();
		}
		else
		{
			IsMusicON = false;
			StopMusic();
		}
	}
	void Update()
	{
		// Values are stored inverted, with 0 for on and 1 for off, so a fresh install reads as on.
		if(IsSoundON == true)
		{
			PlayerPrefs.SetInt("SoundON", 0);
		}
		else
		{
			PlayerPrefs.SetInt("SoundON", 1);
		}
		
		if(IsMusicON == true)
		{
			PlayerPrefs.SetInt("MusicON", 0);
		}
		else
		{
			PlayerPrefs.SetInt("MusicON", 1);
		}
	}
	
	public void PlayMusic()
	{
		GetComponent<AudioSource>().clip = Music;
		GetComponent<AudioSource>().Play();
	}
	public void StopMusic()
	{
		GetComponent<AudioSource>().Stop();
	}
}
