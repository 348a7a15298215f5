/*
 * Initializes the three rank rows with fixed ranks: C gets 0, B gets 1 and A gets 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreLevelSos : MonoBehaviour {
    [SerializeField] private PreLevelRank_SOS _rankA = null;
    [SerializeField] private PreLevelRank_SOS _rankB = null;
    [SerializeField] private PreLevelRank_SOS _rankC = null;
    
    public void Init() {
        _rankC.Init(0);
        _rankB.Init(1);
        _rankA.Init(2);
    }    
 }
