/*
 * Shows the SOS reward chest, first small in its panel slot, then enlarged and opened. Init picks
 * sprites and colors for a rank, and SetToMini shrinks and places the chest, then arms it after a
 * short delay. StartAnimChest runs the opening coroutine, which ends by calling
 * GoodJobSos.EarnReward and showing its buttons. _animchest holds the running coroutine, so InAnim
 * reports whether an animation is under way.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RewardChest : MonoBehaviour
{
	[Serializable]
	private class SpriteSet
	{
		public Sprite bottomLock;

		public Sprite door;

		public Sprite topLock;
	}

	[SerializeField]
	[Header("Linking")]
	private Image _bottomLock;

	[SerializeField]
	private Image _door;

	[SerializeField]
	private Image _topLock;

	[SerializeField]
	private Image _bgDoor;

	[Header("Anim")]
	[SerializeField]
	private Image[] _doorLights;

	[SerializeField]
	private bool inGame;

	[SerializeField]
	private Pan _panAnimScale;

	[SerializeField]
	private int _idAnimScale;

	[SerializeField]
	private GameObject[] _animatedChest;

	[SerializeField]
	private SpriteSet[] _sets;

	[SerializeField]
	private RectTransform _initSize;

	[SerializeField]
	private RectTransform _canvas;

	[SerializeField]
	private RectTransform _chestHolder;

	[SerializeField]
	private GoodJobSos _goodJobSos;

	[SerializeField]
	private GameObject _animDoors;

	[SerializeField]
	private AdvancedButton _bgBtn;

	private float _maxSize = 0.7f;

	private float _timeAnimScale = 0.25f;

	private AnimationCurve _curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

	private float minDelay = 0.5f;

	private float animDoorsTime = 3.5f;

	private IEnumerator _animchest;

	private bool _isReady;

	[SerializeField]
	private Animations _animsDoor;

	[SerializeField]
	private Canvas _scoreContent;

	[SerializeField]
	private Canvas _canvasChest;

	[SerializeField]
	private RectTransform _chestRewardsContent;

	[SerializeField]
	private Transform _rewardsContent;

	/// <summary>
	/// The mini scale is the height fraction covered by _initSize's anchors; for example, anchors
	/// from 0.1 to 0.4 give 0.3.
	/// </summary>
	private float _InitScaleY()
	{
		return _initSize.anchorMax.y - _initSize.anchorMin.y;
	}

	/// <summary>
	/// Offsets the chest from the canvas centre toward the middle of _initSize's anchors. With
	/// anchors averaging 0.25 on a 1000-unit canvas, num is (1000 - 500) / 2 = 250 and the result
	/// is -250.
	/// </summary>
	private float InitPosY()
	{
		bool flag = ((_initSize.anchorMax.y + _initSize.anchorMin.y) / 2f > 0.5f) ? true : false;
		float num = (float)(+(_canvas.rect.size.y - (_initSize.anchorMax.y + _initSize.anchorMin.y) * _canvas.rect.size.y) / 2f) * ((float)((!flag) ? 1 : (-1)));
		return 0f - num;
	}

	public void Init(int rank)
	{
		_bottomLock.sprite = _sets[rank].bottomLock;
		_topLock.sprite = _sets[rank].topLock;
		if (inGame)
		{
			_bgDoor.color = SpritesLib.I.GetRarityColor(rank, SpritesLib.ColorFor.Card);
			for (int i = 0; i < _doorLights.Length; i++)
			{
				_doorLights[i].color = SpritesLib.I.GetRarityColor(rank, SpritesLib.ColorFor.Card);
			}
			_animDoors.SetActive(value: false);
		}
		else
		{
			_door.sprite = _sets[rank].door;
			for (int j = 0; j < _animatedChest.Length; j++)
			{
				_animatedChest[j].SetActive(value: false);
			}
		}
		// Cleared so the chest can't be opened until SetToMini has run and minDelay has passed.
		_isReady = false;
	}

	public void SetToMini()
	{
		_chestHolder.localScale = Vector3.one * _InitScaleY();
		_panAnimScale.anim[_idAnimScale].init();
		_chestHolder.localPosition = new Vector2(0f, InitPosY());
		Invoke("ReadyToPlay", minDelay);
	}

	private void ReadyToPlay()
	{
		_isReady = true;
	}

	public void StartAnimChest()
	{
		// After a full opening, pan_buttons is active, which blocks further calls here.
		if (base.gameObject.activeSelf && _animchest == null && _isReady && !_goodJobSos.pan_buttons.activeSelf && !_animDoors.activeSelf)
		{
			StartCoroutine(_animchest = AnimToBig());
		}
	}

	public bool InAnim()
	{
		return _animchest != null;
	}

	private IEnumerator AnimToBig()
	{
		Vector3 sFrom = _chestHolder.localScale;
		Vector3 sTo = Vector3.one * _maxSize;
		Vector2 pFrom = _chestHolder.localPosition;
		Vector2 pTo = Vector2.zero;
		float lerp = 0f;
		while (lerp < 1f)
		{
			lerp += 1f / _timeAnimScale * Time.deltaTime;
			_chestHolder.localScale = sFrom + (sTo - sFrom) * _curve.Evaluate(lerp);
			_chestHolder.localPosition = pFrom + (pTo - pFrom) * _curve.Evaluate(lerp);
			yield return 0;
		}
		_animDoors.SetActive(value: true);
		_goodJobSos.popup_packReward.ReUpdateItems();
		_goodJobSos.popup_packReward.PlaySFX_OpenDoors(1.3f / _animsDoor.globalSpeed);
		// The wait scales with the door animation speed: 3.5 seconds at globalSpeed 1, or 1.75
		// seconds at 2.
		yield return new WaitForSeconds(animDoorsTime / _animsDoor.globalSpeed);
		_scoreContent.enabled = false;
		_goodJobSos.EarnReward();
		_goodJobSos.pan_buttons.SetActive(value: true);
		_bgBtn.interactable = false;
		// Clearing this makes InAnim false again, which lets GoodJobSos.ClickBack act.
		_animchest = null;
	}

	/// <summary>
	/// Reverses AnimToBig's move over the same 0.25 seconds, returning the chest to the mini scale
	/// and position computed from _initSize.
	/// </summary>
	private IEnumerator AnimToMini()
	{
		Vector3 sFrom = _chestHolder.localScale;
		Vector3 sTo = Vector3.one * _InitScaleY();
		Vector2 pFrom = _chestHolder.localPosition;
		Vector2 pTo = new Vector2(0f, InitPosY());
		float lerp = 0f;
		while (lerp < 1f)
		{
			lerp += 1f / _timeAnimScale * Time.deltaTime;
			_chestHolder.localScale = sFrom + (sTo - sFrom) * _curve.Evaluate(lerp);
			_chestHolder.localPosition = pFrom + (pTo - pFrom) * _curve.Evaluate(lerp);
			yield return 0;
		}
		_animchest = null;
	}
}
