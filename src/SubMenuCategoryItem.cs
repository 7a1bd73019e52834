/*
 * Holds the submenu category that this item stands for.
 */
using UnityEngine;

public class SubMenuCategoryItem : MonoBehaviour {
  public SubMenu.SubMenuCategory category;
}
