/*
 * Shows the livery choices for an aircraft about to be bought and passes the chosen one to the
 * purchase confirmation popup. InitWithParams stores the purchase details and asks the skins shop
 * API for the aircraft's skins. The reply handler fills the filter handler, keeps the filtered
 * array and builds the grid sixteen items at a time, adding a page when the horizontal scroll bar
 * nears its end. The first skin built becomes both the selection and the default livery, and
 * GoToConfirmation forwards every stored value together with the selected and default skins.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using APIJSON.SKINSSHOP;
using I2.Loc;
using UnityEngine;

public class AircraftPurchaseLiveryChoice : AMPopupStandard
{
    public UIGrid grid;
    public UIScrollView scrollView;
    public SkinsFilterHandler filterHandler;
    
    //For pagination
    private SortableSkin[] filteredSkins;
    public GameObject skinPrefab;
    
    private int aircraftID;
    private int quantity;
    private string aircraftName;
    private int[] seats;
    private int hubID;
    private bool loading = true;
    private int pageIndex;


    private bool arePainterSkinsFree;
    private int selectedSkinID;
    private string selectedSkinName;
    
    private string selectedSkinPath;
    private int selectedSkinPrice;
    
    private Skin defaultSkin;
    private bool unlockLivery;
    private string modelName;
    private double aircraftDollarPrice;
    private int aircraftAMCPrice;
    private float _emptiness;
    private bool _hasLicense;

    /// <summary>
    /// Each key must be present with exactly the boxed type cast here, or the cast throws.
    /// </summary>
    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);
        aircraftID = (int)hash["aircraftID"];
        modelName = hash["modelName"].ToString();
        quantity = (int)hash["quantity"];
        aircraftName = hash["name"].ToString();
        seats = (int[])hash["seats"];
        hubID = (int)hash["hubID"];
        _emptiness = (float)hash["emptiness"];
        aircraftDollarPrice = (double)hash["aircraftDollarPrice"];
        aircraftAMCPrice = (int)hash["aircraftAMCPrice"];
        _hasLicense = (bool)hash["hasLicense"];
        
        pageIndex = 0;
        // -1 means nothing is selected yet, which makes LoadNextSkins select the first skin it
        // builds.
        selectedSkinID = -1;
        
        // Listeners of any previous handler are removed before it is replaced by one holding an
        // empty list.
        filterHandler?.RemoveListeners();
        filterHandler = new SkinsFilterHandler {savedContent = new List<SortableSkin>()};

        RequestSkins(aircraftID);

    }

    private void OnDestroy()
    {
        filterHandler?.RemoveListeners();
    }

    private void RequestSkins(int aircraftID)
    {
        loading = true;
        // Subscribing before the request is sent means the reply cannot arrive unhandled; the
        // handler unsubscribes itself, so each subscription serves one reply.
        AM.API.SkinsShop.OnSkinsByAircraftIDRequestFinished += OnSkinsByAircraftIDRequestFinished;
        
        SetRetryAction(delegate
        {
            RequestSkinsRequest(aircraftID);
        });

        RequestSkinsRequest(aircraftID);
    }
    
    private static void RequestSkinsRequest(int aircraftID)
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        
        AM.API.SkinsShop.RequestSkinsByAircraftID(aircraftID);
    }

    
    private void OnSkinsByAircraftIDRequestFinished(SkinsResult skinsResult)
    {
        AM.API.SkinsShop.OnSkinsByAircraftIDRequestFinished -= OnSkinsByAircraftIDRequestFinished;
        
        // Status 0 marks a failed reply: the loader is ended, the server error is shown, and the
        // popup closes when the error popup does.
        if (skinsResult.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            
            ErrorPopup.DisplayErrorFromServer(skinsResult);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
        }
        else
        {
            // The player's own skins count as free only while the painter has free skins left or a
            // periodic free skin available.
            arePainterSkinsFree = skinsResult.painter.nbFreeSkin > 0 ||
                                  skinsResult.painter.isFreePeriodicSkinAvailable;
            
            // Clearing first keeps a repeated reply from doubling the list.
            filterHandler.savedContent.Clear();
            
            // fill the complete list
            foreach (Skin skin in skinsResult.skins)
            {
                filterHandler.savedContent.Add(new SortableSkin(skin));
            }
            
            filteredSkins = filterHandler.ApplyFilter();

            EventDelegate.Add(scrollView.horizontalScrollBar.onChange, SkinsScrollChanged);
            LoadNextSkins();

            _loading = false;
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
        }
    }
    
    //Pagination methods----
    private void SkinsScrollChanged()
    {
        // Loads another page once the bar passes 80% and items remain past the current page, since
        // the test equals 16*(pageIndex+1) < Length. With 40 skins, at page 1 the test 48 < 56
        // loads items 32–39; at page 2, 64 < 56 stops.
        if (scrollView.horizontalScrollBar.value > .8f && 16 * (pageIndex + 2) < filteredSkins.Length + 16 )
        {
            ++pageIndex;
            LoadNextSkins();
        }
    }
    
    private void LoadNextSkins()
    {
        // Builds only indices pageIndex*16 through 16*(pageIndex+1)-1, stopping early at the end
        // of the array, and appends them to the grid.
        for (int i = pageIndex * 16; i < filteredSkins.Length && i < 16 * (pageIndex + 1); ++i)
        {
            GameObject gameObject = NGUITools.AddChild(grid.gameObject, skinPrefab);
            bool isFree = filteredSkins[i].skin.from == API_AM_Info._id_player.ToString() && arePainterSkinsFree;
            
            AircraftPurchaseLivery skin = gameObject.GetComponent<AircraftPurchaseLivery>();
            skin.Init(filteredSkins[i].skin, isFree);
            EventDelegate.Add(skin.button.onClick, delegate
            {
                this.SelectSkin(skin);
            }, false);
            EventDelegate.Add(skin.buttonCheck.onClick, delegate
            {
                this.SelectSkin(skin);
            }, false);

            // Only the skin built while nothing is selected is auto-selected and kept as the
            // default livery used by GoToConfirmation.
            if (selectedSkinID == -1)
            {
                this.SelectSkin(skin);
                defaultSkin = filteredSkins[i].skin;
            }
        }
        RefreshSkinsGrid();
    }

    private void RefreshSkinsGrid()
    {
        StartCoroutine(RefreshScrollBarRoutine());
    }
    private IEnumerator RefreshScrollBarRoutine()
    {
        // Waiting one frame lets the new children be in place before bounds and position are
        // recalculated.
        yield return null;
        scrollView.InvalidateBounds();
        scrollView.RestrictWithinBounds(true);
        scrollView.UpdatePosition();
        // Subscribing before Reposition lets the items leave their loading state once the grid has
        // laid them out.
        grid.onReposition += ShowItemsAfterLoading;
        grid.Reposition();
    }

    private void ShowItemsAfterLoading()
    {
        foreach (AircraftPurchaseLivery objet in grid.GetComponentsInChildren<AircraftPurchaseLivery>())
        {
            objet.EndLoading();
        }
    }

    private void SelectSkin(AircraftPurchaseLivery skin)
    {
        selectedSkinID = skin.id;
        selectedSkinName = skin.skinName;

        selectedSkinPath = skin.path;
        // Free painter skins cost 0 in the confirmation; unlockLivery is true when the selected
        // skin still has to be unlocked.
        selectedSkinPrice = (skin.isFreePainter) ? 0 : skin.price;
        unlockLivery = !skin.isUnlocked;

        // Every child is deselected before the chosen one is selected, so only one skin shows as
        // selected.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            grid.GetChild(i).GetComponent<AircraftPurchaseLivery>().Select(false);
        }

        skin.Select(true);
    }

    public void GoToConfirmation()
    {
        Hashtable hashtable = new Hashtable();
        hashtable.Add("aircraftID", aircraftID);
        hashtable.Add("quantity", quantity);
        hashtable.Add("aircraftName", aircraftName);
        hashtable.Add("seats", seats);
        hashtable.Add("hubID", hubID);
        hashtable.Add("skinID", selectedSkinID);
        hashtable.Add("skinPath", selectedSkinPath);
        hashtable.Add("skinName", selectedSkinName);
        hashtable.Add("unlockLivery", unlockLivery);
        hashtable.Add("modelName", modelName);
        hashtable.Add("aircraftDollarPrice", aircraftDollarPrice);
        hashtable.Add("aircraftAMCPrice", aircraftAMCPrice);
        hashtable.Add("liveryPrice", selectedSkinPrice);
        hashtable.Add("emptiness", _emptiness);
        hashtable.Add("hasLicense", _hasLicense);

        // A skin that still needs unlocking sends the default livery as a fallback; an unlocked
        // skin serves as its own default.
        if (unlockLivery)
        {
            hashtable.Add("defaultSkinID", defaultSkin.id);
            hashtable.Add("defaultSkinPath", defaultSkin.picture.GetDefaultResolution());
            hashtable.Add("defaultskinName", defaultSkin.name);
        }
        else
        {
            
            hashtable.Add("defaultSkinID", selectedSkinID);
            hashtable.Add("defaultSkinPath", selectedSkinPath);
            hashtable.Add("defaultskinName", selectedSkinName);
        }

        PopupOpener.HashOpenAircraftPurchaseConfirmation(hashtable);
    }
}
