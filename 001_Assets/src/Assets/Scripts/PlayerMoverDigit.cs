/*
 * Moves the player ship by finger drag. Touch events from BoardEvent place the ship relative to
 * where the drag began, scaled per mode and clamped inside the parent rectangle. Horizontal speed
 * sets a target tilt that decays toward zero, and the visible model follows it over time. A press
 * may start the game through ConfigIngame, and a release pauses it once the start timer allows
 * play. The mode comes from a stored preference and follows its changes.
 */
using UnityEngine;
using System;

[Serializable]
public class PlayerPreferenceEnumMoverDigitMode : PlayerPreferenceEnum<PlayerMoverDigit.Mode> { }
[Serializable]
public class ScriptFieldPlayerPreferenceEnumMoverDigitMode : ScriptField<PlayerPreferenceEnumMoverDigitMode> { }
public class PlayerMoverDigit : PlayerComponent
{

    public Mode mode;

    public enum Mode
    {
        Dynamique,
        Normal
    }
    public ScriptFieldPlayerPreferenceEnumMoverDigitMode field;
    /// <summary>
    /// Indexed by Mode: Dynamique scales finger motion by 1.35 horizontally and 1.5 vertically, and
    /// Normal copies it 1:1.
    /// </summary>
    static Vector2[] moveScales = { new Vector2(1.35f,1.5f), new Vector2(1f,1f)};
    void Awake()
    {
        mode = field.f.val;
        field.f.onchange += x => { mode = x; };
    }
    public Vector2 moveScale
    {
        get
        {
            return moveScales[(int)mode];
        }
    }
    static float digitSize
    {
        get
        {
            float dpi = PluginScript.Instance.dpi();
            // Fifty units at a 160 dpi baseline, so a 320 dpi screen gives 100.
            return 50 * dpi / 160;
        }
    }
    static Vector2[] moveDecales__;
    

    static Vector2[] moveDecales {
        get
        {
            if (moveDecales__ == null)
            {
                // Built on first use and then kept, so the dpi read at that moment holds for the
                // rest of the run; both modes add digitSize to the touch point's y.
                moveDecales__ = new Vector2[]{new Vector2(0,digitSize),new Vector2(0,digitSize)};
            }
            return moveDecales__;
        }
    }
    public Vector2 decale
    {
        get
        {
            return moveDecales[(int)mode];
        }
    }

    RectTransform container_;
    RectTransform container
    {
        get
        {
            if (!container_)
            {
                container_ = transform.parent.GetComponent<RectTransform>();
            }
            return container_;
        }
    }

    Vector2 clickedPos;
    Vector2 clickedPos0;    
    Vector2 lastMovedPos;
    public void SwapFrom(PlayerMoverDigit pm)
    {
        targetRotation = pm.targetRotation;
        currentRotation = pm.currentRotation;
        clickedPos = pm.clickedPos;
        clickedPos0 = pm.clickedPos0;
        lastMovedPos = pm.lastMovedPos;
    }
     float MoveTowards(float a, float b)
    {
        return Mathf.MoveTowards(a, b, player.papierAMusique.deltaTime*300);
    }
    float maxAngle = 45;

    [HideInInspector]
    public float targetRotation = 0;

    [HideInInspector]
    public float currentRotation = 0;

    void Update()
    {

        targetRotation = MoveTowards(targetRotation, 0);
        currentRotation = MoveTowards(currentRotation, targetRotation);
        model.localEulerAngles = new Vector3(0, currentRotation, 0);
        // The model also slides sideways with the tilt: at 45 degrees it shifts by 10 units.
        model.localPosition = new Vector3(currentRotation / 360 * 80, 0, 0);
    }

    /// <summary>
    /// Keeps the ship between 5% and 95% of the container's width, and between 4% and 95% of its
    /// height.
    /// </summary>
    Rect margins = new Rect(0.05f, 0.04f, .9f, 0.91f);

    bool HasBeenClicked = false;

    bool startClickWhenCantPlay;

