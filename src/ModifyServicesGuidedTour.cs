/*
 * Runs a six-step guided tour that opens the research-and-development menu, enters the services
 * popup, opens its hamburger menu, picks a services category and then changes services. Start
 * binds one handler per step by index, so steps needs at least six entries. servicesUpdater is
 * public, and SelectCategoryServicesRoutine only searches for the popup when it is still null; the
 * later steps read it after that. Several calls pass a different index or overload depending on
 * whether HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened returns true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
public class ModifyServicesGuidedTour : GuidedTour {
	
	[Header("Modify services guide related")]

	public UIEventTrigger randDMenuButton;
	public UIEventTrigger servicesMenuButton;

	public ServicesUpdater servicesUpdater;

	protected override void Start()
	{		
		base.Start();

		EventDelegate.Add(steps[0].Actions, OpenRandDMenuStep);		
		EventDelegate.Add(steps[1].Actions, OpenResearchAndDevelopmentStep);		
		EventDelegate.Add(steps[2].Actions, OpenMenuStep);
		EventDelegate.Add(steps[3].Actions, SelectCategoryServicesStep);
		EventDelegate.Add(steps[4].Actions, ModifyServicesStep);
		EventDelegate.Add(steps[5].Actions, ModifyServicesStep2);

		exitDelegate = new EventDelegate(this, "NextStepWithIndex");
		exitDelegate.parameters[0].value = 0;
	}

	public override void StartGuidedTour()
	{
		if(initPosition)
		{
			InitStepPositionRoutine();
			initPosition = false;
		}

		base.StartGuidedTour();
	}

	void InitStepPositionRoutine()
	{
		// Offset plus the menu button's local position, scaled by 0.8, applied once thanks to
		// initPosition.
		steps[0].positionBox = (randDMenuButton.transform.localPosition + steps[0].positionBox) * 0.8f;
		steps[1].positionBox = (randDMenuButton.transform.localPosition + steps[1].positionBox) * 0.8f;
	}

	void OpenRandDMenuStep()
	{
		StartCoroutine(SetStopButtonOnMenu(randDMenuButton.transform, servicesMenuButton.transform));
		StartCoroutine(SetNextRoutine(randDMenuButton, -1));
	}

	void OpenResearchAndDevelopmentStep()
	{
		StartCoroutine(SetStopButtonOnMenu(servicesMenuButton.transform, randDMenuButton.transform));

		// When the screen fits the opened hamburger menu, an extra leading argument 3 is passed.
		if(HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
		{
			StartCoroutine(SetNextRoutine(3, servicesMenuButton, 0, randDMenuButton));
		}
		else
		{
			StartCoroutine(SetNextRoutine(servicesMenuButton, 0, randDMenuButton));
		}
	}

	void OpenMenuStep()
	{
		StartCoroutine(SetNextRoutine(3, servicesUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), 0, servicesUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
	}

	void SelectCategoryServicesStep()
	{
		StartCoroutine(SelectCategoryServicesRoutine());	
	}

	IEnumerator SelectCategoryServicesRoutine()
	{
		// The search runs only when servicesUpdater was not set beforehand, for example in the
		// inspector.
		if(servicesUpdater == null)
		{
			yield return StartCoroutine(WaitForPopup<ServicesUpdater>("Services", result => servicesUpdater = result));
		}

		while(servicesUpdater._loading)
			yield return null;


		List<UIEventTrigger> eventTrigger = new List<UIEventTrigger>();
		
		// Key 0 is kept out of the category list; on smaller screens it is registered alone with
		// index 2.
		foreach(KeyValuePair<int, Transform> kVP in servicesUpdater._btns)
		{
			if(kVP.Key == 0)
			{
				if(!HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
				{
					StartCoroutine(SetNextRoutine(2, kVP.Value.GetComponent<UIEventTrigger>()));
				}
			}
			else
			{
				eventTrigger.Add(kVP.Value.GetComponent<UIEventTrigger>());
			}
		}


		if(HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
		{
			StartCoroutine(SetNextRoutine(eventTrigger, 0, servicesUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
		}
		else
		{
			// Index 5 is added on smaller screens; larger screens pass the list without it.
			StartCoroutine(SetNextRoutine(5, eventTrigger, 0, servicesUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));
		}

		StartCoroutine(SetNextRoutine(2, servicesUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>()));
	}

	void ModifyServicesStep()
	{
		StartCoroutine(SetNextRoutine(5, servicesUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), 0, servicesUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));

		if(HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
		{
			// The key-0 button gets index 3 on larger screens and index 2 otherwise.
			StartCoroutine(SetNextRoutine(3, servicesUpdater._btns[0].GetComponent<UIEventTrigger>()));
		}
		else
		{
			StartCoroutine(SetNextRoutine(2, servicesUpdater._btns[0].GetComponent<UIEventTrigger>()));
		}

		StartCoroutine(ModifyServicesRoutine());	
	}

	void ModifyServicesStep2()
	{
		StartCoroutine(SetNextRoutine(4, servicesUpdater.transform.Find("HamburgerMenu/HamburgerButton").GetComponent<UIEventTrigger>(), 0, servicesUpdater.transform.Find("Close").GetComponent<UIEventTrigger>()));

		StartCoroutine(ModifyServicesRoutine());	
	}

	IEnumerator ModifyServicesRoutine()
	{
		// Waits for the popup to finish loading so _btns and lvls hold the current content.
		while(servicesUpdater._loading)
			yield return null;

		List<UIEventTrigger> eventTrigger = new List<UIEventTrigger>();

		// Every button except key 0 is collected and passed with index 4 on larger screens, or 5
		// otherwise.
		foreach(KeyValuePair<int, Transform> kVP in servicesUpdater._btns)
		{
			if(kVP.Key == 0)
			{
				continue;
			}
			else
			{
				eventTrigger.Add(kVP.Value.GetComponent<UIEventTrigger>());
			}
		}

		if(HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
		{
			StartCoroutine(SetNextRoutine(4, eventTrigger));
		}
		else
		{
			StartCoroutine(SetNextRoutine(5, eventTrigger));
		}

		List<UIEventTrigger> eventTriggerEnd = new List<UIEventTrigger>();

		// Collects each child of every level's _itemReserve, one trigger per child.
		foreach(GameObject go in servicesUpdater.lvls)
		{
			foreach(Transform item in go.GetComponent<ServiceListLvl>()._itemReserve.transform)
			{
				eventTriggerEnd.Add(item.GetComponent<UIEventTrigger>());
			}
		}

		StartCoroutine(SetNextRoutineEnd(eventTriggerEnd));		
	}
}
