/*
 * Derives the settings for an endless-mode stage number. SetStage computes a level difficulty of
 * at least 1 from a smooth curve and draws a random mode value of 0, 1 or 2 whose odds shift with
 * the stage. It passes the first to ConfigIngame.I.OnLevelLoaded and stores the second in
 * Data.I.pref_lastDifficulty.
 */
using UnityEngine;


public static class DifficultyForInfinity
{

    
    
    static int EvaluateLevelDifficulty(float x){

        float startingLevel = 1f;
        float normalProgression = 35f;
        float normalProgressionDivisor = 35f;

        float sinAmplitude=0.9f;

        float sinFrequency=0.9f;

        // Rises from 1 toward 36 along 1 + 35(1 − e^(−x/35)); at x = 35 it is about 23.1.
        float val = startingLevel + normalProgression * (1f-(Mathf.Exp(-x/normalProgressionDivisor)));

        float sinus = Mathf.Sin(sinFrequency * x)/ sinAmplitude; 
        float res = val;

        // Stages below 5 lose 1.5 and stages 5 to 9 get a wobble of sin(0.9x)/0.9 − 1. Later
        // stages get a bonus of 5e^(−35/x), so stage 35 ends near 23.1 + 1.84, which rounds to 25.
        if(x<5f){
           
            res-=1.5f;
        
        }
        else if(x<10f){
       
            res += sinus -1f;
       
        }
        else{
            float multMTN = Mathf.Exp(-normalProgressionDivisor/x) * 5f;
            res += multMTN;
        }

        int returned = Mathf.RoundToInt(res);

        // Stage 0 gives 1 − 1.5 = −0.5, which rounds to 0 and is raised to the floor of 1.
        if(returned < 1) return 1;
        else return returned;
	}
	
	
    static int EvaluateModeDifficulty(float x){

		if(x>80f){
			// Every stage past 80 is treated as 100, so the odds stop changing there.
			x=100f;
        }
       
	   	float AsympototeMM = 6.8f;
		float MaxValueMM = 122f;
        float offsetMM = 20f;
		
        // This equals 122e^(−6.8/x) − 20. At x = 0 the exponential is 0 and funcM is −20; at x =
        // 100 funcM is about 94.
        float funcM = Mathf.Exp(-1/(x/AsympototeMM))*MaxValueMM-offsetMM;
		
        float mf1_minX = -7.5f;
		float mf1_vcalcX = (x-mf1_minX);
		float mf1_maxX = 120f;
		float mf1_func = (mf1_vcalcX*(mf1_vcalcX-mf1_maxX));
		
        float mf1_maxY = 42;
        float mf1_valY0 = 60f;
		
        float mf1_calc = mf1_maxY-mf1_minX;
        // A downward parabola with roots at −7.5 and 112.5, scaled so it equals 60 at x = 42; at x
        // = 100 it is about 23.
        float res_mf1 = mf1_func/(mf1_calc*(mf1_calc-mf1_maxX))*mf1_valY0;
            
            
        float casehasard=UnityEngine.Random.Range(0f,100f);
        // At x = 100 a roll below about 23 gives 1, a roll between about 23 and 94 gives 2, and a
        // roll above both curves gives 0.
        if(casehasard>res_mf1 && casehasard>funcM)
            return 0;
        else if(casehasard<res_mf1)
            return 1;
        else
            return 2;
	}
	
	
	public static void SetStage(int stageNumber){
     
        
        float diff1 = (float)EvaluateLevelDifficulty(stageNumber); //greater thant or equal 1		
		int diff2 = EvaluateModeDifficulty((float)stageNumber);//between 0 and 2
		
		ConfigIngame.I.OnLevelLoaded(diff1);
		Data.I.pref_lastDifficulty.val = diff2;
	}
}
