/// <summary>
/// Most static methods here build one slash-separated path and pass it to
/// PluginScript.Instance.track. Level-bound events take a LevelIdentifier, whose nested
/// implementations format the mode, pack and level parts with four-digit zero padding, so the same
/// level always yields the same suffix. The rate and share prompts keep the context of the last
/// shown prompt in static fields, and the answer events sent later append it. A Show call must
/// therefore come before the matching Yes, No, Close or NeverAgain call.
/// </summary>
public class CommonAnalytics
{
    /// <summary>
    /// Supplies the level part of a tracking path. Each nested implementation implements
    /// analystring explicitly, so it can only be called through this interface.
    /// </summary>
    public interface LevelIdentifier
    {
        string analystring();
    }
    public class ModeLevel : LevelIdentifier
    {
        int l;
        string m;
        public ModeLevel(string _m, int _l)
        {
            m = _m;
            l = _l;
        }
        string LevelIdentifier.analystring()
        {
            // Gives the mode name, a slash, then the level padded to four digits: mode "Classic"
            // with level 7 gives "Classic/0007". A level above 9999 keeps all its digits.
            return "" + m + "/" + l.ToString("0000");
        }
    }
    public class PackLevel : LevelIdentifier
    {
        int p, l;
        public PackLevel(int _p, int _l)
        {
            p = _p;
            l = _l;
        }
        string LevelIdentifier.analystring()
        {
            // Pack 3 with level 12 gives "0003-0012".
            return p.ToString("0000") + "-" + l.ToString("0000");
        }
    }
    public class Level : LevelIdentifier
    {
        int l;
        public Level(int _l)
        {
            l = _l;
        }
        string LevelIdentifier.analystring()
        {
            // Level 42 gives "0042".
            return l.ToString("0000");
        }
    }
    public class ModePackLevel : LevelIdentifier
    {
        int l, p;
        string m;
        public ModePackLevel(string _m, int _p, int _l)
        {
            l = _l;
            m = _m;
            p = _p;
        }
        string LevelIdentifier.analystring()
        {
            // Mode "Classic", pack 2 and level 5 give "Classic/0002-0005".
            return m + "/" + p.ToString("0000") + "-" + l.ToString("0000");
        }
    }
    public class Mode : LevelIdentifier
    {
        string m;
        public Mode(string _m)
        {
            m = _m;
        }
        string LevelIdentifier.analystring()
        {
            // Returns the mode name unchanged, with no padding or separator.
            return m;
        }
    }

    // fixed tracks
    public enum T
    {
        HomeNewsletter, SettingsNewsletter, HomeFacebook, HomeSettings, HomeShare, EndScreenFacebook, EndScreenShare
    }
    /// <summary>
    /// Each T member's position is its index in this array, so both must keep the same order and
    /// length (seven each). A member with no matching string makes Track throw
    /// IndexOutOfRangeException.
    /// </summary>
    static string[] fixedtracks = { "Home/Newsletter", "Settings/Newsletter", "Home/Facebook", "Home/Settings", "Home/Share", "EndScreenFacebook", "EndScreenShare"};


    public static string ask4RatePref = "CommonAnalytics_ASK4RATE_COUNTER";

    public static void Track(T tracker)
    {
        // Casts the enum to its position, so T.HomeShare (position 4) sends "Home/Share".
        PluginScript.Instance.track(fixedtracks[(int)tracker]);
    }

    public static string GetLevelTrack(LevelIdentifier level)
    {
        // Builds the same level suffix the tracking calls append, without sending anything.
        return level.analystring();
    }

    public static void TrackHome()
    {
        PluginScript.Instance.track("Home");
    }

    public static void TrackPlay()
    {
        PluginScript.Instance.track("Home/Play");
    }

    public static void TrackAppOfDay()
    {
        PluginScript.Instance.track("Home/AppOfDay");
    }

    public static void TrackMoreGames()
    {
		PluginScript.Instance.track("Home/MoreGames");
    }

