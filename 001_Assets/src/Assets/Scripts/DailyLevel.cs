/*
 * Drives one daily level slot whose index is its sibling position. Its start button launches the
 * level stored in Data for that slot, but only if this slot is not done and the previous slot is
 * (slot 0 has no predecessor). init is guarded so the listener is added once, whether called from
 * Start or earlier by other code.
 */
using UnityEngine;

public class DailyLevel : MonoBehaviour , CommonAnalytics.LevelIdentifier {

	public AdvancedButton startBtn;
	public int indice {
		get; private set;
	}
	DailyLevelManager manager;
	bool initialized;

	string CommonAnalytics.LevelIdentifier.analystring()
	{
		// e.g. slot 3 holding level 42 gives Daily-03-042.
		return "Daily-" + indice.ToString("D2") + "-" + Data.I.pref_daily_level_selected[indice].ToString("D3");
	}

	public void init()
	{
		if(initialized) return;
		initialized = true;
		indice = transform.GetSiblingIndex();
        manager = DailyLevelManager.I;
		startBtn.onClick.AddListener(OnStart);
	}

	void Start() {
		init();
	}

	public void OnStart()
	{
		Debug.Log("try GO !");
		if(Data.I.pref_daily_level_Done[indice] == false && (indice == 0 || Data.I.pref_daily_level_Done[indice-1] == true))
		{
            Debug.Log("GO !");
            Data.I.pref_lastMode.val = IngameMode.Daily;
            Data.I.pref_lastLevel.val = Data.I.pref_daily_level_selected[indice];
            PluginScript.Instance.track("NewGame/Daily/" + CommonAnalytics.GetLevelTrack(this));
            PreLevel.I.GoToInGameDaily();
		}
	}

}
