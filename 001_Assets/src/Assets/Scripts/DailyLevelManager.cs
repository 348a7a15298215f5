/*
 * Keeps one persistent DailyLevelManager, found in the scene on first access, and owns the daily
 * level picks stored in Data. On first init, if the stored expiry has passed, every slot is
 * cleared and re-rolled and expiry moves to the coming midnight. Finishing the last slot pushes
 * expiry to 24 hours from then.
 */
using UnityEngine;
using System;

public class DailyLevelManager : MonoBehaviour 
{
    bool initialized;
    static DailyLevelManager i;
	public int count_days;

	public static DailyLevelManager I{
		get
		{
			if(!i) i = FindObjectOfType<DailyLevelManager>();
			i.init();
			return i;
		}
	}

    private void init()
    {
        // Any instance other than the cached one is destroyed.
        if(i != this){
            Destroy(this);
            return;
        }
        if(initialized) return;
		DontDestroyOnLoad(this);
		initialized = true;
  		if(DateTime.Now > Data.I.pref_daily_level_date.val)
				reset();
    }

    private void reset()
    {
		for(int i = 0; i < count_days; ++i){
			Data.I.pref_daily_level_Done[i] = false;
			Data.I.pref_daily_level_selected[i] = RandomLevel();
		}
		Data.I.pref_daily_level_date.val = DateTime.Today.AddDays(1);
    }


    public void OnEndedLevel(int day)
    {
        Data.I.pref_daily_level_Done[day] = true;
        if(day == count_days - 1)
            Data.I.pref_daily_level_date.val = DateTime.Now.AddHours(24);
    }

    public int RandomLevel()
    {
        int worlds = Data.I.ComputeLastLevelUnlocked() / Data.levelsPerWorld;
        // Integer division drops a partly unlocked world; with two whole worlds the pick is 0 to
        // 199, and with none Range returns 0.
        return UnityEngine.Random.Range(0, worlds * 100);
    }
}
