/*
 * Holds a serialized SOSBadge reference and caches its own RectTransform on first access.
 */
using UnityEngine;

public class SOSMark : MonoBehaviour {
	[SerializeField]
	private SOSBadge _badge;

	private RectTransform _rect;
	private RectTransform rect {
		get {
			if (_rect == null) {
				_rect = GetComponent<RectTransform>();
			}
			return _rect;
		}
	}
}
