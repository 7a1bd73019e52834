/*
 * Shows a scrollable, paged grid of the player's aircraft so the user can pick which ones a skin
 * is meant for, collecting the chosen ids in idsSelected. Open resets the grid and selection, then
 * either shows the empty label at once or subscribes to the aircraft-list response and requests
 * page 1 behind a loading indicator. The response handler unsubscribes, appends one grid item per
 * aircraft, removes the indicator and shows the panel. Dragging past the end of the list asks for
 * the next page through the same handler. The updater's _loading flag and _indicator are shared
 * state that keep requests from overlapping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Selects the aircraft from the UIGrid for the Skin Painting feature
/// </summary>
public class SkinsShopChoseSkinForPlane : MonoBehaviour
{
    public GameObject aircraftPrefab;
    public TweenScale tween;
    public UIGrid grid;
    public UIToggle selectAllToggle;
    public UIEventTrigger confirmButton;
    public UIEventTrigger closeButton;
    public UILabel noAircrafts;
    public UILabel errorLabel;

    /// <summary>
    /// Spawned grid items in display order, created by ClearGrid on the first Open and emptied on
    /// every later Open.
    /// </summary>
    private List<GameObject> aircrafts;

    [HideInInspector]
    public List<int> idsSelected;

    // Use this for initialization
    public void Start()
    {
        EventDelegate.Add(closeButton.onClick, Close);
        EventDelegate.Add(selectAllToggle.onChange, ChangeStateSelectAll);
        // The scroll view is the grid's parent, and its drag-finished event drives pagination.
        grid.transform.parent.GetComponent<UIScrollView>().onDragFinished += OnAircraftsDragFinished;
        // The panel starts hidden and only Open or the response handler reveals it.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Page numbers start at 1; ClearGrid resets this on each Open and OnAircraftsDragFinished
    /// increments it.
    /// </summary>
    private int currentPage = 1;
    /// <summary>
    /// When true, RefreshGrid also scrolls back to the top; Open sets it, and later pages clear it
    /// so appended items don't move the view.
    /// </summary>
    private bool refresh = true;
    private SkinsShopUpdater updater;
    private APIJSON.GLOBAL.Pagination paginationAircrafts;
    private APIJSON.SKINSSHOP.Skin currentSkin;
    private int aircraftId;

    public void Open(SkinsShopUpdater updater, int aircraftId)
    {
        this.updater = updater;
        this.aircraftId = aircraftId;

        // Clear Grid
        ClearGrid();

        // ErrorLabel
        errorLabel.text = "";

        // Activate buttons
        confirmButton.gameObject.SetActive(true);
        closeButton.gameObject.SetActive(true);

        // List of ids to send
        this.idsSelected = new List<int>();

        // Open rutine
        refresh = true;

        // With a count of zero no request is made and the panel opens straight away showing the
        // empty label.
        if (updater.currentJSONAircraft.aircraftsCount > 0)
        {
            // Add aircraft API callbacks
            AM.API.User.OnBadConnection += HandleOnAircraftsListBadConnection;
            // Subscribed per request and removed again in the handler, so each response is handled
            // once.
            AM.API.SkinsShop.OnAircraftsListRequestFinished += OnAircraftsListRequestFinished;

            // Set before the request so OnAircraftsDragFinished cannot start a second one
            // meanwhile.
            updater._loading = true;

            // Show indicator if doesn't exists
            if (this.updater._indicator == null)
            {
                this.updater._indicator = AMTools.SpawnLoadingPrefab(this.updater.PrefabLoading, this.updater.gameObject, 1.0f, 11000, 0);
            }
            // Request aircrafts list
            AM.API.SkinsShop.RequestAircraftsList(currentPage, aircraftId);


            noAircrafts.gameObject.SetActive(false);
        }
        else
        {
            noAircrafts.gameObject.SetActive(true);

            // Show panel
            gameObject.SetActive(true);
            tween.PlayForward();
            StartCoroutine(RefreshGrid());
        }
    }

    private void OnAircraftsListRequestFinished(APIJSON.SKINSSHOP.AircraftsListResult aircraftsListResult)
    {
        AM.API.User.OnBadConnection -= HandleOnAircraftsListBadConnection;
        AM.API.SkinsShop.OnAircraftsListRequestFinished -= OnAircraftsListRequestFinished;


        // Only status 1 adds items; on any other status the panel is still shown, with the grid
        // empty.
        if (aircraftsListResult.status == 1)
        {
            // Kept so OnAircraftsDragFinished knows how many pages exist.
            paginationAircrafts = aircraftsListResult.paging;

            if (aircraftsListResult.playerAircrafts.Length == 0)
            {
                noAircrafts.gameObject.SetActive(true);
            }
            else
            {
                noAircrafts.gameObject.SetActive(false);
            }

            // Items are appended, so each new page lands below the ones already loaded.
            for (int i = 0; i < aircraftsListResult.playerAircrafts.Length; i++)
            {
                // Add new aircraft into grid
                GameObject newAircraft = NGUITools.AddChild(grid.gameObject, aircraftPrefab);

                // Initialize New Aircraft
                newAircraft.GetComponent<SkinsShopChoseAicraft>().Init(
                                        aircraftsListResult.playerAircrafts[i],
                                        selectAllToggle.value);

                // Add Chosen Aircraft Callback
                EventDelegate.Add(newAircraft.GetComponent<SkinsShopChoseAicraft>().trigger.onClick, new EventDelegate.Callback(() =>
                {
                    // newAircraft is declared inside the loop, so each callback toggles its own
                    // item.
                    ChangeState(newAircraft.GetComponent<SkinsShopChoseAicraft>());
                }));

                // Add to list
                aircrafts.Add(newAircraft);
            }
        }


        // Hide indicator
        if (this.updater._indicator != null)
        {
            AMTools.DestroyIndicator(this.updater._indicator.transform.parent.gameObject);
        }

        // Show panel
        gameObject.SetActive(true);
        tween.PlayForward();
        StartCoroutine(RefreshGrid());
        updater._loading = false;
    }

    IEnumerator RefreshGrid()
    {
        // Waits one frame so the new children exist before Reposition lays them out.
        yield return null;
        grid.Reposition();

        if (refresh)
        {
            // A second frame lets the repositioned layout settle before the scroll view is reset
            // to the top.
            yield return null;
            grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
            grid.transform.parent.GetComponent<UIScrollView>().verticalScrollBar.Set(0.001f, true);
        }

        refresh = false;
    }

    private void ChangeState(SkinsShopChoseAicraft skinsShopChoseAircraft)
    {
        // Change state of component
        skinsShopChoseAircraft.ChangeState();

        // If it is selected, add its id in the list. Else, remove it
        if (skinsShopChoseAircraft.isSelected)
        {
            idsSelected.Add(skinsShopChoseAircraft.playerAircraft.id);
        }
        else
        {
            // Remove drops the first matching id and does nothing if the id is absent.
            idsSelected.Remove(skinsShopChoseAircraft.playerAircraft.id);
        }
    }

    /// <summary>
    /// Changes seach aircraft state according to toggle state (true/false)
    /// </summary>
    private void ChangeStateSelectAll()
    {
        for (int i = 0; i < aircrafts.Count; i++)
        {
            SkinsShopChoseAicraft skinsShopChoseAircraft = aircrafts[i].GetComponent<SkinsShopChoseAicraft>();

            // Change aircraft's state (selected)and add to the list
            if (selectAllToggle.value == true && skinsShopChoseAircraft.isSelected == false)
            {
                idsSelected.Add(skinsShopChoseAircraft.playerAircraft.id);
            }
            // Change aircraft's state (unselected) and remove from the list
            else if (selectAllToggle.value == false && aircrafts[i].GetComponent<SkinsShopChoseAicraft>().isSelected)
            {
                idsSelected.Remove(skinsShopChoseAircraft.playerAircraft.id);
            }

            // Afterwards every item is forced to match the toggle, whatever its previous state.
            skinsShopChoseAircraft.SetState(selectAllToggle.value);
        }
    }

    /// <summary>
    /// Clear aircraft list and clear aircrafts
    /// </summary>
    private void ClearGrid()
    {
        if (aircrafts != null)
        {
            for (int i = 0; i < aircrafts.Count; i++)
            {
                Destroy(aircrafts[i]);
            }
            aircrafts.Clear();
        }
        else
        {
            aircrafts = new List<GameObject>();
        }

        currentPage = 1;
    }

    /// <summary>
    /// Starts the close routine
    /// </summary>
    public void Close()
    {
        StartCoroutine(CloseRoutine());
    }

    /// <summary>
    /// Close this window
    /// </summary>
    /// <returns></returns>
    public IEnumerator CloseRoutine()
    {
        tween.PlayReverse();
        // Waits for the reverse tween to finish before the object is deactivated.
        yield return new WaitForSeconds(tween.duration);
        gameObject.SetActive(false);
    }

    public void HideButtons()
    {
        confirmButton.gameObject.SetActive(false);
    }

    private void OnAircraftsDragFinished()
    {
        // Loads more only when no request is running and the spring panel is pulling the content
        // back down, meaning the list was dragged past its end.
        if (!updater._loading && grid.transform.parent.GetComponent<SpringPanel>().enabled && grid.transform.parent.GetComponent<SpringPanel>().target.y < grid.transform.parent.localPosition.y)
        {
            // With pageCount 3 and currentPage 3 nothing is requested; paginationAircrafts is set
            // only by a successful response.
            if (this.updater._indicator == null && currentPage < paginationAircrafts.pageCount)
            {
                this.currentPage++;

                AM.API.User.OnBadConnection += HandleOnAircraftsListBadConnection;
                AM.API.SkinsShop.OnAircraftsListRequestFinished += OnAircraftsListRequestFinished;
                this.updater._loading = true;
                // Keeps the current scroll position when the next page is appended.
                this.refresh = false;
                // Async pagination thanks to low connection waits...
                if (this.updater._indicator == null)
                {
                    // Here the indicator is parented to this panel, while Open parents it to the
                    // updater.
                    this.updater._indicator = AMTools.SpawnLoadingPrefab(this.updater.PrefabLoading, this.gameObject, 1.0f, 11000, 0);
                }

                AM.API.SkinsShop.RequestAircraftsList(currentPage, aircraftId);
            }
        }
    }

    private void HandleOnAircraftsListBadConnection()
    {
        Hashtable htableRequest = new Hashtable();
        htableRequest.Add("Request", "SkinsShopAircraftsList");
        htableRequest.Add("modelID", this.updater.currentAircraft.aircraft.id);
    }
}
