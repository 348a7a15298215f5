/*
 * Keeps a game-services panel in step with the sign-in state reported by PluginScript, and sends
 * the panel's buttons (connect, disconnect, leaderboards, achievements) to the plugin, logging
 * each action to analytics with the active scene's name. The sign-in events are subscribed in
 * Awake, or later by Connect, and each of them calls RefreshPanel. A panel has to assign itself to
 * current for RefreshPanel to change anything, since it returns at once when current is null.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GPGSManager : MonoBehaviour
{
    [SerializeField] private TranslatedString _connectString;
    [SerializeField] private TranslatedString _disconnectString;
    [SerializeField] private Color _iconConnected = Color.white;
    [SerializeField] private Color _iconDisconnected = new Color(1, 1, 1, 0.5f);

    [System.NonSerialized]
    public GPGSPanel current;

    private bool _subscribed;

    private static GPGSManager _instance;
    /// <summary>
    /// If no instance is registered, it looks for one in the scene and, failing that, creates a
    /// persistent GameObject carrying the component, so the getter never returns null.
    /// </summary>
    public static GPGSManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GPGSManager>();
                if (_instance == null)
                {
                    GameObject go = new GameObject("GPGSManager");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<GPGSManager>();
                }
            }
            return _instance;
        }
    }

    void Awake()
    {
        // A duplicate destroys only its own component, not its GameObject, and returns before
        // subscribing, so each sign-in event reaches a single handler.
        if (_instance != null && _instance != this)
        {
            Destroy(this);
            return;
        }
        _instance = this;
        Subscribe();
    }

    void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
        if (_subscribed)
        {
            CollectionEventManager.eventGameServices_onSignInSucceeded -= OnSignInChanged;
            CollectionEventManager.eventGameServices_onSignInFailed -= OnSignInChanged;
            CollectionEventManager.eventGameServices_onSignInCanceled -= OnSignInChanged;
            _subscribed = false;
        }
    }

    void Subscribe()
    {
        // Connect calls this on every press, and the flag stops the handlers from being added
        // again, which would refresh the panel several times per event.
        if (_subscribed)
            return;
        CollectionEventManager.eventGameServices_onSignInSucceeded += OnSignInChanged;
        CollectionEventManager.eventGameServices_onSignInFailed += OnSignInChanged;
        CollectionEventManager.eventGameServices_onSignInCanceled += OnSignInChanged;
        _subscribed = true;
    }

    void OnSignInChanged()
    {
        RefreshPanel();
    }

    bool isSignedIn
    {
        get { return PluginScript.Instance != null && PluginScript.Instance.isSignedIn(); }
    }

    static string trackParam
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    /// <summary>
    /// Shows on the current panel whether the player is signed in: the button's text, the icon, and the buttons that need a sign-in.
    /// </summary>
    public void RefreshPanel()
    {
        if (current == null)
            return;

        bool signed = isSignedIn;

        TranslatedString label = signed ? _disconnectString : _connectString;
        // The label is written only when it has a key and the translation table exists; otherwise
        // the text keeps its previous value.
        if (current.connectText != null && label != null && !string.IsNullOrEmpty(label.key) && TextManager.translate != null)
            current.connectText.text = label.str;
        if (current.gpgsIcon != null)
            current.gpgsIcon.color = signed ? _iconConnected : _iconDisconnected;
        if (current.leaderboard != null)
            current.leaderboard.interactable = signed;
        if (current.achievement != null)
            current.achievement.interactable = signed;
    }

    public void Connect()
    {
        Subscribe();
        // Subscribing happens first, so even on Amazon builds or without the plugin the panel will
        // follow later sign-in events.
        if (PluginScript.Instance == null || AndroidPlugin.Core.IsAmazon())
            return;
        CommonAnalytics.TrackGameServicesConnect(trackParam);
        PluginScript.Instance.GPGSLogin();
        // This shows the state right after the login request; the outcome arrives later through
        // the sign-in events.
        RefreshPanel();
    }

    public void Disconnect()
    {
        if (PluginScript.Instance == null)
            return;
        CommonAnalytics.TrackGameServicesDisconnect(trackParam);
        PluginScript.Instance.GPGSLogout();
        RefreshPanel();
    }

    public void Leaderboards()
    {
        // When signed out, pressing this starts a sign-in instead, and the player has to press
        // again once signed in to see the board.
        if (!isSignedIn)
        {
            Connect();
            return;
        }
        CommonAnalytics.TrackGameServicesLeaderboards(trackParam);
        PluginScript.Instance.showLeaderboards();
    }

    public void Achievements()
    {
        if (!isSignedIn)
        {
            Connect();
            return;
        }
        CommonAnalytics.TrackGameServicesAchievement(trackParam);
        PluginScript.Instance.showAchievements();
    }
}