    Vector2 clamp(Vector2 togo)
    {
        Rect r = container.rect;

        return new Vector2(Mathf.Clamp(togo.x, r.width * margins.xMin, r.width * margins.xMax),
            Mathf.Clamp(togo.y, r.height * margins.yMin, r.height * margins.yMax));
    }


    public bool continuedigit = false;

    void positionNow(Vector2 v)
    {
        // With continuedigit set and no press yet, the first move is handled as a press and the
        // flag is cleared.
        if (!HasBeenClicked && continuedigit)
        {
            positionClicked(v);
            continuedigit = false;
            return;
        }
        if (!HasBeenClicked || ConfigIngame.levelEnded || PapierAMusique.truePause || startClickWhenCantPlay)
        {
            return;
        }

        Vector2 moved = (v + decale) / GameLib.I.scale;
        Vector2 newmove = Vector2.Scale(moved - clickedPos, moveScale);
        Vector2 diff = Vector2.Scale(moved - lastMovedPos,moveScale);
        // The position is the anchor position from the press plus the scaled finger travel since
        // then, so the ship keeps its offset from the finger.
        transform.localPosition = (Vector3)clamp(clickedPos0 + newmove);


        // Tilt grows with horizontal speed toward maxAngle, with the opposite sign to the motion.
        // A step of 1 gives exp(-1) times 45, about 16.6 degrees, and a zero step gives zero.
        float r = (float)Mathf.Exp(-1.0f / Mathf.Abs(diff.x)) * (diff.x < 0 ? 1 : -1) * maxAngle;
        targetRotation = r;

        lastMovedPos = moved;
    }

    void positionClicked(Vector2 v)
    {

        if (Player.invulnerable) { return; }

        HasBeenClicked = true;

        if ((ConfigIngame.levelEnded && !Player.newShip) || PapierAMusique.truePause || (!Menu.I.timerBeforeStart.canPlay && !Menu.I.timerBeforeStart.allPanDisabled))
        {
            // A press while play is blocked is remembered, and moves are ignored until a later
            // press succeeds.
            startClickWhenCantPlay = true;
            return;
        }

        startClickWhenCantPlay = false;

        transform.localPosition = clamp(transform.localPosition);
        InitClickPos(v,false);
    }

    void positionReleased(Vector2 v)
    {
        if (!HasBeenClicked || ConfigIngame.levelEnded || PapierAMusique.truePause)
        {
            return;
        }

        targetRotation = 0;
        if (Menu.I.timerBeforeStart.canPlay) //makeit pausable
            PapierAMusique.Paused = true;

    }

    public void InitClickPos(Vector2 v,Boolean startGame)
    {
        Player.newShip = false;

        // If GameStart(false) returns true, the drag anchors are recorded, the music clock is
        // unpaused and GameStart(true) is called. Otherwise startGame chooses between unpausing
        // and starting without new anchors, or only recording anchors.
        if (ConfigIngame.I.GameStart(false))
        {
            v += decale;

            clickedPos = v / GameLib.I.scale;
            clickedPos0 = transform.localPosition;
            PapierAMusique.Paused = false;
            ConfigIngame.I.GameStart(true);
        }
        else
        {
            if (startGame)
            {
                PapierAMusique.Paused = false;
                ConfigIngame.I.GameStart(true);
            } else
            {
                v += decale;

                clickedPos = v / GameLib.I.scale;
                clickedPos0 = transform.localPosition;
            }
            
        }
    }

    void OnEnable()
    {
        BoardEvent.I.positionClicked += positionClicked;
        BoardEvent.I.positionReleased += positionReleased;
        BoardEvent.I.positionNow += positionNow;
    }

    void OnDisable()
    {
        BoardEvent.I.positionClicked -= positionClicked;
        BoardEvent.I.positionReleased -= positionReleased;
        BoardEvent.I.positionNow -= positionNow;
        // Clearing the flag means a fresh press is needed after re-enabling before drags move the
        // ship again.
        HasBeenClicked = false;
    }


    public Transform model;
}
