/*
 * Connects menu buttons to platform services reached through PluginScript.Instance: sharing,
 * Facebook, more games, newsletter, privacy, game services, the rate and share prompts, and ads.
 * The handlers for sharing, Facebook, games, newsletter, privacy and the Yes answers work in three
 * steps. They set the shared locked flag, run their work through sfxButton, and clear the flag
 * inside that callback, so a second tap before the callback runs is dropped. Awake does its work
 * once, whether Unity calls it or the shared accessor does, and it reads the previously stored
 * version code before storing the current one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using AndroidPlugin;

public class PluginUtils:MonoBehaviour
{
	public bool playsounds;

	/// <summary>
	/// Backing field for shared, filled lazily by a scene search rather than by Awake.
	/// </summary>
	static PluginUtils instance;

	public Text[] versionText;

	bool initialized;

	public PlayerPreference pref_application_version_installed_last_run;

	/// <summary>
	/// Version code read from the preference at startup, before Awake overwrites it with the
	/// current one; compare it with application_version_installed to tell a run after an update.
	/// </summary>
	public int application_version_installed_last_run;

	/// <summary>
	/// Stays true from the tap until the queued action runs; guarded handlers return at once while
	/// it is set.
	/// </summary>
	[HideInInspector]
	public bool locked=false;

	public RefAudioClip sfx_menu_click;
	public PlayerPreferenceBool ask4Rate_never;
	public PlayerPreferenceBool ask4Share_never;

	[default_translation_key("app_name")]
	public TranslatedString app_name;

	[default_translation_key("res_share")]
	public TranslatedString res_share;
	
	[default_translation_key("share_subject")]
	public TranslatedString share_subject;
	
	[default_translation_key("share_title")]
	public TranslatedString share_title;

	/// <summary>
	/// Achievement identifiers submitted through PluginScript when the matching button action runs.
	/// </summary>
	[achievment]
	public string facebookAchievment;
	[achievment]
	public string moreGamesAchievment;
	[achievment]
	public string shareAchievment;
	[achievment]
	public string newsletterAchievment;

	[Header("Ask4Rate")]
	public UnityEngine.UI.Button.ButtonClickedEvent Ask4RateYesEvent;
	public UnityEngine.UI.Button.ButtonClickedEvent Ask4RateNoEvent;

	[Header("Ask4Share")]
	public UnityEngine.UI.Button.ButtonClickedEvent Ask4ShareYesEvent;
	public UnityEngine.UI.Button.ButtonClickedEvent Ask4ShareNoEvent;

	public void Quit ()
	{
		CommonAnalytics.TrackQuitYes();
		Application.Quit ();
	}

	/// <summary>
	/// Finds the scene's PluginUtils on first access and calls Awake on it, so callers can use it
	/// before Unity wakes the object; the initialized guard stops the later Unity call from
	/// repeating the work.
	/// </summary>
	public static PluginUtils shared
	{
		get
		{
			if(instance==null)
			{
				instance=FindObjectOfType<PluginUtils>();
				instance.Awake();
			}
			return instance;
		}
	}
	
	public void Awake()
	{
		if (initialized)
			return;
		
		initialized = true;
		foreach(Text t in versionText)
		{
			if(t!=null)
				t.text = PluginScript.Instance.versionCode;
		}

		// The old stored version must be read before the preference is overwritten, otherwise both
		// values would equal the current version code.
		application_version_installed_last_run=pref_application_version_installed_last_run.val;
		pref_application_version_installed_last_run.val=application_version_installed;

		if (!Core.IsAmazon ()) {
			PluginScript.Instance.showPromo ();
		}
	}

	public int application_version_installed
	{
		get
		{
			return Core.AppVersionCode;
		}
	}

	public void OnFacebook ()
	{
		OnFacebook (CommonAnalytics.T.HomeFacebook);
	}

	public void OnFacebook (CommonAnalytics.T track)
	{
		if (this.locked==true)
			return;
		this.locked=true;

		sfxButton (() => {
			if(PluginScript.Instance!=null){
				CommonAnalytics.Track(track);
				PluginScript.Instance.submitAchievement(facebookAchievment);
			}
			PluginScript.Instance.showMagmaFacebook();
			this.locked=false;
		});
	}

	public void OnAppofDayClicked(){

		if (this.locked==true)
			return;
		this.locked=true;

		sfxButton (() => {
			CommonAnalytics.TrackAppOfDay ();
			GameObject.FindObjectOfType<AppOfTheDayU5>().Clicked();
			this.locked=false;
		});
	}

	public void OnMoreGames ()
	{
		if (this.locked==true)
			return;
		this.locked=true;

		sfxButton (() => {
			PluginScript.Instance.showMoreGames ();
			PluginScript.Instance.submitAchievement(moreGamesAchievment);
			CommonAnalytics.TrackMoreGames();
			this.locked=false;
		});
	}

	public void OnOtherGames ()
	{
		if (this.locked==true)
			return;
		this.locked=true;

		sfxButton (() => {
			PluginScript.Instance.showOtherGames ();
			CommonAnalytics.TrackQuitOtherGames();
			PluginScript.Instance.submitAchievement(moreGamesAchievment);
			this.locked=false;
		});
	}
	
	public void OnShare ()
	{
		OnShare (CommonAnalytics.T.HomeShare);
	}

	public void OnShare (CommonAnalytics.T track)
	{
		if (this.locked==true)
			return;
		this.locked=true;

		sfxButton (() => {
			CommonAnalytics.Track(track);
			PluginScript.Instance.submitAchievement(shareAchievment);
			// res_share takes %1s for the app name and %2s for the googlshare link, so a template
			// like "Play %1s: %2s" becomes the app name followed by that link; subject and title
			// use only %1s.
			var app=app_name.str;
			var b= res_share.str;
			b=b.Replace("%1s",app);
			b=b.Replace("%2s",PluginScript.Instance.googlshare);
			Debug.Log(b);
			PluginScript.Instance.share (
				b,
				share_subject.str.Replace("%1s",app),
				share_title.str.Replace("%1s",app),
				PluginScript.Instance.googlshare
				);
			this.locked=false;
		});
	}
	
	public void OnNewsletter ()
	{
		OnNewsletter (CommonAnalytics.T.HomeNewsletter);
	}

	public void OnNewsletter (CommonAnalytics.T track)
	{
		if (this.locked==true)
			return;
		this.locked=true;

		// Tracking runs immediately, before the click sound, and the URL is read now rather than
		// inside the callback.
		CommonAnalytics.Track(track);
		var url = PluginScript.Instance.newsletterURl;
		Debug.Log ("URL="+url);
		sfxButton (() => {
			PluginScript.Instance.submitAchievement(newsletterAchievment);
			Application.OpenURL(url);
			this.locked=false;
		});
	}
	
	public void OnPrivacy ()
	{
		if (this.locked==true)
			return;
		this.locked=true;

		CommonAnalytics.TrackSettingsPrivacyPolicies ();
		sfxButton (() => {
			PluginScript.Instance.OnPrivacy ();
			this.locked=false;
		});
	}
	
	public void GameCenter ()
	{
		if (this.locked==true)
			return;
		this.locked=true;

		sfxButton (() => {
			CommonAnalytics.TrackGameServices("Home");
			PluginScript.Instance.showLeaderboardAchievements();
			this.locked=false;
		});
	}
	
	
	/// <summary>
	/// These game-service calls skip both the lock and the click sound.
	/// </summary>
	public void LoadLeaderboards ()
	{
		CommonAnalytics.TrackGameServicesLeaderboards ("Home");
		PluginScript.Instance.showLeaderboards ();
	}
	
	public void LoadLeaderboard (string id)
	{
		CommonAnalytics.TrackGameServicesLeaderboards ("Home");
		PluginScript.Instance.showLeaderboard (id);
	}
	
	public void LoadAchievments ()
	{
		CommonAnalytics.TrackGameServicesAchievement ("Home");
		PluginScript.Instance.showAchievements ();
	}
	
	public void LoadQuests ()
	{
		PluginScript.Instance.showQuests ();
	}
	
	
	public void PlayServicesLogin ()
	{
		GameServices.signIn ();
		CommonAnalytics.TrackGameServicesConnect("Home");
	}
	
	public void PlayServicesLogout ()
	{
		CommonAnalytics.TrackGameServicesDisconnect("Home");
		GameServices.signOut ();
	}
	

	public void Ask4RateYes(){

		if (this.locked==true)
			return;
		this.locked=true;
		
		CommonAnalytics.Ask4RateYes();
		sfxButton (() => {
			PluginScript.Instance.rate();
			Ask4RateYesEvent.Invoke();
			this.locked=false;
		});
	}

	/// <summary>
	/// Not guarded by locked, and run without the click sound.
	/// </summary>
	public void Ask4RateNo(){
		CommonAnalytics.Ask4RateNo();
		Ask4RateNoEvent.Invoke();
	}

	/// <summary>
	/// Stores the never-ask flag, then fires the same event as No, so listeners that close the
	/// prompt need only the No event.
	/// </summary>
	public void Ask4RateNever(){
		CommonAnalytics.Ask4RateNeverAgain();
		ask4Rate_never.val=true;
		Ask4RateNoEvent.Invoke();
	}

	public void Ask4ShareYes(){
		
		if (this.locked==true)
			return;
		this.locked=true;
		
		CommonAnalytics.Ask4ShareYes();
		sfxButton (() => {
			var app=app_name.str;
			var b= res_share.str;
			b=b.Replace("%1s",app);
			b=b.Replace("%2s",PluginScript.Instance.googlshare);
			Debug.Log(b);
			PluginScript.Instance.share (
				b,
				share_subject.str.Replace("%1s",app),
				share_title.str.Replace("%1s",app),
				PluginScript.Instance.googlshare
				);
			Ask4ShareYesEvent.Invoke();
			this.locked=false;
		});
	}
	
	public void Ask4ShareNo(){
		CommonAnalytics.Ask4ShareNo();
		Ask4ShareNoEvent.Invoke();
	}

	public void Ask4ShareNever(){
		CommonAnalytics.Ask4ShareNeverAgain();
		ask4Share_never.val=true;
		Ask4ShareNoEvent.Invoke();
	}


	/// <summary>
	/// With sounds off the action runs at once; otherwise it goes to SoundEventManager with the
	/// click clip, and the caller's lock stays set until the sound manager invokes it.
	/// </summary>
	void sfxButton (System.Action a)
	{
		if(playsounds)
			SoundEventManager.I.Play(sfx_menu_click,a);
		else
			a();

	}

	/// <summary>
	/// Forwards to showPub with both extra arguments fixed at zero.
	/// </summary>
	public void ShowPub (int index){
		PluginScript.Instance.showPub (index, 0,0);
	}

	public void HidePub (int index){
		PluginScript.Instance.hidePub(index);
	}

}
