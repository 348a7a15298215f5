/*
 * Turns pointer input into three position events for the board: press, movement and release. With
 * multiTouchEnabled set, Update polls the first touch each frame and raises the events itself.
 * Otherwise the EventSystem pointer callbacks raise them with the pointer position, so only one of
 * the two paths is ever active. Listeners subscribe to positionClicked, positionNow and
 * positionReleased.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

public class BoardEvent : MonoBehaviour, IEventSystemHandler, IPointerDownHandler, IDragHandler, IPointerUpHandler
{

    private static BoardEvent i_;

    public static BoardEvent I
    {
        get {
            // Looks up the first BoardEvent in the scene on first access and caches it for later
            // calls.
            if (i_ == null)
            {
                i_ = FindObjectOfType<BoardEvent>();
            }
            return i_;
        }
    }

    /// <summary>
    /// Gets the touch position for smarphone only
    /// </summary>
    /// <returns></returns>
    public Vector2 GetTouchPosition()
    {
        if (Input.touchCount > 0)
        {
            return Input.GetTouch(0).position;
        }
        return Vector2.zero;
    }

    public bool multiTouchEnabled = true;

    private Vector2 lastInputPos;
    private Vector2 curInputPos;
    private int lastTouchID;

    /// <summary>
    /// Each event starts with an empty handler, so it can be invoked without a null check.
    /// </summary>
    public event Action<Vector2> positionClicked = (Vector2 p) => { };
    public event Action<Vector2> positionReleased = (Vector2 p) => { };
    public event Action<Vector2> positionNow = (Vector2 p) => { };

    void Awake()
    {
        // Copies the inspector flag into Unity's global input setting once, at startup.
        Input.multiTouchEnabled = multiTouchEnabled;
    }

    void Update()
    {
        // All touch input is ignored while ConfigIngame.I.isOnButton is set.
        if (ConfigIngame.I.isOnButton)
        {
            return;
        }

        if (!multiTouchEnabled)
        {
            return;
        }


        if (Input.touchCount == 0)
        {
            return;
        }
        Touch newtouch = Input.GetTouch(0);

        curInputPos = GetTouchPosition();

        // A touch in its Began phase counts as a new press. So does a touch whose finger id
        // differs from the last one seen. If the finger at index 0 changes mid-gesture, that frame
        // raises a click rather than a move or a release.
        if (newtouch.phase == TouchPhase.Began || lastTouchID != newtouch.fingerId)
        {
            positionClicked(curInputPos);
            lastTouchID = newtouch.fingerId;
        }
        else if (newtouch.phase == TouchPhase.Ended || newtouch.phase == TouchPhase.Canceled)
        {
            positionReleased(curInputPos);
        }
        else if (newtouch.phase == TouchPhase.Moved)
        {
            positionNow(curInputPos);
        }

    }









    public void OnPointerDown(PointerEventData eventData)
    {
        // These callbacks only serve single-pointer mode; in touch mode Update raises the events
        // instead.
        if (multiTouchEnabled)
        {
            return;
        }
        positionClicked(eventData.position);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (multiTouchEnabled)
        {
            return;
        }
        positionReleased(eventData.position);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (multiTouchEnabled)
        {
            return;
        }
        positionNow(eventData.position);
    }
}
