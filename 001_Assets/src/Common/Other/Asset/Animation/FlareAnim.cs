/*
 * Starts an AnimParts with its default callback, scale and speed.
 */
using UnityEngine;

public class FlareAnim : MonoBehaviour 
{
	#region FIELD
	[SerializeField] private AnimParts _parts;
	#endregion

	#region PUBLIC METHOD
	public void StartAnim ()
	{
		_parts.StartAnim();
	}	
	#endregion
}
