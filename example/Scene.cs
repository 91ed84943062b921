// The game's scene, built in code as the Unity editor would hold it: the fewest objects and inspector values
// that let every job run. Sprites and clips are blank named placeholders.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build lays out the whole scene each time the engine loads it. Canvas is static so that Menu can
/// parent to it and the host can list its children.
/// </summary>
public static class Scene
{
	public static Transform Canvas;

	public static void Build()
	{
		// The tag lets Camera.main find this camera.
		GameObject camera = New("Main Camera", null, 0, 0);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();

		// Must be set before any Menu, Label or Press call that is parented to the canvas.
		Canvas = New("Canvas", null, 0, 0).transform;
		// Not under the canvas, so the host's menu list leaves it out.
		UIManager ui = New("UIManager", null, 0, 0).AddComponent<UIManager>();
		// Only HomeMenu starts active; every other menu is switched on later by the UI code.
		ui.HomeMenu = Menu("HomeMenu", true);
		ui.EndGameMenu = Menu("EndGameMenu", false);
		ui.EndGameInfo = Label("EndGameInfo", ui.EndGameMenu.transform);
		ui.PauseMenu = Menu("PauseMenu", false);
		ui.CharactersMenu = Menu("CharactersMenu", false);
		ui.CharacterDescription = Label("CharacterDescription", ui.CharactersMenu.transform);
		ui.CharacterImage = Picture("CharacterImage", ui.CharactersMenu.transform);
		ui.BuyCharacterButtonText = Label("BuyCharacterButtonText", Press("BuyCharacterButton", ui.CharactersMenu.transform).transform);
		ui.UpgradesMenu = Menu("UpgradesMenu", false);
		// One consumable power-up slot, hidden at start.
		Button cons = Press("ConsPowerUPButton", Canvas);
		cons.gameObject.SetActive(false);
		ui.ConsPowerUPsUI = new[] { new UIManager.ConsPowerUPsVars { ConsPowerUPButton = cons, ConsPowerUPImage = Picture("ConsPowerUPImage", cons.transform) } };
		ui.GoalsMenu = Menu("GoalsMenu", false);
		ui.LevelInfo = Label("LevelInfo", ui.GoalsMenu.transform);
		// Three slots, to match the three goals per mission that PlayerMovement checks, named
		// MissionButton1 to 3.
		ui.MissionUI = new UIManager.MissionUIVars[3];
		for (int i = 0; i < 3; i++)
		{
			Button button = Press("MissionButton" + (i + 1), ui.GoalsMenu.transform);
			ui.MissionUI[i] = new UIManager.MissionUIVars { MissionButton = button, MissionButtonText = Label("MissionButtonText" + (i + 1), button.transform), MissionDescription = Label("MissionDescription" + (i + 1), ui.GoalsMenu.transform) };
		}
		ui.MissionNotification = Menu("MissionNotification", false);
		ui.MissionNotificationText = Label("MissionNotificationText", ui.MissionNotification.transform);
		ui.ChallengeMenu = Menu("ChallengeMenu", false);
		ui.ChallengeStatusText = Label("ChallengeStatusText", ui.ChallengeMenu.transform);
		ui.ChallengeTimerText = Label("ChallengeTimerText", ui.ChallengeMenu.transform);
		ui.ChallengeItem1UI = Picture("ChallengeItem1UI", ui.ChallengeMenu.transform);
		ui.ChallengeItem2UI = Picture("ChallengeItem2UI", ui.ChallengeMenu.transform);
		ui.ChallengeItem3UI = Picture("ChallengeItem3UI", ui.ChallengeMenu.transform);
		// Direct Text children of the canvas. The host prints them as texts, not as menus.
		ui.ScoreInfo = Label("ScoreInfo", Canvas);
		ui.CoinsInfo = Label("CoinsInfo", Canvas);
		ui.BackButton = Press("BackButton", Canvas);
		ui.PauseButton = Press("PauseButton", Canvas);
		// Hidden at start, like CountDownText below. PlayerMovement hides the countdown again when
		// it ends.
		ui.PauseButton.gameObject.SetActive(false);
		ui.LoosingMenu = Menu("LoosingMenu", false);
		ui.ReviveInfo = Label("ReviveInfo", ui.LoosingMenu.transform);
		ui.SoundImage = Picture("SoundImage", Press("SoundButton", Canvas).transform);
		ui.MusicImage = Picture("MusicImage", Press("MusicButton", Canvas).transform);
		ui.SoundON = new Sprite("SoundON");
		ui.SoundOFF = new Sprite("SoundOFF");
		ui.MusicON = new Sprite("MusicON");
		ui.MusicOFF = new Sprite("MusicOFF");
		ui.CountDownText = Label("CountDownText", Canvas);
		ui.CountDownText.gameObject.SetActive(false);
		// An inactive holder for the two message labels created further down.
		GameObject messages = Menu("Messages", false);

		AudioManager audio = New("AudioManager", null, 0, 0).AddComponent<AudioManager>();
		// The only AudioSource in the scene. PlaySound reaches it through the AudioManager object,
		// and the host finds it for the music line.
		audio.gameObject.AddComponent<AudioSource>();
		audio.Music = new AudioClip("Music");
		audio.ClickSound = new AudioClip("Click");
		audio.ErrorSound = new AudioClip("Error");
		audio.CountDownSound = new AudioClip("CountDown");
		audio.HighScoreSound = new AudioClip("HighScore");
		audio.ObstacleSound = new AudioClip("Obstacle");
		audio.CoinSound = new AudioClip("Coin");
		audio.PowerUPSound = new AudioClip("PowerUP");
		audio.AlertSound = new AudioClip("Alert");
		audio.GoalSound = new AudioClip("Goal");
		audio.DeathSound = new AudioClip("Death");
		audio.UpgradeSound = new AudioClip("Upgrade");
		audio.ReviveSound = new AudioClip("Revive");

		MissionsManager missions = New("MissionsManager", null, 0, 0).AddComponent<MissionsManager>();
		// Four missions of three goals, each goal with one target. For example, the second
		// mission's last goal is met once a Magnet has been picked up once, because PlayerMovement
		// counts the key MissionUseMagnet.
		missions.Missions = new[] {
			Mission(new MissionsManager.GoalsVars { OneCoins = 3 }, new MissionsManager.GoalsVars { OneDistance = 100 }, new MissionsManager.GoalsVars { PlayGames = 2 }),
			Mission(new MissionsManager.GoalsVars { TotalCoins = 20 }, new MissionsManager.GoalsVars { TotalDistance = 500 }, new MissionsManager.GoalsVars { UsePowerUP = 1, PowerUPName = "Magnet" }),
			Mission(new MissionsManager.GoalsVars { OnePowerUPs = 2 }, new MissionsManager.GoalsVars { TotalPowerUPs = 4 }, new MissionsManager.GoalsVars { BlankScore = 150 }),
			Mission(new MissionsManager.GoalsVars { BeatScore = 1 }, new MissionsManager.GoalsVars { OneDistance = 300 }, new MissionsManager.GoalsVars { TotalCoins = 50 }),
		};

		LevelManager level = New("LevelManager", null, 0, 0).AddComponent<LevelManager>();
		level.ItemMinScore = 150;
		level.ItemMaxScore = 300;
		level.Speed = new LevelManager.SpeedVars { Changeable = true, Default = 10, Max = 20, ChangeValue = 2, ChangeEvery = 10 };
		level.RocketReload = 8;
		level.RocketChance = 2;
		level.PowerUPReload = 6;
		level.PowerUPChance = 6;
		// Coordinates are flat x, y pairs relative to the wave root. Stars puts five stars at x 1,
		// 3, 5, 7 and 9 and its power-up spawn at (11, 0). Wall adds one obstacle at (2, 0.5).
		level.Wave = new[] {
			Wave("Stars", new float[] { 1, 0, 3, 0, 5, 0, 7, 0, 9, 0 }, new float[0], 11, 0),
			Wave("Wall", new float[] { 1, 4, 2, 4, 3, 4 }, new float[] { 2, 0.5f }, 5, 4),
			Wave("Gap", new float[] { 1, 4, 2, 4, 3, 4 }, new float[] { 2, 0.5f, 2, 7.5f }, 5, 4),
		};
		// With body set, Pickup makes this a daily item with a kinematic body, not a power-up.
		level.DailyItem = Pickup("DailyItem", true);
		// A bodied trigger, widened to 2 by 1.
		level.Rocket = Engine.Prefab(Piece("Rocket", null, 0, 0, true));
		level.Rocket.GetComponent<Collider2D>().size = new Vector2(2, 1);
		level.Rocket.AddComponent<LevelObj>().Rocket = true;
		level.RocketAlert = Engine.Prefab(New("RocketAlert", null, 0, 0));
		// A 40 by 1 collider with no sprite, left non-trigger.
		level.UpLimit = Engine.Prefab(New("UpLimit", null, 0, 0));
		level.UpLimit.AddComponent<Collider2D>().size = new Vector2(40, 1);
		// The order sets each power-up's index, and the flag lines below rely on it: 0 Speed, 1
		// Shield, 2 Protection, 3 Magnet, 4 DoubleCoins, 5 TripleCoins, 6 HeadStart.
		level.PowerUP = new[] {
			Power("Speed", "fly ahead, nothing can hurt you", ui.UpgradesMenu.transform, true),
			Power("Shield", "one hit does no harm", ui.UpgradesMenu.transform, true),
			Power("Protection", "nothing can hurt you", ui.UpgradesMenu.transform, true),
			Power("Magnet", "pulls the stars in", ui.UpgradesMenu.transform, true),
			Power("DoubleCoins", "each star counts twice", ui.UpgradesMenu.transform, true),
			Power("TripleCoins", "each star counts three times, for the whole run", ui.UpgradesMenu.transform, false),
			Power("HeadStart", "start the run at full speed", ui.UpgradesMenu.transform, false),
		};
		level.PowerUP[0].Speed = level.PowerUP[6].Speed = true;
		level.PowerUP[0].SpeedMultiplier = level.PowerUP[6].SpeedMultiplier = 2;
		level.PowerUP[1].OneHitProtection = level.PowerUP[1].LastAllGame = true;
		level.PowerUP[2].FullProtection = true;
		level.PowerUP[3].CoinMagnet = true;
		// Both use the DoubleCoins flag. PlayerMovement adds Level.CoinMultiplier per star while
		// that flag is on, so the multipliers below make TripleCoins give 3 where DoubleCoins
		// gives 2.
		level.PowerUP[4].DoubleCoins = level.PowerUP[5].DoubleCoins = true;
		level.PowerUP[4].CoinMultiplier = 2;
		level.PowerUP[5].CoinMultiplier = 3;
		// TripleCoins is bought, not spawned (its spawn argument was false), and lasts the whole
		// game, as Shield does.
		level.PowerUP[5].PurchaseAndSpawnInGame = level.PowerUP[5].LastAllGame = true;
		level.PowerUP[6].ShowOnStartOnly = true;

		BackgroundManager backgrounds = New("BackgroundManager", null, 0, 0).AddComponent<BackgroundManager>();
		// The first backdrop is the main one. The second's object is handed to the Runner
		// character further down.
		backgrounds.Background = new[] { Backdrop("Background", true), Backdrop("RunnerBackground", false) };
		ui.BG = backgrounds;

		// PlayerMovement instantiates this at the player's position on a fatal hit.
		GameObject death = Engine.Prefab(New("DeathEffect", null, 0, 0));
		death.AddComponent<SpriteRenderer>();
		death.AddComponent<Rigidbody2D>();
		death.AddComponent<DeathObj>();
		death.AddComponent<LevelObj>().Effect = true;
		// Both characters share these two labels.
		Text missionMsg = Label("MissionMsg", messages.transform), challengeMsg = Label("ChallengeMsg", messages.transform);
		// Jelly starts unlocked. Runner costs 1000 and brings its own wave, background and four
		// sounds.
		ui.Players = new[] {
			new UIManager.PlayersVars { Obj = Jelly("Jelly", PlayerMovement.GameControls.HoldToFly, death, missionMsg, challengeMsg), Unlocked = true, Description = "Jelly: hold to rise, let go to fall.", Image = new Sprite("Jelly") },
			new UIManager.PlayersVars { Obj = Jelly("Runner", PlayerMovement.GameControls.RunAndJump, death, missionMsg, challengeMsg), Price = 1000, Description = "Runner: tap on the ground to jump.", Image = new Sprite("Runner"),
				Background = backgrounds.Background[1].Obj, Wave = new[] { Wave("Hurdles", new float[] { 1, 0, 4, 3 }, new float[] { 4, 0 }, 7, 0) },
				CoinSound = new AudioClip("RunnerCoin"), PowerUPSound = new AudioClip("RunnerPowerUP"), DeathSound = new AudioClip("RunnerDeath"), ReviveSound = new AudioClip("RunnerRevive") },
		};
	}

