/*
 * Toggles the rage mode singleton from a UI button and mirrors its state as "On" or "Off" in a
 * text label. Awake destroys the component's own GameObject at once, so Start does not run for
 * that instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class DEBUG_RageActivator : MonoBehaviour
{

    [SerializeField]
    private Text _infos;

    void Awake()
    {
        DestroyImmediate(gameObject);
    }

    void Start()
    {
        if (RageMode.instance.DEBUG_isActivate)
        {
            Activate();
        }
        else
        {
            Desactivate();
        }
    }

    /// <summary>
    /// Each click flips the current flag, so the label and the mode stay in step.
    /// </summary>
    public void OnClick()
    {
        if (RageMode.instance.DEBUG_isActivate)
        {
            Desactivate();
        }
        else
        {
            Activate();
        }
    }

    public void Activate()
    {
        _infos.text = "On";
        RageMode.instance.Activate();
    }

    public void Desactivate()
    {
        _infos.text = "Off";
        RageMode.instance.Desactivate();
    }
}
