/*
 * Base class for containers whose children are laid out by a grid or a table. Subclasses supply
 * the sorting, and this class clears, adds and shows the children under G_GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Helper
{
	public abstract class SortableList
	{
		public GameObject G_GameObject;

		public abstract void SetCustomSorting(Comparison<Transform> sortRule);

		public abstract void SetSortingMode(UITable.Sorting sortingMode);
		
		public abstract void SetSortingMode(UIGrid.Sorting sortingMode);

		public abstract void Sort();

		public void Clear()
		{
			NGUITools.DestroyChildren(G_GameObject.transform);
		}
		
		public KeyValuePair<T, GameObject> AddGameObject<T>(GameObject go) where T : MonoBehaviour
		{
			// The new child is a copy of go, parented under G_GameObject. The component is looked
			// up on that copy and is null if the copy lacks one.
			var childGO = G_GameObject.AddChild(go);
			return new KeyValuePair<T, GameObject>(childGO.GetComponent<T>(), childGO);
		}

		public GameObject AddGameObject(GameObject go)
		{
			return G_GameObject.AddChild(go);
		}

		public void SetActive(bool active)
		{
			// Toggles the parent of G_GameObject, not G_GameObject itself, so that parent must
			// exist.
			G_GameObject.transform.parent.gameObject.SetActive(active);
		}
	}
}
