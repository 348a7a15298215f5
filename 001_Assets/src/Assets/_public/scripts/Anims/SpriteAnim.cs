/*
 * Plays a sprite sequence once on a UI Image: DoAnim shows the first frame and restarts the
 * timers, then Update waits _delay seconds and advances one frame per _timePerSprite, stopping on
 * the last frame.
 */
using UnityEngine;

public class SpriteAnim : MonoBehaviour
{
	[SerializeField]
	Sprite[] _sprites;
	[SerializeField]
	float _timePerSprite;
	[SerializeField]
	UnityEngine.UI.Image _image;
	[SerializeField]
	float _delay;

	bool _delayDone;
	bool _inAnim;
	int _index;
	float _time;

	public void DoAnim()
	{
		_delayDone = false;
		_inAnim = true;
		_index = 0;
		_time = 0;
		_image.sprite = _sprites[_index];
	}

	void Update()
	{
		if (!_inAnim)
			return;
		_time += Time.deltaTime;
		if (!_delayDone && _time > _delay)
		{
			_time -= _delay;
			_delayDone = true;
		}
		if (!_delayDone)
			return;
		// The loop catches up several frames after a long frame, and leftover time carries over.
		while (_inAnim && _time > _timePerSprite)
		{
			_time -= _timePerSprite;
			_index++;
			if (_index >= _sprites.Length - 1)
			{
				_index = _sprites.Length - 1;
				_inAnim = false;
			}
			_image.sprite = _sprites[_index];
		}
	}
}