	/// <summary>
	/// Holds the context of the most recent rate prompt ("Home" or "GoodJob") and stays null until
	/// a Show call. String concatenation turns null into an empty string, so an answer sent first
	/// ends in a bare slash, as in "Ask4Rate/Yes/".
	/// </summary>
	static string ask4rate_status;
	static void ask4rate(string s) 
    {
		// Stored before tracking so the answer methods below reuse it. A later Show call
		// overwrites it, so only the last prompt's context is kept.
		ask4rate_status = s;
		PluginScript.Instance.track("Ask4Rate/" + s);
	}
	public static void ShowAsk4RateHome()
    {
		ask4rate("Home");
	}
    public static void ShowAsk4RateIngame()
    {
		ask4rate("GoodJob");
	}
    public static void Ask4RateYes()
    {
		// After ShowAsk4RateIngame this sends "Ask4Rate/Yes/GoodJob".
		PluginScript.Instance.track("Ask4Rate/Yes/" + ask4rate_status);
	}
    public static void Ask4RateNo()
    {
		PluginScript.Instance.track("Ask4Rate/No/" + ask4rate_status);
	}
    public static void Ask4RateClose()
    {
        PluginScript.Instance.track("Ask4Rate/Close/" + ask4rate_status);
	}
	public static void Ask4RateNeverAgain() {
		PluginScript.Instance.track("Ask4Rate/NeverAskAgain/" + ask4rate_status);
	}


    /// <summary>
    /// Uses the same scheme as the rate prompt but is stored separately, so a share prompt and a
    /// rate prompt shown in turn do not overwrite each other's context.
    /// </summary>
    static string ask4share_status;
    static void ask4share(string s)
    {
        ask4share_status = s;
        PluginScript.Instance.track("Ask4Share/" + s);
    }
    public static void ShowAsk4ShareHome()
    {
        ask4share("Home");
    }

    public static void ShowAsk4ShareIngame()
    {
        ask4share("GoodJob");
    }

    public static void Ask4ShareYes()
    {
        PluginScript.Instance.track("Ask4Share/Yes/" + ask4share_status);
    }
    public static void Ask4ShareNo()
    {
        PluginScript.Instance.track("Ask4Share/No/" + ask4share_status);
    }
    public static void Ask4ShareClose()
    {
        PluginScript.Instance.track("Ask4Share/Close/" + ask4share_status);
    }
    public static void Ask4ShareNeverAgain()
    {
        PluginScript.Instance.track("Ask4Share/NeverAskAgain/" + ask4share_status);
    }

    public static void TrackLevelSelector()
    {
        PluginScript.Instance.track("Home/LevelSelector");
    }

    public static void TrackNewGame(LevelIdentifier level)
    {
        // A Level(3) sends "NewGame/0003".
        PluginScript.Instance.track("NewGame/" + level.analystring());
    }

    public static void TrackShop(string param, string item)
    {
        // A param of "x" with an item of "y" sends "Shop-x/Buy/y".
        PluginScript.Instance.track("Shop-" + param + "/Buy/" + item);
    }
    public static void TrackShopNoMoney(string param)
    {
        PluginScript.Instance.track("Shop-" + param + "/NoMoney");
    }
    

    public static void TrackGoodJob(LevelIdentifier level)
    {
        PluginScript.Instance.track("GoodJob/" + level.analystring());
    }
    public static void TrackGoodJob(LevelIdentifier level, int score)
    {
        // The score is padded to eight digits: Level(3) with score 1234 sends
        // "GoodJob/0003/Score00001234". A negative score keeps its minus sign before the padded
        // digits.
        PluginScript.Instance.track("GoodJob/" + level.analystring() + "/Score" + score.ToString("D8"));
    }
    public static void TrackGoodJobNext(LevelIdentifier level)
    {
        // The follow-up action comes before the level here, giving "GoodJob/Next/0003".
        PluginScript.Instance.track("GoodJob/Next/" + level.analystring());
    }
    public static void TrackGoodJobRetry(LevelIdentifier level)
    {
        PluginScript.Instance.track("GoodJob/Retry/" + level.analystring());
    }
    public static void TrackGoodJobHome(LevelIdentifier level)
    {
        PluginScript.Instance.track("GoodJob/Home/" + level.analystring());
    }

