/*
 * Keeps an indicator pinned to a level button that may scroll out of view. SetOn copies the
 * button's anchors onto this object, records vertical limits from two marker transforms, and
 * refreshes; Update then repeats Refresh every frame. While the button is above or below those
 * limits, the icon sits at the button's x on the matching edge marker and is mirrored at the top
 * edge. Once the button is back inside, the icon is hidden in the callback of its animation's
 * stop.
 */
using UnityEngine;

public class SOSBadge : MonoBehaviour {

	private enum Placement {
		Top,
		Bot
	}

	private RectTransform _rect;

	[SerializeField]
	[Header("Placement")]
	private RectTransform _topPlacement;
	[SerializeField]
	private RectTransform _botPlacement;

	[Header("Linking")]
	[SerializeField]
	private RectTransform _badgeIcon;
	[SerializeField]
	private RectTransform _badgeText;
	[SerializeField]
	private Camera _camera;
	[SerializeField]
	private AnimParts _anim;

	RectTransform rect {
		get {
			if (_rect == null) {
				_rect = GetComponent<RectTransform>();
			}
			return _rect;
		}
	}

	private RectTransform _target;
	private Vector2 _minScreen;
	private Vector2 _maxScreen;
	private bool _lockFromAnim = false;

	public void SetOn(int planeteId, int levelId) {
		gameObject.SetActive(true);
		// Flattens planet and level into one list index; with, say, 10 levels per world, planet 2
		// level 3 gives 23.
		int levelIndex = planeteId * Data.levelsPerWorld + levelId;
		_target = LevelSelector.I.levels[levelIndex].GetComponent<RectTransform>();
		SetPosition(_target);

		// Only the y bounds come from the markers, and IsTargetOnScreen compares y alone, so x is
		// never used.
		_minScreen = (Vector2) _camera.ViewportToWorldPoint(Vector3.zero);
		_minScreen.y = _botPlacement.position.y;
		_maxScreen = (Vector2) _camera.ViewportToWorldPoint(Vector3.one);
		_maxScreen.y = _topPlacement.position.y;
		Refresh();
	}

	public void Refresh() {
		Placement p;
		bool onScreen = IsTargetOnScreen(out p);
		if (onScreen) {
			// Checking ending keeps the per-frame call from requesting another stop while the exit
			// animation is still playing.
			if (_badgeIcon.gameObject.activeSelf && !_anim.ending) {
				_anim.Stop(delegate  {
					_badgeIcon.gameObject.SetActive(false);
				});
			}
		} else {
			float y = 0;
			float s = 1;
			switch (p) {
				case Placement.Bot:
					y = _botPlacement.position.y;
					s = 1f;
					break;
				case Placement.Top:
					y = _topPlacement.position.y;
					s = -1f;
					break;
			}
			// Y scale is forced to exactly 1 or -1, flipping icon and text at the top edge; x and
			// z are kept.
			_badgeIcon.transform.localScale = new Vector3(_badgeIcon.transform.localScale.x, s, _badgeIcon.transform.localScale.z);
			_badgeText.transform.localScale = new Vector3(_badgeText.transform.localScale.x, s, _badgeText.transform.localScale.z);
			_badgeIcon.transform.position = new Vector3(_target.position.x, y, _badgeIcon.transform.position.z);

			if (!_badgeIcon.gameObject.activeSelf) {
				_badgeIcon.gameObject.SetActive(true);
				_anim.StartAnim(null);
			}
		}
	}

	bool IsTargetOnScreen(out Placement placement) {
		Vector2 pos = _target.position;
		if (pos.y < _minScreen.y) {
			placement = Placement.Bot;
			return false;
		}
		else if (_maxScreen.y < pos.y) {
			placement = Placement.Top;
			return false;
		}
		placement = Placement.Bot;
		return true;
	}

	void Update() {
		Refresh();
	}

	public void SetPosition(RectTransform rect) {
		this.rect.anchorMin = rect.anchorMin;
		this.rect.anchorMax = rect.anchorMax;
		this.rect.offsetMin = rect.offsetMin;
		this.rect.offsetMax = rect.offsetMax;
		this.rect.sizeDelta = rect.sizeDelta;
	}

}