	/// <summary>
	/// The parent is set first, so the position given is relative to it, or to the world when the
	/// parent is null.
	/// </summary>
	static GameObject New(string name, Transform parent, float x, float y)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	static GameObject Menu(string name, bool active)
	{
		GameObject menu = New(name, Canvas, 0, 0);
		menu.SetActive(active);
		return menu;
	}

	static Text Label(string name, Transform parent) { return New(name, parent, 0, 0).AddComponent<Text>(); }
	static Image Picture(string name, Transform parent) { return New(name, parent, 0, 0).AddComponent<Image>(); }
	static Button Press(string name, Transform parent) { return New(name, parent, 0, 0).AddComponent<Button>(); }

	/// <summary>
	/// Each call's goals become one mission's Goal array, in order.
	/// </summary>
	static MissionsManager.MissionsVars Mission(params MissionsManager.GoalsVars[] goals)
	{
		return new MissionsManager.MissionsVars { Goal = goals };
	}

	// A sprite with a box collider (a trigger), and a kinematic body where asked.
	static GameObject Piece(string name, Transform parent, float x, float y, bool body)
	{
		GameObject piece = New(name, parent, x, y);
		piece.AddComponent<SpriteRenderer>();
		piece.AddComponent<Collider2D>().isTrigger = true;
		if (body)
			piece.AddComponent<Rigidbody2D>().isKinematic = true;
		return piece;
	}

