/*
 * Calls the linked CopySize's `Resize` at `Init` and whenever this RectTransform's dimensions
 * change.
 */
using UnityEngine;

public class SizeOnChange : MonoBehaviour {
	CopySize _copySize;

	public void Init (CopySize _cs) {
		_copySize = _cs;
		_copySize.Resize();
	}

	/// <summary>
	/// Depends on `Init` having set `_copySize` first.
	/// </summary>
	void OnRectTransformDimensionsChange () {
		_copySize.Resize();
	}
}
