/*
 * Runs one in-game session and the screens around it. Awake and Start read the saved choices in
 * Data.I (mode, world, level, stage, checkpoint, passive) to label the pause screen and show the
 * equipped passive, then Play resets every gameplay system through ResetGame and turns on the
 * enemy spawner, whose OnLevelLoaded callback reveals the start UI. Pause swaps the game panel for
 * the pause screen and sets PapierAMusique.truePause. Game-over and good-job paths call
 * QuitIngame, then either return to the menu in this scene or leave through LoadingScreen to the
 * level selector or a fresh in-game load. Infinite mode adds retries from stage one or from a
 * saved checkpoint paid for in coins.
 */
using System.Collections.Generic;
using Ionic.Zip;
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
    public RefAudioClip default_snd;

    [Header("UI InGame")]
    public GameObject menu;
    public GameObject pan_game;
    public RectTransform UIWeaponsBar;
    public RectTransform UIScore;
    public RectTransform UIPause;
    public GameObject[] icn_sound;
    public RectTransform UILifes;
    public HorizontalLayoutGroup _layoutScoreSos;

    public Pan pan_ingame;
    public Pan pan_pause;

    public GameObject pan_confirmPayCheckpoint;
    public Text txt_checkpointDesc;
    public Text txt_checkpointPrice;
    public Image img_confirmPayCheckpoint;
    /// <summary>
    /// Resource path loaded through ResLoader in Awake, only in Infinite mode, to give the
    /// checkpoint-payment popup its image.
    /// </summary>
    public string path_confirmPayCheckpoint;

    public Text[] txt_pauseLevel;

    public Canvas pauseRetry;
    public GameObject pauseRetryFromBegening;
    public Text txt_stageRetry;
    public AdvancedButton pauseRetryFromCheckpoint;
    public Text txt_checkpointRetry;
    public GameObject pauseRetryClassic;
    public GameObject pauseResumeClassic;
    public Canvas pauseResumeInfinite;

    public Canvas pauseCredit;
    public Image icn_sosPause;

    /// <summary>
    /// Panel whose GameObject name is compared with the top of BackButton.stack to tell whether
    /// play is in the foreground; Play hides it.
    /// </summary>
    public Pan backInGame;
    public UI ui;
    public CheckAds checkAds;
    public Tuto tuto;
    public TopUI topUI;
    [SerializeField]
    private bool _avoidAppPauseInEdit = true;

    #region Access

    private static Menu I_ = null;
    public static Menu I { get {
            if(!I_) I_ = FindObjectOfType<Menu>();
            return I_;
        } }

    #endregion

    [Header("InGame Elems")]
    public Player[] players;
    public Bullets[] ingameBullets;
    public BulletMover[] ingameBulletsMovers;
    public EnnemySp ennemySP;
    public GameObject passifHandler;

    private GameObject[] passifs_;
    /// <summary>
    /// Built once from passifHandler's direct children in hierarchy order, so a passive index in
    /// the prefs is simply a child index.
    /// </summary>
    public GameObject[] passifs {
        get {
            if(passifs_ == null) {
                List<GameObject> l = new List<GameObject>();
                for(int i = 0; i < passifHandler.transform.childCount; ++i) l.Add(passifHandler.transform.GetChild(i).gameObject);
                passifs_ = l.ToArray();
            }

            return passifs_;
        }
    }
    
    /// <summary>
    /// Set in ResetGame; Rescue selects the SOS-specific analytics paths and the quit confirmation
    /// in ReturnToLevelSelector.
    /// </summary>
    private SOSSequenceType missionType;

    [Header("Screens")]
    public PreGoodJob pre_goodJob;
    public GameObject pause;
    public GameObject pan_Pause;
    public GameObject pan_confirmQuit;
    public GameObject pan_topUI;
    public GameObject go_avatar;
    public GameObject pan_helpItems;
    public HelpItems helpItems;
    public GameObject pan_startPlaying;
    public TimerBeforeStart timerBeforeStart;

    [Header("Others")]
    public FPS fps;
    public GameObject timerInGame;
    /// <summary>
    /// Starts at -1 so the first CheckSoundValue call only records the slider value and tracks no
    /// on/off change.
    /// </summary>
    private float lastSliderValue = -1f;

    /// <summary>
    /// Reads and writes the passive index saved for the current ship configuration, and keeps
    /// exactly that child of passifHandler active.
    /// </summary>
    public int currentPassif {
        get {
            return Data.I.pref_configPassif[Data.I.pref_currentConfig.val];
        }
        set {
            // If the stored index is out of range (say -1 for no passive), there is nothing to
            // hide individually, so every passive is hidden and the new value is stored without
            // activating anything.
            if (Data.I.pref_configPassif[Data.I.pref_currentConfig.val] < 0 || Data.I.pref_configPassif[Data.I.pref_currentConfig.val] >= passifs.Length)
            {
                for (int i = 0; i < passifs.Length; ++i) passifs[i].SetActive(false);
                Data.I.pref_configPassif[Data.I.pref_currentConfig.val] = value;
            }
            else
            {
                // Otherwise the old passive is hidden, the new index saved and that passive shown;
                // here value must lie in 0..passifs.Length-1.
                passifs[Data.I.pref_configPassif[Data.I.pref_currentConfig.val]].SetActive(false);
                Data.I.pref_configPassif[Data.I.pref_currentConfig.val] = value;
                passifs[value].SetActive(true);
            }
        }
    }

    void OnApplicationPause(bool pause) {
        // Pauses only when the top of the back-button stack has the same GameObject name as
        // backInGame, that is while gameplay is the foreground screen.
        if (BackButton.stack.Count == 0) return;
        bool b = BackButton.stack[BackButton.stack.Count - 1].name.Equals(backInGame.gameObject.name);
        if (b) Pause();
    }

    void ResetGame()
    {
        ResetGame(Data.I.pref_lastMode.val);
    }

    /// <summary>
    /// Rebuilds every gameplay system for a new run: game-over state, ingame config, mission type,
    /// pause widgets per mode, enemy level, player stats, particles, music, score, lives, help
    /// items, bullets, players and weapons.
    /// </summary>
    void ResetGame(IngameMode mode)
    {
        GameOverManager.instance.Init();

        ConfigIngame.I.Reset(Data.I.pref_lastLevel.val.GetHashCode());
        // World and level fold into one index; if levelsPerWorld were 10, world 2 level 3 gives
        // 23, wrapped modulo the number of level names.
        int levelId = (Data.I.pref_lastLevel.val + Data.levelsPerWorld * Data.I.pref_lastWorld.val) % GameLib.I.levelsname.Length;

        // SOS MODE
        if (Data.I.pref_sos_started.val && Data.I.pref_lastWorld.val == Data.I.pref_sos_planet.val && Data.I.pref_lastLevel.val == Data.I.pref_sos_level.val)
            missionType = (SOSSequenceType)Data.I.pref_sos_type.val;
        else
            missionType = SOSSequenceType.None;

        // Normal and Sos show the classic retry and resume buttons and the credit; Sos hides the
        // retry canvas and level label and shows the SOS icon instead; Infinite swaps in the
        // from-start and from-checkpoint retries; Daily changes nothing here.
        switch (Data.I.pref_lastMode.val)
        {
            case IngameMode.Normal:
                pauseRetry.enabled = txt_pauseLevel[0].enabled = true;
                icn_sosPause.enabled = false;

                pauseRetryFromBegening.SetActive(false);
                pauseRetryFromCheckpoint.gameObject.SetActive(false);
                pauseResumeInfinite.enabled = false;

                pauseRetryClassic.SetActive(true);
                pauseResumeClassic.SetActive(true);

                pauseCredit.enabled = true;
                break;
            case IngameMode.Sos:
                pauseRetry.enabled = txt_pauseLevel[0].enabled = false;
                icn_sosPause.enabled = true;

                pauseRetryFromBegening.SetActive(false);
                pauseRetryFromCheckpoint.gameObject.SetActive(false);
                pauseResumeInfinite.enabled = false;

                pauseRetryClassic.SetActive(true);
                pauseResumeClassic.SetActive(true);

                pauseCredit.enabled = true;
                break;
            case IngameMode.Infinite:
                pauseRetry.enabled = txt_pauseLevel[0].enabled = true;
                icn_sosPause.enabled = false;

                pauseRetryFromBegening.SetActive(true);
                pauseRetryFromCheckpoint.gameObject.SetActive(true);
                pauseResumeInfinite.enabled = true;
                
                pauseRetryClassic.SetActive(false);
                pauseResumeClassic.SetActive(false);

                pauseCredit.enabled = false;
                break;

            case IngameMode.Daily:
                break;
        }

        
        ennemySP.LoadLevel(levelId, missionType, mode);

        Player.invulnerable = false;
        PlayerStats.NewGame();
        ConfigIngame.I.particules.Reset();
        ConfigIngame.I.InitBackgrounds();
        PapierAMusique.Reset();
        PapierAMusique.ResetTimeScales();
        // The score system is told the mission type and whether the run is Infinite.
        Score.I.Init(missionType, Data.I.pref_lastMode.val == IngameMode.Infinite);
        PlayerLifes.I.ResetLifes();
        helpItems.Reset();

        foreach (Bullets b in ingameBullets)
            b.CleanBullets();
        // Each mover gets a new QuadTree over its own bullet set after the bullets were cleaned
        // just above.
        foreach (BulletMover b in ingameBulletsMovers)
            b.q = new QuadTree(b.bullets);

        foreach (Player p in players)
            p.Reset();

        // RageMode may not exist in the scene, so its OnDeath runs only when an instance is
        // present.
        if (RageMode.instance != null)
            RageMode.instance.OnDeath();

        GlobalWeapons.I.Reset();
    }

	/// <summary>
	/// trueEnd false, used by GameOver, leaves the enemy spawner running; every player is garaged,
	/// the game panel hidden and the global weapons told of a death and a quit.
	/// </summary>
	public void QuitIngame(bool trueEnd = true) {
        if (trueEnd)
            ennemySP.enabled = false;

		foreach(Player player in players)
			player.garage = true;
		pan_game.SetActive(false);
        GlobalWeapons.I.OnPlayerDeath();
		GlobalWeapons.I.OnQuit();
	}

    void updateLevelName(int i)
    {
    }

	//////////////////////////BOUTTONS/////////////////////////////

	public void incr_passif(int i) {
        // Adding passifs.Length before the modulo keeps the result non-negative: with 3 passives
        // at index 0, i = -1 gives (0 - 1 + 3) % 3 = 2.
        currentPassif = (currentPassif + i + passifs.Length) % passifs.Length;
	}

	/**************************/

	void Awake() {
        // DestroyImmediate removes the FPS counter and the in-game timer objects at once, before
        // anything else in the scene uses them.
        DestroyImmediate(fps);
        DestroyImmediate(timerInGame);
        checkAds.CheckPub();

        if (Data.I.pref_lastMode.val == IngameMode.Infinite)
        {
            img_confirmPayCheckpoint.sprite = ResLoader.I.Get<Sprite>(path_confirmPayCheckpoint);
            GameOverManager.instance._gameOverInfinite.InitRewards(Data.I.pref_lastStage.val);
        }

        // Everything is hidden first, then the stored index is assigned to itself so the setter
        // shows exactly the saved passive.
        foreach (GameObject passif in passifs)
		    passif.SetActive(false);
        currentPassif = Data.I.pref_configPassif[Data.I.pref_currentConfig.val];

		int PackId = (Data.I.pref_lastLevel.val + Data.I.pref_lastWorld.val * Data.levelsPerWorld) % GameLib.I.levels_res.Length;
		updateLevelName(PackId);

        // Level labels are 1-based: planet name, a dash, then lastLevel + 1, so level 3 reads as
        // "-4".
        string levelName = Data.I.Lib.GetPlanetName(Data.I.pref_lastWorld.val) + "-" + (Data.I.pref_lastLevel.val + 1);
        for (int i = 0; i < txt_pauseLevel.Length; i++)
            txt_pauseLevel[i].text = levelName;

        players[0].garage = false;
	}

    void Start()
    {
        // Play runs in Start rather than Awake, after every object's Awake has run; the uiMode
        // subscription made here is removed in OnDestroy.
        Play(Data.I.pref_lastMode.val);
        SwitchIcnSound(Data.I.pref_sfxVolume.val > 0);
        Data.I.pref_uiMode.onchange += ChangeUISide;
	}

    void OnDestroy()
    {
        I_ = null;
        // Unsubscribes only while Data.I still evaluates true, so teardown order does not matter.
        if (Data.I)
            Data.I.pref_uiMode.onchange -= ChangeUISide;
    }

    /// <summary>
    /// Mirrors the in-game HUD for left- or right-handed layout; values other than Gauche and
    /// Droite leave it unchanged.
    /// </summary>
    public void ChangeUISide(Data.ConfigUIMode mode)
    {
        switch(mode)
        {
            // Left layout: score first, pause third among siblings, weapon bar stretched up the
            // left edge 10 units in, lives anchored at 7.3% of the width and growing rightward by
            // PlayerLifes' current size, in-game panel sliding left and pause panel entering from
            // +150.
            case Data.ConfigUIMode.Gauche:
                UIScore.SetSiblingIndex(0);
                UIPause.SetSiblingIndex(2);
                UIWeaponsBar.anchorMin = new Vector2(0, 0);
                UIWeaponsBar.anchorMax = new Vector2(0, 1);
                UIWeaponsBar.pivot = new Vector2(0, 0);
                UIWeaponsBar.anchoredPosition = new Vector2(10, UIWeaponsBar.anchoredPosition.y);
                _layoutScoreSos.childAlignment = TextAnchor.UpperLeft;

                UILifes.anchorMin = new Vector2(0.073f, 0);
                UILifes.anchorMax = new Vector2(0.073f, 0);
                UILifes.offsetMin = new Vector2(0, UILifes.offsetMin.y);
                UILifes.offsetMax = new Vector2(PlayerLifes.I.currentSize, UILifes.offsetMax.y);
                pan_ingame.anim[1].mode = Pan.Transition.MoveToLeft;
                pan_pause.anim[1].mode = Pan.Transition.MoveToRight;
                pan_pause.anim[1].startPos = 150;
                break;
            // Right layout is the exact mirror: 92.7% is 1 - 0.073, offsets and slide directions
            // are negated and the pause panel starts at -150.
            case Data.ConfigUIMode.Droite:
                UIPause.SetSiblingIndex(0);
                UIScore.SetSiblingIndex(2);
                UIWeaponsBar.anchorMin = new Vector2(1, 0);
                UIWeaponsBar.anchorMax = new Vector2(1, 1);
                UIWeaponsBar.pivot = new Vector2(1, 0);
                UIWeaponsBar.anchoredPosition = new Vector2(-10, UIWeaponsBar.anchoredPosition.y);
                _layoutScoreSos.childAlignment = TextAnchor.UpperRight;

                UILifes.anchorMin = new Vector2(0.927f, 0);
                UILifes.anchorMax = new Vector2(0.927f, 0);
                UILifes.offsetMin = new Vector2(-PlayerLifes.I.currentSize, UILifes.offsetMin.y);
                UILifes.offsetMax = new Vector2(0, UILifes.offsetMax.y);
                pan_ingame.anim[1].mode = Pan.Transition.MoveToRight;
                pan_pause.anim[1].mode = Pan.Transition.MoveToLeft;
                pan_pause.anim[1].startPos = -150;
                break;
        }
    }

    /// <summary>
    /// Returns to the menu inside this scene; the players' own bullet movers go back to demo mode
    /// before ConfigIngame ends the game.
    /// </summary>
    public void GotoMenu()
	{
        QuitIngame();
        menu.SetActive(true);

        foreach (BulletMoverDirection demo in ConfigIngame.I.playersBulletMover)
            demo.demo = true;
        ConfigIngame.I.GameEnd();
    }

    public void Pause()
    {
        // While the current player is dead, pausing and resuming are both ignored.
        if (Player.Current.dead) return;

        if (pause.activeSelf)
        {
            CommonAnalytics.TrackPauseResume(LevelSelector.LevelInfo);
            pan_game.SetActive(true);
            pause.SetActive(false);
            PapierAMusique.truePause = false;
        }
        else
        {
            CommonAnalytics.TrackPause(LevelSelector.LevelInfo);
            pan_game.SetActive(false);
            pause.SetActive(true);
            PapierAMusique.truePause = true;

            // Infinite labels are filled when pausing because the stage changes during a run:
            // lastStage 4 shows stage 5, the from-start retry always shows stage 1.
            if (Data.I.pref_lastMode.val == IngameMode.Infinite)
            {
                string levelName = TextManager.translate["stage_title"].Replace("%1s", (Data.I.pref_lastStage.val + 1).ToString());
                for (int i = 0; i < txt_pauseLevel.Length; i++)
                    txt_pauseLevel[i].text = levelName;

                txt_stageRetry.text = TextManager.translate["stage_title"].Replace("%1s", 1 + "");
                // A checkpoint stage of 0 counts as no checkpoint, shown with the no-checkpoint
                // title and a non-interactable button.
                txt_checkpointRetry.text = Data.I.pref_lastCheckpointStage.val > 0 ? TextManager.translate["stage_title"].Replace("%1s", (Data.I.pref_lastCheckpointStage.val + 1) + "") : TextManager.translate["no_checkpoint_title"];
                pauseRetryFromCheckpoint.interactable = Data.I.pref_lastCheckpointStage.val > 0;
            }
        }
    }

    public void PauseRetry()
    {
        CommonAnalytics.TrackPauseRetry(LevelSelector.LevelInfo);
        ReloadInGame();
    }

    public void PauseInfinite_RetryFromBegening()
    {
        PluginScript.Instance.track("Pause/RetryFromBegening/" + CommonAnalytics.GetLevelTrack(LevelSelector.LevelInfo));
        // Resetting lastStage before ReloadInGame makes the reload start at stage one and track it
        // as stage 1.
        Data.I.pref_lastStage.val = 0;
        ReloadInGame();
    }
    
    public void PauseInfinite_RetryFromCheckpoint()
    {
        // Only opens the payment popup; the stage changes in Pay_CheckpointInfinite after the
        // player confirms.
        if (Check_CheckpointInfinite())
        {
            PluginScript.Instance.track("Pause/RetryFromCheckpoint/" + CommonAnalytics.GetLevelTrack(LevelSelector.LevelInfo));
            Popup_PayCheckpointInfinite(true);
        }
    }

    public void GameOver() {
        GameOverManager.instance.Display(ennemySP.isSos);
        // Passes false so the enemy spawner stays enabled behind the game-over screen.
        QuitIngame(false);
    }

    public void GoodJob() {
    	SoundLibrary.instance.PauseMusicTrack();
        GoodJobManager.instance.DisplayGoodJob(ennemySP.isSos);
        QuitIngame();
    }

    public void GameOver2Menu() {
        GameOverManager.instance.Hide();

        ResetGame();
        GotoMenu();
    }

    public void GameOver2Game()
    {
        CommonAnalytics.TrackGameOverRetry(LevelSelector.LevelInfo);
        ReloadInGame();
    }

    public void GameOverInfinite_RetryFromBegening()
    {
        PluginScript.Instance.track("GameOver/RetryFromBegening/" + CommonAnalytics.GetLevelTrack(LevelSelector.LevelInfo));
        Data.I.pref_lastStage.val = 0;
        ReloadInGame();
    }

    public void GameOverInfinite_RetryFromCheckpoint()
    {
        if (Check_CheckpointInfinite())
        {
            PluginScript.Instance.track("GameOver/RetryFromCheckpoint/" + CommonAnalytics.GetLevelTrack(LevelSelector.LevelInfo));
            Popup_PayCheckpointInfinite(true);
        }
    }

    /// <summary>
    /// Texts are refreshed even when hiding; the description shows the checkpoint as a 1-based
    /// stage, so checkpoint 4 reads as stage 5.
    /// </summary>
    public void Popup_PayCheckpointInfinite(bool show)
    {
        txt_checkpointDesc.text = TextManager.translate["checkpoint_desc"].Replace("%1s", TextManager.translate["stage_title"].Replace("%1s", (Data.I.pref_lastCheckpointStage.val + 1) + ""));
        txt_checkpointPrice.text = PreLevelInfinite.checkpointPrice + "";
        pan_confirmPayCheckpoint.SetActive(show);
    }

    public bool Check_CheckpointInfinite()
    {
        // Shows the no-checkpoint help and returns false for any checkpoint stage of 0 or below.
        if (Data.I.pref_lastCheckpointStage.val <= 0)
        {
            topUI.helpButton.ClickHelp(TextManager.translate["no_checkpoint_desc"], null, string.Empty, -1);
            return false;
        }
        return true;
    }

    public void Pay_CheckpointInfinite()
    {
        // With 100 coins and a price of 30 the balance drops to 70, the run restarts at the
        // checkpoint stage and the scene reloads; short of coins, only the not-enough-coins help
        // is shown.
        if (Data.I.pref_coins.val >= PreLevelInfinite.checkpointPrice)
        {
            Data.I.pref_coins.val -= PreLevelInfinite.checkpointPrice;
            Data.I.pref_lastStage.val = Data.I.pref_lastCheckpointStage.val;
            ReloadInGame();
        }
        else
            topUI.helpButton.ClickHelp(TextManager.translate["res_not_enough"].Replace("%1s", TextManager.translate["res_coins"].ToLower()), null, string.Empty, -1);
    }

    public void GoodJob2Menu()
    {
        GoodJobManager.instance.Hide();
        ResetGame();
        GotoMenu();
    }
    
    public void GoodJob2Game()
    {
        CommonAnalytics.TrackGoodJobRetry(LevelSelector.LevelInfo);
        ReloadInGame();
    }
    
	/// <summary>
	/// Starts a run: player bullet movers leave demo mode and are emptied, ResetGame rebuilds
	/// state, all players are revived and enabled but garaged except player 0, then the spawner is
	/// enabled.
	/// </summary>
	public void Play(IngameMode mode) {
        Debug.Log("PLAY mode=" + mode);

        go_avatar.SetActive(false);
        PapierAMusique.truePause = false;
        foreach (BulletMoverDirection demo in ConfigIngame.I.playersBulletMover)
        {
            demo.bullets.CleanBullets();
            demo.demo = false;
        }

        ResetGame(mode);
		foreach(Player player in players) {
            player.garage = true;
            player.dead = false;
            player.enabled = true;
        }
        players[0].garage = false;

        // The start panel, top UI, ambiance and arrival sound appear only once the spawner reports
        // the level loaded.
        ennemySP.OnLevelLoaded += () =>
        {
        	pan_topUI.SetActive(true);
            timerBeforeStart.isStartGame = true;
        	pan_startPlaying.SetActive(true);
            SoundLibrary.instance.PlayBeginningAmbiance();
            SoundLibrary.instance.PlayInGameSound("ShipArriving", 0f, false);
        };

        ennemySP.enabled = true;
        ChangeUISide(Data.I.pref_uiMode.val);

        backInGame.gameObject.SetActive(false);
	}

	/// <summary>
	/// Leaves exactly player i out of the garage; i must be a valid index into players.
	/// </summary>
	public void unGarage(int i, bool continuedigit) {
		foreach(Player player in players) {
			player.garage = true;
		}
		players[i].garage = false;
		players[i].pmd.continuedigit = continuedigit;
	}

    /// <summary>
    /// True while either the pause screen or the quit confirmation is shown, so
    /// ReturnToLevelSelector still counts as leaving from pause after swapping them.
    /// </summary>
    public bool PauseIsActive
    {
        get
        {
            return pause.activeSelf || pan_confirmQuit.activeSelf;
        }
    }

    /// <summary>
    /// Tracks which screen the exit came from, then loads the level selector with loadShipConfig
    /// set to true.
    /// </summary>
    public void ReturnToMainMenu()
	{
        if (pan_Pause.activeSelf)
            CommonAnalytics.TrackPauseHome(LevelSelector.LevelInfo);
        else if (GoodJobManager.instance.isActive)
        {
            if (missionType == SOSSequenceType.Rescue)
                PluginScript.Instance.track("GoodJob/SOS/Home/" + CommonAnalytics.GetLevelTrack(LevelSelector.LevelInfo));
            else
                CommonAnalytics.TrackGoodJobHome(LevelSelector.LevelInfo);
        }
        else if (GameOverManager.instance.isOnScreen)
            CommonAnalytics.TrackGameOverHome(LevelSelector.LevelInfo);

    	SoundLibrary.instance.PauseMusicTrack();
		LoadingScreen.loadShipConfig = true;
		LoadingScreen.Go_LoadingScreen(LoadingScreen.LoadingTo.LevelSelector);
	}

    public void ReturnToLevelSelector()
    {
        // In a Rescue SOS mission the first press from pause swaps the pause screen for a quit
        // confirmation and stops; the press from the confirmation continues below.
        if (missionType == SOSSequenceType.Rescue && pause.activeSelf && 
            !pan_confirmQuit.activeSelf)
        {
            pause.SetActive(false);
            pan_confirmQuit.SetActive(true);
            return;
        }

        QuitIngame();

        if (PauseIsActive)
        {
            if (missionType == SOSSequenceType.Rescue)
                PluginScript.Instance.track("Pause/SOS/Home/" + CommonAnalytics.GetLevelTrack(LevelSelector.LevelInfo) + "/NbRetry-" + GameOverSos.nbRetrySOS);
            else
                CommonAnalytics.TrackPauseHome(LevelSelector.LevelInfo);
        }
        else if (GoodJobManager.instance.isActive)
        {
            if (missionType == SOSSequenceType.Rescue)
                PluginScript.Instance.track("GoodJob/SOS/Next/" + CommonAnalytics.GetLevelTrack(LevelSelector.LevelInfo));
            else
                CommonAnalytics.TrackGoodJobNext(LevelSelector.LevelInfo);
        }
        else if (GameOverManager.instance.isOnScreen)
        {
            if (missionType == SOSSequenceType.Rescue)
                PluginScript.Instance.track("GameOver/SOS/Home/" + CommonAnalytics.GetLevelTrack(LevelSelector.LevelInfo) + "/NbRetry-" + GameOverSos.nbRetrySOS);
            else
                CommonAnalytics.TrackGameOverHome(LevelSelector.LevelInfo);
        }

        SoundLibrary.instance.PauseMusicTrack();
        // Unlike ReturnToMainMenu, the level selector is loaded here with loadShipConfig false.
        LoadingScreen.loadShipConfig = false;
        LoadingScreen.Go_LoadingScreen(LoadingScreen.LoadingTo.LevelSelector);
    }

    public void ReloadInGame()
    {
        if(Data.I.pref_lastMode.val == IngameMode.Infinite)
            LevelSelector.SetLevelTrack(Data.I.pref_lastStage.val + 1);
        LoadingScreen.loadShipConfig = false;
        LoadingScreen.Go_LoadingScreen(LoadingScreen.LoadingTo.InGame);
    }
    
    #region docker
     
    public void CheckSoundValue(Slider sfxSlider)
    {
        // Tracks only crossings of zero: from 0 to any positive value is sound on, from positive
        // to 0 is sound off; moves between two positive values only update lastSliderValue.
        if (lastSliderValue == 0 && sfxSlider.value > 0)
        {
            CommonAnalytics.TrackPauseSoundOn();
            SwitchIcnSound(true);
        }
        else if (lastSliderValue > 0 && sfxSlider.value == 0)
        {
            CommonAnalytics.TrackPauseSoundOff();
            SwitchIcnSound(false);
        }
            lastSliderValue = sfxSlider.value;
    }

    private void SwitchIcnSound(bool on)
    {
        // Entry 0 is the sound-off icon and entry 1 the sound-on icon, so icn_sound needs at least
        // two entries.
        icn_sound[0].SetActive(!on);
        icn_sound[1].SetActive(on);
    }
    #endregion
}
