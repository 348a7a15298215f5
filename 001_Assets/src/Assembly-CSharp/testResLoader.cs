/*
 * Test behaviour that loads each resource reference with a non-empty res at Awake, either
 * synchronously or through a callback, and logs the result. Its inspector flags trigger a
 * ResLoader GC or a reload of scene 0.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class testResLoader : MonoBehaviour {
    public ResRef [] resRefs;
    public bool assync = false;
    public bool GC = false;
    public bool SCENE = false;

    void Awake() {
        foreach (ResRef r in resRefs) {
            if (r.res != string.Empty) {
                if (assync) {
                    ResLoader.I.WithRes<UnityEngine.Object>(r, delegate (UnityEngine.Object res) {
                        Debug.Log(res);
                    });
                } else {
                    Debug.Log(ResLoader.I.Get<UnityEngine.Object>(r));
                }
            }
        }
    }

    void Update() {
        // Each flag is cleared when it is handled, so one toggle runs its action once.
        if (GC) {
            ResLoader.I.GC();
            GC = false;
        }
        if (SCENE) {
            SCENE = false;
            SceneManager.LoadScene(0);
        }
    }
}
