/*
 * Plays a three-part sound: a start clip, then a loop begun by the start clip's completion
 * callback, then an end clip once the caller's progress reaches _startEnding. The caller calls
 * Start, then Update every frame, and Stop when done.
 */
using UnityEngine;
using System;

[Serializable]
public class SoundGestion
{
	#region FIELD
	[SerializeField] private RefAudioClip _start;
	[SerializeField] private RefAudioClip _loop;
	[SerializeField] private RefAudioClip _end;

	[SerializeField, Range(0 , 1)] private float _startEnding = 0.8f;

	private bool _isInLoop, _ending, _starting;
	#endregion

	#region PUBLIC METHOD
	public void Preload ()
	{
		SoundEventManager.I.Preload(_start);
		SoundEventManager.I.Preload(_end);
		SoundEventManager.I.Preload(_loop);
	}

	public void Start ()
	{
		_isInLoop = false;
		_ending = false;

		_starting = true;
		SoundEventManager.I.PlayLocked(_start , 0 , StartLoop);
	}

	public void Stop ()
	{
		if (_isInLoop)
			SoundEventManager.I.StopLoopNow(_loop);

		if (_ending)
			SoundEventManager.I.StopLoopNow(_end);

		_isInLoop = false;
		_ending = false;
		_starting = false;
	}

	private void StartLoop ()
	{
		// Stop clears _starting, so a start clip that completes after Stop doesn't launch the
		// loop.
		if (!_starting)
			return;
		_starting = false;
		_isInLoop = true;
		SoundEventManager.I.PlayLoop(_loop , 0 , 0);
	}

	private void StartEnd ()
	{
		_ending = true;
		SoundEventManager.I.StopLoop(_loop , -1);
		SoundEventManager.I.PlayLocked(_end , 0);
	}

	public void Update (float progress01)
	{
		if (!_isInLoop || _ending)
			return;
		// With the default 0.8, progress 0.79 keeps looping and 0.8 starts the end. This happens
		// once, since _ending then blocks further calls.
		if (progress01 >= _startEnding)
			StartEnd();
	}
	#endregion
}
