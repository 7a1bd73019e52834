/*
 * Shows one cash account statement and, for flight statements, fetches the flights behind it on
 * demand. Set fills the date, type label, icon, description and amount from the statement and the
 * category list. A click on the flight button subscribes to the API's connection and flights
 * events, shows a full-screen loader and sends a request with the statement id. The response
 * handler unsubscribes, then reports a server error, opens a plane-choice popup when several
 * flights came back, or opens the first flight's details. The chosen flight is kept as an index
 * into the returned list.
 */
using System;
using System.Collections;
using System.Linq;
using APIJSON;
using APIJSON.FINANCES;
using APIJSON.FLIGHT.FlightDetail;
using Helper;
using I2.Loc;
using UnityEngine;

namespace Finance.CashAccount {
    public class CashAccountEntry : MonoBehaviour {
        public UILabel DateLabel;
        public UISprite EntryTypeIconSprite;
        public UILabel EntryTypeLabel;
        public UILabel EntryDescriptionLabel;
        public UILabel AmountLabel;

        public GameObject FlightDetailButtonObject;
        public UILabel FlightDetailButtonLabel;

        [Header("Popups")] [SerializeField] private FlightDetailsChoosePlaneConfirmationPopup _choosePlaneConfirmationPopup;

        private const string IncidentCategoryTag = "incident";
        private const string FlightStatementCategoryTag = "flight";
        private ComplexFlightDetail[] _flightList;
        private int _currentFlightIndex;
        private Category[] _statementCategories;
        private Statement _statement;
        private DateTime _statementDate;
        /// <summary>
        /// Handed to the connection error popup; it is set to RequestFlightFromAccounting when a
        /// flights request starts.
        /// </summary>
        private EventDelegate.Callback _retryCallback;

        private ComplexFlightDetail CurrentFlightDetails => _flightList[_currentFlightIndex];
        /// <summary>
        /// Finds the category whose id matches the statement. It is null when the category array is
        /// null or nothing matches, and SingleOrDefault throws if more than one category matches.
        /// </summary>
        private Category Category => _statementCategories?.SingleOrDefault(item => item.id == _statement.categoryid);
        private bool IsIncident => Category != null && Category.name.Equals(IncidentCategoryTag);
        
        public void Set(Statement statement, Category[] categories) {
            _statement = statement;
            _statementCategories = categories;
            // Resets the flight choice so a reused entry starts again from the first flight.
            _currentFlightIndex = 0;
            
            SetDate();
            SetType();
            SetDescription();
            SetAmount();
        }

        private void SetDate() {
            _statementDate = AMTools.GetDateTime(_statement.date);
            DateLabel.text = AMTools.GetStringFormatedFromDateWithFormat("g", _statementDate);
        }

        private void SetType() {
            SetTypeSprite();

            // Every occurrence of R$ in the category name is replaced by the :rdollars: token
            // before display.
            EntryTypeLabel.text = _statement.categoryname.Replace("R$", ":rdollars:");
        }

        private void SetDescription() {
            // The flight button appears only for a flight-type statement that is not in the
            // incident category and has a nonzero id, since that id is what the flights request
            // sends. Otherwise the name goes to the plain description label.
            if (_statement.categorytype != null && _statement.categorytype.Equals(FlightStatementCategoryTag) && !IsIncident && _statement.id != 0) {
                EntryDescriptionLabel.text = "";
                FlightDetailButtonObject.SetActive(true);
                FlightDetailButtonLabel.text = _statement.name;
            } else {
                EntryDescriptionLabel.text = _statement.name;
                FlightDetailButtonObject.SetActive(false);
                FlightDetailButtonLabel.text = "";
            }
        }

        private void SetAmount() {
            AmountLabel.text = AMTools.AddCurrencyAndFormat(_statement.amount, ":dollars:");
            // Only amounts above zero get the positive colour; zero and negative amounts get the
            // negative colour.
            AmountLabel.color = (_statement.amount > 0) ? AMColors.PositiveNumberColor : AMColors.NegativeNumberColor;
        }

        public DateTime GetStatementDateTime() {
            // Holds the default DateTime until Set has run SetDate.
            return _statementDate;    
        }

