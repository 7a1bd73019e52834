/*
 * Fills each configured bonus row from the category array by matching the row's Name to a category
 * name; a value of exactly 500 turns on that row's max marker.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using APIJSON.HUBS;
// using APIJSON.UNITS;
using UnityEngine;

public class SubsidiaryDetailsBonusItem : MonoBehaviour
{
	[SerializeField]
	private List<SubsidiaryDetailsCarac> _bonuses;

	public void Init(CaracCategory[] caracCategory)
	{
		foreach (SubsidiaryDetailsCarac bonus in _bonuses)
		{
			CaracCategory caracCategory2 = caracCategory.Where((CaracCategory x) => x.name == bonus.Name).FirstOrDefault();
			bonus.Init(caracCategory2.value, caracCategory2.label, caracCategory2.value == 500);
		}
	}
}
