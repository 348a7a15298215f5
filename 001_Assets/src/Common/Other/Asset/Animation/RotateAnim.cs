/*
 * Spins this transform about its Z axis at _speed degrees per second, using the PapierAMusique
 * Normal clock or Unity's frame time.
 */
using UnityEngine;

public class RotateAnim : MonoBehaviour 
{
	#region FIELD
	[SerializeField] private bool _usePapierAMusique = true;
	[SerializeField] private float _speed;
	#endregion

	#region UNITY CALLBACKS
	private void Update () 
	{
		var dt = _usePapierAMusique ? PapierAMusique.I(PapierAMusique.Mode.Normal).deltaTime : Time.deltaTime;
		var angle = _speed * dt;
		transform.Rotate(new Vector3(0 , 0 , angle));
	}
	#endregion
}