    public static void TrackPause(LevelIdentifier level)
    {
        PluginScript.Instance.track("Pause/" + level.analystring());
    }
    public static void TrackPauseResume(LevelIdentifier level)
    {
        PluginScript.Instance.track("Pause/Resume/" + level.analystring());
    }
    public static void TrackPauseRetry(LevelIdentifier level)
    {
        PluginScript.Instance.track("Pause/Retry/" + level.analystring());
    }
    public static void TrackPauseHome(LevelIdentifier level)
    {
        PluginScript.Instance.track("Pause/Home/" + level.analystring());
    }
    public static void TrackPauseSoundOn()
    {
        PluginScript.Instance.track("Pause/Sounds/On");
    }
    public static void TrackPauseSoundOff()
    {
        PluginScript.Instance.track("Pause/Sounds/Off");
    }

    public static void TrackGameOver(LevelIdentifier level)
    {
        PluginScript.Instance.track("GameOver/" + level.analystring());
    }
    public static void TrackGameOver(LevelIdentifier level, int score)
    {
        // Uses the same layout as the GoodJob score path, with "GameOver" at the front.
        PluginScript.Instance.track("GameOver/" + level.analystring() + "/Score" + score.ToString("D8"));
    }
    public static void TrackGameOverRetry(LevelIdentifier level)
    {
        PluginScript.Instance.track("GameOver/Retry/" + level.analystring());
    }
    public static void TrackGameOverHome(LevelIdentifier level)
    {
        PluginScript.Instance.track("GameOver/Home/" + level.analystring());
    }
   
    

    public static void HintAlready(LevelIdentifier level)
    {
        // Each hint event is one path segment followed by the level suffix, so Level(3) sends
        // "HintAlready/0003".
        PluginScript.Instance.track("HintAlready/" + level.analystring());
    }
    public static void HintRequestInapp(LevelIdentifier level)
    {
        PluginScript.Instance.track("HintRequestInapp/" + level.analystring());
    }
    public static void HintPaid(LevelIdentifier level)
    {
        PluginScript.Instance.track("HintPaid/" + level.analystring());
    }
    public static void HintRequest24(LevelIdentifier level)
    {
        PluginScript.Instance.track("HintRequest24/" + level.analystring());
    }
    public static void HintOK24h(LevelIdentifier level)
    {
        PluginScript.Instance.track("HintOK24h/" + level.analystring());
    }

    public static void HintRequestVideo(LevelIdentifier level)
    {
        PluginScript.Instance.track("HintRequestVideo/" + level.analystring());
    }
    public static void HintPlayVideo(LevelIdentifier level)
    {
        PluginScript.Instance.track("HintPlayVideo/" + level.analystring());
    }
    public static void HintOKVideo(LevelIdentifier level)
    {
        PluginScript.Instance.track("HintOKVideo/" + level.analystring());
    }
    public static void SolutionOKVideo(LevelIdentifier level)
    {
        PluginScript.Instance.track("SolutionOKVideo/" + level.analystring());
    }
    //Old version of HintRequestVideo, HintPlayVideo and HintOKVideo (to not send a null value)
    public static void HintRequestVideo()
    {
        // The trailing slash is kept, so these paths differ from the level-bound ones only by an
        // empty level part.
        PluginScript.Instance.track("HintRequestVideo/");
    }
    public static void HintPlayVideo()
    {
        PluginScript.Instance.track("HintPlayVideo/");
    }
    public static void HintOKVideo()
    {
        PluginScript.Instance.track("HintOKVideo/");
    }
    

    public static void TrackUnityAds(string param)
    {
        // The param is appended as given after the ad state, as in "UnityAds/Ready/x".
        PluginScript.Instance.track("UnityAds/Ready/" + param);
    }
    public static void TrackUnityAdsYes(string param)
    {
        PluginScript.Instance.track("UnityAds/Yes/" + param);
    }
    public static void TrackUnityAdsNo(string param)
    {
        PluginScript.Instance.track("UnityAds/No/" + param);
    }
    public static void TrackUnityAdsFailed(string param)
    {
        PluginScript.Instance.track("UnityAds/Failed/" + param);
    }
    public static void TrackUnityAdsSkipped(string param)
    {
        PluginScript.Instance.track("UnityAds/Skipped/" + param);
    }
    public static void TrackUnityAdsReward(string param)
    {
        PluginScript.Instance.track("UnityAds/Reward/" + param);
    }


