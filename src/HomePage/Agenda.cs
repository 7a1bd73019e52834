/*
 * Builds the agenda's list of objective items inside an NGUI table and pages through them with tab
 * buttons. Awake subscribes to ObjectiveManager's list-updated event. Each update destroys the
 * existing items and creates new ones. In a guided tour it uses only the first agenda entry and
 * the guided-tour prefab, and hides the tabs. Otherwise it uses every entry with the regular
 * prefab. Start binds the five tab buttons to page indices 0 to 4, and GoToPage highlights the
 * clicked tab and lets each item show or hide itself for that page.
 */
using APIJSON.AGENDA;
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

namespace HomePage {
	public class Agenda : SideOverlay.SideOverlay {
		public static Agenda Instance;

		[SerializeField] private UITable _objectiveTable;
		[SerializeField] private UIScrollView _scrollView;
		[SerializeField] private GameObject _objectiveItemPrefab;
		[SerializeField] private GameObject _objectiveItemGuidedTourPrefab;
		[SerializeField] private GameObject _buttonsContainer;

		[SerializeField] private ButtonSelector _financeButton;
		[SerializeField] private ButtonSelector _researchButton;
		[SerializeField] private ButtonSelector _fleetButton;
		[SerializeField] private ButtonSelector _networkButton;
		[SerializeField] private ButtonSelector _achievementButton;

		private List<ButtonSelector> _buttons;
		private List<AgendaObjective> _objectiveList;
		private int _currentPage;

		private void Awake ()
		{
			// Only the first Agenda to wake becomes Instance, and later ones do not replace it.
			if (Instance == null) Instance = this;
			_objectiveList = new List<AgendaObjective>();
			_currentPage = 0;

			// Paired with the removal in OnDestroy so a destroyed agenda stops receiving list
			// updates.
			ObjectiveManager.OnObjectiveListUpdated += OnAgendaObjectiveListRequestFinished;
		}

		private void OnDestroy()
		{
			ObjectiveManager.OnObjectiveListUpdated -= OnAgendaObjectiveListRequestFinished;
		}

        private void Start()
        {
			_buttons = new List<ButtonSelector>()
			{
				_financeButton, _researchButton, _fleetButton, _networkButton, _achievementButton
			};

			// The list order fixes the page numbers: finance is 0, research 1, fleet 2, network 3
			// and achievement 4.
			for (int i = 0; i < _buttons.Count; i++)
            {
				SetOnClickButtonAction(_buttons[i], i);
			}
		}

		private void SetOnClickButtonAction(ButtonSelector button, int page)
        {
			EventDelegate.Add(button.Button.onClick, () =>
			{
				GoToPage(button, page);
			});
        }

		private void GoToPage(ButtonSelector button, int page)
        {
			// _currentPage starts at 0, so a click on the finance tab before any other tab changes
			// nothing, not even button states.
			if (_currentPage == page) return;
			foreach (ButtonSelector b in _buttons)
            {
				b.ChangeButtonState(b.Equals(button));
            }

			foreach (AgendaObjective o in _objectiveList)
            {
				o.ShowOrHide(page);
            }

			// Repositioning after show or hide lets the table close the gaps left by hidden items,
			// and the scroll view then returns to its start.
			_objectiveTable.Reposition();
			_scrollView.ResetPosition();
			_currentPage = page;
		}

		public void OnAgendaObjectiveListRequestFinished(APIJSON.AGENDA.Agenda[] agenda)
		{
			ClearList();
			if(ObjectiveManager.InGuidedTour)
            {
				GenerateGuidedTourObjectives(agenda);
			}
			else
            {
				GenerateObjectives(agenda);
			}

			// Tabs are hidden in guided-tour mode because only one entry's items are shown.
			_buttonsContainer.SetActive(!ObjectiveManager.InGuidedTour);
			_objectiveTable.Reposition();
			
		}

		private void ResetObjectivePositions() {
			if (_objectiveList != null) {
				foreach (AgendaObjective o in _objectiveList) {
					if (o != null) {
						o.Close();
						NGUITools.ImmediatelyCreateDrawCalls(o.gameObject);
					}
				}
			}

			NGUITools.ImmediatelyCreateDrawCalls(_objectiveTable.gameObject);
			_objectiveTable.Reposition();
		}

		private void GenerateGuidedTourObjectives(APIJSON.AGENDA.Agenda[] agenda)
        {
			// Only agenda[0] is used, so an empty array throws here.
			AddNewObjective(agenda, 0, true);
		}
		
		private void GenerateObjectives(APIJSON.AGENDA.Agenda[] agenda)
        {
			for (int i = 0; i < agenda.Length; i++)
            {
				AddNewObjective(agenda, i, false);
			}
		}

		private void AddNewObjective(APIJSON.AGENDA.Agenda[] agenda, int i, bool guidedTour)
        {
			// Creates one item per achievement and passes the entry index i to each.
			foreach (Achievement achievement in agenda[i].achievementList)
			{
                AgendaObjective agendaObjective = NGUITools.AddChild(_objectiveTable.gameObject, guidedTour ? _objectiveItemGuidedTourPrefab : _objectiveItemPrefab)
					.GetComponent<AgendaObjective>();
                agendaObjective.Init(achievement, i, guidedTour, ObjectiveManager.NeedToShowDetailsGuidedTourId);
				_objectiveList.Add(agendaObjective);
			}
		}

		private void ClearList() {
			// The list is emptied before the children are destroyed, so it holds no references to
			// destroyed items.
			_objectiveList.Clear();
			NGUITools.DestroyChildren(_objectiveTable.transform);
			_objectiveTable.Reposition();
		}

		public override void Close() {
			base.Close();
			foreach (AgendaObjective o in _objectiveList)
            {
				// Closes only the items that are currently open.
				if (o.Open) o.Close();
            }
		}
	}
}
