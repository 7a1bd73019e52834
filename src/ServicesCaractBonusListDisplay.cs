/*
 * Rebuilds a grid of characteristic rows. Init destroys the existing children, instantiates one
 * hidden row per characteristic from the prefab, and starts a coroutine. One frame later the
 * coroutine repositions the grid, and the grid's onReposition callback reveals every child.
 */
using System.Collections;
using APIJSON.SERVICES_3_0;
using UnityEngine;


public class ServicesCaractBonusListDisplay : MonoBehaviour
{
    #region Unity inspector fields

    [SerializeField] UIGrid _grid = null;

    [SerializeField] private GameObject _caractBonusElementPrefab = null;

    #endregion

    #region Private fields


    private CaracFull[] _caracs;

    #endregion

    #region Public methods

    public void Init(CaracFull[] caracs)
    {

        // caracs must not be null, since InitGrid enumerates it directly.
        _caracs = caracs;
        ResetGrid();
        InitGrid();
    }

    #endregion

    #region private methods

    private void InitGrid()
    {
        foreach (var caract in _caracs)
        {
            var newObj = NGUITools.AddChild(_grid.gameObject, _caractBonusElementPrefab);
            var bonusElement = newObj.GetComponent<ServicesCaractBonusElement>();
            bonusElement.Init(caract.name, caract.label, caract.value);
            //hide all widgets in grid to recalculate position
            newObj.SetActive(false);
        }
        StartCoroutine(UpdatePosition());
    }

    private void ResetGrid()
    {
        foreach (var child in _grid.GetChildList())
        {
            // Unity's Destroy takes effect at the end of the frame, so the old rows are gone by
            // the time UpdatePosition resumes.
            Destroy(child.gameObject);
        }
    }

    private IEnumerator UpdatePosition()
    {
        //wait for Next Frame or else Grid won't refresh
        yield return null;

        _grid.onReposition += ShowWidgetsAfterLoading;
        _grid.Reposition();
    }

    private void ShowWidgetsAfterLoading()
    {
        foreach (var child in _grid.GetChildList())
        {
            child.gameObject.SetActive(true);
        }
    }

    #endregion


}