	// A wave prefab on the ground: stars and obstacles (1x2) at the (x, y) pairs given, and a power-up spawn point.
	static LevelManager.WaveVars Wave(string name, float[] stars, float[] obstacles, float spawnX, float spawnY)
	{
		// The root sits at y -4, the player's MinY, so a child at local y 0 lies on the ground.
		// PosY records the same height.
		GameObject wave = Engine.Prefab(New(name, null, 0, -4));
		wave.AddComponent<WaveSettings>().PosY = -4;
		// Walks the array two numbers at a time: an x, then a y.
		for (int i = 0; i < stars.Length; i += 2)
			Piece("Star", wave.transform, stars[i], stars[i + 1], false).AddComponent<LevelObj>().Coin = true;
		for (int i = 0; i < obstacles.Length; i += 2)
		{
			GameObject obstacle = Piece("Obstacle", wave.transform, obstacles[i], obstacles[i + 1], true);
			// Obstacles are 1 wide and 2 tall. In Gap, the pairs (2, 0.5) and (2, 7.5) end up at
			// world y -3.5 and 3.5, leaving a passage between them.
			obstacle.GetComponent<Collider2D>().size = new Vector2(1, 2);
			obstacle.AddComponent<LevelObj>().Obstacle = true;
		}
		New("PowerUPSpawn", wave.transform, spawnX, spawnY).AddComponent<PowerUPSpawn>();
		return new LevelManager.WaveVars { Name = name, Obj = wave };
	}

