/*
 * Keeps the run's point total and a combo multiplier, and mirrors both on screen text. AddScore
 * multiplies each gain by the current multiplier and writes through the static score setter. That
 * setter raises the multiplier when gains land within half a second of each other on the player's
 * papierAMusique clock, and asks CheckTextEvent for tier messages. Update lowers the multiplier
 * again after a pause. Init chooses between this classic display and a rescue counter built from
 * sosScore and sosMaxScore; the total lives in a static field, which the static setter pairs with
 * instance state reached through I.
 */
using UnityEngine;
using UnityEngine.UI;

public class Score : MonoBehaviour
{
	/// <summary>
	/// Filled lazily by I. While no Score exists in the scene, the lookup is repeated on every
	/// read.
	/// </summary>
	private static Score _I;
	private static readonly long MAX_SCORE_VALUE = 9999999999;

	[Header("Score")]
	public bool _classicScoreIsActive;
	private float _lastTimeIncrScore;
	private int _palierEvent;
	private static long _score;
	private int _sosScore;
	private int _sosMaxScore;
	private float _timeResetMultiplicator = 0.5f;
	private int _multiplicator = 1;
	private float speedDecrement2 = 200f;

	private float currentTimeDecrement;
	private float lastCheckDecrement;

	// objet graphique
	public TextNumbers txt_score;
	public TextNumbers txt_multiplicator;
	public Text txt_sos_score;
	public Image iconeSOS;


	[Header("Text Event")]
	public GameObject go_txtEvent;
	public GameObject go_warning;
	public GameObject go_SOS;
	public Text txt_txtEvent;
	public Text txt_txtEventSOS;

	[Header("Translations")]
	public string _powerUpInfo;
	public TranslatedString _startSOS;
	public TranslatedString _failRescueSOS;
	public string[] _scoreInfoPerTier;

	public static Score I
	{
		get
		{
			if (_I == null)
			{
				_I = FindObjectOfType<Score>();
			}
			return _I;
		}
	}

	public static long score
	{
		get
		{
			return _score;
		}
		set
		{
			if (Player.Current != null)
			{
				// Both the old and new totals must be positive. So the first gain after a reset
				// never raises the multiplier, and setting 0 never does.
				if (_score > 0 && value > 0 && (Player.Current.papierAMusique.time - I._lastTimeIncrScore) <= I._timeResetMultiplicator)
				{
					// With lastCheckDecrement at 0, Update's interval test passes once the clock
					// is past 0.5. After a pause, decay starts as soon as the idle check allows
					// it.
					I.currentTimeDecrement = I._timeResetMultiplicator;
					I.lastCheckDecrement = 0;

					I._multiplicator++;

					I.CheckTextEvent();
				}

				I._lastTimeIncrScore = Player.Current.papierAMusique.time;
			}
			else
			{
				I._lastTimeIncrScore = 0;
			}
			_score = value;
		}
	}

	public int sosScore
	{
		get { return _sosScore; }
		set
		{
			_sosScore = value;
			RefreshSosScore();
		}
	}

	public int sosMaxScore
	{
		get { return _sosMaxScore; }
		set
		{
			_sosMaxScore = value;
			RefreshSosScore();
		}
	}

	public void CheckTextEvent()
	{
		bool show = false;

		// Tiers fire in order at multipliers 25, 50, 100, 200 and 400. _palierEvent names the next
		// tier and indexes _scoreInfoPerTier, and a single call advances at most one tier.
		if (_multiplicator >= 25 && _palierEvent == 0)
		{
			show = true;
		}
		else if (_multiplicator >= 50 && _palierEvent == 1)
		{
			show = true;
		}
		else if (_multiplicator >= 100 && _palierEvent == 2)
		{
			show = true;
		}
		else if (_multiplicator >= 200 && _palierEvent == 3)
		{
			show = true;
		}
		else if (_multiplicator >= 400 && _palierEvent == 4)
		{
			show = true;
		}

		if (show)
		{
			ShowTextEvent(TextType.Score, _palierEvent);
			// The tier advances even when ShowTextEvent returned early because another message was
			// already showing.
			_palierEvent++;
		}
	}

	public enum TextType
	{
		Score,
		Rage,
		PowerUp,
		Bonus,
		StartSOS,
		FailRescueSOS,
		SuccessRescueSOS
	}

