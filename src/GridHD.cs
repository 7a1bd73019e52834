/*
 * On HD, doubles the attached UIGrid's cell width and height at Awake.
 */
using UnityEngine;

public class GridHD : MonoBehaviour
{
	UIGrid grid;
	// Use this for initialization
	void Awake () {
		if (AMTools.isHD)
		{
			grid = GetComponent<UIGrid>();
			grid.cellWidth *= 2;
			grid.cellHeight *= 2;
		
		}
	}}
