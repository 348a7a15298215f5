/*
 * Drives a slider-based gauge. Activate and Desactivate show or hide the slider's GameObject.
 * Actualize sets the fill and tints both the background and top images with one of three Inspector
 * colors.
 */
using UnityEngine;
using UnityEngine.UI;

public class RageBar : MonoBehaviour
{
    [Header("Colors")]
    [SerializeField]
    private Color _loadingColor;

    [SerializeField]
    private Color _readyColor;

    [SerializeField]
    private Color _useColor;

    [Header("Linking")]
    [SerializeField]
    private Slider _slider;

    [SerializeField]
    private Image _background;

    [SerializeField]
    private Image _top;

    public void Activate()
    {
        _slider.gameObject.SetActive(true);
    }

    public void Desactivate()
    {
        _slider.gameObject.SetActive(false);
    }

    /// <summary>
    /// The use color wins whenever rageOn is true. Otherwise a value of 1 or more picks the ready
    /// color and anything lower the loading color, so 0.99 still shows the loading color.
    /// </summary>
    public void Actualize(float value, bool rageOn)
    {
        _slider.value = value;

        if (rageOn)
        {
            SetColor(_useColor);
        }
        else
        {
            if (value >= 1f)
            {
                SetColor(_readyColor);
            }
            else
            {
                SetColor(_loadingColor);
            }
        }
    }

    private void SetColor(Color color)
    {
        _background.color = color;
        _top.color = color;
    }
}
