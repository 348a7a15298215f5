/*
 * Hold-to-start gate shown before play. A press starts a coroutine that shows "READY?", then
 * "GOOOOO!", then fades out. Releasing or leaving the panel before the countdown ends cancels it
 * and restores the waiting state. In the GO phase GameStart sets canPlay and engages player
 * movement, and EndTimer then swaps the start panel for backInGame. The anim field doubles as the
 * running flag, so it must be cleared whenever the coroutine ends or is stopped. If
 * PapierAMusique.truePause is set on enable, the next press skips the countdown and starts at
 * once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TimerBeforeStart : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{	
	/// <summary>
	/// Upper bound for timeAnim; a shorter timeAnim leaves a remainder that fullTimeAnim counts
	/// twice.
	/// </summary>
	private static readonly float DELAY = 0.4f;
	private static readonly float PAUSE = 0.2f;
	private static readonly float TIME_SCALE_FADE_OUT = 1.5f;

	public GameObject pan_startPlaying;
	public GameObject pan_fingerAnim;
	public Pan backInGame; 
	public GameObject go_textEvent;
	public CanvasGroup canvasGroup;
	public CanvasGroup fingerCanvasGroup;
	public Text txt_textEvent;
	public float timeAnim = 0.4f;

	/// <summary>
	/// Running AnimTimer instance, or null when no countdown runs, which is what inAnim reports.
	/// </summary>
	private IEnumerator anim;

	private bool isHolding;
	public bool isStartGame;
	public bool canShoot;
	public bool canPlay;

	public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);

	private bool instantGo;

	public Pan[] panCanBlockPlay;

	public bool inAnim{
		get{ return this.anim != null;}
	}

	public bool allPanDisabled{
		get{
			// With an empty panCanBlockPlay array this returns true, so the finger hint is always
			// allowed.
			for(int i = 0; i < panCanBlockPlay.Length; i++){
				if (panCanBlockPlay[i].gameObject.activeSelf){
					return false;
				}
			}
			return true;
		}
	}

	// Update is called once per frame
	void Update () 
	{
		// Does nothing while Menu's start panel is hidden or a countdown runs; otherwise the
		// finger hint is shown only when no blocking panel is open.
		if (Menu.I.pan_startPlaying.activeSelf == false || inAnim){
			return;
		}

		if (pan_fingerAnim.activeSelf){
			if (!allPanDisabled) {
				pan_fingerAnim.SetActive (false);
			}
		}
		else {
			if (allPanDisabled){
				pan_fingerAnim.SetActive(true);
			}
		}
	}

	private void OnEnable()
	{
		// A re-shown panel must wait for a fresh press before shooting or playing.
		canPlay = canShoot = false;
		this.pan_fingerAnim.SetActive(true);
		this.ShowHelpUI(true);

		// After a true pause, instantGo makes the next press call GameStart directly.
		if (PapierAMusique.truePause) {
			ResetTimeScales();
		}
	}

	private void OnDisable() 
	{ 
		if (this.pan_fingerAnim != null) {
			this.pan_fingerAnim.SetActive(false);
		}
	}

	private void ShowHelpUI(bool show)
	{
		// Only the start-of-game instance drives the top UI and help items.
		if (!this.isStartGame) {
			return;
		}

		if (show) {
			Menu.I.helpItems.UpdateStates(-1);
		}

		Menu.I.pan_topUI.SetActive(show);
		Menu.I.pan_helpItems.SetActive(show);
	}
		
	public void OnPointerDown(PointerEventData eventData)
	{
		// Once play has begun, further presses are ignored.
		if (this.canPlay) {
			return;
		}

		if (!this.isHolding){
			if (this.instantGo) {
				GameStart();
			}
			else {
				StartTimer();
			}
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// A release only cancels a countdown still running; after GameStart has cleared isHolding,
		// releasing does nothing.
		if (this.isHolding && this.anim != null) {
			StopTimer();
		}
		this.isHolding = false;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		// Exits caused by a running menu UI animation are ignored, so they don't cancel the
		// countdown.
		if (Menu.I.ui.inAnim) {
			return;
		}

		if (this.isHolding && this.anim != null) {
			StopTimer();
		}
		this.isHolding = false;
	}

	public void StartTimer()
	{
		SoundLibrary.instance.PlayReadyGo();
		this.pan_fingerAnim.SetActive(false);
		this.ShowHelpUI(false);
		Menu.I.pan_game.SetActive(true);
		if (Player.Current != null) {
			Player.Current.papierAMusique.paused = false;
		}
		this.canShoot = true;
		this.isHolding = true;
		// The coroutine is stored as it starts, so inAnim is true at once and StopTimer can stop
		// this exact instance.
		StartCoroutine(this.anim = this.AnimTimer());
		// Weapon buttons stay locked for the whole countdown length computed by fullTimeAnim.
		GlobalWeapons.I.LockButtons(fullTimeAnim);
	}

	public void StopTimer()
	{
		// Undoes StartTimer: hint and help back, game panel hidden, shooting off, music paused.
		if (this.anim != null) {
			StopCoroutine(this.anim);
			this.anim = null;
		}

		this.pan_fingerAnim.SetActive(true);
		this.ShowHelpUI(true);
		Menu.I.pan_game.SetActive(false);
		this.canShoot = false;
		if (Player.Current != null) {
			Player.Current.papierAMusique.paused = true;
		}
		go_textEvent.SetActive(false);
		SoundLibrary.instance.PlayBeginningAmbiance();
	}

	private void EndTimer()
	{
		// Clearing anim here is what lets Update resume once the countdown has finished.
		this.anim = null;
		isHolding = false;
		go_textEvent.SetActive(false);
		this.pan_startPlaying.SetActive(false);
		backInGame.gameObject.SetActive(true);
	}

	private void StartMoving() // Init Player Movement
	{
		// Called with false when the countdown begins; GameStart calls it again with true once
		// play really starts.
		Player.Current.pmd.InitClickPos(Input.mousePosition, false);
	}

	private void ResetTimeScales()
	{
		Debug.Log ("Reset Time Scales");
		instantGo = true;
	}

	private void GameStart()
	{
		// With no coroutine running, this branch repeats StartTimer's UI steps and EndTimer
		// itself.
		if (instantGo) {
			this.pan_fingerAnim.SetActive(false);
			this.ShowHelpUI(false);
			Menu.I.pan_game.SetActive(true);
			if (Player.Current != null) {
				Player.Current.papierAMusique.paused = false;
			}
			this.canShoot = true;
			this.EndTimer();
			instantGo = false;
		}

		isHolding = false;

		this.canPlay = true;

		if (PapierAMusique.truePause) {
			PapierAMusique.truePause = false;
		}

		Menu.I.pan_game.SetActive(true);

		Player.Current.pmd.InitClickPos(Input.mousePosition, true); // Engage Player Movement for real party

		if(Menu.I.ennemySP.isSos){
			// Invoke looks the method up by name, so renaming ShowStartTextSOS breaks this call.
			Invoke("ShowStartTextSOS", 4f); // 4 seconds GO before event
		}
	}

	private void ShowStartTextSOS() // Optional Text for First SOS
	{
		Score.I.ShowTextEvent(Score.TextType.StartSOS, -1);
	}

	public void SetText(string text)
	{
		txt_textEvent.text = text;
	}

	public float fullTimeAnim {
		get {
			// With timeAnim at or below DELAY the sum stays 2*DELAY + 2*PAUSE: timeAnim 0.3 gives
			// 0.6 + 0.4 + 0.2 = 1.2 s, and 0.4 gives 0.8 + 0.4 + 0 = 1.2 s.
			return (this.timeAnim * 2) + (PAUSE * 2) + ((timeAnim < DELAY) ? ((DELAY - this.timeAnim) * 2) : 0);
		}
	}

	IEnumerator AnimTimer()
	{
		Vector3 fromS = Vector3.zero;
		txt_textEvent.transform.localScale = fromS;
		Vector3 toS = Vector3.one;
		float fromA = 0;
		canvasGroup.alpha = fromA;
		float toA = 1;
		float lerp = 0;

		// The clamp writes back to the field, so later fullTimeAnim reads see the clamped value.
		if (this.timeAnim > DELAY) {
			this.timeAnim = DELAY;
		}
		float rest = DELAY - this.timeAnim;

		StartMoving();

		txt_textEvent.text = "READY?";
		go_textEvent.SetActive(true);
		yield return new WaitForSeconds(PAUSE);

		// lerp grows by deltaTime/timeAnim, so each phase lasts about timeAnim seconds; 0.4 s at
		// 60 fps is about 24 frames.
		while(lerp < 1)
		{
			lerp += (1.0f/this.timeAnim) * Time.deltaTime;
			canvasGroup.alpha = fromA + ((toA - fromA) * curve.Evaluate(lerp));
			txt_textEvent.transform.localScale = fromS + ((toS - fromS) * curve.Evaluate(lerp));
			yield return 0;
		}
		yield return new WaitForSeconds(PAUSE);
		// Scale goes back to zero so the GO text grows from nothing while alpha stays at 1.
		txt_textEvent.transform.localScale = fromS;
		lerp = 0;

		txt_textEvent.text = "GOOOOO!";
		while(lerp < 1)
		{
			lerp += (1.0f/this.timeAnim) * Time.deltaTime;
			txt_textEvent.transform.localScale = fromS + ((toS - fromS) * curve.Evaluate(lerp));
			yield return 0;
		}

		// Play starts here, before the fade-out, so the text is still fading while the player
		// already moves.
		this.GameStart();

		lerp = 0;
		while(lerp < 1)
		{
			// The fade lasts timeAnim * 1.5 seconds, e.g. 0.6 s when timeAnim is 0.4.
			lerp += (1.0f/(this.timeAnim * TIME_SCALE_FADE_OUT)) * Time.deltaTime;
			canvasGroup.alpha = toA + ((fromA - toA) * curve.Evaluate(lerp));
			yield return 0;
		}
		

		txt_textEvent.transform.localScale = fromS;


		this.EndTimer();
	}
}
