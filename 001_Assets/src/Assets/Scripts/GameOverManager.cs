using UnityEngine;

public class GameOverManager : MonoBehaviour
{
    [Header("Screens")]
    [SerializeField] private Pan _pan_gameOver = null;
    [SerializeField] private GameOverSos _gameOverSos = null;
    public GameOverInfinite _gameOverInfinite;

    private bool _ended;

    private static GameOverManager _instance;
    public static GameOverManager instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<GameOverManager>();
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        // the game over is left (retry or quit): the level's statistics go into the quests; not before, as the
        // waves go on behind the game over screen and count their enemies in them
        if (_ended && PlayerStats.stats != null && Data.I.pref_lastMode.val != IngameMode.Daily)
            PlayerStats.FinishGame(false);
        if (_instance == this)
            _instance = null;
    }

    public bool isOnScreen
    {
        get
        {
            return (_pan_gameOver != null && _pan_gameOver.gameObject.activeInHierarchy)
                || (_gameOverSos != null && _gameOverSos.isOnScreen)
                || (_gameOverInfinite != null && _gameOverInfinite.isOnScreen);
        }
    }

    /// <summary>
    /// A new game starts: no game over screen, nothing counted yet, the level not ended (the waves of the last one
    /// may have ended behind its game over).
    /// </summary>
    public void Init()
    {
        _ended = false;
        ConfigIngame.levelEnded = false;
        Hide();
        if (_gameOverSos)
            _gameOverSos.Init();
        if (_gameOverInfinite)
            _gameOverInfinite.Clear();
    }

    /// <summary>
    /// Every ship is lost (or, in SOS, too many astronauts): shows the game over screen of the mode.
    /// </summary>
    public void Display(bool isSos)
    {
        if (isSos && _gameOverSos)
        {
            _gameOverSos.Display();
        }
        else if (Data.I.pref_lastMode.val == IngameMode.Infinite && _gameOverInfinite)
        {
            _gameOverInfinite.Display();
            OnEndGame();
        }
        else
        {
            _pan_gameOver.gameObject.SetActive(true);
            OnEndGame();
        }
    }

    public void Hide()
    {
        if (_pan_gameOver)
            _pan_gameOver.gameObject.SetActive(false);
        if (_gameOverSos)
            _gameOverSos.Hide();
        if (_gameOverInfinite)
            _gameOverInfinite.Hide();
    }

    /// <summary>
    /// What every game over does once: the game over is tracked and the music stops.
    /// </summary>
    public void OnEndGame()
    {
        if (_ended)
            return;
        _ended = true;

        if (Data.I.pref_lastMode.val == IngameMode.Infinite)
            CommonAnalytics.TrackGameOver(LevelSelector.LevelInfo, Data.I.pref_lastStage.val + 1);
        else
            CommonAnalytics.TrackGameOver(LevelSelector.LevelInfo, (int)Score.score);

        SoundLibrary.instance.PauseInGameMusic();
    }
}
