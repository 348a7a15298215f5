/*
 * Each frame, moves this UI object to the player's height plus a size-scaled offset. Its
 * horizontal position either follows the player or swings back and forth across the parent, on the
 * chosen mode's music clock.
 */
using UnityEngine;

public class MovePassivLine : MonoBehaviour
{
	public Vector2 PlayerTranslation;
	
	public float AngularSpeed = 1f;
	public bool fromPlayer;
	public PapierAMusique.Mode mode = PapierAMusique.Mode.Normal;
	
	[FloatAngular(0, 8)]
	public float AngularDecal;
	
	public float percentX = 0.5f;
	
	float angular
	{
		get
		{
			return PapierAMusique.I(mode).time * AngularSpeed * Mathf.PI * 2 + AngularDecal;
		}
	}
	
	void Update ()
	{
		Player player = Player.Current;
		if (player == null || player.garage)
		{
			return;
		}

		// Requires the parent to be a RectTransform, since its rect size scales both the swing and
		// the offset.
		RectTransform parentRect = transform.parent as RectTransform;

		// The swing is centred on the parent's width: with percentX 0.5 and width 640, x runs from
		// 160 (cos = -1) to 480 (cos = 1).
		float x = fromPlayer ? player.transform.localPosition.x : parentRect.rect.size.x * (1+Mathf.Cos(angular) * percentX) / 2;
		Vector2 position = new Vector2(x,player.transform.localPosition.y) + Vector2.Scale(parentRect.rect.size, PlayerTranslation);

		// The position is treated as a point in the grandparent's space and converted into the
		// parent's local space.
		transform.localPosition = transform.parent.InverseTransformPoint(transform.parent.parent.TransformPoint(position));
	}
}
