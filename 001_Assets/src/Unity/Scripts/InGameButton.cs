/*
 * Fades an on-screen button and turns its interaction off as the current player's object comes
 * close to it. OnEnable turns the button's half width into world distances and subscribes
 * CheckDistance to BoardEvent position updates. CheckDistance sets the alpha on a straight ramp
 * from minAlpha to maxAlpha, lowered further by active linked buttons, and switches
 * AdvancedButton.interactable at a threshold. OnPointerDown sets isOnClick under distance and
 * touch conditions, and Update clears it when the left mouse button is released.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InGameButton : MonoBehaviour, IPointerDownHandler {
	
	/// <summary>
	/// True from a qualifying pointer down until the next left mouse button release.
	/// </summary>
	public bool isOnClick = false;
	Vector2 decalPivot;
	RectTransform rect;
	public RectTransform canvas;
	CanvasGroup cg;
	AdvancedButton advBtn;
	public InGameButton[] linkedBtns;
	/// <summary>
	/// Multiplier on the half width that sets maxDistance, where the fade reaches maxAlpha.
	/// </summary>
	public float distance = 6.0f;
	public float minInteractableMult = 1.0f;
	float maxDistance = 1f;
	float minDistanceAlpha = 0.1f;
	float minDistanceInteractable = 0.1f;
	public float minAlpha = 0.1f;
	public float maxAlpha = 1f;
	
	public bool autoSet_advBtn = true;
	
#region INIT POS
	void OnEnable () {
		InitPos ();
		if (cg != null) {
			cg.alpha = 1.0f;
		}
		BoardEvent.I.positionNow += CheckDistance;
		// Run once at once so the alpha is right before the first event; the pos argument is
		// ignored and the player position is read instead.
		CheckDistance (Input.mousePosition);
	}

	void OnDisable () {
		if (BoardEvent.I) {
			BoardEvent.I.positionNow -= CheckDistance;
		}
	}

	void Init () {
		if (rect == null) {
			rect = GetComponent<RectTransform> ();
		}
		if (cg == null) {
			cg = GetComponent<CanvasGroup> ();
		}
		if (advBtn == null) {
			advBtn = GetComponent<AdvancedButton> ();
		}
	}

	public void InitPos () {
		Init ();
		// Example: width 100 and canvas scale 0.01 give minDistanceAlpha 0.5, maxDistance 3 with
		// distance 6, and minDistanceInteractable 0.5 with a multiplier of 1.
		minDistanceAlpha = ((rect.sizeDelta.x/2.0f)*canvas.localScale.x);
		maxDistance = minDistanceAlpha*distance;
		minDistanceInteractable = minDistanceAlpha*minInteractableMult;
		// Offset from the pivot to the rect center in scaled units; CurDistance subtracts it so
		// distances are measured from the button's center.
		decalPivot = new Vector2 (rect.sizeDelta.x * (rect.pivot.x - 0.5f), rect.sizeDelta.y * (rect.pivot.y - 0.5f)) * canvas.localScale.x;
	}
#endregion
	void Update () {
		if (Input.GetMouseButtonUp (0) && isOnClick) {
			isOnClick = false;
		}
	}
	public float CurDistance () {
		if(Player.Current == null){
			return 0.0f;
		}
		return Vector2.Distance(Player.Current.transform.position, (Vector2)transform.position - decalPivot);
	}
	
	void CheckDistance (Vector2 pos) {
		if(Player.Current == null){
			return;
		}
		if (cg != null) {
			float mb = maxAlpha;
			if(CurDistance()>=maxDistance){
				mb = maxAlpha;
			}else if(CurDistance()>=minDistanceAlpha){
				// Example: alpha range 0.1 to 1 over distances 0.5 to 3, player at 1.75: 0.1 +
				// 0.36 × 1.25 = 0.55.
				mb = minAlpha + ((maxAlpha-minAlpha)/(maxDistance-minDistanceAlpha))*(CurDistance()-minDistanceAlpha);
			}else{
				mb = minAlpha;
			}
			if(linkedBtns.Length>0){
				for(int i=0;i<linkedBtns.Length;++i){
					if(linkedBtns[i].gameObject.activeSelf){
						// Each active linked button's ramp value is used unclamped; a lower one
						// replaces mb but is floored at this button's minAlpha, so the button also
						// fades when the player nears a linked one.
						float mbInner = linkedBtns[i].minAlpha + ((maxAlpha-linkedBtns[i].minAlpha)/(linkedBtns[i].maxDistance-linkedBtns[i].minDistanceAlpha))*(linkedBtns[i].CurDistance()-linkedBtns[i].minDistanceAlpha);
						if(mb>mbInner){
							mb = mbInner<minAlpha?minAlpha:mbInner;
						}
					}
				}
			}
			cg.alpha = mb;
		}
		if(advBtn != null && autoSet_advBtn){
			// interactable is written only when it has to change.
			if (CurDistance () < minDistanceInteractable && advBtn.interactable) {
				advBtn.interactable = false;
			}else if (CurDistance () >= minDistanceInteractable && !advBtn.interactable) {
				advBtn.interactable = true;
			}
		}
	}
	
	public void OnPointerDown (PointerEventData eventData) {
		// Ignored with more than one touch, when the player is within half the button width, or
		// while advBtn.ui is animating.
		if (Input.touchCount <= 1 && CurDistance () > minDistanceAlpha) {
			if(advBtn.ui == null || !advBtn.ui.inAnim){
				isOnClick = true;
			}
		}
	}
	/// <summary>
	/// Disabling sets alpha to 0, blocks raycasts and disables the component, which through
	/// OnDisable stops distance updates. Enabling re-runs OnEnable, which sets alpha to 1 and then
	/// to the distance-based value.
	/// </summary>
	public void EnableAll (bool needToEnable) {
		if (cg == null) {
			Init ();
		}
		cg.alpha = needToEnable ? maxAlpha : 0.0f;
		cg.blocksRaycasts = cg.interactable = needToEnable;
		enabled = needToEnable;
		if(!needToEnable){
			isOnClick = false;
		}
	}
	

}
