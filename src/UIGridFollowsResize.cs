// Fits a grid's cells to the widget it fills: numOfColumns x numOfRows cells, written from its callers.
using UnityEngine;

public class UIGridFollowsResize : MonoBehaviour
{
	public int numOfColumns = 1;
	public int numOfRows = 1;

	public void ExecuteUpdateAction()
	{
		UIGrid grid = GetComponent<UIGrid>();
		UIWidget area = GetComponent<UIWidget>();
		if (grid == null || area == null || numOfColumns <= 0 || numOfRows <= 0)
		{
			return;
		}
		grid.maxPerLine = numOfColumns;
		grid.cellWidth = (float)area.width / numOfColumns;
		grid.cellHeight = (float)area.height / numOfRows;
		grid.Reposition();
	}
}
