using System;
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void StartShowsTheSavedBestLevelAndCoinsAndKeepsTheMusicOff()
	{
		string screen = Game.Start(("HighScore", 42), ("Level", 3), ("Coins", 99), ("MusicON", 1)).Screen();

		Assert.Contains("Menus: HomeMenu, SoundButton, MusicButton\n", screen);
		Assert.Contains("ScoreInfo: Best: 42 (3)\n", screen);
		Assert.Contains("CoinsInfo: 99\n", screen);
		Assert.Contains("Music: off", screen);
	}

	[Fact]
	public void CharactersAreBrowsedBoughtWhenAffordableAndEquippedWithTheirBackgroundAndWaves()
	{
		Host host = Game.Start(("Coins", 999));
		Assert.Contains("BuyCharacterButtonText: Equipped", host.Do("OpenCharactersMenu"));
		Assert.Contains("Sounds: Error", host.Do("CharactersNavigateLeft"));
		Assert.Contains("BuyCharacterButtonText: 1000", host.Do("CharactersNavigateRight"));
		Assert.Contains("Sounds: Error", host.Do("PurchaseCharacter"));

		PlayerPrefs.SetInt("Coins", 1500);
		string screen = host.Do("PurchaseCharacter");
		Assert.Contains("BuyCharacterButtonText: Equipped", screen);
		Assert.Contains("CoinsInfo: 500\n", screen);
		LevelManager level = Game.Find<LevelManager>();
		BackgroundManager backgrounds = Game.Find<BackgroundManager>();
		Assert.Equal("Hurdles(Clone)", level.WavePool[0].Obj[0].name);
		Assert.All(backgrounds.Background[1].Pool, bg => Assert.True(bg.activeSelf));
		Assert.All(backgrounds.Background[0].Pool, bg => Assert.False(bg.activeSelf));

		host.Do("CharactersNavigateLeft");
		Assert.Contains("BuyCharacterButtonText: Equipped", host.Do("PurchaseCharacter"));
		Assert.Equal("Stars(Clone)", level.WavePool[0].Obj[0].name);
		Assert.All(backgrounds.Background[0].Pool, bg => Assert.True(bg.activeSelf));
	}

	[Fact]
	public void UpgradesCostMoreEachLevelUntilFullAndSingleUseOnesAreBought()
	{
		Host host = Game.Start(("Coins", 50));
		Assert.Contains("SpeedUpgradeButtonText: 100\n", host.Do("OpenUpgradesMenu"));
		Assert.Contains("Sounds: Error", host.Do("UpgradePowerUP 0"));

		PlayerPrefs.SetInt("Coins", 700);
		Assert.Contains("SpeedUpgradeButtonText: 200\n", host.Do("UpgradePowerUP 0"));
		Assert.Contains("SpeedUpgradeButtonText: 300\n", host.Do("UpgradePowerUP 0"));
		string screen = host.Do("UpgradePowerUP 0");
		Assert.Contains("SpeedUpgradeButtonText: Full!", screen);
		Assert.Contains("Speed(upgrade: 4/4): fly ahead, nothing can hurt you (7 seconds)", screen);
		Assert.Contains("CoinsInfo: 100\n", screen);
		Assert.Contains("CoinsInfo: 100\n", host.Do("UpgradePowerUP 0"));

		screen = host.Do("UpgradePowerUP 6");
		Assert.Contains("HeadStart(single use: 1)", screen);
		Assert.Contains("CoinsInfo: 0\n", screen);
	}

	[Fact]
	public void SkippedGoalsLevelUpWithARewardAndTheLastMissionStartsTheNextStage()
	{
		Host host = Game.Start(("Coins", 10000));
		Assert.Contains("MissionDescription1: Collect 3 stars in one game.", host.Do("OpenGoalsMenu"));
		Assert.Contains("MissionButtonText1: Done", host.Do("UnlockMission 0"));
		Assert.Contains("Sounds: Error", host.Do("UnlockMission 0"));
		host.Do("UnlockMission 1");
		string screen = host.Do("UnlockMission 2");
		Assert.Contains("LevelInfo: Level: 2", screen);
		Assert.Contains("MissionDescription1: Collect a total of 20 stars: 0/20", screen);
		Assert.Contains("CoinsInfo: 9250\n", screen);

		for (int i = 0; i < 9; i++)
			host.Do("UnlockMission " + i % 3);
		Assert.Equal(2, PlayerPrefs.GetInt("MissionStage", 1));
		screen = host.Do("OpenGoalsMenu");
		Assert.Contains("LevelInfo: Level: 5", screen);
		Assert.Contains("MissionDescription1: Collect 6 stars in one game.", screen);
		Assert.Contains("CoinsInfo: 7000\n", screen);

		for (int i = 0; i < 11; i++)
			host.Do("UnlockMission " + i % 3);
		Assert.Contains("MissionDescription1: Collect 9 stars in one game.", host.Do("UnlockMission 2"));
		Assert.Equal(3, PlayerPrefs.GetInt("MissionStage", 1));
	}

	[Fact]
	public void DailyChallengeShowsItsDayAndRollsOverByTheSavedDates()
	{
		DateTime today = DateTime.Now, yesterday = today.AddDays(-1), before = today.AddDays(-2);
		string screen = Challenge(today, today, 1, 3, 3, 2).Do("OpenDailyChallengeMenu");
		Assert.Contains("ChallengeStatusText: Day 3: 2/3 - Collect daily items!", screen);
		Assert.Contains("ChallengeTimerText: Challenge ends in: ", screen);

		screen = Challenge(today, today, 0, 3, 3, 3).Do("OpenDailyChallengeMenu");
		Assert.Contains("ChallengeStatusText: Day 3: 3/3 - All daily items found!", screen);
		Assert.Contains("ChallengeTimerText: Come back in: ", screen);

		Challenge(yesterday, yesterday, 1, 3, 3, 2);
		Assert.Equal((1, 1, 0, 1), Saved());
		Challenge(yesterday, today, 0, 3, 5, 3);
		Assert.Equal((4, 1, 0, 1), Saved());
		Challenge(yesterday, today, 0, 3, 2, 3);
		Assert.Equal((4, 3, 0, 1), Saved());
		Challenge(before, yesterday, 0, 3, 3, 3);
		Assert.Equal((1, 1, 0, 1), Saved());
	}

	// Starts with the challenge last seen on `date`, the next one due on `next`.
	static Host Challenge(DateTime date, DateTime next, int on, int day, int rewardDay, int items)
	{
		return Game.Start(("ChallengeDateDay", date.Day), ("ChallengeDateMonth", date.Month), ("ChallengeDateYear", date.Year),
			("ChallengeNextDateDay", next.Day), ("ChallengeNextDateMonth", next.Month), ("ChallengeNextDateYear", next.Year),
			("ChallengeON", on), ("ChallengeDay", day), ("ChallengeRewardDay", rewardDay), ("ChallengeItems", items));
	}

	static (int, int, int, int) Saved()
	{
		return (PlayerPrefs.GetInt("ChallengeDay"), PlayerPrefs.GetInt("ChallengeRewardDay"), PlayerPrefs.GetInt("ChallengeItems"), PlayerPrefs.GetInt("ChallengeON"));
	}

	[Fact]
	public void AdsAreAskedForAtPauseAndBackToTheMainMenu()
	{
		Host host = Game.Start();
		host.Do("Play");
		string screen = host.Do("Pause");
		Assert.Contains("PauseMenu", screen);
		Assert.Contains("Ads asked for: 1", screen);
		screen = host.Do("BackToMainMenu");
		Assert.Contains("Menus: HomeMenu, SoundButton, MusicButton\n", screen);
		Assert.Contains("Ads asked for: 1", screen);
	}

	[Fact]
	public void SoundAndMusicTogglesSilenceTheGameAndAreKeptAfterARestart()
	{
		Host host = Game.Start();
		host.Do("ToggleSoundEffects");
		Assert.DoesNotContain("Sounds", host.Do("OpenGoalsMenu"));
		Assert.Contains("Music: off", host.Do("ToggleMusic"));
		string screen = host.Do("RestartGame");
		Assert.DoesNotContain("Sounds", screen);
		Assert.Contains("Music: off", screen);
		Assert.Equal((1, 1), (PlayerPrefs.GetInt("SoundON"), PlayerPrefs.GetInt("MusicON")));
		host.Do("ToggleSoundEffects");
		Assert.Contains("Sounds: Click", host.Do("Pause"));
	}

	[Fact]
	public void EquippingACharacterWithoutItsOwnSoundsBringsBackTheMainDeathAndReviveSounds()
	{
		Host host = Game.Start(("PlayerUnlocked1", 1));
		host.Do("OpenCharactersMenu");
		host.Do("CharactersNavigateRight");
		host.Do("PurchaseCharacter");
		AudioManager audio = Game.Find<AudioManager>();
		Assert.Equal(("RunnerDeath", "RunnerRevive"), (audio.DeathSound.name, audio.ReviveSound.name));
		host.Do("CharactersNavigateLeft");
		host.Do("PurchaseCharacter");
		Assert.Equal(("Death", "Revive"), (audio.DeathSound.name, audio.ReviveSound.name));
	}
}