	/// <summary>
	/// Each pickup is either a daily item with a kinematic body or a power-up without one.
	/// </summary>
	static GameObject Pickup(string name, bool body)
	{
		GameObject pickup = Engine.Prefab(Piece(name, null, 0, 0, body));
		LevelObj obj = pickup.AddComponent<LevelObj>();
		obj.PowerUP = !body;
		obj.DailyItem = body;
		return pickup;
	}

	/// <summary>
	/// Each power-up costs 100 and gets a button, an image and labels in the given menu.
	/// LastAllGame starts false; Build sets it for Shield and TripleCoins.
	/// </summary>
	static LevelManager.PowerUPVars Power(string name, string description, Transform menu, bool spawn)
	{
		Button button = Press(name + "UpgradeButton", menu);
		return new LevelManager.PowerUPVars {
			Name = name, Description = description, SpawnInGame = spawn, LastAllGame = false, Price = 100, Icon = new Sprite(name), Obj = Pickup(name, false),
			MenuImage = Picture(name + "MenuImage", menu), UpgradeText = Label(name + "UpgradeText", menu), UpgradeButton = button, UpgradeButtonText = Label(name + "UpgradeButtonText", button.transform),
		};
	}

	/// <summary>
	/// Left in the scene rather than made a prefab. It carries a LevelObj marked as background,
	/// with speed 5 and a pool of 3.
	/// </summary>
	static BackgroundManager.BackgroundVars Backdrop(string name, bool main)
	{
		GameObject backdrop = New(name, null, 0, 0);
		backdrop.AddComponent<SpriteRenderer>();
		LevelObj obj = backdrop.AddComponent<LevelObj>();
		obj.Background = true;
		obj.BackgroundSpeed = 5;
		return new BackgroundManager.BackgroundVars { Obj = backdrop, MainBG = main, PoolSize = 3 };
	}

	/// <summary>
	/// A hold-to-fly body is kinematic because Update moves the transform directly. A runner's body
	/// is not, so the velocity set by a jump can move it.
	/// </summary>
	static GameObject Jelly(string name, PlayerMovement.GameControls control, GameObject death, Text missionMsg, Text challengeMsg)
	{
		GameObject jelly = New(name, null, 0, 0);
		jelly.tag = "Player";
		jelly.AddComponent<SpriteRenderer>();
		jelly.AddComponent<Collider2D>();
		jelly.AddComponent<Rigidbody2D>().isKinematic = control == PlayerMovement.GameControls.HoldToFly;
		PlayerMovement player = jelly.AddComponent<PlayerMovement>();
		player.GameControl = control;
		player.MissionMsg = missionMsg;
		player.ChallengeMsg = challengeMsg;
		player.Animate = true;
		// Needed because Animate is on and Update sets animator flags every running frame.
		player.animator = jelly.AddComponent<Animator>();
		player.DeathEffect = death;
		// Both start hidden under the character.
		player.HeadStartFlame = New("HeadStartFlame", jelly.transform, 0, 0);
		player.HeadStartFlame.SetActive(false);
		player.Bubble = New("Bubble", jelly.transform, 0, 0);
		player.Bubble.SetActive(false);
		return jelly;
	}
}
