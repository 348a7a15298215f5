/*
 * Links a UI panel to the GPGSManager singleton. Enabling or showing the panel makes it the
 * manager's current panel and asks the manager to refresh it, and disabling clears that reference.
 * Its buttons pass connect, leaderboard and achievement requests to the manager, and the icon,
 * text and button properties let the manager update the display.
 */
using UnityEngine;
using UnityEngine.UI;

public class GPGSPanel : MonoBehaviour {

	[SerializeField]	private Pan _pan = null;

	[SerializeField]	private Image _gpgsIcon = null;
	public Image gpgsIcon { get{ return _gpgsIcon; } }

	[SerializeField]	private Text _text = null;
	[SerializeField]	private AdvancedButton _leaderboardButton = null;
	public AdvancedButton leaderboard { get{ return _leaderboardButton; } }

	[SerializeField]	private AdvancedButton _achievementButton = null;
	public AdvancedButton achievement { get{ return _achievementButton; } }

	public Text connectText { get { return _text; } }

	private void OnEnable ()
	{
		Register();
	}

	public void Register ()
	{
		GPGSManager.instance.current = this;
		Refresh();
	}

	private void OnDisable ()
	{
		GPGSManager.instance.current = null;
	}

	public void DisplayPanel ()
	{
		Register();
		_pan.gameObject.SetActive(true);
	}

	public void Refresh ()
	{
        GPGSManager.instance.RefreshPanel();
    }

	public void Connect ()
	{
        // The one button toggles the connection: a signed-in player is disconnected, and anyone
        // else is connected.
        if (PluginScript.Instance.isSignedIn())
        {
            GPGSManager.instance.Disconnect();
        }
        else
            GPGSManager.instance.Connect();
    }

    public void Leaderboards()
    {
        GPGSManager.instance.Leaderboards();
    }

    public void Achievements()
    {
        GPGSManager.instance.Achievements();
    }
}
