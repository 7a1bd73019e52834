using System.Collections;
using APIJSON.IATA;
using UnityEngine;

// The "Staff Training Home" popup that the staff dashboard opens (IATA training button, too-many-managers button) with the
// dashboard's course trees and the domain to show: a row per course of the domain's levels, whose buttons open the training
// to the next level or the retirement of its workers ("Staff Training Retirement Distribution").
public class StaffTrainingHomePopup : AMPopupStandard
{
    [SerializeField] private UILabel _domainLabel;
    [SerializeField] private UIGrid _grid;
    [SerializeField] private GameObject _courseRowPrefab;

    private IATAStaffCoursesTree _coursesTree;
    private IATAStaff _iataStaff;
    private IATAConfig _iataConfig;

    public override void InitWithParams(Hashtable hash)
    {
        _coursesTree = ((IATAStaffCoursesTree[])hash["staffCoursesTrees"])[(int)hash["catIndex"]];
        _iataStaff = (IATAStaff)hash["iataStaff"];
        _iataConfig = (IATAConfig)hash["iataConfig"];
        base.InitWithParams(hash);

        _domainLabel.text = _coursesTree.label;
        for (int level = 0; level < _coursesTree.levels.Length; level++)
        {
            foreach (IATACourses course in _coursesTree.levels[level].courses)
            {
                AddCourseRow(level, course);
            }
        }
        _grid.Reposition();
    }

    private void AddCourseRow(int level, IATACourses course)
    {
        Transform row = NGUITools.AddChild(_grid.gameObject, _courseRowPrefab).transform;
        row.Find("Label").GetComponent<UILabel>().text = course.label;
        row.Find("Workers").GetComponent<UILabel>().text = AMTools.FormatNumberWithSeparator(course.workers);

        // The last level (managers) is trained no further.
        UIButton trainButton = row.Find("TrainButton").GetComponent<UIButton>();
        trainButton.gameObject.SetActive(level < _coursesTree.levels.Length - 1);
        EventDelegate.Add(trainButton.onClick, () => OpenTrainingRetirement(false, level, course));
        EventDelegate.Add(row.Find("RetireButton").GetComponent<UIButton>().onClick, () => OpenTrainingRetirement(true, level, course));
    }

    private void OpenTrainingRetirement(bool retireMode, int level, IATACourses course)
    {
        Hashtable hash = new Hashtable();
        hash.Add("retireMode", retireMode);
        hash.Add("level", level);
        hash.Add("coursesTree", _coursesTree);
        hash.Add("course", course);
        hash.Add("iataStaff", _iataStaff);
        hash.Add("iataConfig", _iataConfig);
        PopupOpener.HashOpenStaffTrainingRetirementDistribution(hash);
    }
}
