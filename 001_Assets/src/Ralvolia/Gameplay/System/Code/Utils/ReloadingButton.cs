/*
 * Shows a reload cooldown on a button. A coroutine run on GlobalWeapons.I drains the panel's fill
 * from 1 to 0 over the given duration while the button is not interactable. End then either
 * unlocks the button or keeps it locked, and invokes the callback. While _locked is set, the
 * button stays full and disabled, and unlocking waits until no reload is running.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

class ReloadingButton : MonoBehaviour
{
	#region SERIALIZED FIELD
	//References
	[SerializeField] private Image _reloadPanel = null;
	[SerializeField] private CanvasGroup _canvasGroup = null;
	[SerializeField] private InGameButton _inGameBtn = null;
	#endregion

	#region PRIVATE FIELD
	//Vars
	private Action _onEnd = null;
	private Coroutine _c = null;
	private bool _locked = false;
	#endregion

	#region PUBLIC METHOD
	public void StartReloading (float duration , PapierAMusique.Mode mode , Action onEnd = null)
	{
		_locked = false;
		_onEnd = onEnd;
		_canvasGroup.interactable = false;

		// The coroutine runs on GlobalWeapons.I, so it must be stopped there; a restart replaces
		// the previous reload without running its End.
		if (_c != null)
		{
			GlobalWeapons.I.StopCoroutine(_c);
			_c = null;
		}
			
		_c = GlobalWeapons.I.StartCoroutine(Reload(duration  , mode));
	}

	public void LockReloading (bool haveToReload = true)
	{
		_locked = true;
		_canvasGroup.interactable = false;
		ActualizeReloading(1);
		if (_inGameBtn != null && !haveToReload)
			_inGameBtn.EnableAll(false);
	}

	public void UnlockReloading ()
	{
		_locked = false;
		if (_c == null)
		{
			_canvasGroup.interactable = true;
			ActualizeReloading(0);
			if(_inGameBtn != null)
				_inGameBtn.EnableAll(true);
		}
	}

	public void Stop ()
	{
		if (_c != null)
		{
			GlobalWeapons.I.StopCoroutine(_c);
			_c = null;
		}

		End();			
	}
	#endregion

	#region COROUTINE
	private System.Collections.IEnumerator Reload (float duration , PapierAMusique.Mode mode)
	{
		_canvasGroup.interactable = false;
		float reload = 0;
		float start = PapierAMusique.I(mode).time;
		float iDuration = 1 / duration;

		while (reload < duration)
		{
			reload = PapierAMusique.I(mode).time - start;
			// Example: with duration 2, 0.5 s in gives a fill of 0.75.
			ActualizeReloading(1 - reload * iDuration);
			yield return false;
		}

		End();
	}
	#endregion

	#region PRIVATE METHOD
	private void End ()
	{
		// Cleared first, so UnlockReloading sees no running reload and re-enables the button.
		_c = null;

		if (_locked)
			LockReloading();
		else
			UnlockReloading();

		if (_onEnd != null)
			_onEnd();
	}
	
	private void ActualizeReloading (float progress)
	{
		_reloadPanel.fillAmount = progress;
	}
	#endregion
}
