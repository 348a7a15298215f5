/*
 * Init loads the background texture, Display stores a callback and shows the panel, and Continue
 * runs that callback, so Display must come before Continue.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndScreen : MonoBehaviour
{
    [SerializeField] private string _url;
    [SerializeField] private Pan _pan;
    [SerializeField] private RawImage _bg;
    [SerializeField] private string _texturePath;
    private System.Action _after;
    public void Init()
    {
        _bg.texture = ResLoader.I.Get<Texture>(_texturePath);
    }

    public void Display(System.Action after)
    {
        _after = after;
        _pan.gameObject.SetActive(true);
    }

    public void OnWebsiteButton()
    {
        Application.OpenURL(_url);
    }

    public void Continue()
    {
        _after();
    }
    
}
