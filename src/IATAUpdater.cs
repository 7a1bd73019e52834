using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using APIJSON.IATA;

/// <summary>
/// Mise à jour de la popup Iata sous la forme d'une popup à catégorie
/// </summary>
public class IATAUpdater : AMPopupWithCat {

	#region Variables


    #region Public


    /// <summary>
    /// Stored the data which are from the answer of the API request to get the dashboard for the IATA
    /// </summary>
    [HideInInspector]
    public APIJSON.IATA.DashboardResult dashboard;

    /// <summary>
    /// Caracteristics with the name and the corresponding object containing the datas
    /// </summary>
    public Dictionary<string, IATACarac> caracsDatas;

    /// <summary>
    /// Total of workers recruited and in training but not hired
    /// </summary>
    [HideInInspector]
    public long totalRecruits;

    /// <summary>
    /// Total of workers that are of level 1
    /// </summary>
    [HideInInspector]
    public long totalEntries;

    /// <summary>
    /// Total of workers that are of level 2
    /// </summary>
    [HideInInspector]
    public long totalProfessionnals;

    /// <summary>
    /// Total of workers that are of level 3
    /// </summary>
    [HideInInspector]
    public long totalManagers;

    /// <summary>
    /// Total salary to pay each day. Includef the salary of the agencies workers and the others one
    /// </summary>
    [HideInInspector]
    public long totalSalary;

    /// <summary>
    /// Salary to pay each day for the workers that are not in employee agency
    /// </summary>
    [HideInInspector]
    public long salaryEmployees;

    /// <summary>
    /// Salary to pay each day for the workers that are in an employee agency
    /// </summary>
    [HideInInspector]
    public long salaryAgencies;

    /// <summary>
    /// Value of the malus on revenue due to the employee agencies workers
    /// </summary>
    [HideInInspector]
    public float agencyMalusValue;

    /// <summary>
    /// Does this Hq has a category with too many managers
    /// </summary>
    [HideInInspector]
    public bool hasTooManyManagers;

    /// <summary>
    /// Index of the category which got the more managers than needed
    /// </summary>
    [HideInInspector]
    public int indexMoreManagers;

    /// <summary>
    /// Number of category that got an excess of managers
    /// </summary>
    [HideInInspector]
    public int numberOfCatWithTooManyManagers;

	/// <summary>
	/// Buttons in side menu
	/// </summary>
	public UIButton[] hamburgerButton;

    /// <summary>
    /// Ilustration that appears if the event has finish
    /// </summary>
    public GameObject illustrationEventFinished;

    /// <summary>
    /// Pastilles for New workers, new training and new agencies
    /// </summary>
    public GameObject[] newPastilles;

    /// <summary>
    /// Label which diplays how many iddle worker are there
    /// </summary>
    public UILabel idleWokersLabel;


    #endregion

    #region Private

    private UIButton currentHamburgerButton;

    /// <summary>
    /// string of the cat to load
    /// </summary>
    private string catToLoad;

    /// <summary>
    /// string of the cat to load after a refresh query
    /// </summary>
    private string catToLoadAfterRefresh;

    /// <summary>
    /// Current cat of the popup
    /// </summary>
    string currentCatOpen;

    /// <summary>
    /// Current category open in Iata
    /// </summary>
    private AMPopupCat currentCat;

    #endregion

    #endregion

    #region Set Parameters

