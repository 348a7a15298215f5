/*
 * Produces a reward amount: a roll within _range, times (1 + _levelIndexBonus * levelId), times a
 * difficulty factor (0 normal, 1 hard, any other value extreme), then truncated; e.g. 150 * 1.5 *
 * 2 = 450.
 */
using UnityEngine;

[System.Serializable]
public class SOSRewardFieldRange {
	[SerializeField]
	private Vector2 _range;
	[SerializeField]
	private float _levelIndexBonus;
	[SerializeField]
	private float _hardBonus = 2;
	[SerializeField]
	private float _extremBonus = 4;


	public int GetRandomValue(int levelId, int difficulty) {
		float r = Random.Range(_range.x, _range.y) * (1f + _levelIndexBonus * levelId)
				* (difficulty == 0 ? 1f : (difficulty == 1 ? _hardBonus : _extremBonus));
		return (int) r;
	}
}
