using System.Collections;

// The "Staff Salary Bonus" popup that the staff dashboard's more-info button opens with the dashboard's salary grid and
// IATA config: it displays its category (the salary bonus system, StaffBonusSystemCat) with them.
public class StaffSalaryBonusPopup : AMPopupWithCat
{
    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);
        SwitchCatExplicit(popupCategories[0].categoryName, false, hash);
    }
}
