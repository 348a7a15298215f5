/*
 * Runs a damaging ball around the player that destroys enemy bullets and hurts ships it overlaps.
 * Each Update queries every target's spatial index with a square around the ball in viewport
 * coordinates. The found indices are sorted and each candidate gets an exact hit test. Bullets
 * take an overwhelming hit and are marked destroyed, while ships take per-second damage scaled by
 * frame time. StartShield and OnPlayerSwitch keep the ball parented under the current player.
 */
using UnityEngine;
using System;

public class CircularBallShield : MonoBehaviour {

	[SerializeField]
	private float _damagePerSecond;
	[SerializeField]
	private RectTransform _ball;
	[SerializeField]
	private AnimParts _anims;
	[SerializeField]
	private BulletMoverDirection[] _targets;
	[SerializeField]
	private BulletMover[] _targetShips;

	private bool _active;

	[Range(0, 1f)]
	[SerializeField]
	private float _collisionScale = 1;

	/// <summary>
	/// Shared scratch space for query results, reused for every target list in a frame.
	/// </summary>
	private int[] _buffer = new int[10000];

	public bool active { get { return _active; } }

	public void Init() {
		_active = false;
	}

	public void StartShield() {
		_active = true;
		SetParent();
		StartAnim();
	}

	private void StartAnim() {
		gameObject.SetActive(true);
		_anims.StartAnim();
	}

	/// <summary>
	/// Hides the ball but leaves _active unchanged, so OnPlayerSwitch can restart it; Init clears
	/// _active.
	/// </summary>
	public void Stop() {
		gameObject.SetActive(false);
		_anims.Stop();
	}

	void Update() {
		HandleCollision();
	}

	void HandleCollision() {
		Vector2 center = Camera.main.WorldToViewportPoint(_ball.position);
		Vector2 size = _collisionScale * Vector2.one;
		// A square of half-size _collisionScale around the ball: with scale 0.1 at (0.5,0.5), it
		// spans (0.4,0.4) to (0.6,0.6).
		Rect targetRect = new Rect(center - size, size * 2);
		int nbBullets;
		for (int i = 0; i < _targets.Length; i++) {
			_targets [i].q.find(targetRect, _buffer, out nbBullets);
			Array.Sort(_buffer, 0, nbBullets, RecComparer.instance);
			for (int j = 0; j < nbBullets; j++) {
				var bullet = _targets[i].bullets.bullets[_buffer[j]];
				float size2 = bullet.size * _targets[i].bullets.s[bullet.sprite].contentSize;
				// Exact test using the bullet's sprite-scaled size against a circle of radius
				// _collisionScale.
				if (_targets[i].bullets.hit(bullet.center, size2, center, _collisionScale)) {
					// A damage of 100000 is used so any bullet is removed in one hit.
					_targets[i].HasBeenHit(_buffer[j], 100000, BulletMoverInfo.HitStatus.Destroyed);
				}
            }
		}
        // Spreads damage over frames: 30 per second at a 0.02 s frame gives 0.6 per hit test.
        float shipDmg = _damagePerSecond * PapierAMusique.I(PapierAMusique.Mode.Normal).deltaTime;
		for (int i = 0; i < _targetShips.Length; i++) {
			_targetShips [i].q.find(targetRect, _buffer, out nbBullets);
			Array.Sort(_buffer, 0, nbBullets, RecComparer.instance);
			for (int j = 0; j < nbBullets; j++) {
				var bullet = _targetShips[i].bullets.bullets[_buffer[j]];
				float size2 = bullet.size * _targetShips[i].bullets.s[bullet.sprite].contentSize;
				if (_targetShips[i].bullets.hit(bullet.center, size2, center, _collisionScale)) {
					_targetShips[i].HasBeenHit(_buffer[j], shipDmg, BulletMoverInfo.HitStatus.Hit);
				}
			}
		}
	}

	private void SetParent() {
        // Last sibling so the ball draws above the player's other children.
        transform.SetParent(Player.Current.transform, false);
		transform.SetAsLastSibling();
	}

	public void OnPlayerSwitch() {
		if (_active) {
			SoundLibrary.instance.PlayInGameSound("BallShieldActivated");
			SetParent();
			StartShield();
		}
	}

	/// <summary>
	/// Draws the collision circle using the first target's bullets helper, so it needs at least one
	/// entry in _targets.
	/// </summary>
	void OnDrawGizmos() {
		Vector2 center = Camera.main.WorldToViewportPoint(_ball.position);
		Gizmos.color = Color.green;
		_targets[0].bullets.DrawGizmosCircle(center, _collisionScale);
		Gizmos.color = Color.white;
	}
}
