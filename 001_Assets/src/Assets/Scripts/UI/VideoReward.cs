/*
 * Plays the rewarded video at _videoIndex through PluginScript and hands its result to the
 * caller's callback, from a single component found in the scene or created on first use.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class VideoReward : MonoBehaviour
{
    [SerializeField] private int _videoIndex = 0;

    private Action<ShowResult> _callback;

    private static VideoReward _instance;
    public static VideoReward Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<VideoReward>();
                if (_instance == null)
                {
                    GameObject go = new GameObject("VideoReward");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<VideoReward>();
                }
            }
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this);
            return;
        }
        _instance = this;
    }

    void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    public bool IsReady()
    {
        PluginScript plugin = PluginScript.Instance;
        // An index outside listVideoAds, or no plugin, counts as not ready, so Show reports Failed
        // at once instead of calling ShowVideo.
        if (plugin == null || _videoIndex < 0 || _videoIndex >= plugin.listVideoAds.Count)
            return false;
        return plugin.IsVideoReady(_videoIndex);
    }

    /// <summary>
    /// Plays the rewarded video; onResult gets Finished only when the video was watched to the end.
    /// </summary>
    public void Show(Action<ShowResult> onResult)
    {
        if (!IsReady())
        {
            if (onResult != null)
                onResult(ShowResult.Failed);
            return;
        }

        // Only one callback is held, and it waits here until the plugin calls OnVideoEnd.
        _callback = onResult;
        PluginScript.Instance.ShowVideo(_videoIndex, OnVideoEnd);
    }

    void OnVideoEnd(ShowResult result)
    {
        // The callback is taken and cleared before it runs, so a callback that calls Show again
        // keeps its new callback, and a repeated end call finds none.
        Action<ShowResult> callback = _callback;
        _callback = null;
        if (callback != null)
            callback(result);
    }
}