	public void ShowTextEvent(TextType type, int id = -1)
	{
		// Any open message or SOS panel blocks new ones. Message does not go through this check.
		if (go_txtEvent.activeSelf || go_SOS.activeSelf)
		{
			return;
		}

		// Rage and Bonus have no case here, so they leave the current text unchanged and only
		// reopen the event panel.
		switch (type)
		{
			case TextType.Score:
				txt_txtEvent.text = _scoreInfoPerTier[id];
				SoundLibrary.instance.PlayInGameSound("MessageScore");

				Data.I.pref_text_event_score_done.val++;
				break;
			case TextType.PowerUp:
				txt_txtEvent.text = _powerUpInfo;
				SoundLibrary.instance.PlayInGameSound("MessagePowerUp");
				break;
			case TextType.StartSOS:
				txt_txtEvent.text = _startSOS.str;
				break;
			case TextType.FailRescueSOS:
				txt_txtEvent.text = _failRescueSOS.str;
				break;
			case TextType.SuccessRescueSOS:
				txt_txtEventSOS.text = _sosScore + " / " + _sosMaxScore;
				go_SOS.SetActive(true);
				return;
		}

		go_txtEvent.SetActive(true);
	}

	private void Update()
	{
		// Decay runs only while the multiplier is above 1. More than 0.5 must have passed on the
		// clock since the last gain, and the current interval since the previous step must have
		// elapsed.
		if (Player.Current != null && _multiplicator > 1 && (Player.Current.papierAMusique.time - _lastTimeIncrScore) > _timeResetMultiplicator
			&& Player.Current.papierAMusique.time > lastCheckDecrement + currentTimeDecrement)
		{
			_multiplicator--;
			if (_multiplicator < 1)
			{
				_multiplicator = 1;
			}

			lastCheckDecrement = Player.Current.papierAMusique.time;
			txt_multiplicator.Number = _multiplicator;

			// The interval shrinks as the multiplier grows. With deltaTime 0.02 and a multiplier
			// just lowered to 4, it is 0.02 × 200 / 4 = 1.0; at 2 it is 2.0.
			currentTimeDecrement = (Player.Current.papierAMusique.deltaTime * speedDecrement2) / _multiplicator;
		}
	}


	public void AddScore(int incr)
	{
		if (!_classicScoreIsActive)
		{
			return;
		}

		// Uses the multiplier from before this gain; the setter may raise it afterwards. For
		// example, score 100, incr 10 and multiplier 3 give 130, and any sum past MAX_SCORE_VALUE
		// is clamped to it.
		if (score + (incr * _multiplicator) <= MAX_SCORE_VALUE)
		{
			score += (incr * _multiplicator);
		}
		else
		{
			score = MAX_SCORE_VALUE;
		}
		txt_multiplicator.Number = _multiplicator;
		txt_score.Number = score;
	}

	public void Init(SOSSequenceType type, bool disable = false)
	{
		if (disable)
		{
			_classicScoreIsActive = false;

			txt_score.gameObject.SetActive(false);
			txt_multiplicator.gameObject.SetActive(false);
			txt_sos_score.gameObject.SetActive(false);
			iconeSOS.gameObject.SetActive(false);
		}
		else
		{
			switch (type)
			{
				case SOSSequenceType.Rescue:
					_classicScoreIsActive = false;

					txt_score.gameObject.SetActive(false);
					txt_multiplicator.gameObject.SetActive(false);
					txt_sos_score.gameObject.SetActive(true);
					iconeSOS.gameObject.SetActive(true);
					// Only the current count is reset here; sosMaxScore keeps whatever value was
					// set before.
					sosScore = 0;
					break;
				default:
					_classicScoreIsActive = true;

					txt_score.gameObject.SetActive(true);
					txt_multiplicator.gameObject.SetActive(true);
					txt_sos_score.gameObject.SetActive(false);
					iconeSOS.gameObject.SetActive(false);

					ResetScore();

					break;
			}
		}
	}

	private void RefreshSosScore()
	{
		txt_sos_score.text = _sosScore + " / " + _sosMaxScore;
	}

	public void ResetScore()
	{
		// Goes through the setter, which records the clock time. ResetMultiplicator then sets that
		// recorded time back to 0.
		score = 0;
		txt_score.Number = score;
		ResetMultiplicator();
	}

	public void ResetMultiplicator()
	{
		_multiplicator = 1;
		_lastTimeIncrScore = 0;
		_palierEvent = 0;

		txt_multiplicator.Number = _multiplicator;
	}

	public void Message(IMessageLevel ml)
	{
		// Boss warnings only raise go_warning. Other messages overwrite the event text and open
		// its panel, even if a message is already shown.
		if (ml.isWarningBoss)
		{
			go_warning.SetActive(true);
		}
		else
		{
			txt_txtEvent.text = ml.Message;
			go_txtEvent.SetActive(true);
		}
	}
}
