/*
 * Adapts a UITable like Grid does: sorting settings go to the table, Sort repositions its
 * children, and grid sorting modes are ignored.
 */
using System;
using UnityEngine;

namespace Helper
{
	[System.Serializable]
	public class Table : SortableList
	{
		public UITable G_Table;

		public override void SetSortingMode(UITable.Sorting sortingMode)
		{
			G_Table.sorting = sortingMode;
		}

		public override void SetSortingMode(UIGrid.Sorting sortingMode)
		{
		}

		public override void SetCustomSorting(Comparison<Transform> sortRule)
		{
			G_Table.onCustomSort += sortRule;
		}

		public override void Sort()
		{
			G_Table.Reposition();
		}
	}
}
