/*
 * Moves a RectTransform along an ellipse with half-axes _size, using Unity's time with a speed and
 * phase per axis. It also switches an override canvas between two sort orders depending on which
 * half of the ellipse the transform is in.
 */
using UnityEngine;

public class RotateAroundPoint : MonoBehaviour 
{
	#region FIELD
	[SerializeField] private RectTransform _rectTransform;
	[SerializeField] private Vector2 _speed;
	[SerializeField] private Vector2 _dephasage;
	[SerializeField] private Canvas _overrideCanvas;
	[SerializeField] private bool _visibleAtTop = false;
	[SerializeField] private Vector2 _size = Vector2.one;

	[SerializeField] private int _orderBehind = -10;
	[SerializeField] private int _orderFront = 10;
	#endregion

	#region UNITY CALLBACKS
	private void Update () 
	{
		var a = _size;
		var x = Mathf.Cos(Time.time * _speed.x + _dephasage.x);
		a.x *= x;
		var y = Mathf.Sin(Time.time * _speed.y + _dephasage.y);
		a.y *= y;

		if (_overrideCanvas != null)
			_overrideCanvas.sortingOrder = (_visibleAtTop && y > 0) || (!_visibleAtTop && y < 0) ? _orderFront : _orderBehind;
		
		_rectTransform.anchoredPosition = a;
	}
	#endregion
}
