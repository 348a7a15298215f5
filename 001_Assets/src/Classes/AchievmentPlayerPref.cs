/*
 * Turns changes in stored player values into achievement submissions that are queued and sent in
 * batches. Start subscribes every observer in the four lists to its preference's change
 * notification, then, while playing, pushes each current value once. Each change divides the value
 * by step and either queues a one-shot unlock once maximum is reached or queues an increment,
 * which is the difference from the synchronised count kept in
 * CollectionEventManager.achievments_step. Queued actions build up in one multicast delegate.
 * LateUpdate runs and clears that delegate at most every 5 seconds, and only after
 * onAchievmentsSync has fired.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Because of this attribute, Start also runs in the editor, so subscriptions happen there too, but
/// Awake and the initial push are guarded by Application.isPlaying.
/// </summary>
[ExecuteInEditMode]
public class AchievmentPlayerPref : MonoBehaviour {

	public bool debug = false;

	static AchievmentPlayerPref i;
	public GameObject defaultObservable;

	/// <summary>
	/// Yields the A list, then the B, C and D lists, in that order, and skips any list that is
	/// null.
	/// </summary>
	public IEnumerable<ObservableRoot> observables() {
		if (observers != null)
			foreach (var o in observers)
				yield return o;
		if (observersArrayInt != null)
			foreach (var o in observersArrayInt)
				yield return o;
		if (observersArray2DInt != null)
			foreach (var o in observersArray2DInt)
				yield return o;
		if (observersBool != null)
			foreach (var o in observersBool)
				yield return o;
	}

	public abstract class ObservableRoot {
		[achievment]
		public string achievment;
		public int maximum = 1;
		public int step = 1;
		public bool incremental = false;
		public bool debug = false;
		public event System.Action onComplete;

		/// <summary>
		/// For an incremental entry whose maximum is 0, takes the maximum from the plugin's
		/// achievement data.
		/// </summary>
		public void autocomplete() {
			if (incremental && this.maximum == 0) {
				this.maximum = PluginScript.Instance.GetAchievment (this.achievment).maximum;
			}
		}

		/// <summary>
		/// Holds the action last queued for this entry, so that a newer change can remove that
		/// exact delegate before adding its own, and only the latest value is sent.
		/// </summary>
		System.Action exTask;

		public void onchange(int v) {
			// Integer division: v=7 with step=3 gives val=2, and a step of 0 would throw.
			int val = v / this.step;

			if (this.debug && AchievmentPlayerPref.shared.debug) {
				Debug.Log (this.achievment+" nouvelle valeur : "+val);
			}

			if (val >= this.maximum && !this.incremental) {
				if (this.debug && AchievmentPlayerPref.shared.debug) {
					Debug.Log ("SCHEDULE : Envoie de l'achievment non incrémental : " + this.achievment + " => " + val);
				}
				// onComplete fires at most once, because it is cleared right after it is invoked.
				if (this.onComplete != null) {
					this.onComplete ();
					this.onComplete = null;
				}
				AchievmentPlayerPref.shared.unSchedule (exTask);
				exTask = () => {
					if (this.debug && AchievmentPlayerPref.shared.debug) {
						Debug.Log ("Envoie de l'achievment non incrémental : " + this.achievment + " => " + val);
					}
					PluginScript.Instance.submitAchievement (this.achievment);
				};
				AchievmentPlayerPref.shared.schedule (exTask);
			} else if (this.incremental) {
				// The callback fires as soon as the threshold is reached, even though the
				// increment itself is sent later, at the flush.
				if (val >= this.maximum && this.onComplete != null) {
					this.onComplete ();
					this.onComplete = null;
				}
				if (this.debug && AchievmentPlayerPref.shared.debug) {
					Debug.Log ("on veut probablement envoyer un achievment : " + this.achievment + " => " + val);
				}
				AchievmentPlayerPref.shared.unSchedule (exTask);
				exTask = () => {
					// If the achievement has no synchronised entry, the queued action does
					// nothing.
					if (CollectionEventManager.achievments_step.ContainsKey (this.achievment)) {
						if (this.debug && AchievmentPlayerPref.shared.debug) {
							Debug.Log ("on teste un achievment : " + this.achievment + " => " + val + " (synchronised value : " + CollectionEventManager.achievments_step [this.achievment] + " max=" + this.maximum + ") ");
						}
						// Sends only the missing part, capped at maximum. For example, with
						// maximum 10, val 7 and synced 3, it submits 4 and stores 7; with val 15
						// it submits 7 and stores 10. Storing the new count stops the same delta
						// from being sent again.
						if (CollectionEventManager.achievments_step [this.achievment] < Mathf.Min (this.maximum, val)) {
							if (this.debug && AchievmentPlayerPref.shared.debug) {
								Debug.Log ("on envoie un achievment : " + this.achievment + " => " + val + " (synchronised value : " + CollectionEventManager.achievments_step [this.achievment] + " max=" + this.maximum + ") ");
							}
							PluginScript.Instance.submitAchievementIncrement (this.achievment, Mathf.Max (0, Mathf.Min (this.maximum, val) - CollectionEventManager.achievments_step [this.achievment]));
							CollectionEventManager.achievments_step [this.achievment] = Mathf.Min (this.maximum, val);
						}
					}
				};
				AchievmentPlayerPref.shared.schedule (exTask);
			}
		}

		/// <summary>
		/// Gives the current raw value, which Start feeds to onchange on its first pass.
		/// </summary>
		public abstract int getval();
	}

	[System.Serializable]
	public class A : ObservableRoot {
		public ScriptFieldIntObservable preference;
		public override int getval() {
			return this.preference.f.Get ();
		}
	}
	[System.Serializable]
	public class B : ObservableRoot {
		public ScriptFieldPlayerPreferenceArrayInt preference;
		public int index;

		/// <summary>
		/// Array notifications carry their index, so each entry ignores changes to any other slot.
		/// </summary>
		public void onchange(int index, int v) {
			if (this.index != index)
				return;
			this.onchange (v);
		}
		public override int getval() {
			return this.preference.f [this.index];
		}
	}
	[System.Serializable]
	public class C : ObservableRoot {
		public ScriptFieldPlayerPreferenceArray2DInt preference;
		public int index1;
		public int index2;

		public void onchange(int index1, int index2, int v) {
			if (this.index1 != index1 || this.index2 != index2)
				return;
			this.onchange (v);
		}
		public override int getval() {
			return this.preference.f [this.index1, this.index2];
		}
	}
	[System.Serializable]
	public class D : ObservableRoot {
		public ScriptFieldPlayerPreferenceBool preference;
		public override int getval() {
			// A true value maps to 1, so the default maximum of 1 unlocks the achievement when the
			// value becomes true.
			return this.preference.f.val ? 1 : 0;
		}
		public void onchange(bool b) {
			this.onchange (b ? 1 : 0);
		}
	}

	/// <summary>
	/// Finds the instance lazily in the scene and returns null if there is none.
	/// </summary>
	public static AchievmentPlayerPref shared {
		get {
			if (AchievmentPlayerPref.i == null) {
				i = FindObjectOfType<AchievmentPlayerPref> ();
			}
			return AchievmentPlayerPref.i;
		}
	}

	public List<A> observers;
	public List<B> observersArrayInt;
	public List<C> observersArray2DInt;
	public List<D> observersBool;
	
	void Awake() {
		if (Application.isPlaying) {
			// Keeps one instance while playing: a later duplicate destroys itself and its
			// GameObject.
			if (AchievmentPlayerPref.i != null && AchievmentPlayerPref.i != this) {
				Destroy (this);
				Destroy (gameObject);
				return;
			}
			// DontDestroyOnLoad is applied only when the object is a root object.
			if (!transform.parent) {
				DontDestroyOnLoad (this);
			}
			i = this;
		}
	}
	
	/// <summary>
	/// Set by onSync and never reset in this class; until it is set, queued actions stay queued.
	/// </summary>
	bool synchronised = false;


	void Start () {
		// This subscription is made before the Amazon check, so the sync flag is set on that
		// platform as well.
		CollectionEventManager.onAchievmentsSync += onSync;

		if (AndroidPlugin.Core.IsAmazon ())
			return;

		foreach (var observer in observers) {
			// Only entries in the A list are checked for a missing field before they subscribe.
			if (observer.preference.f == null) {
				Debug.Log ("achievment " + observer.achievment + " has a bad configuration");
			} else {
				observer.preference.f.addObserver (observer.onchange);
			}
		}
		foreach (var observer in observersArrayInt) {
			observer.preference.f.onchange += observer.onchange;
		}
		foreach (var observer in observersArray2DInt) {
			observer.preference.f.onchange += observer.onchange;
		}
		foreach (var observer in observersBool) {
			observer.preference.f.onchange += observer.onchange;
		}

		// Pushes the values already stored, so thresholds that were reached earlier get queued
		// too.
		if (Application.isPlaying) {
			foreach (var o in observables()) {
				o.onchange (o.getval ());
			}
		}
	}
	void onSync() {
		this.synchronised = true;
	}
	/// <summary>
	/// Starts out as an empty lambda, so invoking it never meets null, even after every added
	/// action has been removed.
	/// </summary>
	System.Action toSchedule = () => {
	};
	
	void schedule(System.Action a) {
		this.toSchedule += a;
	}
	void unSchedule(System.Action a) {
		this.toSchedule -= a;
	}
	public ObservableRoot getAchiev(string achiev) {
		foreach (var o in observables()) {
			if (o.achievment == achiev)
				return o;
		}
		return null;
	}
	
	float lastcheck;
	bool signedin = false;
	
	void LateUpdate() {
		// lastcheck starts at 0, so the first check runs once Time.time reaches 5 seconds.
		if (Time.time - lastcheck < 5)
			return;
		
		lastcheck = Time.time;
		
		if (AndroidPlugin.Core.IsAmazon ())
			return;
		
		if (this.synchronised) {
			// Runs every queued submission and then swaps in a fresh empty delegate.
			this.toSchedule ();
			this.toSchedule = () => {
			};
		}
		
		bool signIn_ = AndroidPlugin.GameServices.isSignedIn ();
		
		// Loads achievements once, when sign-in is first seen; signedin is never set back to false
		// here.
		if (signIn_ && !signedin) {
			signedin = signIn_;
			if (signIn_) {
				AndroidPlugin.GameServices.Achievements.load ();
			}
		}
	}

}