    public static void TrackTryBuy(string item)
    {
        // The three purchase paths share the "InApp/" prefix and end with the same item string, so
        // TryBuy, BuyOk and BuyFail events for one item can be matched.
        PluginScript.Instance.track("InApp/TryBuy/" + item);
    }
    public static void TrackBuyOk(string item)
    {
        PluginScript.Instance.track("InApp/BuyOk/" + item);
    }
    public static void TrackBuyFail(string item)
    {
        PluginScript.Instance.track("InApp/BuyFail/" + item);
    }

    public static void TrackSettingsSoundOn()
    {
        PluginScript.Instance.track("Settings/Sound/On");
    }
    public static void TrackSettingsSoundOff()
    {
        PluginScript.Instance.track("Settings/Sound/Off");
    }
    public static void TrackSettingsMusicOn()
    {
        PluginScript.Instance.track("Settings/Music/On");
    }
    public static void TrackSettingsMusicOff()
    {
        PluginScript.Instance.track("Settings/Music/Off");
    }
    public static void TrackSettingsPrivacyPolicies()
    {
        PluginScript.Instance.track("Settings/PrivacyPolicies");
    }
    public static void TrackFacebookConnect()
    {
        PluginScript.Instance.track("Settings/Facebook/Connect");
    }
    public static void TrackFacebookDisconnect()
    {
        PluginScript.Instance.track("Settings/Facebook/Disonnect");
    }

    public static void TrackHomeToQuit()
    {
        PluginScript.Instance.track("Home/Quit");
    }
    public static void TrackQuitYes()
    {
        PluginScript.Instance.track("Quit/Yes");
    }
    public static void TrackQuitNo()
    {
        PluginScript.Instance.track("Quit/No");
    }
    public static void TrackQuitOtherGames()
    {
        PluginScript.Instance.track("Quit/OtherGames");
    }

    public static void TrackLauncher(string param, LevelIdentifier level)
    {
        // The caller's context goes first: param "Home" with Level(3) gives "Home/Launcher/0003".
        // The leading empty string makes a null param contribute nothing.
        PluginScript.Instance.track("" + param + "/Launcher/" + level.analystring());
    }
    public static void TrackLauncherBonusOn(string param, LevelIdentifier level, string bonus)
    {
        // A bonus named "x" adds "/x/On" after the level, as in "Home/Launcher/0003/x/On".
        PluginScript.Instance.track("" + param + "/Launcher/" + level.analystring() + "/" + bonus + "/On");
    }
    public static void TrackLauncherBonusOff(string param, LevelIdentifier level, string bonus)
    {
        PluginScript.Instance.track("" + param + "/Launcher/" + level.analystring() + "/" + bonus + "/Off");
    }

    public static void TrackGameServices(string param)
    {
        // The caller's screen name prefixes the GameServices path, as in
        // "Home/GameServices/Connect".
        PluginScript.Instance.track("" + param + "/GameServices");
    }
    public static void TrackGameServicesConnect(string param)
    {
        PluginScript.Instance.track("" + param + "/GameServices/Connect");
    }
    public static void TrackGameServicesDisconnect(string param)
    {
        PluginScript.Instance.track("" + param + "/GameServices/Disconnect");
    }
    public static void TrackGameServicesAchievement(string param)
    {
        PluginScript.Instance.track("" + param + "/GameServices/ShowAchievements");
    }
    public static void TrackGameServicesLeaderboards(string param)
    {
        PluginScript.Instance.track("" + param + "/GameServices/ShowLeaderboards");
    }

    public static void TrackEndScreen()
    {
        PluginScript.Instance.track("EndScreen");
    }
    public static void TrackEndScreenRate()
    {
        PluginScript.Instance.track("EndScreen/Rate");
    }
    public static void TrackEndScreenReset()
    {
        PluginScript.Instance.track("EndScreen/Reset");
    }
    public static void TrackEndScreenResetYes()
    {
        // Reset answers nest one level under "EndScreen/Reset".
        PluginScript.Instance.track("EndScreen/Reset/Yes");
    }
    public static void TrackEndScreenResetNo()
    {
        PluginScript.Instance.track("EndScreen/Reset/No");
    }
    public static void TrackEndScreenHome()
    {
        PluginScript.Instance.track("EndScreen/Home");
    }
}
