/*
 * Drives every screen and in-run overlay of the game: the home, characters, upgrades, goals,
 * daily-challenge, pause, losing and end-game panels, switching between them by turning panel
 * objects on and off and recording the open screen in MenuID. Progress lives in PlayerPrefs, which
 * this class shares with PlayerMovement, LevelManager, MissionsManager and AudioManager: coins,
 * unlocked and equipped characters, power-up levels and stock, mission counters and the
 * daily-challenge streak. Start must run first, because it creates the interstitial ad, rolls the
 * challenge date, finds the managers and shows the saved character; every other method assumes
 * those references exist. A run begins through Play, or through Start when RestartGame has set the
 * AutoPlay flag and reloaded the scene. It ends through Revive, which resumes it, or SkipRevive,
 * which leads to the end-game panel, with ad attempts on losing, pausing and leaving.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System;
using GoogleMobileAds;
using GoogleMobileAds.Api;


/// <summary>
/// Panels tested with an if before use may be left empty in the inspector; the Text, Image and
/// Button fields used without a test, such as CoinsInfo, ScoreInfo, BackButton, SoundImage and
/// MusicImage, have to be assigned.
/// </summary>
public class UIManager : MonoBehaviour
{

    /// <summary>
    /// Created by RequestInterstitial in Start and replaced by each later request; every ad path
    /// calls IsLoaded on it.
    /// </summary>
    InterstitialAd interstitial;

    /// <summary>
    /// Index of the character being browsed in the characters menu, separate from the saved
    /// "PlayerID" pref that holds the equipped character; OpenCharactersMenu resets it to 0.
    /// </summary>
    [HideInInspector]
    public int PlayerID;
    /// <summary>
    /// Start sets this and its icon from the saved pref, while the toggles, PlaySound and Update
    /// use AudioScript.IsSoundON.
    /// </summary>
    [HideInInspector]
    public bool IsSoundON = true;
    /// <summary>
    /// Set by Start from the saved "MusicON" pref alongside the music icon; ToggleMusic and Update
    /// use AudioScript.IsMusicON.
    /// </summary>
    [HideInInspector]
    public bool IsMusicON = true;

    [HideInInspector]
    public bool ChallengeON;

    public GameObject HomeMenu;
    public GameObject EndGameMenu;
    public Text EndGameInfo;
    public GameObject PauseMenu;
    public GameObject CharactersMenu;
    public Text BuyCharacterButtonText;
    public Text CharacterDescription;
    public Image CharacterImage;
    public GameObject UpgradesMenu;
    /// <summary>
    /// Slot x belongs to the power-up at Level.UnSpawnablePowerUP[x]; LoadConsPowerUPs and
    /// UseConsPowerUP index this array with that same x, so it needs at least as many slots as
    /// UnSpawnablePowerUP has entries.
    /// </summary>
    public ConsPowerUPsVars[] ConsPowerUPsUI;
    /// <summary>
    /// True once LoadConsPowerUPs has shown a consumable button in the current run; Update clears
    /// it and hides the buttons when the run leaves its plain running state, so they are hidden
    /// once rather than every frame.
    /// </summary>
    private bool ShowingConsPowerUPs;
    public GameObject GoalsMenu;
    /// <summary>
    /// RefreshMissions and SetMissionsButtons read entries 0 to 2 and pair each with goal i of the
    /// current mission, so three entries are needed.
    /// </summary>
    public MissionUIVars[] MissionUI;
    public GameObject MissionNotification;
    public Text MissionNotificationText;
    public Text LevelInfo;
    public GameObject ChallengeMenu;
    public Text ChallengeStatusText;
    public Text ChallengeTimerText;
    public Image ChallengeItem1UI;
    public Image ChallengeItem2UI;
    public Image ChallengeItem3UI;
    public Text ScoreInfo;
    public Text CoinsInfo;
    public Button BackButton;
    public Button PauseButton;
    public GameObject LoosingMenu;
    public Text ReviveInfo;
    public Image SoundImage;
    public Sprite SoundON;
    public Sprite SoundOFF;
    public Image MusicImage;
    public Sprite MusicON;
    public Sprite MusicOFF;
    public Text CountDownText;
    /// <summary>
    /// Base revive cost, multiplied by Controller.TimesToRevive, which Revive doubles: with 100 the
    /// first revive costs 100, the second 200, the third 400.
    /// </summary>
    public int RevivePrice = 100;
    /// <summary>
    /// Seconds put into Controller.CountDown when a run starts; Update writes digits only once the
    /// rounded value is 3 or less, so with 4 the text keeps its old content until the countdown
    /// drops below 3.5.
    /// </summary>
    public float CountDownTimer = 4;
    public float LoosingCountDownTimer = 5;
    /// <summary>
    /// Shorter countdown given to the controller after a paid revive before running resumes.
    /// </summary>
    public float ReviveCountDownTimer = 1;

    /// <summary>
    /// Index 0 is handled apart from the rest in LoadPlayers: its background is left alone and its
    /// unlock state is never read from prefs, so it keeps the inspector value.
    /// </summary>
    public PlayersVars[] Players;

    public BackgroundManager BG;

    [HideInInspector]
    public GameObject Player;
    [HideInInspector]
    public int PauseID = 1;
    [HideInInspector]
    public Vector2 ScrollPosition = Vector2.zero;
    [HideInInspector]
    public int MenuID;
    [HideInInspector]
    public int Size;
    [HideInInspector]
    public int ShopID;
    [HideInInspector]
    public int MissionID;
    [HideInInspector]
    public bool MainMenu = true;
    [HideInInspector]
    public Color LastColor;
    [HideInInspector]
    public bool LevelUPMsg;
    [HideInInspector]
    public bool ShowTapMsg;
    [HideInInspector]
    public AudioManager AudioScript;
    [HideInInspector]
    public MissionsManager Manager;
    [HideInInspector]
    public PlayerMovement Controller;
    [HideInInspector]
    public LevelManager Level;

    /// <summary>
    /// Order matters: the challenge date must be rolled and the managers found before LoadPlayers
    /// and the menu refreshes, which read BG, Level, AudioScript and Manager.
    /// </summary>
    void Start()
    {

        // Starts loading an interstitial early so that one may already be loaded when the first
        // loss or pause happens.
        RequestInterstitial();

        PauseID = 0;

        // First launch has no stored date (-1): today is stamped and the challenge opened, and the
        // day counters stay unset, so they read back as day 1 and zero items.
        if (PlayerPrefs.GetInt("ChallengeDateDay", -1) == -1)
        {
            PlayerPrefs.SetInt("ChallengeDateDay", DateTime.Now.Day);
            PlayerPrefs.SetInt("ChallengeDateMonth", DateTime.Now.Month);
            PlayerPrefs.SetInt("ChallengeDateYear", DateTime.Now.Year);
            PlayerPrefs.SetInt("ChallengeON", 1);
        }
        else if (PlayerPrefs.GetInt("ChallengeDateDay", -1) != DateTime.Now.Day || PlayerPrefs.GetInt("ChallengeDateMonth", -1) != DateTime.Now.Month || PlayerPrefs.GetInt("ChallengeDateYear", -1) != DateTime.Now.Year)
        {
            // The stored date differs from today, so today is stamped and the branches below
            // decide whether the streak goes on or starts over.
            PlayerPrefs.SetInt("ChallengeDateDay", DateTime.Now.Day);
            PlayerPrefs.SetInt("ChallengeDateMonth", DateTime.Now.Month);
            PlayerPrefs.SetInt("ChallengeDateYear", DateTime.Now.Year);

            // ChallengeON still 1 means the last challenge was left open when the day changed, so
            // the streak restarts at day 1 with no items.
            if (PlayerPrefs.GetInt("ChallengeON", 1) == 1)
            {
                PlayerPrefs.SetInt("ChallengeDay", 1);
                PlayerPrefs.SetInt("ChallengeRewardDay", 1);
                PlayerPrefs.SetInt("ChallengeItems", 0);
            }
            else if (PlayerPrefs.GetInt("ChallengeON", 1) == 0)
            {
                // ChallengeON 0 means the last challenge was finished; the streak goes on only if
                // today matches the stored next date, which is written outside this class.
                if (PlayerPrefs.GetInt("ChallengeNextDateDay", 0) == DateTime.Now.Day && PlayerPrefs.GetInt("ChallengeNextDateMonth", 0) == DateTime.Now.Month && PlayerPrefs.GetInt("ChallengeNextDateYear", 0) == DateTime.Now.Year)
                {
                    PlayerPrefs.SetInt("ChallengeON", 1);
                    PlayerPrefs.SetInt("ChallengeDay", PlayerPrefs.GetInt("ChallengeDay", 1) + 1);

                    // The reward day cycles 1 to 5: a stored 5 goes back to 1, a stored 3 becomes
                    // 4, while ChallengeDay keeps counting up.
                    if (PlayerPrefs.GetInt("ChallengeRewardDay", 1) == 5)
                    {
                        PlayerPrefs.SetInt("ChallengeRewardDay", 1);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("ChallengeRewardDay", PlayerPrefs.GetInt("ChallengeRewardDay", 1) + 1);
                    }

                    PlayerPrefs.SetInt("ChallengeItems", 0);
                }
                else
                {
                    // A finished challenge but a return on some other day than the next date
                    // breaks the streak, so everything restarts from day 1 and the challenge
                    // reopens.
                    PlayerPrefs.SetInt("ChallengeDay", 1);
                    PlayerPrefs.SetInt("ChallengeRewardDay", 1);
                    PlayerPrefs.SetInt("ChallengeItems", 0);
                    PlayerPrefs.SetInt("ChallengeON", 1);
                }
            }
        }

        // Looked up by type in the scene; later code dereferences these without checks, so each
        // manager must be present.
        AudioScript = FindObjectOfType(typeof(AudioManager)) as AudioManager;
        Manager = FindObjectOfType(typeof(MissionsManager)) as MissionsManager;
        Level = FindObjectOfType(typeof(LevelManager)) as LevelManager;
        BG = FindObjectOfType(typeof(BackgroundManager)) as BackgroundManager;

        // The controller of the saved character, with an unset pref reading as 0; Update fetches
        // it again each frame so it follows a newly equipped character.
        Controller = Players[PlayerPrefs.GetInt("PlayerID")].Obj.GetComponent<PlayerMovement>();
        Size = Screen.height / 6;

        // Hides every character and background pool and then shows only the saved one; it needs
        // BG, Level and AudioScript from the lookups above.
        LoadPlayers();

        MenuID = 1;
        OpenMainMenu();
        // Both button setups add click listeners, so they run once per scene load here.
        SetMissionsButtons();
        SetUpgradeButtons();
        RefreshUpgradesInfo();
        RefreshCharacterInfo();


        // RestartGame sets AutoPlay and reloads the scene; this branch then repeats Play's steps,
        // plus a mission refresh, so the new scene starts a run at once.
        if (PlayerPrefs.GetInt("AutoPlay", 0) == 1)
        {



            // Loads the character into the level before the countdown starts, as Play does.
            Level.LoadCharacter();


            // Resets the per-run button position and display timer of each consumable power-up
            // before the run starts.
            for (int x = 0; x < Level.UnSpawnablePowerUP.Length; x++)
            {
                Level.PowerUP[Level.UnSpawnablePowerUP[x]].ButtonY = Screen.height + Size;
                Level.PowerUP[Level.UnSpawnablePowerUP[x]].ButtonTimer = Level.PowerUP[Level.UnSpawnablePowerUP[x]].ButtonDisplayTime;
            }



            Controller.CountDown = CountDownTimer;
            CountDownText.gameObject.SetActive(true);

            if (AudioScript.CountDownSound)
            {
                PlaySound(AudioScript.CountDownSound);
            }

            MainMenu = false;
            MenuID = 0;

            if (HomeMenu)
            {
                HomeMenu.gameObject.SetActive(false);
            }
            if (EndGameMenu)
            {
                EndGameMenu.gameObject.SetActive(false);
            }
            if (PauseMenu)
            {
                PauseMenu.gameObject.SetActive(false);
            }
            if (CharactersMenu)
            {
                CharactersMenu.gameObject.SetActive(false);
            }
            if (UpgradesMenu)
            {
                UpgradesMenu.gameObject.SetActive(false);
            }
            if (GoalsMenu)
            {
                GoalsMenu.gameObject.SetActive(false);
            }
            if (ChallengeMenu)
            {
                ChallengeMenu.gameObject.SetActive(false);
            }
            if (PauseButton)
            {
                PauseButton.gameObject.SetActive(false);
            }
            CoinsInfo.gameObject.SetActive(false);
            ScoreInfo.gameObject.SetActive(false);
            BackButton.gameObject.SetActive(false);
            SoundImage.transform.parent.gameObject.SetActive(false);
            MusicImage.transform.parent.gameObject.SetActive(false);

            // Cleared before the run begins so that a later reload that does not come from
            // RestartGame opens the home menu.
            PlayerPrefs.SetInt("AutoPlay", 0);

            Controller.enabled = true;

            ShowingConsPowerUPs = false;
            LoadConsPowerUPs();

            RefreshMissions();

            StartGame();
        }

        // The pref is inverted: 0 means sound on and 1 means off, matching what Update writes; a
        // missing key reads as 0, so sound starts on.
        if (PlayerPrefs.GetInt("SoundON") == 0)
        {
            IsSoundON = true;
            SoundImage.sprite = SoundON;
        }
        else
        {
            IsSoundON = false;
            SoundImage.sprite = SoundOFF;
        }

        // Same inverted encoding as SoundON; music is on by default, and when on the music clip is
        // assigned and started from the beginning.
        if (PlayerPrefs.GetInt("MusicON") == 0)
        {
            IsMusicON = true;
            AudioScript.GetComponent<AudioSource>().clip = AudioScript.Music;
            AudioScript.GetComponent<AudioSource>().Play();
            MusicImage.sprite = MusicON;
        }
        else
        {
            IsMusicON = false;
            AudioScript.GetComponent<AudioSource>().Stop();
            MusicImage.sprite = MusicOFF;
        }

    }

    /// <summary>
    /// Runs on every browse step through RefreshCharacterInfo, so the scene behind the menu follows
    /// the saved character and not the browsed one.
    /// </summary>
    void LoadPlayers()
    {
        // Every pool of every background is hidden first; ActivatePlayer then shows only the pools
        // that apply.
        for (int x = 0; x < BG.Background.Length; x++)
        {
            foreach (GameObject thisBG in BG.Background[x].Pool)
            {
                thisBG.SetActive(false);
            }
        }

        // Index 0 sits outside the loop: its object is hidden, but its Background is left as is
        // and its unlock state is not loaded.
        Players[0].Obj.SetActive(false);

        for (int i = 1; i < Players.Length; i++)
        {
            if (Players[i].Background != null)
            {
                Players[i].Background.gameObject.SetActive(false);
            }

            Players[i].Obj.SetActive(false);

            // Only 0 and 1 are matched, so any other stored value leaves Unlocked as it was.
            if (PlayerPrefs.GetInt("PlayerUnlocked" + i, 0) == 0)
            {
                Players[i].Unlocked = false;
            }
            else if (PlayerPrefs.GetInt("PlayerUnlocked" + i, 0) == 1)
            {
                Players[i].Unlocked = true;
            }
        }

        ActivatePlayer();
    }

    /// <summary>
    /// Sets up the world for the saved "PlayerID": background, wave set and the four sounds, each
    /// taken from the character when set and from the main default when not.
    /// </summary>
    void ActivatePlayer()
    {
        Player = Players[PlayerPrefs.GetInt("PlayerID", 0)].Obj;

        if (Players[PlayerPrefs.GetInt("PlayerID", 0)].Background != null)
        {
            // A negative ID from FindBackgroundID matches no branch below, which leaves every
            // background pool hidden.
            int BGID = BG.FindBackgroundID(Players[PlayerPrefs.GetInt("PlayerID", 0)].Background.gameObject);

            if (BGID >= 0)
            {
                foreach (GameObject thisBG in BG.Background[BGID].Pool)
                {
                    thisBG.SetActive(true);
                }
            }
        }
        else
        {
            // A character with no background of its own gets every background marked MainBG, which
            // can be more than one.
            for (int x = 0; x < BG.Background.Length; x++)
            {
                if (BG.Background[x].MainBG)
                {
                    foreach (GameObject thisBG in BG.Background[x].Pool)
                    {
                        thisBG.SetActive(true);
                    }
                }
            }
        }

        // An empty Wave array on the character means the level uses its MainWaves.
        if (Players[PlayerPrefs.GetInt("PlayerID", 0)].Wave.Length > 0)
        {
            Level.Wave = Players[PlayerPrefs.GetInt("PlayerID", 0)].Wave;
        }
        else
        {
            Level.Wave = Level.MainWaves;
        }

        // Builds the wave pool from whichever wave set was just assigned, so it has to come after
        // that assignment.
        Level.LoadWavePool();

        if (Players[PlayerPrefs.GetInt("PlayerID", 0)].CoinSound != null)
        {
            AudioScript.CoinSound = Players[PlayerPrefs.GetInt("PlayerID", 0)].CoinSound;
        }
        else
        {
            AudioScript.CoinSound = AudioScript.MainCoinSound;
        }

        if (Players[PlayerPrefs.GetInt("PlayerID", 0)].PowerUPSound != null)
        {
            AudioScript.PowerUPSound = Players[PlayerPrefs.GetInt("PlayerID", 0)].PowerUPSound;
        }
        else
        {
            AudioScript.PowerUPSound = AudioScript.MainPowerUPSound;
        }

        if (Players[PlayerPrefs.GetInt("PlayerID", 0)].DeathSound != null)
        {
            AudioScript.DeathSound = Players[PlayerPrefs.GetInt("PlayerID", 0)].DeathSound;
        }
        else
        {
            AudioScript.DeathSound = AudioScript.MainDeathSound;
        }

        if (Players[PlayerPrefs.GetInt("PlayerID", 0)].ReviveSound != null)
        {
            AudioScript.ReviveSound = Players[PlayerPrefs.GetInt("PlayerID", 0)].ReviveSound;
        }
        else
        {
            AudioScript.ReviveSound = AudioScript.MainReviveSound;
        }
    }

    /// <summary>
    /// Places the character near the left edge of the screen at y 0: with a width of 1080 the x is
    /// (1080 - 216) / 5 = 172 pixels, by integer division, before conversion to world space; the
    /// character's own z is kept.
    /// </summary>
    void StartGame()
    {
        Vector2 ScreenPosition;
        ScreenPosition = Camera.main.ScreenToWorldPoint(new Vector2((Screen.width - (Screen.width / 5)) / 5, 0));

        Player.gameObject.SetActive(true);
        Player.transform.position = new Vector3(ScreenPosition.x, ScreenPosition.y, Player.transform.position.z);
    }

    /// <summary>
    /// Runs each frame: it copies the audio flags into prefs, fetches the controller again, rolls
    /// the challenge if the date changed while the game was open, then updates the challenge timer,
    /// mission text, countdown text and consumable buttons.
    /// </summary>
    void Update()
    {
        // Written every frame in the same inverted form Start reads: 0 on, 1 off.
        if (AudioScript.IsSoundON)
        {
            PlayerPrefs.SetInt("SoundON", 0);

        }
        else
        {
            PlayerPrefs.SetInt("SoundON", 1);
        }

        if (AudioScript.IsMusicON)
        {
            PlayerPrefs.SetInt("MusicON", 0);
        }
        else
        {
            PlayerPrefs.SetInt("MusicON", 1);
        }

        Controller = Players[PlayerPrefs.GetInt("PlayerID")].Obj.GetComponent<PlayerMovement>();

        // Repeats Start's rollover without its first-launch branch, so a challenge opened before
        // midnight resets while the game stays open; changes to one copy of this logic have to be
        // made to the other.
        if (PlayerPrefs.GetInt("ChallengeDateDay", -1) != DateTime.Now.Day || PlayerPrefs.GetInt("ChallengeDateMonth", -1) != DateTime.Now.Month || PlayerPrefs.GetInt("ChallengeDateYear", -1) != DateTime.Now.Year)
        {
            PlayerPrefs.SetInt("ChallengeDateDay", DateTime.Now.Day);
            PlayerPrefs.SetInt("ChallengeDateMonth", DateTime.Now.Month);
            PlayerPrefs.SetInt("ChallengeDateYear", DateTime.Now.Year);

            if (PlayerPrefs.GetInt("ChallengeON", 1) == 1)
            {
                PlayerPrefs.SetInt("ChallengeDay", 1);
                PlayerPrefs.SetInt("ChallengeRewardDay", 1);
                PlayerPrefs.SetInt("ChallengeItems", 0);
            }
            else if (PlayerPrefs.GetInt("ChallengeON", 1) == 0)
            {
                if (PlayerPrefs.GetInt("ChallengeNextDateDay", 0) == DateTime.Now.Day && PlayerPrefs.GetInt("ChallengeNextDateMonth", 0) == DateTime.Now.Month && PlayerPrefs.GetInt("ChallengeNextDateYear", 0) == DateTime.Now.Year)
                {
                    PlayerPrefs.SetInt("ChallengeON", 1);
                    PlayerPrefs.SetInt("ChallengeDay", PlayerPrefs.GetInt("ChallengeDay", 1) + 1);

                    if (PlayerPrefs.GetInt("ChallengeRewardDay", 1) == 5)
                    {
                        PlayerPrefs.SetInt("ChallengeRewardDay", 1);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("ChallengeRewardDay", PlayerPrefs.GetInt("ChallengeRewardDay", 1) + 1);
                    }

                    PlayerPrefs.SetInt("ChallengeItems", 0);
                }
                else
                {
                    PlayerPrefs.SetInt("ChallengeDay", 1);
                    PlayerPrefs.SetInt("ChallengeRewardDay", 1);
                    PlayerPrefs.SetInt("ChallengeItems", 0);
                    PlayerPrefs.SetInt("ChallengeON", 1);
                }
            }
        }

        if (MenuID == 5)
        {
            // Time left until midnight: at 21:45:30 this gives 2, 14 and 29, shown as "02:14:29"
            // after the padding below.
            int hoursLeft = 23 - System.DateTime.Now.Hour;
            int minutesLeft = 59 - System.DateTime.Now.Minute;
            int secondsLeft = 59 - System.DateTime.Now.Second;

            string hours = hoursLeft.ToString();
            string minutes = minutesLeft.ToString();
            string seconds = secondsLeft.ToString();

            if (hoursLeft < 10)
            {
                hours = "0" + hoursLeft.ToString();
            }
            if (minutesLeft < 10)
            {
                minutes = "0" + minutesLeft.ToString();
            }
            if (secondsLeft < 10)
            {
                seconds = "0" + secondsLeft.ToString();
            }

            // ChallengeON 0 means today's challenge is finished, so the same countdown is worded
            // as a wait for the next one.
            if (PlayerPrefs.GetInt("ChallengeON", 1) == 0)
            {
                ChallengeTimerText.text = "Come back in: " + hours + ":" + minutes + ":" + seconds + " for the next challenge.";
            }
            else if (PlayerPrefs.GetInt("ChallengeON", 1) == 1)
            {
                ChallengeTimerText.text = "Challenge ends in: " + hours + ":" + minutes + ":" + seconds;
            }
        }

        // The mission message is copied only during a live, unpaused run that is not being lost.
        if (Controller.IsRunning && !Controller.IsPaused && !Controller.IsLoosing && !Controller.Lost)
        {
            MissionNotificationText.text = Controller.MissionMsg.text;
        }

        if (Controller.CountDown > 0 && !MainMenu)
        {
            // Mathf.Round rounds halves to even; "Go!!" appears once the countdown falls below
            // 0.5, and values that round above 3 leave the text as it was.
            if (Mathf.Round(Controller.CountDown).ToString() == "0")
            {
                CountDownText.text = "Go!!";
            }
            else if (Mathf.Round(Controller.CountDown) <= 3)
            {
                CountDownText.text = Mathf.Round(Controller.CountDown).ToString();
            }
        }

        if (ShowingConsPowerUPs)
        {
            // Hides the buttons once the character goes down, the game is paused or lost, a menu
            // is back, no consumables exist, or a revive has happened, since Revive doubles
            // TimesToRevive away from 1; they stay hidden until LoadConsPowerUPs runs again.
            if (Controller.GoingDown || Controller.IsPaused || Controller.IsLoosing || Controller.Lost || MainMenu || Level.UnSpawnablePowerUP.Length <= 0 || Controller.TimesToRevive != 1)
            {
                ShowingConsPowerUPs = false;

                HideConsPowerUP();
            }
        }
    }

    /// <summary>
    /// The home screen: other panels go off, and missions, challenge status and score are
    /// refreshed, which may also complete a mission and pay its reward.
    /// </summary>
    public void OpenMainMenu()
    {

        MenuID = 1;
        MainMenu = true;

        if (HomeMenu)
        {
            HomeMenu.gameObject.SetActive(true);
        }
        if (EndGameMenu)
        {
            EndGameMenu.gameObject.SetActive(false);
        }
        if (PauseMenu)
        {
            PauseMenu.gameObject.SetActive(false);
        }
        if (CharactersMenu)
        {
            CharactersMenu.gameObject.SetActive(false);
        }
        if (UpgradesMenu)
        {
            UpgradesMenu.gameObject.SetActive(false);
        }
        if (GoalsMenu)
        {
            GoalsMenu.gameObject.SetActive(false);
        }
        if (ChallengeMenu)
        {
            ChallengeMenu.gameObject.SetActive(false);
        }

        // Refreshing missions first means a level-up earned in the last run is applied before the
        // score line shows the level.
        RefreshMissions();
        RefreshDailyChallengeUI();
        SetMenuScore();

        if (BackButton)
        {
            BackButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// With no run going and no loss pending this returns to the home screen; otherwise it closes
    /// the goals and challenge overlays and reopens the pause panel or the end-game panel
    /// underneath.
    /// </summary>
    public void Back()
    {
        if (!Controller.IsRunning && !Controller.Lost)
        {
            PlaySound(AudioScript.ClickSound);

            OpenMainMenu();
        }
        else
        {
            if (Controller.IsPaused)
            {
                PauseMenu.gameObject.SetActive(true);
            }

            if (GoalsMenu)
            {
                GoalsMenu.gameObject.SetActive(false);
            }
            if (ChallengeMenu)
            {
                ChallengeMenu.gameObject.SetActive(false);
            }

            // After a loss OpenEndGameMenu is called again, which also makes another ad attempt.
            if (Controller.Lost)
            {
                OpenEndGameMenu();
            }

            BackButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the best score with the level in brackets, e.g. "Best: 1200 (3)", and the saved coin
    /// total.
    /// </summary>
    public void SetMenuScore()
    {
        if (ScoreInfo)
        {
            ScoreInfo.gameObject.SetActive(true);
            ScoreInfo.text = "Best: " + PlayerPrefs.GetInt("HighScore", 0) + " (" + PlayerPrefs.GetInt("Level", 1) + ")";
        }

        if (CoinsInfo)
        {
            CoinsInfo.gameObject.SetActive(true);
            CoinsInfo.text = PlayerPrefs.GetInt("Coins", 0).ToString();
        }

    }

    /// <summary>
    /// Only AudioScript's flag and the icon change here; Update saves the new state to prefs on the
    /// next frame.
    /// </summary>
    public void ToggleSoundEffects()
    {
        AudioScript.IsSoundON = !AudioScript.IsSoundON;

        if (!AudioScript.IsSoundON)
        {
            SoundImage.sprite = SoundOFF;
        }
        else
        {
            SoundImage.sprite = SoundON;
        }
    }

    /// <summary>
    /// Turning music back on reassigns the clip and calls Play, so it starts again from the
    /// beginning.
    /// </summary>
    public void ToggleMusic()
    {
        AudioScript.IsMusicON = !AudioScript.IsMusicON;

        if (AudioScript.IsMusicON)
        {
            AudioScript.GetComponent<AudioSource>().clip = AudioScript.Music;
            AudioScript.GetComponent<AudioSource>().Play();
            MusicImage.sprite = MusicON;
        }
        else
        {
            AudioScript.GetComponent<AudioSource>().Stop();
            MusicImage.sprite = MusicOFF;
        }
    }

    /// <summary>
    /// Browsing starts at character 0 each time the menu opens, whichever character is equipped.
    /// </summary>
    public void OpenCharactersMenu()
    {
        MenuID = 2;

        if (HomeMenu)
        {
            HomeMenu.gameObject.SetActive(false);
        }
        if (EndGameMenu)
        {
            EndGameMenu.gameObject.SetActive(false);
        }
        if (PauseMenu)
        {
            PauseMenu.gameObject.SetActive(false);
        }
        if (CharactersMenu)
        {
            CharactersMenu.gameObject.SetActive(true);
        }
        if (UpgradesMenu)
        {
            UpgradesMenu.gameObject.SetActive(false);
        }
        if (GoalsMenu)
        {
            GoalsMenu.gameObject.SetActive(false);
        }
        if (ChallengeMenu)
        {
            ChallengeMenu.gameObject.SetActive(false);
        }


        PlayerID = 0;

        RefreshCharacterInfo();

        if (BackButton)
        {
            BackButton.gameObject.SetActive(true);
        }

        PlaySound(AudioScript.ClickSound);
    }

    /// <summary>
    /// The buy button reads the price for a locked character, "Equipped" for the saved one and
    /// "Equip" for another unlocked one.
    /// </summary>
    public void RefreshCharacterInfo()
    {
        CharacterDescription.text = Players[PlayerID].Description;
        CharacterImage.sprite = Players[PlayerID].Image;

        if (!Players[PlayerID].Unlocked)
        {
            BuyCharacterButtonText.text = Players[PlayerID].Price.ToString();
        }
        else if (PlayerID == PlayerPrefs.GetInt("PlayerID", 0))
        {
            BuyCharacterButtonText.text = "Equipped";
        }
        else
        {
            BuyCharacterButtonText.text = "Equip";
        }

        // Reloads the world objects so the scene shows the saved character once more after each
        // change.
        LoadPlayers();
    }

    /// <summary>
    /// Buying also equips: the unlock and the new "PlayerID" are saved before the coins are taken,
    /// e.g. 500 coins and a price of 300 leave 200; pressing on the character already equipped does
    /// nothing and plays no sound.
    /// </summary>
    public void PurchaseCharacter()
    {
        if (!Players[PlayerID].Unlocked)
        {
            if (PlayerPrefs.GetInt("Coins", 0) >= Players[PlayerID].Price)
            {
                Players[PlayerID].Unlocked = true;
                PlayerPrefs.SetInt("PlayerUnlocked" + PlayerID, 1);
                PlayerPrefs.SetInt("PlayerID", PlayerID);

                PlaySound(AudioScript.UpgradeSound);

                PlayerPrefs.SetInt("Coins", (PlayerPrefs.GetInt("Coins", 0)) - Players[PlayerID].Price);

                SetMenuScore();

                RefreshCharacterInfo();
            }
            else
            {
                // Not enough coins: nothing changes except the error sound.
                PlaySound(AudioScript.ErrorSound);
            }
        }
        else if (PlayerID != PlayerPrefs.GetInt("PlayerID", 0))
        {
            PlayerPrefs.SetInt("PlayerID", PlayerID);

            PlaySound(AudioScript.UpgradeSound);

            RefreshCharacterInfo();
        }
    }

    /// <summary>
    /// Browsing stops at index 0, with the error sound at the edge.
    /// </summary>
    public void CharactersNavigateLeft()
    {
        if (PlayerID > 0)
        {
            PlayerID--;

            PlaySound(AudioScript.ClickSound);

            RefreshCharacterInfo();
        }
        else
        {
            PlaySound(AudioScript.ErrorSound);
        }
    }

    /// <summary>
    /// Browsing stops at the last character, Players.Length - 1, with the error sound past it.
    /// </summary>
    public void CharactersNavigateRight()
    {
        if (PlayerID < Players.Length - 1)
        {
            PlayerID++;

            PlaySound(AudioScript.ClickSound);

            RefreshCharacterInfo();
        }
        else
        {
            PlaySound(AudioScript.ErrorSound);
        }
    }

    /// <summary>
    /// MenuID 3; upgrade labels and prices are rebuilt from prefs each time the panel opens.
    /// </summary>
    public void OpenUpgradesMenu()
    {
        MenuID = 3;

        if (HomeMenu)
        {
            HomeMenu.gameObject.SetActive(false);
        }
        if (EndGameMenu)
        {
            EndGameMenu.gameObject.SetActive(false);
        }
        if (PauseMenu)
        {
            PauseMenu.gameObject.SetActive(false);
        }
        if (CharactersMenu)
        {
            CharactersMenu.gameObject.SetActive(false);
        }
        if (UpgradesMenu)
        {
            UpgradesMenu.gameObject.SetActive(true);
        }
        if (GoalsMenu)
        {
            GoalsMenu.gameObject.SetActive(false);
        }
        if (ChallengeMenu)
        {
            ChallengeMenu.gameObject.SetActive(false);
        }

        RefreshUpgradesInfo();

        if (BackButton)
        {
            BackButton.gameObject.SetActive(true);
        }

        PlaySound(AudioScript.ClickSound);
    }

    /// <summary>
    /// Gives each power-up's upgrade button a listener; ID is copied per pass because a for loop
    /// shares one variable across passes, and without the copy every lambda would see the final
    /// value of i.
    /// </summary>
    public void SetUpgradeButtons()
    {
        for (int i = 0; i < Level.PowerUP.Length; i++)
        {
            int ID = i;

            if (Level.PowerUP[i].UpgradeButton)
            {
                Level.PowerUP[i].UpgradeButton.onClick.AddListener(() => UpgradePowerUP(ID));
            }
        }

        RefreshUpgradesInfo();
    }

    /// <summary>
    /// Two kinds of power-up: ones that spawn in game are upgraded by level and last longer, while
    /// the rest are single-use items bought in stock at a flat price.
    /// </summary>
    public void RefreshUpgradesInfo()
    {
       
        string Length = "( )";
        int Price;

        for (int i = 0; i < Level.PowerUP.Length; i++)
        {
            // The duration suffix is either "(whole run)" or the saved seconds, falling back to
            // DefaultTime before any upgrade.
            if (Level.PowerUP[i].LastAllGame)
            {
                Length = " (whole run)";
            }
            else
            {
                Length = " (" + PlayerPrefs.GetInt(Level.PowerUP[i].Name + "Time", Level.PowerUP[i].DefaultTime) + " seconds)";
            }

            Level.PowerUP[i].MenuImage.sprite = Level.PowerUP[i].Icon;
            Level.PowerUP[i].UpgradeText.text = Level.PowerUP[i].Name + "(upgrade: " + PlayerPrefs.GetInt(Level.PowerUP[i].Name + "Level", 1) + "/" + Level.PowerUP[i].MaxLevel.ToString() + "): " + Level.PowerUP[i].Description + Length;

            if (Level.PowerUP[i].SpawnInGame)
            {
                Level.PowerUP[i].UpgradeText.text = Level.PowerUP[i].Name + "(upgrade: " + PlayerPrefs.GetInt(Level.PowerUP[i].Name + "Level", 1) + "/" + Level.PowerUP[i].MaxLevel.ToString() + "): " + Level.PowerUP[i].Description + Length;

                // The upgrade price grows with level: level 2 with a base price of 100 costs 200;
                // at MaxLevel the button reads "Full!".
                if (PlayerPrefs.GetInt(Level.PowerUP[i].Name + "Level", 1) < Level.PowerUP[i].MaxLevel)
                {
                    Price = PlayerPrefs.GetInt(Level.PowerUP[i].Name + "Level", 1) * Level.PowerUP[i].Price;
                    Level.PowerUP[i].UpgradeButtonText.text = Price.ToString();
                }
                else
                {
                    Level.PowerUP[i].UpgradeButtonText.text = "Full!";
                }
            }
            else
            {
                // Single-use items show their saved stock, which starts at 0.
                Level.PowerUP[i].UpgradeText.text = Level.PowerUP[i].Name + "(single use: " + PlayerPrefs.GetInt(Level.PowerUP[i].Name + "Amount", 0) + "): " + Level.PowerUP[i].Description + Length;
                Price = Level.PowerUP[i].Price;
                Level.PowerUP[i].UpgradeButtonText.text = Price.ToString();
            }
        }

    }

    /// <summary>
    /// ID is the index into Level.PowerUP bound by SetUpgradeButtons; a spawnable power-up already
    /// at MaxLevel gets no action and no sound.
    /// </summary>
    public void UpgradePowerUP(int ID)
    {
        int Price;

        if (Level.PowerUP[ID].SpawnInGame)
        {
            if (PlayerPrefs.GetInt(Level.PowerUP[ID].Name + "Level", 1) < Level.PowerUP[ID].MaxLevel)
            {
                Price = PlayerPrefs.GetInt(Level.PowerUP[ID].Name + "Level", 1) * Level.PowerUP[ID].Price;

                if (PlayerPrefs.GetInt("Coins", 0) >= Price)
                {
                    PlayerPrefs.SetInt(Level.PowerUP[ID].Name + "Level", PlayerPrefs.GetInt(Level.PowerUP[ID].Name + "Level", 1) + 1);
                    // Each level adds TimeToAdd seconds to the saved time: DefaultTime 5 and
                    // TimeToAdd 2 give 7 after the first upgrade and 9 after the second.
                    PlayerPrefs.SetInt(Level.PowerUP[ID].Name + "Time", PlayerPrefs.GetInt(Level.PowerUP[ID].Name + "Time", Level.PowerUP[ID].DefaultTime) + Level.PowerUP[ID].TimeToAdd);

                    PlaySound(AudioScript.UpgradeSound);

                    PlayerPrefs.SetInt("Coins", (PlayerPrefs.GetInt("Coins", 0)) - Price);

                    SetMenuScore();

                    RefreshUpgradesInfo();
                }
                else
                {
                    PlaySound(AudioScript.ErrorSound);
                }
            }
        }
        else
        {
            // Single-use items have a flat price and no cap on how many can be held.
            Price = Level.PowerUP[ID].Price;

            if (PlayerPrefs.GetInt("Coins", 0) >= Price)
            {
                PlayerPrefs.SetInt(Level.PowerUP[ID].Name + "Amount", PlayerPrefs.GetInt(Level.PowerUP[ID].Name + "Amount", 0) + 1);

                PlaySound(AudioScript.UpgradeSound);

                PlayerPrefs.SetInt("Coins", (PlayerPrefs.GetInt("Coins", 0)) - Price);

                SetMenuScore();

                RefreshUpgradesInfo();
            }
            else
            {
                PlaySound(AudioScript.ErrorSound);
            }
        }
    }

    /// <summary>
    /// MenuID 4; goal texts are rebuilt, which may complete the mission if all three goals are
    /// done.
    /// </summary>
    public void OpenGoalsMenu()
    {
        MenuID = 4;

        if (HomeMenu)
        {
            HomeMenu.gameObject.SetActive(false);
        }
        if (EndGameMenu)
        {
            EndGameMenu.gameObject.SetActive(false);
        }
        if (PauseMenu)
        {
            PauseMenu.gameObject.SetActive(false);
        }
        if (CharactersMenu)
        {
            CharactersMenu.gameObject.SetActive(false);
        }
        if (UpgradesMenu)
        {
            UpgradesMenu.gameObject.SetActive(false);
        }
        if (GoalsMenu)
        {
            GoalsMenu.gameObject.SetActive(true);
        }
        if (ChallengeMenu)
        {
            ChallengeMenu.gameObject.SetActive(false);
        }

        RefreshMissions();

        if (BackButton)
        {
            BackButton.gameObject.SetActive(true);
        }

        PlaySound(AudioScript.ClickSound);
    }

    /// <summary>
    /// Fixed at three goal buttons; the ID copy gives each lambda its own goal index, as in
    /// SetUpgradeButtons.
    /// </summary>
    public void SetMissionsButtons()
    {
        for (int i = 0; i < 3; i++)
        {
            int ID = i;

            if (MissionUI[i].MissionButton)
            {
                MissionUI[i].MissionButton.onClick.AddListener(() => UnlockMission(ID));
            }
        }
    }

    /// <summary>
    /// Labels the three goals of Manager.Missions[Manager.MissionID] and, once all three are done,
    /// completes the mission and moves on to the next.
    /// </summary>
    public void RefreshMissions()
    {
        // Level Information
        if (LevelInfo)
        {
            LevelInfo.text = "Level: " + PlayerPrefs.GetInt("Level", 1);
        }

        // Stays true only if no goal is found still open in the loop below.
        bool Completed = true;

        // Missions
        for (int i = 0; i < 3; i++)
        {
            // Unlocked on a goal means done, whether reached in play or bought through
            // UnlockMission.
            if (Manager.Missions[Manager.MissionID].Goal[i].Unlocked)
            {
                MissionUI[i].MissionButtonText.text = "Done";
            }
            else
            {
                Completed = false;
                MissionUI[i].MissionButtonText.text = Manager.MissionUnlockPrice.ToString();
            }

            // Each goal is labelled from whichever of its target fields is nonzero; if several are
            // set, the last one tested wins, with BeatScore last.
            if (!Manager.Missions[Manager.MissionID].Goal[i].Unlocked)
            {
                if (Manager.Missions[Manager.MissionID].Goal[i].OneDistance != 0)
                {
                    MissionUI[i].MissionDescription.text = "Score " + Manager.Missions[Manager.MissionID].Goal[i].OneDistance.ToString() + " points in one game.";
                }
                if (Manager.Missions[Manager.MissionID].Goal[i].TotalDistance != 0)
                {
                    // Open cumulative goals show progress from their running pref, e.g. "Score a
                    // total of 5000 points: 1200/5000".
                    MissionUI[i].MissionDescription.text = "Score a total of " + Manager.Missions[Manager.MissionID].Goal[i].TotalDistance.ToString() + " points: " + PlayerPrefs.GetInt("MissionTotalDistance", 0).ToString() + "/" + Manager.Missions[Manager.MissionID].Goal[i].TotalDistance.ToString();
                }
                if (Manager.Missions[Manager.MissionID].Goal[i].OneCoins != 0)
                {
                    MissionUI[i].MissionDescription.text = "Collect " + Manager.Missions[Manager.MissionID].Goal[i].OneCoins.ToString() + " stars in one game.";
                }
                if (Manager.Missions[Manager.MissionID].Goal[i].TotalCoins != 0)
                {
                    MissionUI[i].MissionDescription.text = "Collect a total of " + Manager.Missions[Manager.MissionID].Goal[i].TotalCoins.ToString() + " stars: " + PlayerPrefs.GetInt("MissionTotalCoins", 0).ToString() + "/" + Manager.Missions[Manager.MissionID].Goal[i].TotalCoins.ToString();
                }
                if (Manager.Missions[Manager.MissionID].Goal[i].OnePowerUPs != 0)
                {
                    MissionUI[i].MissionDescription.text = "Use " + Manager.Missions[Manager.MissionID].Goal[i].OnePowerUPs.ToString() + " Power-UPs in one game.";
                }
                if (Manager.Missions[Manager.MissionID].Goal[i].TotalPowerUPs != 0)
                {
                    MissionUI[i].MissionDescription.text = "Use a total of " + Manager.Missions[Manager.MissionID].Goal[i].TotalPowerUPs.ToString() + " Power-UPs: " + PlayerPrefs.GetInt("MissionTotalPowerUPs", 0).ToString() + "/" + Manager.Missions[Manager.MissionID].Goal[i].TotalPowerUPs.ToString();
                }
                if (Manager.Missions[Manager.MissionID].Goal[i].UsePowerUP != 0)
                {
                    MissionUI[i].MissionDescription.text = "Use the " + Manager.Missions[Manager.MissionID].Goal[i].PowerUPName + " power-up " + Manager.Missions[Manager.MissionID].Goal[i].UsePowerUP.ToString() + " time(s): " + PlayerPrefs.GetInt("MissionUse" + Manager.Missions[Manager.MissionID].Goal[i].PowerUPName, 0).ToString() + "/" + Manager.Missions[Manager.MissionID].Goal[i].UsePowerUP.ToString();
                }
                if (Manager.Missions[Manager.MissionID].Goal[i].BlankScore != 0)
                {
                    MissionUI[i].MissionDescription.text = "Score " + Manager.Missions[Manager.MissionID].Goal[i].BlankScore.ToString() + " points without collecting stars: " + PlayerPrefs.GetInt("MissionBlankScore", 0).ToString() + "/" + Manager.Missions[Manager.MissionID].Goal[i].BlankScore.ToString();
                }
                if (Manager.Missions[Manager.MissionID].Goal[i].PlayGames != 0)
                {
                    MissionUI[i].MissionDescription.text = "Play a total of " + Manager.Missions[Manager.MissionID].Goal[i].PlayGames.ToString() + " games: " + PlayerPrefs.GetInt("MissionPlayGames", 0).ToString() + "/" + Manager.Missions[Manager.MissionID].Goal[i].PlayGames.ToString();
                }
                if (Manager.Missions[Manager.MissionID].Goal[i].BeatScore != 0)
                {
                    MissionUI[i].MissionDescription.text = "Beat your own best score: " + PlayerPrefs.GetInt("HighScore", 0).ToString();
                }
            }
            else if (Manager.Missions[Manager.MissionID].Goal[i].Unlocked)
            {
                // Done goals get the same wording without the progress count.
                if (Manager.Missions[Manager.MissionID].Goal[i].OneDistance != 0)
                {
                    MissionUI[i].MissionDescription.text = "Score " + Manager.Missions[Manager.MissionID].Goal[i].OneDistance.ToString() + " points in one game.";
                }
                if (Manager.Missions[Manager.MissionID].Goal[i].TotalDistance != 0)
                {
                    MissionUI[i].MissionDescription.text = "Score a total of " + Manager.Missions[Manager.MissionID].Goal[i].TotalDistance.ToString() + " points.";
                }
                if (Manager.Missions[Manager.MissionID].Goal[i].OneCoins != 0)
                {
                    MissionUI[i].MissionDescription.text = "Collect " + Manager.Missions[Manager.MissionID].Goal[i].OneCoins.ToString() + " stars in one game.";
                }
                if (Manager.Missions[Manager.MissionID].Goal[i].TotalCoins != 0)
                {
                    MissionUI[i].MissionDescription.text = "Collect a total of " + Manager.Missions[Manager.MissionID].Goal[i].TotalCoins.ToString() + " stars.";
                }
                if (Manager.Missions[Manager.MissionID].Goal[i].OnePowerUPs != 0)
                {
                    MissionUI[i].MissionDescription.text = "Use " + Manager.Missions[Manager.MissionID].Goal[i].OnePowerUPs.ToString() + " Power-UPs in one game.";
                }
                if (Manager.Missions[Manager.MissionID].Goal[i].TotalPowerUPs != 0)
                {
                    MissionUI[i].MissionDescription.text = "Use a total of " + Manager.Missions[Manager.MissionID].Goal[i].TotalPowerUPs.ToString() + " Power-UPs.";
                }
                if (Manager.Missions[Manager.MissionID].Goal[i].UsePowerUP != 0)
                {
                    MissionUI[i].MissionDescription.text = "Use the " + Manager.Missions[Manager.MissionID].Goal[i].PowerUPName + " power-up " + Manager.Missions[Manager.MissionID].Goal[i].UsePowerUP.ToString() + " time(s).";
                }
                if (Manager.Missions[Manager.MissionID].Goal[i].BlankScore != 0)
                {
                    MissionUI[i].MissionDescription.text = "Score " + Manager.Missions[Manager.MissionID].Goal[i].BlankScore.ToString() + " points without collecting stars.";
                }
                if (Manager.Missions[Manager.MissionID].Goal[i].PlayGames != 0)
                {
                    MissionUI[i].MissionDescription.text = "Play a total of " + Manager.Missions[Manager.MissionID].Goal[i].PlayGames.ToString() + " games.";
                }
                if (Manager.Missions[Manager.MissionID].Goal[i].BeatScore != 0)
                {
                    MissionUI[i].MissionDescription.text = "Beat your own best score.";
                }
            }
        }

        // Mission complete: it is marked and saved, the level rises by one, the running totals are
        // reset and the mission reward is added to the coins.
        if (Completed)
        {
            Manager.Missions[Manager.MissionID].Unlocked = true;

            PlayerPrefs.SetInt("MissionUnlocked" + Manager.MissionID, 1);

            PlayerPrefs.SetInt("Level", PlayerPrefs.GetInt("Level", 1) + 1);

            PlayerPrefs.SetInt("MissionTotalDistance", 0);
            PlayerPrefs.SetInt("MissionTotalCoins", 0);
            PlayerPrefs.SetInt("MissionTotalPowerUPs", 0);

            // Resets the per-power-up use counters kept by LevelManager, beside the totals reset
            // here.
            Level.ResetPowerUPMissions();


            PlayerPrefs.SetInt("MissionBlankScore", 0);
            PlayerPrefs.SetInt("MissionPlayGames", 0);

            // Found keeps the first still-locked mission in order; if none is left, MissionID
            // stays where it was.
            bool Found = false;

            for (int i = 0; i < Manager.Missions.Length; i++)
            {
                if (!Manager.Missions[i].Unlocked && !Found)
                {
                    Manager.MissionID = i;
                    Found = true;
                }
            }

            PlayerPrefs.SetInt("Coins", (PlayerPrefs.GetInt("Coins", 0)) + Manager.MissionsReward);

            // During a run the coin and score labels are not updated here.
            if (!Controller.IsRunning)
            {
                SetMenuScore();
            }

            LevelUPMsg = true;

            // Once the last mission in the array is unlocked the stage counter rises and
            // Manager.UnlockMissions is called; the recursive call then labels the new mission
            // and, if all its goals are already done too, completes it in turn.
            if (Manager.Missions[Manager.Missions.Length - 1].Unlocked)
            {
                PlayerPrefs.SetInt("MissionStage", PlayerPrefs.GetInt("MissionStage", 1) + 1);

                Manager.UnlockMissions();
                RefreshMissions();
            }
            else
            {
                RefreshMissions();
            }

            Completed = false;
        }
    }

    /// <summary>
    /// Buys a goal for MissionUnlockPrice: it is marked done and its running pref is set to the
    /// target, e.g. a TotalCoins goal of 500 sets MissionTotalCoins to 500; an already-done goal or
    /// too few coins gives the error sound.
    /// </summary>
    public void UnlockMission(int ID)
    {
        if (PlayerPrefs.GetInt("Coins", 0) >= Manager.MissionUnlockPrice && !Manager.Missions[Manager.MissionID].Goal[ID].Unlocked)
        {
            Manager.Missions[Manager.MissionID].Goal[ID].Unlocked = true;

            if (Manager.Missions[Manager.MissionID].Goal[ID].TotalDistance != 0)
            {
                PlayerPrefs.SetInt("MissionTotalDistance", Manager.Missions[Manager.MissionID].Goal[ID].TotalDistance);
            }
            if (Manager.Missions[Manager.MissionID].Goal[ID].TotalCoins != 0)
            {
                PlayerPrefs.SetInt("MissionTotalCoins", Manager.Missions[Manager.MissionID].Goal[ID].TotalCoins);
            }
            if (Manager.Missions[Manager.MissionID].Goal[ID].TotalPowerUPs != 0)
            {
                PlayerPrefs.SetInt("MissionTotalPowerUPs", Manager.Missions[Manager.MissionID].Goal[ID].TotalPowerUPs);
            }

            if (Manager.Missions[Manager.MissionID].Goal[ID].UsePowerUP != 0)
            {
                PlayerPrefs.SetInt("MissionUse" + Manager.Missions[Manager.MissionID].Goal[ID].PowerUPName, Manager.Missions[Manager.MissionID].Goal[ID].UsePowerUP);
            }

            if (Manager.Missions[Manager.MissionID].Goal[ID].BlankScore != 0)
            {
                PlayerPrefs.SetInt("MissionBlankScore", Manager.Missions[Manager.MissionID].Goal[ID].BlankScore);
            }
            if (Manager.Missions[Manager.MissionID].Goal[ID].PlayGames != 0)
            {
                PlayerPrefs.SetInt("MissionPlayGames", Manager.Missions[Manager.MissionID].Goal[ID].PlayGames);
            }

            // The saved key uses the goal number from 1 and the mission index from 0: goal index 0
            // of mission 2 is "Mission1Goal2".
            PlayerPrefs.SetInt("Mission" + (ID + 1) + "Goal" + Manager.MissionID, 1);

            PlayerPrefs.SetInt("Coins", (PlayerPrefs.GetInt("Coins", 0)) - Manager.MissionUnlockPrice);

            if (!Controller.IsRunning)
            {
                SetMenuScore();
            }

            PlaySound(AudioScript.ClickSound);

            // The refresh may find all three goals done and complete the mission, paying its
            // reward.
            RefreshMissions();
        }
        else
        {
            PlaySound(AudioScript.ErrorSound);
        }
    }

    /// <summary>
    /// MenuID 5 makes Update rewrite the challenge timer every frame while this panel is open.
    /// </summary>
    public void OpenDailyChallengeMenu()
    {
        MenuID = 5;

        if (HomeMenu)
        {
            HomeMenu.gameObject.SetActive(false);
        }
        if (EndGameMenu)
        {
            EndGameMenu.gameObject.SetActive(false);
        }
        if (PauseMenu)
        {
            PauseMenu.gameObject.SetActive(false);
        }
        if (CharactersMenu)
        {
            CharactersMenu.gameObject.SetActive(false);
        }
        if (UpgradesMenu)
        {
            UpgradesMenu.gameObject.SetActive(false);
        }
        if (GoalsMenu)
        {
            GoalsMenu.gameObject.SetActive(false);
        }
        if (ChallengeMenu)
        {
            ChallengeMenu.gameObject.SetActive(true);
        }

        RefreshDailyChallengeUI();

        if (BackButton)
        {
            BackButton.gameObject.SetActive(true);
        }

        PlaySound(AudioScript.ClickSound);
    }

    /// <summary>
    /// The status reads like "Day 2: 1/3 - Collect daily items!"; found items are drawn at full
    /// alpha and missing ones at half.
    /// </summary>
    public void RefreshDailyChallengeUI()
    {
        string ProgressText;

        if (PlayerPrefs.GetInt("ChallengeItems", 0) >= 3)
        {
            ProgressText = " - All daily items found!";
        }
        else
        {
            ProgressText = " - Collect daily items!";
        }

        ChallengeStatusText.text = "Day " + PlayerPrefs.GetInt("ChallengeDay", 1) + ": " + PlayerPrefs.GetInt("ChallengeItems", 0) + "/3" + ProgressText;

        // Only counts from 0 to 3 are matched; a higher count leaves the icons as they were while
        // the text still says all items were found.
        if (PlayerPrefs.GetInt("ChallengeItems", 0) == 0)
        {
            ChallengeItem1UI.color = new Color(ChallengeItem1UI.color.r, ChallengeItem1UI.color.g, ChallengeItem1UI.color.b, 0.5f);
            ChallengeItem2UI.color = new Color(ChallengeItem1UI.color.r, ChallengeItem1UI.color.g, ChallengeItem1UI.color.b, 0.5f);
            ChallengeItem3UI.color = new Color(ChallengeItem1UI.color.r, ChallengeItem1UI.color.g, ChallengeItem1UI.color.b, 0.5f);
        }
        if (PlayerPrefs.GetInt("ChallengeItems", 0) == 1)
        {
            ChallengeItem1UI.color = new Color(ChallengeItem1UI.color.r, ChallengeItem1UI.color.g, ChallengeItem1UI.color.b, 1);
            ChallengeItem2UI.color = new Color(ChallengeItem1UI.color.r, ChallengeItem1UI.color.g, ChallengeItem1UI.color.b, 0.5f);
            ChallengeItem3UI.color = new Color(ChallengeItem1UI.color.r, ChallengeItem1UI.color.g, ChallengeItem1UI.color.b, 0.5f);
        }
        if (PlayerPrefs.GetInt("ChallengeItems", 0) == 2)
        {
            ChallengeItem1UI.color = new Color(ChallengeItem1UI.color.r, ChallengeItem1UI.color.g, ChallengeItem1UI.color.b, 1);
            ChallengeItem2UI.color = new Color(ChallengeItem1UI.color.r, ChallengeItem1UI.color.g, ChallengeItem1UI.color.b, 1);
            ChallengeItem3UI.color = new Color(ChallengeItem1UI.color.r, ChallengeItem1UI.color.g, ChallengeItem1UI.color.b, 0.5f);
        }
        if (PlayerPrefs.GetInt("ChallengeItems", 0) == 3)
        {
            ChallengeItem1UI.color = new Color(ChallengeItem1UI.color.r, ChallengeItem1UI.color.g, ChallengeItem1UI.color.b, 1);
            ChallengeItem2UI.color = new Color(ChallengeItem1UI.color.r, ChallengeItem1UI.color.g, ChallengeItem1UI.color.b, 1);
            ChallengeItem3UI.color = new Color(ChallengeItem1UI.color.r, ChallengeItem1UI.color.g, ChallengeItem1UI.color.b, 1);
        }
    }

    /// <summary>
    /// Starts a run from the menu: the character is loaded, the countdown begins, the menus and HUD
    /// are hidden, consumable buttons are set up and the character is placed; OpenGameMenu brings
    /// the HUD back.
    /// </summary>
    public void Play()
    {

        Level.LoadCharacter();

        Controller.CountDown = CountDownTimer;
        CountDownText.gameObject.SetActive(true);

        if (AudioScript.CountDownSound)
        {
            PlaySound(AudioScript.CountDownSound);
        }

        MainMenu = false;
        MenuID = 0;

        if (HomeMenu)
        {
            HomeMenu.gameObject.SetActive(false);
        }
        if (EndGameMenu)
        {
            EndGameMenu.gameObject.SetActive(false);
        }
        if (PauseMenu)
        {
            PauseMenu.gameObject.SetActive(false);
        }
        if (CharactersMenu)
        {
            CharactersMenu.gameObject.SetActive(false);
        }
        if (UpgradesMenu)
        {
            UpgradesMenu.gameObject.SetActive(false);
        }
        if (GoalsMenu)
        {
            GoalsMenu.gameObject.SetActive(false);
        }
        if (ChallengeMenu)
        {
            ChallengeMenu.gameObject.SetActive(false);
        }
        if (PauseButton)
        {
            PauseButton.gameObject.SetActive(false);
        }

        // The coin label is zeroed so the run's count starts from 0 when the HUD shows again.
        CoinsInfo.text = "0";
        CoinsInfo.text = "0";

        CoinsInfo.gameObject.SetActive(false);
        ScoreInfo.gameObject.SetActive(false);

        BackButton.gameObject.SetActive(false);
        SoundImage.transform.parent.gameObject.SetActive(false);
        MusicImage.transform.parent.gameObject.SetActive(false);

        for (int x = 0; x < Level.UnSpawnablePowerUP.Length; x++)
        {
            Level.PowerUP[Level.UnSpawnablePowerUP[x]].ButtonY = Screen.height + Size;
            Level.PowerUP[Level.UnSpawnablePowerUP[x]].ButtonTimer = Level.PowerUP[Level.UnSpawnablePowerUP[x]].ButtonDisplayTime;
        }

        // The controller is turned on before StartGame activates the character object.
        Controller.enabled = true;

        ShowingConsPowerUPs = false;
        LoadConsPowerUPs();

        StartGame();
    }

    /// <summary>
    /// Shows a button for each consumable that has saved stock and has not been used this run; IDN
    /// is the slot index, not the power-up index, and UseConsPowerUP maps it back.
    /// </summary>
    public void LoadConsPowerUPs()
    {
        for (int x = 0; x < Level.UnSpawnablePowerUP.Length; x++)
        {

            int ID = Level.UnSpawnablePowerUP[x];

            if (PlayerPrefs.GetInt(Level.PowerUP[ID].Name + "Amount", 0) > 0 && !Level.PowerUP[ID].Used)
            {
                int IDN = x;

                if (ConsPowerUPsUI[x].ConsPowerUPButton)
                {
                    ConsPowerUPsUI[x].ConsPowerUPButton.gameObject.SetActive(true);
                    ConsPowerUPsUI[x].ConsPowerUPImage.sprite = Level.PowerUP[ID].Icon;
                    // A listener is added each time this runs.
                    ConsPowerUPsUI[x].ConsPowerUPButton.onClick.AddListener(() => UseConsPowerUP(IDN));
                }

                ShowingConsPowerUPs = true;
            }
        }
    }

    /// <summary>
    /// ID is the slot index, mapped back through UnSpawnablePowerUP; the use counts toward both
    /// mission totals and the power-up's own use counter, and stock drops by one.
    /// </summary>
    public void UseConsPowerUP(int ID)
    {

        int ActualID = Level.UnSpawnablePowerUP[ID];

        PlayerPrefs.SetInt("MissionTotalPowerUPs", PlayerPrefs.GetInt("MissionTotalPowerUPs", 0) + 1);
        PlayerPrefs.SetInt("TotalPowerUPs", PlayerPrefs.GetInt("TotalPowerUPs", 0) + 1);
        PlayerPrefs.SetInt("MissionUse" + Level.PowerUP[ActualID].Name, PlayerPrefs.GetInt("MissionUse" + Level.PowerUP[ActualID].Name, 0) + 1);

        PlayerPrefs.SetInt(Level.PowerUP[ActualID].Name + "Amount", PlayerPrefs.GetInt(Level.PowerUP[ActualID].Name + "Amount", 0) - 1);

        Level.EnablePowerUP(ActualID);

        // Used keeps LoadConsPowerUPs from showing this power-up again in the same run.
        Level.PowerUP[ActualID].Used = true;

        PlaySound(AudioScript.PowerUPSound);

        ConsPowerUPsUI[ID].ConsPowerUPButton.gameObject.SetActive(false);
    }

    public void HideConsPowerUP()
    {
        for (int i = 0; i < ConsPowerUPsUI.Length; i++)
        {
            if (ConsPowerUPsUI[i].ConsPowerUPButton)
            {
                ConsPowerUPsUI[i].ConsPowerUPButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Brings back the pause button and the coin and score HUD that Play hid.
    /// </summary>
    public void OpenGameMenu()
    {
        if (PauseButton)
        {
            PauseButton.gameObject.SetActive(true);
        }

        CoinsInfo.gameObject.SetActive(true);
        ScoreInfo.gameObject.SetActive(true);

    }

    /// <summary>
    /// Shows the interstitial if one is loaded; otherwise a new one is requested and a Unity Ads ad
    /// is shown instead.
    /// </summary>
    public void OpenLoosingMenu()
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
        else
        {
            RequestInterstitial();

            Advertisement.Show();
        }

        if (LoosingMenu)
        {
            LoosingMenu.gameObject.SetActive(true);
        }

        if (PauseButton)
        {
            PauseButton.gameObject.SetActive(false);
        }

        CoinsInfo.gameObject.SetActive(false);
        ScoreInfo.gameObject.SetActive(false);

        // The same formula Revive charges, so the shown price matches: 100 on the first loss of a
        // run, then 200.
        int Price = Controller.TimesToRevive * RevivePrice;

        if (ReviveInfo)
        {
            ReviveInfo.text = Price.ToString();
        }

        if (MissionNotification)
        {
            MissionNotification.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only acts while the controller is in its losing state with enough coins; with too few
    /// nothing happens and no sound plays.
    /// </summary>
    public void Revive()
    {
        if (Controller.IsLoosing)
        {
            int Price = Controller.TimesToRevive * RevivePrice;

            if (PlayerPrefs.GetInt("Coins", 0) >= Price)
            {

                // Physics is turned back on only in the RunAndJump control mode.
                if (Controller.GameControl == PlayerMovement.GameControls.RunAndJump)
                {
                    Controller.gameObject.GetComponent<Rigidbody2D>().isKinematic = false;
                }

                Controller.Reviving = true;

                if (Controller.Animate)
                {
                    Controller.animator.SetBool("Dead", false);
                    Controller.animator.SetBool("Idle", true);
                    Controller.animator.SetBool("GoingUP", false);
                    Controller.animator.SetBool("GoingDown", false);
                }

                Controller.gameObject.GetComponent<Collider2D>().isTrigger = false;
                Controller.gameObject.GetComponent<SpriteRenderer>().enabled = true;

                // Moves the next wave's spawn point one WaveSpace ahead of the camera, so new
                // obstacles do not appear on top of the revived character.
                Level.LastX = Camera.main.transform.position.x + Level.WaveSpace;

                Controller.DestroyObstacles();

                // Leaving IsRunning false and giving a fresh CountDown makes the run wait through
                // a short countdown again before moving.
                Controller.IsLoosing = false;
                Controller.IsRunning = false;
                Controller.CountDown = ReviveCountDownTimer;

                PlayerPrefs.SetInt("Coins", (PlayerPrefs.GetInt("Coins", 0)) - Price);
                // Doubling raises the next revive price and also makes Update hide the consumable
                // buttons, since TimesToRevive is no longer 1.
                Controller.TimesToRevive = Controller.TimesToRevive * 2;

                if (LoosingMenu)
                {
                    LoosingMenu.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Ends the run for good: the high score is saved if beaten, an end sound plays, the controller
    /// is marked Lost and the end-game panel opens.
    /// </summary>
    public void SkipRevive()
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
        else
        {
            RequestInterstitial();
            Advertisement.Show();
        }

        if (Controller.IsLoosing)
        {
            Controller.DestroyObstacles();

            if (PlayerPrefs.GetInt("HighScore", 0) < Controller.Score)
            {
                PlayerPrefs.SetInt("HighScore", Controller.Score);
                Controller.NewHighScore = true;
                Controller.AnnounceScore = true;
            }

            // Any good result in the run, whether a high score, a level-up or a finished
            // challenge, plays the high-score sound instead of the obstacle sound.
            if (Controller.NewHighScore || Controller.LevelingUP || Controller.ChallengeFinished)
            {
                if (AudioScript.HighScoreSound)
                {
                    PlaySound(AudioScript.HighScoreSound);
                }
            }
            else
            {
                PlaySound(AudioScript.ObstacleSound);
            }

            // -1 takes the losing countdown out of play now that the loss has been decided here.
            Controller.LoosingCountDown = -1;

            Controller.IsLoosing = false;
            Controller.IsRunning = false;
            Controller.Lost = true;

            MenuID = 1;

            // The stars-free scoring counter is kept only within a single run, so it is reset on
            // every loss.
            PlayerPrefs.SetInt("MissionBlankScore", 0);

            // Writes the prefs to disk so the score and coins survive if the app is closed on the
            // end screen.
            PlayerPrefs.Save();

            OpenEndGameMenu();
        }
    }

    /// <summary>
    /// Fills the end-game panel after missions and the challenge are refreshed, so a level-up or
    /// finished challenge earned in this run already shows in the numbers.
    /// </summary>
    public void OpenEndGameMenu()
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
        else
        {
            RequestInterstitial();
            Advertisement.Show();
        }

        if (MissionNotification)
        {
            MissionNotification.gameObject.SetActive(false);
        }

        if (LoosingMenu)
        {
            LoosingMenu.gameObject.SetActive(false);
        }
        if (PauseButton)
        {
            PauseButton.gameObject.SetActive(false);
        }
        if (EndGameMenu)
        {
            EndGameMenu.gameObject.SetActive(true);
        }


        CoinsInfo.gameObject.SetActive(true);
        ScoreInfo.gameObject.SetActive(true);
        SoundImage.transform.parent.gameObject.SetActive(true);
        MusicImage.transform.parent.gameObject.SetActive(true);

        RefreshMissions();
        RefreshDailyChallengeUI();
        SetMenuScore();

        if (EndGameInfo)
        {

            EndGameInfo.text = string.Empty;

            if (Controller.NewHighScore)
            {
                EndGameInfo.text += Controller.Score.ToString();
            }
            else
            {
                EndGameInfo.text += Controller.Score.ToString();
            }

            // Adds the coins collected in this run on a new line.
            EndGameInfo.text += "\nJellys: " + Controller.Coins.ToString();

            if (Controller.LevelUP)
            {
                // Shows the level already raised by RefreshMissions and the MissionsReward paid
                // for it.
                EndGameInfo.text += "\nLevel up: " + PlayerPrefs.GetInt("Level", 1) + " - Reward: " + Manager.MissionsReward.ToString() + " coins.";
            }
            if (Controller.ChallengeFinished)
            {
                EndGameInfo.text += "\nChallenge completed: Day " + PlayerPrefs.GetInt("ChallengeDay", 1) + " - " + Controller.ChallengeMsg.text;
            }
        }
    }

    /// <summary>
    /// Each call makes a new InterstitialAd and begins loading it; IsLoaded stays false until
    /// loading finishes, which is why callers fall back to Unity Ads.
    /// </summary>
    public void RequestInterstitial()
    {
        string adUnitId = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";

        interstitial = new InterstitialAd(adUnitId);

        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }

    /// <summary>
    /// IsPaused is set before anything else so the controller stops at once; unlike the other ad
    /// paths, no new interstitial is requested when none is loaded.
    /// </summary>
    public void Pause()
    {
        Controller.IsPaused = true;

        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
        else
        {
            Advertisement.Show();
        }

        // Puts the animator in the idle pose so the character does not look mid-jump while paused.
        if (Controller.Animate)
        {
            Controller.animator.SetBool("Idle", true);
            Controller.animator.SetBool("GoingUP", false);
            Controller.animator.SetBool("GoingDown", false);
        }

        PauseButton.gameObject.SetActive(false);

        SoundImage.transform.parent.gameObject.SetActive(true);
        MusicImage.transform.parent.gameObject.SetActive(true);

        PauseMenu.gameObject.SetActive(true);

        if (MissionNotification)
        {
            MissionNotification.gameObject.SetActive(false);
        }

        PlaySound(AudioScript.ClickSound);
    }

    /// <summary>
    /// Undoes Pause's panel changes; the audio toggles are hidden again during play.
    /// </summary>
    public void ResumeGame()
    {
        Controller.IsPaused = false;

        PauseMenu.gameObject.SetActive(false);
        PauseButton.gameObject.SetActive(true);

        SoundImage.transform.parent.gameObject.SetActive(false);
        MusicImage.transform.parent.gameObject.SetActive(false);

        PlaySound(AudioScript.ClickSound);
    }

    /// <summary>
    /// The flag survives the scene reload in PlayerPrefs, so Start picks it up and starts a run
    /// straight away.
    /// </summary>
    public void RestartGame()
    {
        PlayerPrefs.SetInt("AutoPlay", 1);

        // Reloads the current scene by index, which resets every object in it.
        Application.LoadLevel(Application.loadedLevel);
    }

    /// <summary>
    /// Reloads without the AutoPlay flag, so Start opens the home menu.
    /// </summary>
    public void BackToMainMenu()
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
        else
        {
            Advertisement.Show();
        }

        Application.LoadLevel(Application.loadedLevel);
    }

    /// <summary>
    /// Sound effects follow AudioScript's flag; PlayOneShot plays on the same AudioSource as the
    /// music without stopping it.
    /// </summary>
    void PlaySound(AudioClip Sound)
    {
        if (AudioScript.IsSoundON)
        {
            AudioScript.gameObject.GetComponent<AudioSource>().PlayOneShot(Sound);
        }
    }


    //  ================================
    //  Variables ======================
    //  ================================


    [Serializable]
    public class ConsPowerUPsVars
    {

        /// <summary>
        /// The button and icon for one consumable slot; LoadConsPowerUPs fills the icon from the
        /// power-up in that slot.
        /// </summary>
        public Button ConsPowerUPButton;
        public Image ConsPowerUPImage;
    }

    /// <summary>
    /// One goal row of the goals panel: the buy button, its label ("Done" or the price) and the
    /// goal text.
    /// </summary>
    [Serializable]
    public class MissionUIVars
    {

        public Button MissionButton;
        public Text MissionButtonText;
        public Text MissionDescription;
    }

    [Serializable]
    public class PlayersVars
    {

        /// <summary>
        /// Must carry a PlayerMovement component, which Start and Update fetch from it.
        /// </summary>
        public GameObject Obj;
        /// <summary>
        /// Compared against the saved coin total and subtracted on purchase.
        /// </summary>
        public int Price;
        public bool Unlocked;
        public string Description;
        public Sprite Image;
        /// <summary>
        /// Left empty, the backgrounds marked MainBG are used instead.
        /// </summary>
        public GameObject Background;
        /// <summary>
        /// Left empty, the level uses LevelManager.MainWaves.
        /// </summary>
        public LevelManager.WaveVars[] Wave;
        /// <summary>
        /// Each sound left empty falls back to the matching main sound on AudioManager.
        /// </summary>
        public AudioClip CoinSound;
        public AudioClip PowerUPSound;
        public AudioClip DeathSound;
        public AudioClip ReviveSound;
    }
}
