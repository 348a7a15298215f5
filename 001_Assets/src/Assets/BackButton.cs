/*
 * Keeps a static list of enabled BackButton components in enable order, so the last entry is the
 * most recently enabled one; disabling removes it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BackButton : MonoBehaviour
{
    public static List<BackButton> stack = new List<BackButton>();
    public bool lockUI = false;
    public Button.ButtonClickedEvent vnt;
    public bool overrideBackSound;
    public RefAudioClip backSound;

    void OnEnable()
    {
        stack.Add(this);
    }

    void OnDisable()
    {
        stack.Remove(this);
    }
}