    public override void SetParameters()
    {
        base.SetParameters();
		EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, AMPopupManager.ClosePopup);
    }

    #endregion

    #region Initialization

    public override void Init()
    {
        base.Init();

        //! Get current cat to load
        catToLoad = string.Empty;


        //! Call the Api.IATA to get dashboard
        AM.API.IATA.OnDashboardRequestFinished += OnDashboardRequestFinished;

        AM.API.User.OnBadConnection += HandleOnBadConnection;

        //! Start indicator if not started by another popup
        if (_indicator == null) {
            _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1, 11000, 0);
        }

        AM.API.IATA.RequestDashboard();
        //! Start loading
        _loading = true;
	}

    /// <summary>
    /// Init the hamburger menu to the category choosen with an hashtable if necessary
    /// </summary>
    /// <param name="hash"></param>
    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        //! Get current cat to load
        catToLoad = hash["cat"].ToString();


        //! Call the Api.IATA to get dashboard
        AM.API.IATA.OnDashboardRequestFinished += OnDashboardRequestFinished;

        AM.API.User.OnBadConnection += HandleOnBadConnection;

        //! Start indicator if not started by another popup
        if (_indicator == null) {
            _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1, 11000, 0);
        }

        AM.API.IATA.RequestDashboard();
        _loading = true;
    }

    /// <summary>
    /// Updates the datas from the DashboardResult (datas) from the server
    /// </summary>
    /// <param name="dashboard"></param>
    private void OnDashboardRequestFinished(DashboardResult dashboard)
    {
        try {
            this.dashboard = dashboard;

            InitializeDatas();
            _loading = false;

            if (catToLoad == string.Empty) {
                SwitchCatExplicit("General Informations");
            } else {
                SwitchCatExplicit(catToLoad);
            }

            //! Don't need to keep the category after the start of the popup. Only if it exists.
            catToLoad = string.Empty;

            //! End request call
            AM.API.IATA.OnDashboardRequestFinished -= OnDashboardRequestFinished;

            AM.API.User.OnBadConnection -= HandleOnBadConnection;

            if (_indicator != null) {
                AMTools.DestroyIndicator(this._indicator.transform.parent.gameObject);
            }
        } catch (Exception) {
            //! Avoid bad stop of Popup opening
        }
    }

    private void OnDestroy()
    {
        AM.API.IATA.OnDashboardRequestFinished -= OnDashboardRequestFinished;
    }

    /// <summary>
    /// Method used to call SwitchCatExplicit with an other parameter
    /// </summary>
    /// <param name="chosenCategory"></param>
    /// <param name="hash"></param>
    public void OpenCategoryWithStringVoid(string chosenCategory, Hashtable hash = default)
    {
        SwitchCatExplicit(chosenCategory, true, hash);
    }

    /// <summary>
    /// Opens the chosenCategory in parameter
    /// </summary>
    /// <param name="chosenCategory"></param>
    public override AMPopupCat SwitchCatExplicit(string chosenCategory, bool withLoading = true, Hashtable hash = default)
    {
        if (_loading) {
            return null;
        }

        this.currentCatOpen = chosenCategory;

        AMPopupCat newCategory = null;

        for (int i = 0; i < popupCategories.Length; i++) {

            if (chosenCategory == popupCategories[i].categoryName) {

                //! Reset the lastest one to not pressed
                if (currentHamburgerButton != null) {
                    currentHamburgerButton.defaultColor = currentHamburgerButton.disabledColor;
                }

                //! Change the color of the new one
                currentHamburgerButton = hamburgerButton[i];
                currentHamburgerButton.defaultColor = currentHamburgerButton.pressed;

                //! Close the last one
                if (popupCategories[i].gameObject.activeSelf) {
                    popupCategories[i].CloseCategory();
                }

                //! Open the new one
                currentCat = popupCategories[i];
                newCategory = popupCategories[i].Display(this, hash);

				if (_indicator != null) {
					AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
				}

				return popupCategories[i];
			}
		}

		if (_indicator != null) {
			AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
		}

        return newCategory;
	}

	#endregion

    #region Use popup Buttons

    public override void ReturnButtonUse()
    {
        AMPopupManager.ClosePopup();
    }

    #endregion

    #region Dashboard Refresh

    /// <summary>
    /// Refresh the dashboard and reload the current category
    /// </summary>
    public void ReloadDashBoard(string catToLoadAfterRefresh)
    {
        this.catToLoadAfterRefresh = catToLoadAfterRefresh;

        //! Call the Api.IATA to get dashboard
        AM.API.IATA.OnDashboardRequestFinished += OnDashboardReloadRequestFinished;

        AM.API.User.OnBadConnection += HandleOnBadConnection;

        //! Start indicator if not started by another popup
        if (_indicator == null) {
            _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1, 11000, 0);
        }

        AM.API.IATA.RequestDashboard();
        _loading = true;
    }

    /// <summary>
    /// Refresh the dashboard and charge the last category opened
    /// </summary>
    public void ReloadDashBoard()
    {
        this.catToLoadAfterRefresh = currentCatOpen;

        //! Call the Api.IATA to get dashboard
        AM.API.IATA.OnDashboardRequestFinished += OnDashboardReloadRequestFinished;

        AM.API.User.OnBadConnection += HandleOnBadConnection;

        //! Start indicator if not started by another popup
        if (_indicator == null) {
            _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1, 11000, 0);
        }

        AM.API.IATA.RequestDashboard();
        _loading = true;
    }

    /// <summary>
    /// Updates the datas from the DashboardResult (datas) from the server
    /// </summary>
    /// <param name="dashboard"></param>
    private void OnDashboardReloadRequestFinished(DashboardResult dashboard)
    {
        this.dashboard = dashboard;

        InitializeDatas();
        _loading = false;

        //! End request call
        AM.API.IATA.OnDashboardRequestFinished -= OnDashboardReloadRequestFinished;

        AM.API.User.OnBadConnection -= HandleOnBadConnection;

        if (_indicator != null) {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }

        if (catToLoadAfterRefresh != string.Empty) {
            SwitchCatExplicit(catToLoadAfterRefresh);
        }

        catToLoadAfterRefresh = string.Empty;
    }

    #endregion


    /// <summary>
    /// Initialize datas in the popup
    /// </summary>
    private void InitializeDatas()
    {
        #region Staff datas

        //! Staff datas
        totalRecruits = totalEntries = totalProfessionnals = totalManagers = 0;

        caracsDatas = new Dictionary<string, IATACarac>();

        totalRecruits = dashboard.iataDashboard.iataStaffRecruitsCourse.workersOfThisLevel;

        //! Going through all categories
        long maxManagers = 0;
        hasTooManyManagers = false;
        numberOfCatWithTooManyManagers = 0;
        for (int i = 0; i < dashboard.iataDashboard.iataStaffCoursesTree.Length; i++) {
            IATAStaffCoursesTree category = dashboard.iataDashboard.iataStaffCoursesTree[i];


			//! Totals
			if (category.levels[0].hasTraining) {
                dashboard.iataDashboard.iataStaffRecruitsCourse.hasTraining = true;
            }

            totalEntries += category.levels[0].workersOfThisLevel;
            totalProfessionnals += category.levels[1].workersOfThisLevel;
            totalManagers += category.levels[2].workersOfThisLevel;

            //! Managers needed for this cat
            long minManagers = (category.levels[0].workersOfThisLevel + category.levels[1].workersOfThisLevel) / dashboard.iataDashboard.iataConfig.oneManagerManage;
            category.managerCountBeforeExcess = minManagers - category.levels[2].workersOfThisLevel;

            if (category.managersExcess > 0) {
                hasTooManyManagers = true;

                if (category.managersExcess > maxManagers) {
                    maxManagers = category.managersExcess;
                    indexMoreManagers = i;
                }

                numberOfCatWithTooManyManagers += 1;
            }
        }

        for (int i = 0; i < dashboard.iataDashboard.iataTotalCaracs.Length; i++) {
            IATACarac iataCarac = dashboard.iataDashboard.iataTotalCaracs[i];

            //! Max Check !
            if (iataCarac.max > 0) {
                if ((int)iataCarac.value >= iataCarac.max) {
                    iataCarac.value = iataCarac.max;
                    iataCarac.isMax = true;
                } else {
                    iataCarac.isMax = false;
                }
            } else {
                if ((int)iataCarac.value <= iataCarac.max) {
                    iataCarac.value = iataCarac.max;
                    iataCarac.isMax = true;
                } else {
                    iataCarac.isMax = false;
                }
            }

            caracsDatas.Add(iataCarac.name, iataCarac);
        }

        //! Salaries
        salaryAgencies = dashboard.iataDashboard.iataStaff.totalSalaryAgencyWorkers;
        totalSalary = dashboard.iataDashboard.iataStaff.totalSalaryPerDay;
        salaryEmployees = totalSalary - salaryAgencies;

        agencyMalusValue = (float)((dashboard.iataDashboard.iataStaff.salaryAgencyWorkers - dashboard.iataDashboard.iataStaffRecruitsCourse.courses[0].salary) * dashboard.iataDashboard.iataStaff.iataTotalAgencyWorkers) * 100f / totalSalary;

        newPastilles[0].SetActive(dashboard.iataDashboard.iataStaff.iataTotalAgencyWorkers > 0 || dashboard.iataDashboard.iataStaffRecruitsCourse.workersOfThisLevel > 0);
		newPastilles[1].SetActive(dashboard.iataDashboard.iataStaff.iataTotalAgencyWorkers > 0);
		newPastilles[2].SetActive(dashboard.iataDashboard.iataStaffRecruitsCourse.workersOfThisLevel > 0);

        //! Idle Workers
        if (dashboard.iataDashboard.iataStaff.iataTotalIdleWorkers > 0)
        {
            idleWokersLabel.text = AMTools.FormatNumberWithSeparator(dashboard.iataDashboard.iataStaff.iataTotalIdleWorkers) + " " + I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupIATA/Training/IdleWorkers");
        }
        else
        {
            idleWokersLabel.text = "";
        }

		#endregion
	}

    #region Popup Transfer

    /// <summary>
    /// Goes To WorkersRepartition Popup
    /// </summary>
    public void GoToWorkersRepartition()
    {
        PopupOpener.OpenWorkersRepartition();
    }

    /// <summary>
    /// Goes to PopupSalaryGrid
    /// </summary>
    public void GoToSalaryGrid()
    {
        Hashtable ht = new Hashtable();
        ht.Add("salaryGrid", dashboard.iataDashboard.salaryGrid);
        ht.Add("oneManagerManage", dashboard.iataDashboard.iataConfig.oneManagerManage);
        ht.Add("managerReduceSalary", dashboard.iataDashboard.iataConfig.managerReduceSalary);
        PopupOpener.HashOpenSalaryGrid(ht);
    }

    #endregion

    #region Close

    /// <summary>
    /// Removes the listeners of the current category when this popup is closing
    /// </summary>
    public override void Close()
    {
        if (currentCat != null) {
            currentCat.RemoveListeners();
        }
    }

    #endregion

    #region Method to handle texture loading that be in cache
    /// <summary>
    /// Load the texture in the cache and save it in a queue,need to check when it is cached
    /// </summary>
    /// <param name="url">url of the texture</param>
    public void LoadTexture(string url, UITexture texture) {
        string textureName = AMTools.GetImageNameFromURL(url);
        Texture2D tempTexture = null;
        //! First check if the texture is not already in the cache
        if (CacheHandler.IsItemExisting(textureName, out tempTexture)) {
            texture.GetComponent<UITexture>().mainTexture = tempTexture;
        } else //! Otherwise load it using the cache system
          {
            //! If the loading texture not already exist create it with a list of associated textures
            if (!textureToLoadQueue.ContainsKey(textureName)) {
                textureToLoadQueue.Add(textureName, new List<UITexture>());
            }

            //! Add the textures in the queue
            textureToLoadQueue[textureName].Add(texture);
            CacheHandler.OnTextureCached += CheckForTexture;
            CacheHandler.OnTextureFailedToCache += OnTextureFailedToCache;

            

            //! Don't use persistentCache to avoid filling the phone memory
            CacheHandler.AddToCache(url, textureName, false, false);
        }
    }

    /// <summary>
    /// Stop listening to the cache if texture cannot be loaded
    /// </summary>
    /// <param name="name">name of the texture</param>
    private void OnTextureFailedToCache(string name) {
        if (textureToLoadQueue.ContainsKey(name)) {
            CacheHandler.OnTextureCached -= CheckForTexture;
            CacheHandler.OnTextureFailedToCache -= OnTextureFailedToCache;
        }
    }

    /// <summary>
    /// Check if the texture is in the current textureToLoadQueue, if yes apply it to all textures that are asking for it
    /// </summary>
    /// <param name="name">texture name</param>
    /// <param name="texture">texture2d</param>
    public void CheckForTexture(string name, Texture2D texture) {
        //! If the texture is in the queue, apply it to all gameObject that are waiting for it, then remove them from the queue
        if (textureToLoadQueue.ContainsKey(name)) {
            for (int i = 0; i < textureToLoadQueue[name].Count; i++) {
                //! Apply to flag
                textureToLoadQueue[name][i].mainTexture = texture;
            }

            //! Cleaning
            CacheHandler.OnTextureCached -= CheckForTexture;
            CacheHandler.OnTextureFailedToCache -= OnTextureFailedToCache;
            
            textureToLoadQueue.Remove(name);
        }
    }

    //! Queue of te exture to load with name and the game object that need this texture
    Dictionary<string, List<UITexture>> textureToLoadQueue = new Dictionary<string, List<UITexture>>();
    #endregion
}
