/*
 * On Awake this footer list subscribes to the aircraft-model response and requests the models.
 * When they arrive it unsubscribes and fills the list with a prompt entry (id -1) and one entry
 * per distinct model. It then reselects the static referenceAircraftID if one is set. Selecting an
 * entry raises OnModelChanged with the matching model, or null for the prompt.
 */
using System.Collections.Generic;
using System.Linq;
using APIJSON.AIRCRAFTS;
using Helper;
using UnityEngine;
using static FooterSelectAircraftModelButton;

public class FooterSelectAircraftModelButton : FooterDynamicList
{
	private const int PromptItemId = -1;

    public static int referenceAircraftID = -1;

	private APIJSON.AIRCRAFTS.Model[] _models;

	public static event OnModelChangedHandler OnModelChanged;

	private void ModelChanged(int modelId)
	{
		if (OnModelChanged != null)
		{
			OnModelChanged(GetModelFromId(modelId));
		}
	}

	public override void Load(FooterButtonBehaviour savedButton)
	{
		base.Load(savedButton);
        // Keeps the saved selection's id in a static field so a later model list can show the same
        // entry again.
        referenceAircraftID = ((FooterDynamicList)savedButton).SelectedData.id;
	}

	protected override void ElementSelected()
	{
		ModelChanged(GetCurrentDataId());
		base.ElementSelected();
	}

	protected override void Awake()
	{
		base.Awake();
		AM.API.Aircrafts.OnAircraftModelsRequested += OnAircraftModelsRequested;
		AM.API.Aircrafts.RequestModels();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		AM.API.Aircrafts.OnAircraftModelsRequested -= OnAircraftModelsRequested;
	}

	private void OnAircraftModelsRequested(ModelList modelList)
	{
		
		// Unsubscribes at once so the response is handled only once. The removal in OnDestroy is
		// then a no-op.
		AM.API.Aircrafts.OnAircraftModelsRequested -= OnAircraftModelsRequested;
		_models = modelList.models.Distinct().ToArray();
		List<FooterFilterItemData> list = new List<FooterFilterItemData>(_models.Length + 1);
		// The prompt uses id -1, the same value GetModelFromId maps to null.
		list.Add(new FooterFilterItemData("Filter/ReferenceAircraft", -1));
		list.AddRange(_models.Select((APIJSON.AIRCRAFTS.Model model) => new FooterFilterItemData(model.name, model.id)));
		SetListValues(list);
        
        if (referenceAircraftID != -1)
        {
            // Shows the translation key of the entry whose id matches the stored reference
            // aircraft.
            this.list.value = list.Find((FooterFilterItemData x) => x.id == referenceAircraftID).translationKey;
        }

    }

	private APIJSON.AIRCRAFTS.Model GetModelFromId(int id)
	{
		// The prompt id -1 yields null; an id with no matching model also yields null through
		// FirstOrDefault.
		if (id != -1)
		{
			return _models.FirstOrDefault((APIJSON.AIRCRAFTS.Model model) => model.id == id);
		}
		return null;
	}

	public delegate void OnModelChangedHandler(APIJSON.AIRCRAFTS.Model model);
}
