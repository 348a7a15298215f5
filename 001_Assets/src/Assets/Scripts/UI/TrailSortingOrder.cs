/*
 * Applies the configured sorting layer and order to the trail renderer once, at Start.
 */
using UnityEngine;

[RequireComponent (typeof(TrailRenderer))]
public class TrailSortingOrder : MonoBehaviour
{
	public TrailRenderer trailRenderer;
	public int sortingOrder;
	public string sortingLayer = "Default";
	void Start ()
	{
		trailRenderer.sortingLayerName = sortingLayer;
		trailRenderer.sortingOrder = sortingOrder;
	}
}
