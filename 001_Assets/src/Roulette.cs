/*
 * Lays out reward slots around a wheel, spins it, and pays out the slot that ends up leftmost.
 * Start creates one UI element per reward and loads the last-run time from a player preference,
 * storing the current time on first launch. LateUpdate switches the entry buttons based on hours
 * since that time. ClickedProxyVideoMenu grants one run, asking for a finished rewarded video when
 * the free wait hasn't passed. Run uses up that grant and starts TourneMoi, which slows the wheel
 * while Relight lights the leftmost slot each frame, then pays out and records the time.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Roulette: MonoBehaviour 
{  
  public float minimumHoursToShowBtn = 6;
  public float minimumHoursToRunForFree = 12;

  public Button.ButtonClickedEvent OnGift;
  public Button.ButtonClickedEvent ShowMe;
  public Gift[] recompenses;
  public Image prefabGift;
  public Text prefabRoulette;

  public PlayerPreferenceDateTime LastRouletteRun;
  DateTime lastRouletteRunCache;

  public ScriptFieldPlayerPreferenceTransaction money;

  public Text TimerButton;
  public GameObject buttonShowRouletteWithTimer;
  public GameObject buttonShowRouletteReady;
  public GameObject buttonShowOtherButton;
  public GameObject[] OnVideo;
  bool allowedRun=false;

  [Serializable]
  public struct Gift {
    public int recompense;
    public bool mayBeGift;
    GameObject g;
    MaskableGraphic mg;
    Text t;

    public void instantiate(Roulette r, float f, int n)
    {
      if (mayBeGift) {
          var i=Instantiate(r.prefabGift);
          g=i.gameObject;
          mg=i;
      } else {
          t=Instantiate(r.prefabRoulette);
          g=t.gameObject;
          // A zero reward is shown as text instead of a number.
          t.text= recompense==0 ? "bad luck" : ""+recompense;
          mg=t;
      }
      g.transform.SetParent(r.prefabRoulette.transform.parent);
      g.transform.localScale=Vector3.one;
      g.transform.localPosition=Vector3.zero;
      // The label is turned to point along the slot's fraction f of a full circle.
      g.transform.localRotation=Quaternion.Euler(0,0,f*360);
      RectTransform rt=g.GetComponent<RectTransform>();
      float angle= (f+.5f)*2*Mathf.PI;
      // The anchor goes on the wheel's edge, half a turn from f. For f=0 the angle is π, giving
      // anchor (0, 0.5) at the left middle; for f=0.25 it is 1.5π, giving (0.5, 0) at the bottom.
      rt.anchorMin = rt.anchorMax = (Vector2.one + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)))/2;
      rt.offsetMin= new Vector2(0, -100);
      rt.offsetMax= new Vector2(400, 100);

      g.SetActive(true);
    }

    public int compareTo(Gift b)
    {
      // Orders slots by world x, smallest first, so after sorting index 0 is the leftmost slot on
      // screen.
      float bx=b.g.transform.position.x;
      float ax=g.transform.position.x;
      if (bx<ax)
      {
        return 1;
      }
      if (ax<bx)
      {
        return -1;
      }
      return 0;
    }

    public bool light { get; private set; }
    public void LightOff () {
      if (!light) { return; }
      // Text slots are lit by a larger font, and image slots by a red tint.
      if (t!=null) {
        t.fontSize=80;
      } else {
        mg.color=Color.white;
      }
      light=false;
    }

    public bool LightOn () {
      if (light) return false;
      if (t!=null) {
        t.fontSize=100;
      } else {
        mg.color=Color.red;
      }
      light=true;
      return true;
    }

  }

  DateTime addH(DateTime d, float f)
  {
    return d.AddHours((double)f);
  }

  float dt(TimeSpan t)
  {
    return (float)t.TotalHours;
  }

  string format(float hours)
  {
    return Utils.ToTimeHHMM(hours*60*60);
  }

  void Start () 
  {
    for (int i = 0; i < recompenses.Length; i++)
    {
      recompenses[i].instantiate(this, (float) i/(float) recompenses.Length, recompenses.Length);
    }

    DateTime d=LastRouletteRun.val;
    // Year 1 is the default DateTime, meaning no run was ever stored, so the wait is counted from
    // now.
    if (d.Year==1)
    {
      LastRouletteRun.val = lastRouletteRunCache = DateTime.Now;
    }
    else
    {
      lastRouletteRunCache = LastRouletteRun.val;
    }
  }

  public void ClickedProxyVideoMenu()
  {
    float ago=dt(DateTime.Now-lastRouletteRunCache);
    // Inside the free wait, the run is granted only if the video result is Finished.
    if (ago<minimumHoursToRunForFree)
    {
      VideoReward.Instance.Show(
        (r)=>{
          if (r != UnityEngine.Advertisements.ShowResult.Finished) return;
          allowedRun=true;
          ShowMe.Invoke();
        });
    }
    else
    {
      allowedRun=true;
      ShowMe.Invoke();
    }
  }

  void LateUpdate()
  {
    float ago=dt(DateTime.Now-lastRouletteRunCache);
    if (ago>minimumHoursToShowBtn)
    {
      buttonShowOtherButton.SetActive(false);
      if (ago>minimumHoursToRunForFree)
      {
        buttonShowRouletteReady.SetActive(true);
        // The same object may serve both states, so it is not deactivated right after being shown.
        if (buttonShowRouletteWithTimer!=buttonShowRouletteReady)
          buttonShowRouletteWithTimer.SetActive(false);
      }
      else
      {
        buttonShowRouletteWithTimer.SetActive(true);
        if (buttonShowRouletteWithTimer!=buttonShowRouletteReady)
          buttonShowRouletteReady.SetActive(false);
        // With a 12-hour wait and 9.5 hours passed, 2.5 hours (9000 seconds) remain to display.
        TimerButton.text=format(minimumHoursToRunForFree-ago);
      }
    }
    else
    {
      buttonShowOtherButton.SetActive(true);
      buttonShowRouletteReady.SetActive(false);
      buttonShowRouletteWithTimer.SetActive(false);
    }

  }

  public void Run()
  {
    if (!allowedRun) return;
    // The grant is cleared before starting, so further Run calls do nothing until it is granted
    // again.
    allowedRun=false;
    StartCoroutine(TourneMoi());
  }

  public Transform roue;
  public float v0m=15f;
  public float v0M=30f;
  public float frottementsC = -2f;
  public float maxV = 36f;
  public UI UILocker;
  public float coefRalentitStep = .8f;
  public GameObject roulette_toujours_active;
  IEnumerator TourneMoi()
  {
    float t0=Time.time;

    float v=Random.Range(v0m,v0M);
    float angular=0;
    while (v>maxV)
    {
      UILocker.animateFor(1);
      float t=Time.time-t0;
      // The braking grows with the square of the speed and with the time since the spin began.
      float frottements = frottementsC * v*v*t;
      v+= frottements * Time.deltaTime;
      angular += v*Time.deltaTime;
      roue.transform.localRotation=Quaternion.Euler(0,0,angular);
      v = Relight(v);
      yield return false;
    }
    // Keeps a minimum speed so the snapping phase below still moves.
    if (v<maxV/2) v=maxV/2;
    // Turns on until the angle lies within 5 degrees past a slot boundary, for example a multiple
    // of 45 with 8 slots. Relight's slowdown is ignored here.
    while (angular% (360/recompenses.Length) > 5)
    {
      UILocker.animateFor(1);
      angular += v*Time.deltaTime;
      roue.transform.localRotation=Quaternion.Euler(0,0,angular);
      Relight(v);
      yield return false;
    }
    // Each successful LightOn turns all others off, so at most one slot is lit.
    for (int i=0;i<recompenses.Length;i++)
    {
      if (recompenses[i].light)
      {
        if (recompenses[i].mayBeGift)
        {
          OnGift.Invoke();
        }
        else
        {
          money.f.val += recompenses[i].recompense;
          SoundEventManager.I.PlayMulti(sfx_sound, 0);
        }
      }
    }
    LastRouletteRun.val = lastRouletteRunCache = DateTime.Now;
    // Goes back three seconds after the payout.
    Invoke("RetourHome", 3);
  }

  void RetourHome()
  {
    if (roulette_toujours_active.activeInHierarchy)
      UILocker.OnBackButton();
  }

  float Relight(float v)
  {
    // Sorting reorders the array itself, so slot indices change from frame to frame.
    Array.Sort(recompenses, (a, b) => a.compareTo(b));
    // LightOn succeeds only when the leftmost slot was unlit, so the click and slowdown happen
    // once per slot passing.
    if (recompenses[0].LightOn())
    {
      for (int i = 1; i < recompenses.Length; i++)
      {
        recompenses[i].LightOff();
      }
      // For example, 40 becomes 32 with the default 0.8.
      v *= coefRalentitStep;
      SoundEventManager.I.PlayMulti(sfx_click, 0);
    }
    return v;
  }

  public RefAudioClip sfx_click;
  public RefAudioClip sfx_sound;
}
