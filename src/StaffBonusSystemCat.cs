/*
 * Fills the bonus list from the salary grid and configuration handed in through catParams, before
 * the base popup category is displayed. Grid entry i goes to list element i, and only elements of
 * the details subtype also receive the configuration.
 */
using System.Collections.Generic;
using APIJSON.IATA;

public class StaffBonusSystemCat : AMPopupCat
{
    #region Data

    private IATAConfig _iataConfig;
    private SalaryGrid[] _salaryGrid;

    #endregion

    [UnityEngine.SerializeField]
    List<StaffBonusSystemListElement> _listElements;

    #region Logic

    public override AMPopupCat Display(AMPopupWithCat parent, System.Collections.Hashtable catParams, bool withLoading = true)
    {
       
        _salaryGrid = (SalaryGrid[])catParams["salaryGrid"];
        _iataConfig = (IATAConfig)catParams["iataConfig"];
        InitGrid();
        return base.Display(parent, catParams, withLoading);
    }
    private void InitGrid()
    {
        // The loop runs over the grid, not the list, so _listElements needs at least as many
        // entries as _salaryGrid; extra elements are left untouched.
        for (int i = 0; i < _salaryGrid.Length; i++)
        {
            var el = _listElements[i];
            if (el is StaffBonusSystemListElementWithDetails)
            {
                ((StaffBonusSystemListElementWithDetails)el).Init(_salaryGrid[i].simplifiedBonus, _salaryGrid[i].label, _iataConfig);
            }
            else
            {
                el.Init(_salaryGrid[i].simplifiedBonus, _salaryGrid[i].label);
            }
        }
    }
    #endregion

  
}
