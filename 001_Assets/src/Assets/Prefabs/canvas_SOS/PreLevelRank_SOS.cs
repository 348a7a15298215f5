/*
 * Fills one rank row for a given rank: the medal colour, reward chest and tier label all come from
 * that same rank through SOSManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreLevelRank_SOS : MonoBehaviour {
    [SerializeField] private Image _medal = null;
    [SerializeField] private RewardChest _chest = null;
    [SerializeField] private Text _target = null;
    
    public void Init(int rank) {
        _medal.color = SOSManager.GetMedalColor(rank);
        _chest.Init(rank);
        _target.text = SOSManager.GetStringTier(rank);
    }
}
