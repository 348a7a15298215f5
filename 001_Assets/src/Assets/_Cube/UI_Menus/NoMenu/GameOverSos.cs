/*
 * Shows the SOS game-over panel, counts rescues that are lost, and offers a rewarded-video retry.
 * OnRescueGone ends the game once the rescues still possible can no longer reach SOSManager.RankC;
 * otherwise it only plays a failure message and sound. Display picks the intro text by whether the
 * player has lives left, activates the panel and notifies GameOverManager. OnVideo shows the video
 * when it is ready, and OnVideoResult retries the level only after a finished view, hiding the
 * panel before returning to the game.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class GameOverSos : MonoBehaviour
{
    [SerializeField] TranslatedString _loseRescueString;
    [SerializeField] TranslatedString _loseShipString;
    [SerializeField] Text _introText = null;
    
    [SerializeField] Pan _pan = null;

    public bool isOnScreen
    {
        get
        {
            return _pan.gameObject.activeInHierarchy;
        }
    }

    /// <summary>
    /// Static, so the retry count is shared by all instances and is never reset here; each retry
    /// raises it and its value ends the analytics event name.
    /// </summary>
    public static int nbRetrySOS = 0;

    static readonly string trackName = "GameOver/SOS/";
    static readonly string trackAction = "Retry";
    static readonly string translateKey_NoVideo = "res_UnityAds_novideoavaible";

    int _rescueCountGone = 0;

    /// <summary>
    /// Must run at level start, because OnRescueGone measures the rescues left against this
    /// counter.
    /// </summary>
    public void Init()
    {
        _rescueCountGone = 0;
    }

    public void OnRescueGone()
    {
        _rescueCountGone++;
        // Example: sosMaxScore 10, three rescues gone and sosScore 4 leaves 3 possible; with RankC
        // 8 the player still needs 4, and since 4 > 3 the game ends.
        int nbRescueLeft = Score.I.sosMaxScore - _rescueCountGone - Score.I.sosScore;
        int neededRescue = SOSManager.RankC - Score.I.sosScore;
        if (neededRescue > nbRescueLeft)
        {
            Menu.I.GameOver();
        }
        else
        {
            Score.I.ShowTextEvent(Score.TextType.FailRescueSOS);
            SoundEventManager.I.PlayLocked(SoundLibrary.instance.sosRescueFailed);
        }
    }

    public void Display()
    {
        if(PlayerLifes.GetLifes() > 0)
        {
            _introText.text = _loseRescueString.str;
        }
        else
        {
            _introText.text = _loseShipString.str;
        }

        _pan.gameObject.SetActive(true);
        GameOverManager.instance.OnEndGame();
    }

    public void Hide()
    {
        _pan.gameObject.SetActive(false);
    }

    public void OnVideo()
    {
        if (VideoReward.Instance.IsReady())
        {
            nbRetrySOS++;
            // The event path is trackName, the level track, trackAction and the retry count, for
            // example "GameOver/SOS/<level>/Retry/NbRetry-2".
            PluginScript.Instance.track(trackName + CommonAnalytics.GetLevelTrack(LevelSelector.LevelInfo) + "/" + trackAction + "/NbRetry-" + nbRetrySOS);
            VideoReward.Instance.Show(OnVideoResult);
        }
        else
        {
            Menu.I.topUI.helpButton.ClickHelp(TextManager.translate[translateKey_NoVideo], null);
        }
    }

    void OnVideoResult(ShowResult result)
    {
        // Failed and Skipped both show the no-video help text and grant nothing; only Finished
        // leads to a retry.
        switch (result)
        {
            case ShowResult.Failed:
                Menu.I.topUI.helpButton.ClickHelp(TextManager.translate[translateKey_NoVideo], null);
                CommonAnalytics.TrackUnityAdsFailed(trackName + trackAction);
                break;
            case ShowResult.Skipped:
                Menu.I.topUI.helpButton.ClickHelp(TextManager.translate[translateKey_NoVideo], null);
                CommonAnalytics.TrackUnityAdsSkipped(trackName + trackAction);
                break;
            case ShowResult.Finished:
                CommonAnalytics.TrackUnityAdsReward(trackName + trackAction);
                RetryLevel();

                break;
        }
    }

    void RetryLevel()
    {
        // The panel is hidden first so it does not stay active over the resumed game.
        Hide();
        Menu.I.GameOver2Game();
    }

    public void GoToLevelSelector()
    {
        Menu.I.ReturnToLevelSelector();
    }
}
