using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class RunTests
{
	[Fact]
	public void ARunCountsDownThenScrollsRecyclesWavesLoopsBackgroundsAndSpeedsUp()
	{
		Host host = Game.Start();
		Assert.Contains("CountDown", host.Do("Play"));
		Assert.Contains("CountDownText: 3\n", host.Do("wait 1"));
		Assert.Contains("CountDownText: Go!!", host.Do("wait 2.7"));
		Assert.Contains("Menus: PauseButton\n", host.Do("wait 0.4"));
		LevelManager level = Game.Find<LevelManager>();
		PlayerMovement player = Game.Find<PlayerMovement>();
		player.MinY = 1;
		player.MaxY = 2;
		GameObject[] backgrounds = Game.Find<BackgroundManager>().Background[0].Pool;

		var passed = new HashSet<GameObject>();
		bool recycled = false;
		for (int i = 0; i < 40; i++)
		{
			host.Do("wait 0.5");
			foreach (GameObject wave in level.WavePool.SelectMany(pool => pool.Obj))
				if (wave.GetComponent<WaveSettings>().AreAllChildrenObjsInActive())
					passed.Add(wave);
				else
					recycled |= passed.Contains(wave);
		}
		Assert.True(recycled);
		Assert.True(level.WavePool.Sum(pool => pool.Obj.Length) > level.Wave.Length);
		Assert.All(backgrounds, bg => Assert.True(bg.transform.position.x > player.transform.position.x - 41));
		Assert.Equal(14, level.Speed.CurrentValue);
		Assert.InRange(player.Score, 200, 260);
		Assert.Contains("ScoreInfo: " + player.Score + "\n", host.Screen());
	}

	[Fact]
	public void TheRunnerJumpsOnATouchOnTheGroundAndFallsBack()
	{
		Host host = Game.Running(("PlayerUnlocked1", 1), ("PlayerID", 1));
		PlayerMovement player = Game.Find<PlayerMovement>();
		Assert.Equal(PlayerMovement.GameControls.RunAndJump, player.GameControl);
		host.Do("hold");
		host.Do("wait 0.5");
		Assert.InRange(player.transform.position.y, player.MinY + 2, player.MaxY);
		host.Do("release");
		host.Do("wait 2");
		Assert.Equal(player.MinY, player.transform.position.y, 1);
	}

	[Fact]
	public void StarsAddToTheRunAndTheSavedCoinsTwiceUnderDoubleCoins()
	{
		Host host = Game.Running(("Coins", 7));
		Game.Find<LevelManager>().EnablePowerUP(4);
		string screen = host.Do("wait 3.5");
		Assert.Contains("CoinsInfo: 10\n", screen);
		Assert.Contains("Sounds: Coin x5", screen);
		Assert.Equal((17, 10), (PlayerPrefs.GetInt("Coins"), PlayerPrefs.GetInt("MissionTotalCoins")));
	}

	[Fact]
	public void TheCoinMagnetPullsStarsInFromOutOfReach()
	{
		Host host = Game.Running();
		PlayerMovement player = Game.Find<PlayerMovement>();
		player.MagnetRange = 10;
		host.Do("hold");
		Game.Find<LevelManager>().EnablePowerUP(3);
		Assert.Contains("CoinsInfo: 5\n", host.Do("wait 3.5"));
		Assert.Equal(4, player.transform.position.y);
	}

	[Fact]
	public void ASpawnedPowerUPIsPickedUpAndOnExpiryLeavesThreeSecondsOfProtection()
	{
		Host host = Game.Running();
		LevelManager level = Game.Find<LevelManager>();
		PlayerMovement player = Game.Find<PlayerMovement>();
		level.CreatePowerUP = true;
		level.PowerUPID = 0;
		Assert.Contains("PowerUP", Game.Until(host, () => level.SpeedON));
		Assert.True(player.HeadStartFlame.activeSelf);
		Assert.Equal((1, 1, 1), (PlayerPrefs.GetInt("MissionTotalPowerUPs"), PlayerPrefs.GetInt("TotalPowerUPs"), PlayerPrefs.GetInt("MissionUseSpeed")));

		host.Do("wait 4.2");
		Assert.False(level.SpeedON);
		Assert.False(player.HeadStartFlame.activeSelf);
		Assert.InRange(player.Protection, 2, 3);
		Assert.False(player.GoingDown);
	}

	[Fact]
	public void BoughtAndSpawnablePowerUPsSpawnOnlyWhileOwned()
	{
		Game.Running(("TripleCoinsAmount", 1));
		LevelManager level = Game.Find<LevelManager>();
		level.PowerUPChance = 1;
		var spawned = new List<int>();
		for (int i = 0; i < 30; i++)
		{
			level.PowerUPTimer = -1;
			level.CreatePowerUP = false;
			level.PowerUPID = -1;
			Engine.Step();
			spawned.Add(level.PowerUPID);
		}
		Assert.Equal(1, spawned.Count(id => id == 5));
		Assert.Contains(-1, spawned);
		Assert.All(spawned, id => Assert.Contains(id, new[] { -1, 0, 5 }));
		Assert.Equal(0, PlayerPrefs.GetInt("TripleCoinsAmount"));
	}

	[Fact]
	public void ASingleUsePowerUPIsOfferedAtTheStartAndUsingItStartsIt()
	{
		Host host = Game.Start(("HeadStartAmount", 1));
		Assert.Contains("ConsPowerUPButton", host.Do("Play"));
		string screen = host.Do("UseConsPowerUP 0");
		Assert.DoesNotContain("ConsPowerUPButton", screen);
		Assert.Contains("PowerUP", screen);
		Assert.True(Game.Find<LevelManager>().SpeedON);
		Assert.Equal((0, 1), (PlayerPrefs.GetInt("HeadStartAmount"), PlayerPrefs.GetInt("MissionUseHeadStart")));
	}

	[Fact]
	public void ARocketIsFiredWithAnAlertAndKills()
	{
		Host host = Game.Running();
		LevelManager level = Game.Find<LevelManager>();
		PlayerMovement player = Game.Find<PlayerMovement>();
		player.MinY = 1;
		player.MaxY = 2;
		level.RocketChance = 1;
		level.RocketTimer = 0.05f;
		string screens = Game.Until(host, () => player.IsLoosing);
		Assert.Contains("Alert", screens);
		Assert.Contains("Death", screens);
		Assert.Contains("Menus: LoosingMenu\n", screens);
	}

	[Fact]
	public void AHitEndsInTheLoosingMenuReviveCostsDoubleEachTimeAndSkippingSavesTheBest()
	{
		Host host = Game.Running(("Coins", 1000), ("HighScore", 20));
		PlayerMovement player = Game.Find<PlayerMovement>();
		string screens = Game.Until(host, () => player.IsLoosing);
		Assert.Contains("Death", screens);
		Assert.Contains("ReviveInfo: 100\n", screens);
		Assert.False(player.GetComponent<SpriteRenderer>().enabled);
		Assert.Single(Object.FindObjectsOfType<DeathObj>());

		host.Do("Revive");
		Assert.DoesNotContain(Object.FindObjectsOfType<LevelObj>(), obj => obj.Obstacle);
		Assert.Contains("Revive", host.Do("wait 1.1"));
		Assert.True(player.IsRunning);
		Assert.Equal(905, PlayerPrefs.GetInt("Coins"));

		screens = Game.Until(host, () => player.IsLoosing);
		Assert.Contains("ReviveInfo: 200\n", screens);
		screens = Game.Until(host, () => player.Lost);
		Assert.Contains("Menus: EndGameMenu, SoundButton, MusicButton\n", screens);
		Assert.Contains("EndGameInfo: " + player.Score + " / Jellys: " + player.Coins + "\n", screens);
		Assert.Equal(player.Score, PlayerPrefs.GetInt("HighScore"));
	}

	[Fact]
	public void APausedRunStandsStillUntilResumed()
	{
		Host host = Game.Running();
		PlayerMovement player = Game.Find<PlayerMovement>();
		host.Do("wait 1");
		Assert.Contains("Menus: PauseMenu, SoundButton, MusicButton\n", host.Do("Pause"));
		int score = player.Score;
		host.Do("wait 2");
		Assert.Equal(score, player.Score);
		Assert.Contains("Menus: PauseButton\n", host.Do("ResumeGame"));
		host.Do("wait 1");
		Assert.True(player.Score > score);
	}

	[Fact]
	public void RestartStartsTheNextRunAtOnce()
	{
		Host host = Game.Running();
		Game.Until(host, () => Game.Find<PlayerMovement>().Lost);
		string screen = host.Do("RestartGame");
		Assert.Contains("Menus: \n", screen);
		Assert.Contains("CountDown", screen);
		host.Do("wait 4.1");
		Assert.True(Game.Find<PlayerMovement>().IsRunning);
		Assert.Equal(2, PlayerPrefs.GetInt("MissionPlayGames"));
	}

	[Fact]
	public void AGoalMetInARunIsNotifiedAndTheLastOneLevelsUp()
	{
		Host host = Game.Running(("Mission2Goal0", 1), ("Mission3Goal0", 1), ("Coins", 1));
		PlayerMovement player = Game.Find<PlayerMovement>();
		string screens = Game.Until(host, () => player.Coins == 3);
		screens += host.Do("wait 0.1");
		Assert.Contains("MissionNotificationText: Goal completed: Collect 3 stars in one game.\n", screens);
		Assert.Contains("Goal", screens);
		Assert.Equal((1, 2, 751 + player.Coins), (PlayerPrefs.GetInt("Mission1Goal0"), PlayerPrefs.GetInt("Level"), PlayerPrefs.GetInt("Coins")));
		Assert.Equal(1, Game.Find<MissionsManager>().MissionID);

		host.Do("wait 3.5");
		Assert.DoesNotContain("MissionNotification", host.Screen());
		Assert.Contains("Level up: 2 - Reward: 750 coins.", Game.Until(host, () => player.Lost));
	}

	[Fact]
	public void TheThirdDailyItemPaysTheRewardOfTheStreakDay()
	{
		Host host = Game.Running(("ChallengeItems", 2), ("ChallengeRewardDay", 3));
		PlayerMovement player = Game.Find<PlayerMovement>();
		Game.Find<LevelManager>().ItemScore = 0;
		Game.Until(host, () => player.ChallengeFinished);
		DateTime tomorrow = DateTime.Now.AddDays(1);
		Assert.Equal((3, 0, tomorrow.Day, tomorrow.Month, tomorrow.Year), (PlayerPrefs.GetInt("ChallengeItems"), PlayerPrefs.GetInt("ChallengeON"), PlayerPrefs.GetInt("ChallengeNextDateDay"), PlayerPrefs.GetInt("ChallengeNextDateMonth"), PlayerPrefs.GetInt("ChallengeNextDateYear")));
		Assert.Equal(300 + player.Coins, PlayerPrefs.GetInt("Coins"));
		Assert.Contains("Challenge completed: Day 1 - Reward: 300 coins.", Game.Until(host, () => player.Lost));
	}

	[Fact]
	public void ShieldsAndProtectionKeepHitsHarmlessUntilTheyEnd()
	{
		Host host = Game.Running();
		LevelManager level = Game.Find<LevelManager>();
		PlayerMovement player = Game.Find<PlayerMovement>();
		player.MinY = 1;
		player.MaxY = 2;
		host.Do("wait 0.1");
		void Hit(bool harmless)
		{
			Assert.False(player.IsLoosing);
			Object.Instantiate(level.Rocket, player.transform.position, Quaternion.identity);
			host.Do("wait 0.1");
			Assert.Equal(harmless, !player.IsLoosing);
		}

		level.EnablePowerUP(1);
		Assert.True(player.Bubble.activeSelf);
		Hit(true);
		Assert.False(level.OneHitProtectionON);
		Assert.False(player.Bubble.activeSelf);
		Assert.InRange(player.Protection, 2.5f, 3);
		Hit(true);
		host.Do("wait 3");
		Assert.True(player.GetComponent<SpriteRenderer>().enabled);

		level.EnablePowerUP(2);
		Hit(true);
		Hit(true);
		host.Do("wait 7.5");
		level.EnablePowerUP(0);
		Hit(true);
		host.Do("wait 7.5");
		Hit(false);
	}

	[Fact]
	public void AStarEndsTheScoreWithoutStars()
	{
		Host host = Game.Running();
		PlayerMovement player = Game.Find<PlayerMovement>();
		host.Do("wait 1");
		Assert.Equal(player.Score, PlayerPrefs.GetInt("MissionBlankScore"));
		Game.Until(host, () => player.Coins == 5);
		int blank = PlayerPrefs.GetInt("MissionBlankScore");
		host.Do("wait 0.5");
		Assert.InRange(blank, 0, 3);
		Assert.InRange(PlayerPrefs.GetInt("MissionBlankScore"), blank + 4, blank + 6);
	}

	[Fact]
	public void TheNeededPowerUPIsTheOneAnOpenGoalOfTheMissionAsksFor()
	{
		Game.Running(("MissionUnlocked0", 1));
		Assert.Equal(3, PlayerPrefs.GetInt("NeededPowerUP"));
		Game.Running(("MissionUnlocked0", 1), ("Mission3Goal1", 1));
		Assert.Equal(-1, PlayerPrefs.GetInt("NeededPowerUP"));
	}
}
