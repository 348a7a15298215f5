/*
 * Acts as the app's single bridge between game code and a native Android plugin layer, covering
 * ads, in-app purchases, game services, analytics and cloud saves. Awake keeps one instance alive
 * across scenes and, based on inspector flags, registers products, ads, videos and an interstitial
 * with the plugin. Most public methods return early when their feature flag is off and otherwise
 * forward to AndroidPlugin calls. Callback methods update local state such as video readiness,
 * interstitial state, prices and paid flags, then raise C# events. LateUpdate also runs a small
 * timer queue of repeating actions and performs any requested PlayerPrefs save once per frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class PluginScript : MonoBehaviour
{
	
	#region MANAGED INAPP
	/// <summary>
	/// One scheduled action: date is the next due time, repeatingNSecond the gap between runs,
	/// ntimes the remaining repeat count, with -1 meaning no limit.
	/// </summary>
	public class Task
	{
		public System.DateTime date;
		public float  repeatingNSecond;
		public int ntimes;
		public System.Action doit;
		
		/// <summary>
		/// The first run is nsec seconds from now. With ntimes = 3, LateUpdate runs the action,
		/// then counts 3→2→1→0 as it reschedules, and drops it after the fourth run, when ntimes is
		/// already 0.
		/// </summary>
		public Task(Action act, int nsec, int repeat, int ntimes = -1)
		{
			doit = act;
			date = System.DateTime.Now.AddSeconds(nsec);
			repeatingNSecond = repeat;
			this.ntimes = ntimes;
		}
	}
	
	/// <summary>
	/// Kept sorted by date so index 0 is always the earliest due task; it stays null until the
	/// first InvokeRepeating call.
	/// </summary>
	List<Task> tasks;	
	
	/// <summary>
	/// Setting ntimes to 0 also stops a task that LateUpdate has already removed from the list to
	/// run, because a zero count is never rescheduled.
	/// </summary>
	public void CancelInvoke(Task t)
	{
		tasks.Remove(t);
		t.ntimes = 0;
	}
	
	/// <summary>
	/// Always creates an unlimited task (ntimes -1); the returned Task is the handle to pass to
	/// CancelInvoke.
	/// </summary>
	public Task InvokeRepeating(System.Action act, int nsec, int repeat)
	{
		Task n = new Task(act, nsec, repeat);
		if(tasks == null)
		{
			tasks = new List<Task>();
		}
		insertTask(n);
		return n;
	}
	
	private void insertTask(Task t)
	{
		tasks.Add(t);
		// Re-sorting after each insert keeps the earliest task at index 0; List.Sort is not
		// stable, so tasks with equal dates may run in any order.
		tasks.Sort(delegate(Task a, Task b)
        {
            return DateTime.Compare(a.date, b.date);
        });
	}	
	
	/// <summary>
	/// Lets many writers in one frame request a save; LateUpdate then calls PlayerPrefs.Save at
	/// most once for that frame.
	/// </summary>
	public bool toSavePlayerPrefs = false;
	public event Action onLateUpdate = delegate{};
	void LateUpdate()
	{
		onLateUpdate();
		if(toSavePlayerPrefs)
		{
			PlayerPrefs.Save();
		}
		toSavePlayerPrefs = false;
		System.DateTime now = System.DateTime.Now;
		// A task whose period passed several times while no frame ran is rescheduled from its old
		// date, not from now, so it runs once per missed period within this same loop.
		while(tasks != null && tasks.Count > 0 &&  tasks[0].date < now)
		{
			Task t = tasks[0];
			tasks.RemoveAt(0);
			t.doit();
			// A zero count, from CancelInvoke or from counting down, means the task ran for the
			// last time and is not put back.
			if(t.ntimes == 0)
				continue;
			if(t.ntimes != -1 )
				t.ntimes--;
			t.date = t.date.AddSeconds(t.repeatingNSecond);
			insertTask(t);
		}
	}
	#endregion MANAGED INAPP
	
	#region tolaughState
	public bool mmusiaEnabled;
	public bool inAppIOS;
	public bool inAppAndroid;
	public bool inAppWP8;
	/// <summary>
	/// Only the Android flag controls in-app purchases; the iOS and WP8 flags are not read here.
	/// </summary>
	public bool inApp { get { return inAppAndroid; } }
	
	public float dpi()
	{
		return AndroidPlugin.Core.dpi( 160 );
	}
	
	public bool screendimming;
	public bool tracker;
	public bool gameCenter;
	public bool pub;
	public bool testPub;
	public bool testInapp;
	public bool interstitiel;
	public bool cloud;
	
	
	[Space(10)]	
	public string packageName;
	public string versionCode { get { return Application.version; }  }
	public string googlshare ;
	public string minipage ;
	
	[Space(10)]	
	[trim]
	public string interstitielAndroid ;
	[trim]
	public string interstitielIphone;
	[trim]
	public string interstitielIpad;
	[trim]
	public string interstitielWp8;
	
	
	[Space(10)]	
	public string idenTrackerIOS;
	public string idenTrackerWP8; 		
	
	public string idApp;
	
	[Space(10)]
	public List<PluginProps.InApp> listInApp = new List<PluginProps.InApp>();
	public List<PluginProps.AdConfig> listAds = new List<PluginProps.AdConfig>();
	public List<PluginProps.AdVideoConfig> listVideoAds = new List<PluginProps.AdVideoConfig>();
	public List<PluginProps.Achievement> listAchievements = new List<PluginProps.Achievement>();
	public List<PluginProps.Leaderboard> listLeaderboards = new List<PluginProps.Leaderboard>();
	public List<PluginProps.ServicesEvent> listEvents = new List<PluginProps.ServicesEvent>();
	
	GameObject targetSIA;
	string callbackSIA;
	string pathSIA;
	public bool Adskit_UseHeader = true;
	
	
	public string eventHandler;
	public string eventHandlerWP8;
	
	public string adincube_android_key;
	public string adincube_iOS_key;
		
	#endregion
	#region state adkitinterstitiel
	
	private bool isInterstitielReady = false;
	private bool isInterstitielOpen = false;
	#endregion
	#region privative variable
	public bool mmusiaIsOpen = false;
	#endregion privative variable
	
	#region EDITOR + Suffixe + singleton
	static PluginScript instance = null;
	#endregion EDITOR + Suffixe + singleton

	#region ters action
	/// <summary>
	/// Starts with an empty delegate so it can be raised without subscribers. Awake subscribes
	/// selfInAppTransaction, so handlers added after Awake run after the paid flags are updated.
	/// </summary>
	public event Action<bool, PluginProps.InAppType, string> InAppTransaction = delegate(bool b, PluginProps.InAppType i, string t) {};
	public event Action<string, string, string> InAppPrice = delegate(string idApp, string price, string consoleName) {};
	#endregion ters action
	
	#region singleton
	/// <summary>
	/// Finds an existing component on first access if Awake has not yet assigned one.
	/// </summary>
	public static PluginScript Instance
	{
		get 
		{
			if (instance == null) 
			{
				instance = FindObjectOfType<PluginScript>();
			}
			return instance;
		}
	}
	#endregion singleton
	
	void Awake()
	{
		// Unless dimming is allowed, the screen is kept awake for the whole session.
		if(!screendimming)
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
		InAppTransaction += selfInAppTransaction;
		// Renaming happens before the duplicate check, so a duplicate is also renamed before it is
		// destroyed.
		gameObject.name = "Plugin";
		
		if (AndroidPlugin.Core.IsAmazon()) {
			gameCenter = false;
		}
		// A second PluginScript removes its whole GameObject, so only the first one initializes
		// the native plugin.
		if (instance != null && instance != this)
		{
			Destroy(this);
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(this);
		if(testPub || testInapp)
		{
			gameObject.AddComponent<DEBUGMODE>();
		}
		// The type named by eventHandler must have a public parameterless constructor and be an
		// AndroidPlugin.EventHandler, or the cast throws.
		AndroidPlugin.Core.Initialize( (AndroidPlugin.EventHandler)Activator.CreateInstance(Utils.GetTypeByName(eventHandler)) );
		if(mmusiaEnabled)
		{
			initMMusia();
		}
		if(tracker)
		{
		}
		if(inApp)
		{
			foreach(PluginProps.InApp idInApp in listInApp)
			{
				// Product ids are registered in lower case; purchase, price and transaction
				// lookups lower-case ids too before comparing.
				AndroidPlugin.Inapp.addProduct(idInApp.identifier.ToLower());
			}
			AndroidPlugin.Inapp.loadProductDetails();
		}
		if(gameCenter)
		{		
			initGameCenter();
		}
		if(pub)
		{
			// The counter gives each ad its position in listAds, and later each video its position
			// in listVideoAds; showPub, hidePub and ShowVideo use those same positions.
			int rrc = 0 ;
			AndroidPlugin.Adskit.UseHeader = Adskit_UseHeader;
			foreach(PluginProps.AdConfig config in listAds)
			{
				initPub(rrc++ , config);
			}
			rrc = 0 ;
			foreach(PluginProps.AdVideoConfig config in listVideoAds)
			{
				initPub(rrc++ , config);
			}
			if(interstitiel)
			{
				// Only the Android interstitial id is registered, and it is preloaded at once as
				// interstitial 0.
				AndroidPlugin.Adskit.addInterstitialAd(interstitielAndroid);
				InterstitielPreload();
			}
		}
		if(String.IsNullOrEmpty( idApp ))
			Debug.LogWarning("idApp vide, le ask4rate ne fonctionnera pas");
	}
	
	#region iinterstitiel
	/// <summary>
	/// Does nothing while an interstitial is already loaded, so repeated calls do not request a
	/// second one.
	/// </summary>
	void InterstitielPreload()
	{
		if(pub == false) return;
		if(isInterstitielReady == false)
		{
			AndroidPlugin.Adskit.preloadInterstitialAd(0);
		}
	}
	#endregion interstitiel
	
	#region miseapr
	/// <summary>
	/// ouvre une page itune
	/// </summary>
	/// <param name="s">S.</param> reçoit une adresse itune ou du web
	public void openItunes(string s)
	{
		Application.OpenURL(s);
	}
	
	/*    M.A.A. N°9
	 *    	 * fonction d'affichage d'interstitiel adkit
	 *    	 * */
	public void InterstitielShow()
	{
		if(pub == false) return;
		// Shows only a loaded interstitial that is not already open; NotifyInterstitielClosed
		// clears both flags and preloads the next one.
		if(isInterstitielReady == true && isInterstitielOpen == false)
		{
			isInterstitielOpen = true;
			AndroidPlugin.Adskit.showInterstitialAd(0);
		}
	}
	
	public void NotifyInterstitielClosed()
	{
		isInterstitielReady = false;
		isInterstitielOpen = false;					
		InterstitielPreload();
	}
	
	public void NotifyInterstitielLoaded()
	{
		isInterstitielReady = true;
	}
	#endregion miseapr
	#region MMUSIA
	public void initMMusia()
	{
		if(mmusiaEnabled == false) return;
		
		
	}
	public void showMoreGames()
	{
		if(mmusiaEnabled == false) return;
		AndroidPlugin.Mmusia.showMoreGames();
	}
	public void showOtherGames()
	{
		if(mmusiaEnabled == false) return;
		AndroidPlugin.Mmusia.showOtherGames();
	}
	public void showNews()
	{
		if(mmusiaEnabled == false) return;
		AndroidPlugin.Mmusia.showNews();
	}
	
	public void showPromo()
	{
		if(mmusiaEnabled == false) return;
		
	}
	
	
	[Obsolete("Use native code instead")]
	public void startAsk4Rate()
	{
		AndroidPlugin.Mmusia.startAsk4Rate();
	}
	public void rate()
	{
		AndroidPlugin.Core.showGooglePlayGamePage();
	}
	[Obsolete("Use native code instead")]
	public void showAsk4Rate()
	{
		AndroidPlugin.Mmusia.showAsk4Rate();
	}
		#endregion MMUSIA
	#region ADKIT AD
	public void initPub(int index, PluginProps.AdVideoConfig p)
	{
		// Readiness is cleared before the pub check, so with ads off the video stays not ready and
		// IsVideoReady also returns false.
		p.ready = false;
		if(pub == false) return;
		
		AndroidPlugin.Adskit.setupVideo(p.adcolonyAppID , p.adcolonyZoneID );
		// An empty facebookID selects the mediation provider with mediationID instead of the
		// Facebook provider.
		if( p.facebookID != String.Empty)
		{
			AndroidPlugin.Adskit.addVideo(AndroidPlugin.Adskit.AdVideoProvider.FACEBOOK, p.facebookID);
		}
		else
		{
			AndroidPlugin.Adskit.addVideo(AndroidPlugin.Adskit.AdVideoProvider.ADINCUBE, p.mediationID); 
		}
		AndroidPlugin.Adskit.preloadVideo( index );
	}
	
	void rewardBasedVideoAdDidStartPlaying()
	{
		
	}
	
	public void ShowVideo(int index , Action<UnityEngine.Advertisements.ShowResult> onfinish)
	{
		if(pub == false) return;
		// The video is marked not ready until Adskit_onVideoLoaded reports that a new one has
		// loaded; onfinish is attached to CollectionEventManager.onvideoend for the end of this
		// video.
		listVideoAds[index].ready = false;
		CollectionEventManager.onvideoend += onfinish;
		AndroidPlugin.Adskit.showVideo( index );
	}
	public void Adskit_onVideoLoaded( int index )
	{
		listVideoAds[index].ready = true;
	}
	public void Adskit_reload( int index )
	{
		AndroidPlugin.Adskit.preloadVideo( index );
	}
	public bool IsVideoReady(int index)
	{
		if(pub == false) return false;
		return listVideoAds[index].ready;
	}
	
	
	
	
	public void initPub(int index, PluginProps.AdConfig p)
	{
		if(pub == false) return;
		if(testPub)
		{
			Debug.LogError("ATTENTION ! ON A MIS UNE PUB DE TEST !");
		}
		// Picks the id by screen class: big tablet uses the tablet id, other tablets the
		// small-tablet id, phones the phone id; testPub swaps the provider for TEST.
		AndroidPlugin.Adskit.addAdView(
			Utils.isBigTablet ? p.identifierOnTabletAndroid : Utils.isTablet ? p.identifierOnSmallTabletAndroid : p.identifierAndroid
			, testPub ? AndroidPlugin.Adskit.AdProvider.TEST : AndroidPlugin.Adskit.AdProvider.ADMOB
			, p.type_istablet
			, p.position);
		// Keywords are applied to the ad at the same index it was added at, and only when there
		// are any.
		if(p.keywords.Length != 0)
		{
			AndroidPlugin.Adskit.setKeywords(index, p.keywords);
		}
	}
	
	public void showPub(int idLastPub , int offsetX = 0, int offsetY = 0)
	{
		if(pub == false) return;
		listAds[idLastPub].shown = true;
		AndroidPlugin.Adskit.showAds(idLastPub);
	}
	
	public void hidePub(int idLastPub)
	{
		if(pub == false) return;
		listAds[idLastPub].shown = false;
		AndroidPlugin.Adskit.hideAds(idLastPub);
	}
	#endregion ADKIT AD
	
	#region tracker
	public void initTracker(string idTracker)
	{
		if(tracker == false)
			return;
	}
	public void initCloud()
	{
		if(cloud == false)
			return;
	}
	#endregion tracker
	

	
	#region mec tracker
	public void track(string track)
	{
		if(tracker == false)
			return;
		AndroidPlugin.Analytics.trackAndDispatch(track);
	}
	public void trackDimension(int dimentionID, int val)
	{
		if(tracker == false)
			return;
		// Values are sent as text, so 5 becomes "5".
		AndroidPlugin.Analytics.trackDim(dimentionID, "" + val);
	}
	public void trackMetric(int metricID, int val)
	{
		if(tracker == false)
			return;
		AndroidPlugin.Analytics.trackStat(metricID, "" + val);
	}
	#endregion mec tracker

	public string idandroid_of_event(string name)
	{
		// Matches on the exact event name and returns null when no event has that name.
		PluginProps.ServicesEvent ev = listEvents.Find(x=>x.name==name);
		if(ev == null) return null;
		return ev.idAndroid;
	}
	public void SendServicesEvent(string name, int increment)
	{
		AndroidPlugin.GameServices.Events.increment( idandroid_of_event(name) , increment);
	}
	#region achievement
	public void initGameCenter()
	{
		if(gameCenter == false)
			return;
	}
	
	public void resetAchievement()
	{
		if(gameCenter == false)
			return;
	}
	
	int achivementExist(int idAchievement)
	{
		// Treats the number as a position in listAchievements and returns it only when it is below
		// the list count, otherwise -1.
		return listAchievements.Count > idAchievement ? idAchievement : -1; 
	}
	int achivementExist(string idAchievement)
	{
		// Linear search on idIOS that returns the first match; callers pass the iOS-style id and
		// then send the matching idAndroid to the platform.
		for(int rrc = 0 ;rrc < listAchievements.Count; rrc++)
		{
			if( listAchievements[rrc].idIOS.Equals(idAchievement))
				return rrc;
		}
		return -1;
	}
	
	/// <summary>
	/// Checks in order: feature flag, known achievement (logs an error if unknown), signed-in
	/// player (silently skips if not); only then unlocks.
	/// </summary>
	public void submitAchievement(string idAchievement)
	{
		if(gameCenter == false)
			return;
		int indexOfAchievement = achivementExist(idAchievement);
		if(indexOfAchievement == -1)
		{
			Debug.LogError("Achievement -"+idAchievement + "- not found");
			return;
		}
		if(AndroidPlugin.GameServices.isSignedIn() == false)
			return;
		AndroidPlugin.GameServices.Achievements.unlock( listAchievements[indexOfAchievement].idAndroid );
	}
	[Obsolete("use string identifier")]
	public void submitAchievement(int idAchievement)
	{
		if(gameCenter == false)
			return;
		int indexOfAchievement = achivementExist(idAchievement);
		if(indexOfAchievement == -1)
		{
			Debug.LogError("Achievement -"+idAchievement + "- not found");
			return;
		}
		if(AndroidPlugin.GameServices.isSignedIn() == false)
			return;
		AndroidPlugin.GameServices.Achievements.unlock( listAchievements[indexOfAchievement].idAndroid );
	}
	/// <summary>
	/// Unlike the submit methods, this lookup ignores the gameCenter flag and just returns the
	/// configured entry or null.
	/// </summary>
	public PluginProps.Achievement GetAchievment(string idAchievement)
	{
		int indexOfAchievement = achivementExist(idAchievement);
		if(indexOfAchievement == -1)
		{
			Debug.LogError("Achievmennt -"+idAchievement + "- not found");
			return null;
		}
		return listAchievements[indexOfAchievement];
	}
	public void submitAchievementIncrement(string idAchievement , int increment)
	{
		if(gameCenter == false)
			return;
		int indexOfAchievement = achivementExist(idAchievement);
		if(indexOfAchievement == -1)
		{
			Debug.LogError("Achievmennt -"+idAchievement + "- not found");
			return;
		}
		if(AndroidPlugin.GameServices.isSignedIn() == false)
			return;
		AndroidPlugin.GameServices.Achievements.increment( listAchievements[indexOfAchievement].idAndroid , increment);
	}
	[Obsolete("use string identifier")]
	public void submitAchievementIncrement(int idAchievement , int increment)
	{
		if(gameCenter == false)
			return;
		int indexOfAchievement = achivementExist(idAchievement);
		if(indexOfAchievement == -1)
		{
			Debug.LogError("Achievmennt -"+idAchievement + "- not found");
			return;
		}
		if(AndroidPlugin.GameServices.isSignedIn() == false)
			return;
		AndroidPlugin.GameServices.Achievements.increment( listAchievements[indexOfAchievement].idAndroid , increment);
	}
	#endregion achievement
	
	#region Leaderboard
	
	/// <summary>
	/// Same position check as for achievements: a number below the list count is returned, anything
	/// else gives -1.
	/// </summary>
	int leaderboardExist(int idLeaderboard)
	{
		return listLeaderboards.Count > idLeaderboard ? idLeaderboard : -1; 
	}
	int leaderboardExist(string idLeaderboard)
	{
		for(int rrc = 0 ;rrc < listLeaderboards.Count; rrc++)
		{
			if( listLeaderboards[rrc].idIOS.Equals(idLeaderboard))
				return rrc;
		}
		return -1;
	}
	
	
	/// <summary>
	/// Same order of checks as submitAchievement; the score goes to the leaderboard's idAndroid.
	/// </summary>
	public void submitScore(string idLeaderboard , int score )
	{
		if(gameCenter == false)
			return;
		int indexOfleaderBoard = leaderboardExist(idLeaderboard);
		if(indexOfleaderBoard == -1)
		{
			Debug.LogError("leaderboard -"+idLeaderboard + "- not found");
			return;
		}
		if(AndroidPlugin.GameServices.isSignedIn() == false) return;
		AndroidPlugin.GameServices.Leaderboards.submitScore(listLeaderboards[indexOfleaderBoard].idAndroid  , score);
	}
	[Obsolete("use string identifier")]
	public void submitScore(int idLeaderboard , int score)
	{
		if(gameCenter == false)
			return;
		int indexOfleaderBoard = leaderboardExist(idLeaderboard);
		if(indexOfleaderBoard == -1)
		{
			Debug.LogError("leaderboard -"+idLeaderboard + "- not found");
			return;
		}
		if(AndroidPlugin.GameServices.isSignedIn() == false) return;
		AndroidPlugin.GameServices.Leaderboards.submitScore(listLeaderboards[indexOfleaderBoard].idAndroid  , score);
	}
	#endregion Leaderboard
	
	#region sorite récapitulative
	/// <summary>
	/// AFFICHAGE LISTE des quêtes
	/// </summary>
	public void showQuests()
	{
		if(gameCenter == false)
			return;
		AndroidPlugin.GameServices.Quests.show(AndroidPlugin.GameServices.Quests.Select.SELECT_ALL_QUESTS);
	}
	
	/// <summary>
	/// AFFICHAGE LISTE des achievement et leaders
	/// </summary>
	public void showLeaderboardAchievements()
	{
		if(gameCenter == false)
			return;
	}
	public void showAchievements()
	{
		AndroidPlugin.GameServices.Achievements.show();
	}
	public void showLeaderboards()
	{
		// With exactly one leaderboard it is opened directly; with none or several the full list
		// is shown.
		if(listLeaderboards.Count == 1)
		{
			AndroidPlugin.GameServices.Leaderboards.show(listLeaderboards[0].idAndroid);
		}
		else
		{
			AndroidPlugin.GameServices.Leaderboards.showAll();
		}
	}
	
	public void showLeaderboard(string id)
	{
		// Looks the board up by its iOS-style id and opens its Android id.
		int indexLeaderBoard = leaderboardExist(id);
		AndroidPlugin.GameServices.Leaderboards.show( listLeaderboards[indexLeaderBoard].idAndroid );
	}
	
	public void GPGSLogin()
	{
		AndroidPlugin.GameServices.signIn();
	}
	public void GPGSLogout()
	{
		AndroidPlugin.GameServices.signOut();
	}
	public bool isSignedIn()
	{
		return AndroidPlugin.GameServices.isSignedIn();
	}
	
	#endregion sorite récapitulative

	#region inApp
	
	
	public void showBuyFeature(string featureID, string title, string desc, string developerPayload)
	{
		if(inApp == false) return;
		Debug.Log("showBuyFeature("+featureID.ToLower()+");");
		AndroidPlugin.Inapp.purchaseItem(featureID.ToLower() , developerPayload );
	}
	public void BuyFeature(string featureID, string devpl)
	{
		if (inApp == false) return;
		Debug.Log("BuyFeature("+featureID.ToLower()+");");
		AndroidPlugin.Inapp.purchaseItem( featureID.ToLower() , devpl );		
	}
		
	public void restorePurchases()
	{
		if(inApp == false)
			return;
		AndroidPlugin.Inapp.loadPurchaseDetails();
	}
		
	#endregion
	
	
	#region gestion limite
	
	
	public string newsletterURl
	{
		get
		{
			// Keeps only the text after the last dot of the package name, so "com.a.game" gives
			// "game"; a name without a dot is used whole.
			string avant = getPName();		
			string apres = "http://m.studio.example/redir.aspx?quid=nl&os=Android&source="+avant.Substring(avant.LastIndexOf(".")+1);
			return apres;
		}
	}
	
	public void showMagmaFacebook()
	{
		showFacebook("100000000000001");
	}
	
	public void showFacebook(string idPage)
	{	
		// Opens the page in the installed Facebook app when there is one, else in the browser.
		if(AndroidPlugin.Core.HasFacebookApp())
			Application.OpenURL("fb://page/"+idPage);
		else
			Application.OpenURL("http://www.facebook.com/"+idPage);
	}
	public void share(string msg , string subject , string title , string shareURL)
	{
		AndroidPlugin.Core.share(msg , subject , title, shareURL);
	}
	
	/// <summary>
	/// Only stores the target, callback and path; OnFinishSaveImageInAlbum uses them later, and a
	/// second call before then replaces the first.
	/// </summary>
	public void saveImageInAlbum(string path , GameObject target , string callback)
	{
			targetSIA = target;
			callbackSIA = callback;
			pathSIA = path;
	}
	void OnFinishSaveImageInAlbum(string n)
	{
		if(targetSIA != null)
		{
			// The stored path is sent rather than the argument received, and DontRequireReceiver
			// avoids an error when the target has no such method.
			targetSIA.SendMessage(callbackSIA , pathSIA, SendMessageOptions.DontRequireReceiver);
		}
		targetSIA = null;
	}
	public void cancelAllNotifications()
	{
	}
	
	public void notify(int seconds , string msg)
	{
	}
	
	public void notifyRepeat(int seconds , string msg , PluginProps.CalendarUnit unit)
	{
	}
	
	[Obsolete("use Application.openURL")]
	public void showWeb(string title , string url)
	{	
		AndroidPlugin.Core.showBrowser(url);
	}
	
	
		#endregion
		#region cloud
		/// <summary>
		/// The three cloud events start as null, so the methods that raise them check for
		/// subscribers first.
		/// </summary>
		public delegate void PluginCloudDelegate(string keyvalue);
		public event PluginCloudDelegate CloudChange = null;
		public delegate void PluginFinishCloudDelegate();
		public event PluginFinishCloudDelegate CloudFinish = null;
		public delegate void PluginDataCloudDelegate(byte[] data);
		public event PluginDataCloudDelegate CloudData = null;
		
		public void saveDataForCloud (byte[] data)
		{
			if(cloud == false) return;
			// The whole save is written to app-state slot 0.
			AndroidPlugin.GameServices.AppState.updateImmediate(0,data);
		}
		[Obsolete("use android compatible API")]
		public void saveBoolForCloudIOS(string key, bool val)
		{
			if(cloud == false) return;
		}
		[Obsolete("use android compatible API")]
		public void saveIntForCloudIOS(string key, int val)
		{
			if(cloud == false) return;
		}
		[Obsolete("use android compatible API")]
		public void saveFloatForCloudIOS(string key, float val)
		{
			if(cloud == false) return;
		}
		[Obsolete("use android compatible API")]
		public void saveStringForCloudIOS(string key, string val)
		{
			if(cloud == false) return;
		}
		public string getPName()
		{
			return packageName;
		}
		void selfInAppTransaction(bool buy, PluginProps.InAppType ty, string identifier)
		{
			foreach(PluginProps.InApp app in listInApp)
			{
				// Case-insensitive match; the loop does not stop, so every entry with this id is
				// updated.
				if(app.identifier.ToLower().Equals(identifier.ToLower()))
				{
					// Only successful transactions change the flag: bought or restored items
					// become paid, other types such as consumables are set unpaid; failures leave
					// it unchanged.
					if(buy)
					{
						if(ty == PluginProps.InAppType.InAppBuyed || ty == PluginProps.InAppType.InAppRestored)
						{
							app.paid = true;
						}
						else
						{
							app.paid = false;
						}
					}
				}
			}
		}
		#endregion cloud
		#region ios inapp transaction
		/// <summary>
		/// Parses "type/identifier", so "1/coins" gives type 1 and identifier "coins"; a non-number
		/// type throws FormatException and a string without a slash throws
		/// IndexOutOfRangeException.
		/// </summary>
		public void getTypeInApp(string str , out PluginProps.InAppType type, out string identifier)
		{
			string[] s = str.Split('/');
			type = (PluginProps.InAppType)int.Parse( s[0] );
			identifier = s[1];
		}
		
		/// <summary>
		/// Decodes the native "type/identifier" string and raises InAppTransaction as a success;
		/// transactionNok does the same as a failure.
		/// </summary>
		public void transactionOk(string idInApp)
		{
			if(InAppTransaction != null)
			{
				PluginProps.InAppType buyingType = PluginProps.InAppType.InAppConsumable;
				string idApp;
				getTypeInApp( idInApp, out buyingType , out idApp);
				InAppTransaction(true, buyingType, idApp);
			}
		}
		
		public void transactionNok(string idInApp)
		{
			if(InAppTransaction != null)
			{
				PluginProps.InAppType buyingType = PluginProps.InAppType.InAppConsumable;
				string idApp;
				getTypeInApp( idInApp, out buyingType ,out idApp);
				InAppTransaction(false, buyingType, idApp);
			}
		}
		
		public void transaction(bool buy , PluginProps.InAppType type, string idInApp)
		{
			if(InAppTransaction != null)
			{
				InAppTransaction(buy, type, idInApp);
			}
		}
		public void retrievePrice(string idInApp)
		{
			
			// Expects "identifier/price"; the event is raised only when a configured product
			// matches, with an empty console name.
			string[] s = idInApp.Split('/');
			foreach(PluginProps.InApp p in listInApp)
			{
				if(p.identifier.ToLower() == s[0].ToLower())
				{
					p.price = s[1];
					InAppPrice( s[0] , s[1], string.Empty);
					break;
				}
			}
		}
		/// <summary>
		/// Unlike the one-string overload, this raises InAppPrice even when no configured product
		/// matched.
		/// </summary>
		public void retrievePrice(string idInApp, string price, string consoleName)
		{
			foreach(PluginProps.InApp p in listInApp)
			{
				if(p.identifier.ToLower() == idInApp.ToLower())
				{
					p.price = price;
					p.consoleTitle =consoleName;
					break;
				}
			}
			if(InAppPrice != null)
			{
				InAppPrice( idInApp , price, consoleName);
			}
			
		}
		/// <summary>
		/// Returns the last price stored by retrievePrice, or null for an unknown id.
		/// </summary>
		public string getPrice(string idInApp)
		{
			foreach(PluginProps.InApp p in listInApp)
			{
				if(p.identifier.ToLower() == idInApp.ToLower())
				{
					return p.price;
				}
			}
			return null;
		}
		public void changeCloudValue(string keyvalue)
		{
			if(CloudChange != null)
				CloudChange(keyvalue);
		}
		public void finishChangeCloud(string keyvalue)
		{
			if(CloudFinish != null)
				CloudFinish();
		}
		
		public void DataCloud(string data)
		{
			// Base64 text from the native side is decoded into bytes; invalid base64 throws
			// FormatException.
			byte[] b = Convert.FromBase64String( data );
			DataCloud(b);
		}
		public void DataCloud(byte[] data)
		{
			if(CloudData != null)
				CloudData(data);
		}
		public string getCountryCode()
		{
			return AndroidPlugin.Core.getCountry();
		}
		#endregion ios inapp transaction

	
	[Obsolete("it's not the job of the plugin")]
	void MMUSIAListOpen()
	{
		mmusiaIsOpen = true;
	}
	[Obsolete("it's not the job of the plugin")]
	void MMUSIAListClose()
	{
		mmusiaIsOpen = false;
	}
	

	#region APPOFTHEDAY

	public void Mmusia_AppOfTheDayReady(string key)
	{
		// Forwards only while an AppOfTheDayU5 instance exists.
		if(AppOfTheDayU5.Instance)
			AppOfTheDayU5.Instance.AppOfTheDayReady(key);
	}
	#endregion APPOFTHEDAY

	#region privacy policies callback
	public void OnPrivacyTracked()
	{
		// Records the privacy-policy visit before opening the page.
		CommonAnalytics.TrackSettingsPrivacyPolicies();
		OnPrivacy();
	}
	public void OnPrivacy()
	{	
		Application.OpenURL("http://www.studio.example/privacypolicy/");
	}
	#endregion
}
