/*
 * Shows the details of one research item in a popup category. Display reads every value it needs
 * from the parameter table, sets the header title from the tree, runs the base display and then
 * fills both panels. The top panel shows the text, step progress, picture, a gradient chosen by
 * category and a lock message. The bottom panel gives each step its own upgrade element. The
 * services tree is kept in a static field, so the last value displayed is shared by every
 * instance.
 */
using System; 
using System.Collections; 
using I2.Loc;
using JetBrains.Annotations;
using APIJSON.RESEARCH;
using APIJSON.SERVICES_3_0;
using UnityEngine;

public class ResearchCenterResearchDetailsCat : AMPopupCat
{
	private const string ResearchDoneTranslationKey = "Popup/ResearchCenterPopup/Details/ResearchDone";

	[Header("Top Panel")] 
	[SerializeField] private UILabel _titleLabel;
	[SerializeField] private UILabel _subtitleLabel;
	[SerializeField] private UILabel _descriptionLabel;
	[SerializeField] private UILabel _stepLabel;
	[SerializeField] private UITexture _researchTexture;
	[SerializeField] private GameObject _listCatObject;
	[SerializeField] private UILabel _lockedLabel;
	[SerializeField] private UISprite _background;
	[SerializeField] private UISpriteStyleData _cheapResearchStyle;
	[SerializeField] private UISpriteStyleData _expensiveResearchStyle;
	[SerializeField] private UISpriteStyleData _genericResearchStyle;

	[Header("Bottom Panel")]
	[SerializeField] private ResearchCenterResearchUpgradeElement[] _upgradeElements;
	private ResearchCenterPopup.ResearchCategory _researchCategory;

	//Contient les données de l'item (titre, steps, ...)
	private Item _researchItem;

	private DateTime _researchRequestIRLDate;

	// Contient les données du service statement
	private static ServicesFullTreeResult _servicesFullTree;

	private ResearchProfile _researchProfile;

	private ResearchTree _tree;

	private Level _level;

	private ResearchEffect[] _researchEffects;

	private int MaxStep => _researchItem.steps.Length;
	private string Slug => _tree.slug;
	public override AMPopupCat Display(AMPopupWithCat parent, Hashtable catParams,
			bool withLoading = true)
	{
		// A value of the wrong type throws InvalidCastException. A missing requestIRLDate throws
		// because DateTime cannot be unboxed from null, while other missing keys leave their field
		// null.
		_researchItem = (Item)catParams["researchItem"];
		_researchProfile = (ResearchProfile)catParams["researchProfile"];

		_researchRequestIRLDate = (DateTime)catParams["requestIRLDate"];

		_tree = (ResearchTree)catParams["researchTree"];
		_level = (Level)catParams["researchLevel"];

		_servicesFullTree = (ServicesFullTreeResult)catParams["servicesFullTree"];

		_researchCategory = (ResearchCenterPopup.ResearchCategory)catParams["researchCategory"];

		_researchEffects = (ResearchEffect[])catParams["researchEffects"];

		// Set le titre en fonction du tree
	    UpdateTitle();

		AMPopupCat retour = base.Display(parent, catParams, withLoading);

		UpdatePanels();

		return retour;
	}

	private void UpdateTitle()
	{
	    HeaderMenuInfo.HeaderTitleTranslationKey = ResearchCenterConstants.GetTitleTranslationKey(Slug);
	}

	#region Init UI

	private void UpdatePanels()
	{
		UpdateTopPanel();
		UpdateBottomPanel();
	}
	
	/// <summary>
	/// Init du top panel avec les données de l'item en paramêtre
	/// </summary>
	private void UpdateTopPanel()
	{
		// The current step counts the unlocked steps from the start, so it is also the index of
		// the first locked step.
		int currentStep = GetCurrentStep(_researchItem);

		_titleLabel.text = _researchItem.title;
		_subtitleLabel.text = _researchItem.subtitle;
		_descriptionLabel.text = _researchItem.description;
		_stepLabel.text = $"{currentStep}/{MaxStep}";
		// Clears the previous picture so it is not left showing while the new one loads.
		_researchTexture.mainTexture = null;

		Helper.WebTextureHelper.Instantiate(_researchItem.picturePath, _researchTexture).Load();

		UpdateTextureBackground();
		UpdateLockedLabel();
	}

	private void UpdateBottomPanel()
	{
		// Elements are matched to steps by index. With five elements and three steps, elements 0
		// to 2 are shown and 3 and 4 are hidden; if there are more steps than elements, the extra
		// steps get no element.
		for (int i = 0; i < _upgradeElements.Length; i++)
		{
			var upgradeElement = _upgradeElements[i];

			if (i >= MaxStep)
			{
				upgradeElement.gameObject.SetActive(false);
				continue;
			}

			upgradeElement.gameObject.SetActive(true);

			var step = _researchItem.steps[i];

			upgradeElement.Init(step, _researchItem, _researchProfile, _researchRequestIRLDate, ResearchCenterConstants.Utils.GetResearchStepEffects(step, _researchEffects), _servicesFullTree);
		}
	}
	#endregion //Init UI

	/// <summary>
	/// Retourner le numéro de l'étape actuelle d'un item, à partir du dernier step unlock
	/// </summary>
	/// <param name="item"></param>
	/// <returns>Le numéro de l'étape (décompte entier</returns>
	public static int GetCurrentStep(Item item)
	{
		// Stops at the first locked step, so unlocked steps after it are not counted: unlocked,
		// locked, unlocked gives 1. With every step unlocked it returns the step count, and with
		// no steps it returns 0.
		int currentIndex = 0;

		foreach (Step step in item.steps)
		{
			if (step.unlocked == false)
			{
				return currentIndex;
			}

			currentIndex++;
		}

		return currentIndex;
	}

	//Retourner sur la liste
	public void ReturnToResearchList()
	{
		_listCatObject.SetActive(true);
		gameObject.SetActive(false);
	}

	private void UpdateTextureBackground()
	{
		UISpriteStyleData style;
		// Any category other than Cheap or Expensive falls back to the generic style.
		if (_researchCategory == ResearchCenterPopup.ResearchCategory.Cheap)
		{
			style = _cheapResearchStyle;
		}

		else if (_researchCategory == ResearchCenterPopup.ResearchCategory.Expensive)
		{
			style = _expensiveResearchStyle;
		}

		else
		{
			style = _genericResearchStyle;
		}

		_background.gradientTop = style.gradTop;
		_background.gradientBottom = style.gradBottom;
	}

	private void UpdateLockedLabel()
	{
		// The item counts as locked only when it is neither available nor a research level bonus.
		bool isItemLocked = !_researchItem.isAvailable && !_researchItem.isresearchlvlbonus;
		
		_lockedLabel.gameObject.SetActive(isItemLocked);

		if (isItemLocked)
		{
			// #VALUE is replaced by the tree's unlocked step count and #TOTAL by the level's
			// required steps, so 2 and 5 fill both markers.
			_lockedLabel.text = LocalizationManager.GetTermTranslation(ResearchDoneTranslationKey).Replace("#VALUE", _tree.unlockedSteps.ToString())
				.Replace("#TOTAL", _level.nbStepToUnlock.ToString());
		}
	}
}
