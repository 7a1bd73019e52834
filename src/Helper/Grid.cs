/*
 * Adapts a UIGrid to the SortableList contract by forwarding sorting settings to the grid; Sort
 * lays the grid's children out again.
 */
using System;
using UnityEngine;

namespace Helper
{
	[System.Serializable]
	public class Grid : SortableList
	{
		public UIGrid G_Grid;

		public bool IsEmpty => G_Grid.transform.childCount == 0;
		
		public override void SetCustomSorting(Comparison<Transform> sortRule)
		{
			// Adds to any comparison already attached instead of replacing it.
			G_Grid.onCustomSort += sortRule;
		}

		/// <summary>
		/// Does nothing, because table modes do not apply to a grid.
		/// </summary>
		public override void SetSortingMode(UITable.Sorting sortingMode)
		{
		}

		public override void SetSortingMode(UIGrid.Sorting sortingMode)
		{
			G_Grid.sorting = sortingMode;
		}

		public override void Sort()
		{
			G_Grid.Reposition();
		}
    }
}
