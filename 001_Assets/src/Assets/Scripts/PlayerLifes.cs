/*
 * Shows the player's remaining lives as ship icons and counts them by colour: an icon tinted
 * enableColor is a live ship, and one tinted disableColor is lost. Init fills the first three
 * icons with the ships in the current configuration's three main slots. A fourth icon serves as an
 * extra life, and GetLifes counts it only once UsedExtraLife is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerLifes : MonoBehaviour
{
    static PlayerLifes _I = null;

    float _currentSize = 0;
    public float currentSize
    {
        get { return _currentSize; }
    }

    public void Init()
    {
        //Init life
        int id = Data.I.pref_configMain1[Data.I.pref_currentConfig.val];
        // Assumes at least three icons, ordered like the three main slots.
        lifes[0].sprite = Data.I.Lib.GetShip(id);

        id = Data.I.pref_configMain2[Data.I.pref_currentConfig.val];
        lifes[1].sprite = Data.I.Lib.GetShip(id);

        id = Data.I.pref_configMain3[Data.I.pref_currentConfig.val];
        lifes[2].sprite = Data.I.Lib.GetShip(id);

        for (int i = 0; i < lifes.Length; i++)
        {
            lifes[i].color = enableColor;
        }

        _currentSize = sizeFor3;
        extraLife.gameObject.SetActive(false);
    }
	
    public static PlayerLifes I
    {
        get
        {
            if (_I == null)
            {
                // Looked up in the scene once, then cached in a static.
                _I = FindObjectOfType<PlayerLifes>();
            }
            return _I;
        }
    }

    public static int GetLifes()
    {
        int enabledShip = 0;
        // With four icons and no extra life used, only indexes 0 to 2 are checked.
        for (int i = 0; i < I.lifes.Length - (UsedExtraLife ? 0 : 1); i++) //extra life, take only first three ships
        {
            if (I.lifes[i].color == I.enableColor)
            {
                enabledShip++;
            }
        }
        return enabledShip;
    }

    static bool _usedExtraLife = false;

    public static bool UsedExtraLife
    {
        get
        {
            return _usedExtraLife;
        }
        set
        {
            if (value != _usedExtraLife)
            {
                _usedExtraLife = value;

            }
        }
    }

    public Image[] lifes;

    [Header("Lifes")]
    public Color disableColor = new Color(0, 0, 0, .5f);
    public Color enableColor = new Color(1, 1, 1, 1);
    public float sizeFor3 = 171;
    public float sizeFor4 = 228;


    [Header("Extra Life")]
    public RectTransform lifeContainer;
    public GameObject extraLife;
    public InGameButton btnSwitch;



    public void OnKill(int index)
    {
        lifes[index].color = disableColor;
    }

    public void AddLife(int index)
    {
        lifes[index].color = enableColor;
        // The switch button is re-enabled only when more than one life remains afterwards.
        if (GetLifes() > 1)
            btnSwitch.EnableAll(true);

    }

    public void ResetLifes()
    {
        Init();
        btnSwitch.EnableAll(true);
    }
}