        private void SetTypeSprite() {
            switch (_statement.categorytype) {
                case "alliance":
                    AMTools.ApplySprite(EntryTypeIconSprite, "Picto_Alliance");
                    break;
                case "bank":
                    AMTools.ApplySprite(EntryTypeIconSprite, "Picto_Banque");
                    break;
                case "buy_aircraft":
                    AMTools.ApplySprite(EntryTypeIconSprite, "Picto_AvionAfficher");
                    break;
                case "buy_line":
                    AMTools.ApplySprite(EntryTypeIconSprite, "Picto_LigneAfficher");
                    break;
                case "finance":
                    AMTools.ApplySprite(EntryTypeIconSprite, "Picto_finance");
                    break;
                case FlightStatementCategoryTag:
                    AMTools.ApplySprite(EntryTypeIconSprite, "Picto_VolsSurLigne");
                    break;
                case "gazette":
                    AMTools.ApplySprite(EntryTypeIconSprite, "Picto_gazette");
                    break;
                case "network":
                    AMTools.ApplySprite(EntryTypeIconSprite, "PictoMini_Reseau");
                    break;
                case "research":
                    AMTools.ApplySprite(EntryTypeIconSprite, "Picto_Recherches");
                    break;
                case "workshop":
                    AMTools.ApplySprite(EntryTypeIconSprite, "Picto_DutyFreeWhite");
                    break;
                case "staff":
                    AMTools.ApplySprite(EntryTypeIconSprite, "Picto_Salaire");
                    break;
                case "gift":
                    AMTools.ApplySprite(EntryTypeIconSprite, "Picto_Cadeau");
                    break;
                default:
                    // Any unlisted or null category type falls back to this icon.
                    AMTools.ApplySprite(EntryTypeIconSprite, "Picto_CA");
                    break;
            }
        }

        private void InitRequestFlightsFromAccounting() {
            // Subscriptions come before the request so that a fast response is not missed. They
            // stay in place until the response arrives or the entry is destroyed, so a retry after
            // a bad connection reuses them.
            AM.API.User.OnBadConnection += HandleOnBadConnection;
            AM.API.Flights.OnFlightsFromAccounting += OnRequestFlightsFromAccountingFinished;
            SetRetryAction(RequestFlightFromAccounting);
            RequestFlightFromAccounting();
        }

        private void RequestFlightFromAccounting() {
            FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
            AM.API.Flights.RequestFlightsFromAccounting(_statement.id);
        }

        private void OnRequestFlightsFromAccountingFinished(FlightFromAccounting currentFlights) {
            // Unsubscribing first keeps later flights-from-accounting broadcasts from reaching
            // this entry until the button is clicked again.
            CleanRequest();

            if (currentFlights.status == (int)APIErrorCode.STATUS_ERR) {
                // The loader is ended on both the error and success paths, matching the
                // StaticBeginLoading in RequestFlightFromAccounting.
                FullScreenLoader.InfiniteLoader.StaticEndLoading();
                ErrorPopup.DisplayErrorFromServer(currentFlights);
                return;
            }

            _flightList = currentFlights.flightList;
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            // With two or more flights the user picks one in the popup; otherwise the flight at
            // index 0 is shown directly.
            if (_flightList.Length > 1) {
                OpenAircraftSelectionPopup();
            } else {
                _currentFlightIndex = 0;
                GoToDetailFlightPopup();
            }
        }

        public void HandleOnBadConnection() {
            ErrorPopup.DisplayConnectionError(_retryCallback);
        }

        public void SetRetryAction(EventDelegate.Callback retryCallback) {
            _retryCallback = retryCallback;
        }

        private void CleanRequest() {
            // Removing a handler that is not subscribed does nothing, so this is harmless from
            // OnDestroy when no request is pending.
            AM.API.User.OnBadConnection -= HandleOnBadConnection;
            AM.API.Flights.OnFlightsFromAccounting -= OnRequestFlightsFromAccountingFinished;
        }

        private void OnDestroy() {
            CleanRequest();
        }

        public void OnGoToFlightDetailButtonClicked() {
            InitRequestFlightsFromAccounting();
        }

        private void GoToDetailFlightPopup() {
            var parameters = new Hashtable();
            parameters.Add("flightDetails", CurrentFlightDetails);
            PopupOpener.HashOpenFlightDetails(parameters,false,false,true,true);
        }

        private void OpenAircraftSelectionPopup() {
            _choosePlaneConfirmationPopup.Init(_flightList);

            // The popup's buttons are cleared before handlers are added so that repeated openings
            // do not stack callbacks from earlier uses.
            _choosePlaneConfirmationPopup.Action1Button.onClick.Clear();
            _choosePlaneConfirmationPopup.Action2Button.onClick.Clear();
            EventDelegate.Add(_choosePlaneConfirmationPopup.Action1Button.onClick, OnChoosePlaneValidate);
            EventDelegate.Add(_choosePlaneConfirmationPopup.Action2Button.onClick, _choosePlaneConfirmationPopup.Close);

            _choosePlaneConfirmationPopup.Open("");
        }

        private void OnChoosePlaneValidate() {
            // The popup's FlightIndex picks which entry of _flightList the details popup opens.
            _currentFlightIndex = _choosePlaneConfirmationPopup.FlightIndex;
            _choosePlaneConfirmationPopup.Close();
            GoToDetailFlightPopup();
        }
    }
}
