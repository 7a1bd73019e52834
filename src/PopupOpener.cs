/*
 * Gives each popup in the game a static entry point that sends a fixed name string to
 * AMPopupManager.instance. The plain forms call OpenPopup with a close flag and a loading flag;
 * the Hash forms call OpenPopupWithParams with the caller's Hashtable and four flags. Nine openers
 * also take a fromNotification flag and fold it into the close flag before forwarding, and a few
 * helpers write a "catName" entry into the table before handing it on. The OpenOverlay methods
 * skip the popup manager and call other singletons directly. PopupConstantNames repeats the same
 * strings as constants, but no method in this class reads them, so the two copies must be edited
 * together.
 */
using System;
using System.Collections;
/// <summary>
/// Has no fields and is never instantiated here; every method is static and looks up
/// AMPopupManager.instance (or another singleton) at call time, so that instance must be set before
/// the first call or the member access throws NullReferenceException.
/// </summary>
public class PopupOpener
{
	/// <summary>
	/// Notification-aware form: closeAllBefore || fromNotification becomes the close argument. A
	/// call of (false, true, true) forwards close=true, and only false/false forwards false;
	/// endLoading passes through untouched.
	/// </summary>
	public static void OpenAccountBook(bool closeAllBefore = false, bool endLoading = true, bool fromNotification = false)
	{
		AMPopupManager.instance.OpenPopup ("Account Book", closeAllBefore || fromNotification, endLoading);
	}

	/// <summary>
	/// Typical wrapper: the popup is addressed only by the literal string, so its spelling, spaces
	/// and capitals must equal the key the manager uses. A call with no arguments forwards
	/// ("Account Gestion", false, true).
	/// </summary>
	public static void OpenAccountGestion(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Account Gestion", closeAllBefore, endLoading);
	}

	/// <summary>
	/// The four "Aircraft Buying" names differ only by suffix. Each wrapper passes its own full
	/// literal, and none builds a name at run time, so the exact string is the only link between
	/// caller and popup.
	/// </summary>
	public static void OpenAircraftBuying(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Aircraft Buying", closeAllBefore, endLoading);
	}

	public static void OpenAircraftBuyingList(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Aircraft Buying List", closeAllBefore, endLoading);
	}

	public static void OpenAircraftBuyingParameters(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Aircraft Buying Parameters", closeAllBefore, endLoading);
	}

	public static void OpenAircraftBuyingSkins(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Aircraft Buying Skins", closeAllBefore, endLoading);
	}

	/// <summary>
	/// This form carries no Hashtable, so any per-call data for "Aircraft Details" can only travel
	/// through HashOpenAircraftDetails.
	/// </summary>
	public static void OpenAircraftDetails(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Aircraft Details", closeAllBefore, endLoading);
	}

	/// <summary>
	/// The table-less purchase wrappers cover Confirmation, Livery Choice, Model Choice and
	/// Transition Popup. The purchase and lease Configuration and Reconfiguration names are reached
	/// in this class only through Hash methods.
	/// </summary>
	public static void OpenAircraftPurchaseConfirmation(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Aircraft Purchase Confirmation", closeAllBefore, endLoading);
	}

	public static void OpenAircraftPurchaseLiveryChoice(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Aircraft Purchase Livery Choice", closeAllBefore, endLoading);
	}

	public static void OpenAircraftPurchaseModelChoice(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Aircraft Purchase Model Choice", closeAllBefore, endLoading);
	}

	/// <summary>
	/// Unlike HashOpenAircraftPurchaseTransitionPopup, this version writes no "catName" entry,
	/// because it passes no table at all.
	/// </summary>
	public static void OpenAircraftPurchaseTransitionPopup(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Aircraft Purchase Transition Popup", closeAllBefore, endLoading);
	}

	/// <summary>
	/// The string is "Aircrafts List" with the plural, matching PopupConstantNames.Aircrafts_List;
	/// a singular spelling would be a different key.
	/// </summary>
	public static void OpenAircraftsList(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Aircrafts List", closeAllBefore, endLoading);
	}

	/// <summary>
	/// OpenAlliance reaches the popup manager by name, while OpenOverlayAlliance calls
	/// AlliancesManager.OpenAlliances instead. The two are separate paths, and neither calls the
	/// other.
	/// </summary>
	public static void OpenAlliance(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Alliance", closeAllBefore, endLoading);
	}

	public static void OpenApplyLiveries(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Apply Liveries", closeAllBefore, endLoading);
	}

	public static void OpenAutomaticMaintenance(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Automatic Maintenance", closeAllBefore, endLoading);
	}

	/// <summary>
	/// The Bank wrappers use eight distinct names, from "Bank" to "Bank Make Loan Detail". Each
	/// forwards the same two flags, and none takes fromNotification.
	/// </summary>
	public static void OpenBank(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Bank", closeAllBefore, endLoading);
	}

	public static void OpenBankDetail(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Bank Detail", closeAllBefore, endLoading);
	}

	public static void OpenBankEmprunt(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Bank Emprunt", closeAllBefore, endLoading);
	}

	public static void OpenBankList(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Bank List", closeAllBefore, endLoading);
	}

	public static void OpenBankLoanList(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Bank Loan List", closeAllBefore, endLoading);
	}

	public static void OpenBankLoanRepay(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Bank Loan Repay", closeAllBefore, endLoading);
	}

	/// <summary>
	/// "Bank Made Loan Detail" and "Bank Make Loan Detail" differ by one letter. They are separate
	/// strings, so swapping the bodies of these two wrappers would send each caller to the other
	/// popup.
	/// </summary>
	public static void OpenBankMadeLoanDetail(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Bank Made Loan Detail", closeAllBefore, endLoading);
	}

	public static void OpenBankMakeLoanDetail(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Bank Make Loan Detail", closeAllBefore, endLoading);
	}

	/// <summary>
	/// Also notification-aware: with closeAllBefore=false and fromNotification=false the manager
	/// gets false, and setting either one to true makes it true.
	/// </summary>
	public static void OpenBobIntro(bool closeAllBefore = false, bool endLoading = true, bool fromNotification = false)
	{
		AMPopupManager.instance.OpenPopup ("Bob Intro", closeAllBefore || fromNotification, endLoading);
	}

	/// <summary>
	/// Same folding as OpenAccountBook: closeAllBefore=true with fromNotification=false still
	/// forwards true. fromNotification can therefore only add a close request, never cancel one the
	/// caller asked for.
	/// </summary>
	public static void OpenCarnetMaintenance(bool closeAllBefore = false, bool endLoading = true, bool fromNotification = false)
	{
		AMPopupManager.instance.OpenPopup ("Carnet Maintenance", closeAllBefore || fromNotification, endLoading);
	}

	public static void OpenCockpitASous(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Cockpit A Sous", closeAllBefore, endLoading);
	}

	public static void OpenCompanyInfos(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Company Infos", closeAllBefore, endLoading);
	}

	/// <summary>
	/// fromNotification is ORed only with closeAllBefore. The third argument of the manager call
	/// receives endLoading alone, so fromNotification never changes the loading flag.
	/// </summary>
	public static void OpenDailyFlights(bool closeAllBefore = false, bool endLoading = true, bool fromNotification = false)
	{
		AMPopupManager.instance.OpenPopup ("Daily Flights", closeAllBefore || fromNotification, endLoading);
	}

	/// <summary>
	/// The three finance names ("Finance Statement", "Finances Transition Popup", "Financial
	/// Summary") share no common prefix, so each must be matched by its exact literal.
	/// </summary>
	public static void OpenFinanceStatement(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Finance Statement", closeAllBefore, endLoading);
	}

	public static void OpenFinancesTransitionPopup(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Finances Transition Popup", closeAllBefore, endLoading);
	}

	public static void OpenFinancialSummary(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Financial Summary", closeAllBefore, endLoading);
	}

	/// <summary>
	/// "Flight Details" and "Flight From Accounting" are separate keys, and this class offers a
	/// table-less and a Hash form for each.
	/// </summary>
	public static void OpenFlightDetails(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Flight Details", closeAllBefore, endLoading);
	}

	public static void OpenFlightFromAccounting(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Flight From Accounting", closeAllBefore, endLoading);
	}

	/// <summary>
	/// Gazette is reachable three ways from this class: this method and HashOpenGazette go to the
	/// popup manager by name, while OpenOverlayGazette calls GazetteManager.OpenGazette and does
	/// not touch AMPopupManager here.
	/// </summary>
	public static void OpenGazette(bool closeAllBefore = false, bool endLoading = true, bool fromNotification = false)
	{
		AMPopupManager.instance.OpenPopup ("Gazette", closeAllBefore || fromNotification, endLoading);
	}

	/// <summary>
	/// The Hub names mix "Hub Achat Country", "Hub Agenda" and four "Hub Purchase ..." names; each
	/// wrapper forwards its own string unchanged.
	/// </summary>
	public static void OpenHubAchatCountry(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Hub Achat Country", closeAllBefore, endLoading);
	}

	public static void OpenHubAgenda(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Hub Agenda", closeAllBefore, endLoading);
	}

	/// <summary>
	/// The four "Hub Purchase" wrappers (Continent Selection, Country Selection, Hub Selection,
	/// Recap) are independent. Nothing in this class opens them in sequence, so any step order
	/// comes from their callers.
	/// </summary>
	public static void OpenHubPurchaseContinentSelection(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Hub Purchase Continent Selection", closeAllBefore, endLoading);
	}

	public static void OpenHubPurchaseCountrySelection(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Hub Purchase Country Selection", closeAllBefore, endLoading);
	}

	public static void OpenHubPurchaseHubSelection(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Hub Purchase Hub Selection", closeAllBefore, endLoading);
	}

	public static void OpenHubPurchaseRecap(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Hub Purchase Recap", closeAllBefore, endLoading);
	}

	/// <summary>
	/// The three "Incidents History" names differ only in their suffix. The base name is not
	/// treated as a prefix here; each is its own key.
	/// </summary>
	public static void OpenIncidentsHistory(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Incidents History", closeAllBefore, endLoading);
	}

	public static void OpenIncidentsHistoryMyLine(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Incidents History My Line", closeAllBefore, endLoading);
	}

	public static void OpenIncidentsHistoryMyPlane(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Incidents History My Plane", closeAllBefore, endLoading);
	}

	/// <summary>
	/// "Ligne Achat" and "Ligne Achat Country" are forwarded exactly as written. This class
	/// converts no names, so the strings must match the popup keys verbatim.
	/// </summary>
	public static void OpenLigneAchat(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Ligne Achat", closeAllBefore, endLoading);
	}

	public static void OpenLigneAchatCountry(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Ligne Achat Country", closeAllBefore, endLoading);
	}

	/// <summary>
	/// "Line Agenda" is separate from "Hub Agenda", "Plane Agenda" and "Planning Agenda"; the four
	/// agenda popups share nothing here beyond the forwarding call.
	/// </summary>
	public static void OpenLineAgenda(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Line Agenda", closeAllBefore, endLoading);
	}

	/// <summary>
	/// The five "Line Creation ..." wrappers follow the Hub Purchase pattern, with an extra Line
	/// Selection name. As with those, the order in which they open is left to the callers.
	/// </summary>
	public static void OpenLineCreationBuyRecap(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Line Creation Buy Recap", closeAllBefore, endLoading);
	}

	public static void OpenLineCreationContinentSelection(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Line Creation Continent Selection", closeAllBefore, endLoading);
	}

	public static void OpenLineCreationCountrySelection(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Line Creation Country Selection", closeAllBefore, endLoading);
	}

	public static void OpenLineCreationHubSelection(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Line Creation Hub Selection", closeAllBefore, endLoading);
	}

	public static void OpenLineCreationLineSelection(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Line Creation Line Selection", closeAllBefore, endLoading);
	}

	/// <summary>
	/// Line Details, Efficiency, Flights, Typical Day and Typical Week each take only the two
	/// flags; per-call data for them can only be supplied through their Hash forms.
	/// </summary>
	public static void OpenLineDetails(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Line Details", closeAllBefore, endLoading);
	}

	public static void OpenLineEfficiency(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Line Efficiency", closeAllBefore, endLoading);
	}

	public static void OpenLineFlights(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Line Flights", closeAllBefore, endLoading);
	}

	public static void OpenLineTypicalDay(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Line Typical Day", closeAllBefore, endLoading);
	}

	public static void OpenLineTypicalWeek(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Line Typical Week", closeAllBefore, endLoading);
	}

	public static void OpenLiveryManagerTransition(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Livery Manager Transition", closeAllBefore, endLoading);
	}

	/// <summary>
	/// Notification-aware: fromNotification=true forwards close=true even when the caller leaves
	/// closeAllBefore at its default of false.
	/// </summary>
	public static void OpenLiveryMarket(bool closeAllBefore = false, bool endLoading = true, bool fromNotification = false)
	{
		AMPopupManager.instance.OpenPopup ("Livery Market", closeAllBefore || fromNotification, endLoading);
	}

	public static void OpenLiverySalesHistory(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Livery Sales History", closeAllBefore, endLoading);
	}

	/// <summary>
	/// "Livre Comptable" and "Account Book" are different strings here, opened through different
	/// wrappers, each with its own constant below.
	/// </summary>
	public static void OpenLivreComptable(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Livre Comptable", closeAllBefore, endLoading);
	}

	public static void OpenMafia(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Mafia", closeAllBefore, endLoading);
	}

	/// <summary>
	/// OpenMail opens the "Mail" popup by name, while OpenOverlayMailbox calls
	/// MailManager.Instance.OpenMailbox instead; neither calls the other.
	/// </summary>
	public static void OpenMail(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Mail", closeAllBefore, endLoading);
	}

	public static void OpenMaintenanceMultiple(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Maintenance Multiple", closeAllBefore, endLoading);
	}

	public static void OpenMyLiveries(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("My Liveries", closeAllBefore, endLoading);
	}

	/// <summary>
	/// "Network Hub List" and "Network Route List" are plain two-flag forwarders; their Hash forms
	/// are the only way to give them a table.
	/// </summary>
	public static void OpenNetworkHubList(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Network Hub List", closeAllBefore, endLoading);
	}

	public static void OpenNetworkRouteList(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Network Route List", closeAllBefore, endLoading);
	}

	public static void OpenPlaneAcquisitionType(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Plane Acquisition Type", closeAllBefore, endLoading);
	}

	public static void OpenPlaneAgenda(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Plane Agenda", closeAllBefore, endLoading);
	}

	/// <summary>
	/// The seven "Planning ..." names run from Agenda to Weekly Flights. Three of them (Aircraft,
	/// Hub and Line Selection) have "Tuto Planning ..." counterparts further down that are separate
	/// keys.
	/// </summary>
	public static void OpenPlanningAgenda(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Planning Agenda", closeAllBefore, endLoading);
	}

	public static void OpenPlanningAircraftSelection(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Planning Aircraft Selection", closeAllBefore, endLoading);
	}

	public static void OpenPlanningCopy(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Planning Copy", closeAllBefore, endLoading);
	}

	public static void OpenPlanningHubSelection(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Planning Hub Selection", closeAllBefore, endLoading);
	}

	public static void OpenPlanningInfos(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Planning Infos", closeAllBefore, endLoading);
	}

	public static void OpenPlanningLineSelection(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Planning Line Selection", closeAllBefore, endLoading);
	}

	public static void OpenPlanningWeeklyFlights(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Planning Weekly Flights", closeAllBefore, endLoading);
	}

	/// <summary>
	/// This string starts with "Popup" ("Popup Tuto End") rather than "Tuto", unlike the tutorial
	/// names further down, so a search by the "Tuto" prefix misses it.
	/// </summary>
	public static void OpenPopupTutoEnd(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Popup Tuto End", closeAllBefore, endLoading);
	}

	public static void OpenPricesManagement(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Prices Management", closeAllBefore, endLoading);
	}

	/// <summary>
	/// OpenRanking goes through the popup manager, while OpenOverlayRanking calls
	/// Profile.Instance.OpenRanking instead. "Ranking" and "Ranking Tycoon" are distinct keys.
	/// </summary>
	public static void OpenRanking(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Ranking", closeAllBefore, endLoading);
	}

	public static void OpenRankingTycoon(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Ranking Tycoon", closeAllBefore, endLoading);
	}

	public static void OpenRatingManager(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Rating Manager", closeAllBefore, endLoading);
	}

	public static void OpenResearchCenter(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Research Center", closeAllBefore, endLoading);
	}

	public static void OpenSalaryGrid(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Salary Grid", closeAllBefore, endLoading);
	}

	public static void OpenServices(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Services", closeAllBefore, endLoading);
	}

	/// <summary>
	/// "Shop" and "Shop Popup" are two different keys; the category helpers at the end of the class
	/// all target "Shop Popup", not "Shop".
	/// </summary>
	public static void OpenShop(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Shop", closeAllBefore, endLoading);
	}

	/// <summary>
	/// These "Shop ... Popup" names keep "Popup" inside the string itself, whereas the Subsidiary
	/// wrappers end their method names in Popup but leave it out of the string.
	/// </summary>
	public static void OpenShopBonusEffectsPopup(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Shop Bonus Effects Popup", closeAllBefore, endLoading);
	}

	public static void OpenShopCardsCollectionPopup(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Shop Cards Collection Popup", closeAllBefore, endLoading);
	}

	/// <summary>
	/// With no table, this opens "Shop Popup" without any "catName" entry; OpenShopPacks and its
	/// siblings open the same name with one set.
	/// </summary>
	public static void OpenShopPopup(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Shop Popup", closeAllBefore, endLoading);
	}

	/// <summary>
	/// "Skins Shop" is a key of its own, separate from "Aircraft Buying Skins" and "My Liveries".
	/// </summary>
	public static void OpenSkinsShop(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Skins Shop", closeAllBefore, endLoading);
	}

	/// <summary>
	/// Notification-aware: a notification always requests closing. For example, (closeAllBefore:
	/// false, endLoading: false, fromNotification: true) forwards (true, false).
	/// </summary>
	public static void OpenSlotCockpit(bool closeAllBefore = false, bool endLoading = true, bool fromNotification = false)
	{
		AMPopupManager.instance.OpenPopup ("Slot Cockpit", closeAllBefore || fromNotification, endLoading);
	}

	public static void OpenSponsorship(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Sponsorship", closeAllBefore, endLoading);
	}

	/// <summary>
	/// Of the nine Staff wrappers in this run, only OpenStaffGeneralInformations takes
	/// fromNotification; the rest forward closeAllBefore directly.
	/// </summary>
	public static void OpenStaffDistribution(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Staff Distribution", closeAllBefore, endLoading);
	}

	/// <summary>
	/// Same OR folding as the other notification-aware openers; the string keeps "Informations"
	/// exactly as spelled.
	/// </summary>
	public static void OpenStaffGeneralInformations(bool closeAllBefore = false, bool endLoading = true, bool fromNotification = false)
	{
		AMPopupManager.instance.OpenPopup ("Staff General Informations", closeAllBefore || fromNotification, endLoading);
	}

	public static void OpenStaffHiring(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Staff Hiring", closeAllBefore, endLoading);
	}

	public static void OpenStaffSalary(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Staff Salary", closeAllBefore, endLoading);
	}

	/// <summary>
	/// "Staff Salary" and "Staff Salary Bonus" are separate keys, as are the two "Staff Training
	/// Retirement" names that follow.
	/// </summary>
	public static void OpenStaffSalaryBonus(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Staff Salary Bonus", closeAllBefore, endLoading);
	}

	public static void OpenStaffTrainingHome(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Staff Training Home", closeAllBefore, endLoading);
	}

	public static void OpenStaffTrainingRecruits(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Staff Training Recruits", closeAllBefore, endLoading);
	}

	public static void OpenStaffTrainingRetirementChoice(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Staff Training Retirement Choice", closeAllBefore, endLoading);
	}

	public static void OpenStaffTrainingRetirementDistribution(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Staff Training Retirement Distribution", closeAllBefore, endLoading);
	}

	/// <summary>
	/// The method name ends in "Popup", but the forwarded string is "Subsidiary Details Worker
	/// Distribution" without it; the string, not the method name, decides which popup is addressed.
	/// </summary>
	public static void OpenSubsidiaryDetailsWorkerDistributionPopup(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Subsidiary Details Worker Distribution", closeAllBefore, endLoading);
	}

	/// <summary>
	/// Likewise forwards "Subsidiary Details". The Bonus, Retrieve Conditions and Retrieve Recap
	/// subsidiary names have only Hash forms in this class.
	/// </summary>
	public static void OpenSubsidiaryDetailsPopup(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Subsidiary Details", closeAllBefore, endLoading);
	}

	/// <summary>
	/// "Transition Popup" is its own key, separate from the Aircraft Purchase, Finances, Livery
	/// Manager and Tuto transition names.
	/// </summary>
	public static void OpenTransitionPopup(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Transition Popup", closeAllBefore, endLoading);
	}

	/// <summary>
	/// The tutorial wrappers from here down take only the two flags, none takes fromNotification,
	/// and every string begins with "Tuto ".
	/// </summary>
	public static void OpenTutoAircraftConfiguration(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Aircraft Configuration", closeAllBefore, endLoading);
	}

	public static void OpenTutoAircraftSelection(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Aircraft Selection", closeAllBefore, endLoading);
	}

	public static void OpenTutoCategoryExplanation(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Category Explanation", closeAllBefore, endLoading);
	}

	public static void OpenTutoChooseDirector(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Choose Director", closeAllBefore, endLoading);
	}

	public static void OpenTutoCompanyMap(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Company Map", closeAllBefore, endLoading);
	}

	public static void OpenTutoCompanyName(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Company Name", closeAllBefore, endLoading);
	}

	/// <summary>
	/// "Tuto Continents Hub/Line" and "Tuto Countries Hub/Line" pair up by Hub versus Line; each of
	/// the four is a separate key.
	/// </summary>
	public static void OpenTutoContinentsHub(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Continents Hub", closeAllBefore, endLoading);
	}

	public static void OpenTutoContinentsLine(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Continents Line", closeAllBefore, endLoading);
	}

	public static void OpenTutoCountriesHub(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Countries Hub", closeAllBefore, endLoading);
	}

	public static void OpenTutoCountriesLine(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Countries Line", closeAllBefore, endLoading);
	}

	public static void OpenTutoDelivery(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Delivery", closeAllBefore, endLoading);
	}

	public static void OpenTutoFirstStarReward(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto First Star Reward", closeAllBefore, endLoading);
	}

	/// <summary>
	/// "Tuto Hub Selection" is distinct from "Tuto Planning Hub Selection" and from the
	/// non-tutorial "Hub Purchase Hub Selection".
	/// </summary>
	public static void OpenTutoHubSelection(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Hub Selection", closeAllBefore, endLoading);
	}

	public static void OpenTutoIntroduction(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Introduction", closeAllBefore, endLoading);
	}

	public static void OpenTutoLineExplanation(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Line Explanation", closeAllBefore, endLoading);
	}

	public static void OpenTutoLineSelection(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Line Selection", closeAllBefore, endLoading);
	}

	public static void OpenTutoMoneyCongrats(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Money Congrats", closeAllBefore, endLoading);
	}

	/// <summary>
	/// The "Tuto Planning" names mirror the three Planning selection popups with a "Tuto " prefix.
	/// They are distinct keys, so the tutorial screens and the regular screens are addressed
	/// separately.
	/// </summary>
	public static void OpenTutoPlanning(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Planning", closeAllBefore, endLoading);
	}

	public static void OpenTutoPlanningAircraftSelection(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Planning Aircraft Selection", closeAllBefore, endLoading);
	}

	public static void OpenTutoPlanningHubSelection(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Planning Hub Selection", closeAllBefore, endLoading);
	}

	public static void OpenTutoPlanningLineSelection(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Planning Line Selection", closeAllBefore, endLoading);
	}

	/// <summary>
	/// There are five "Tuto Transition" names: the bare one plus Aircraft, Hub, Line and Planning.
	/// </summary>
	public static void OpenTutoTransition(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Transition", closeAllBefore, endLoading);
	}

	public static void OpenTutoTransitionAircraft(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Transition Aircraft", closeAllBefore, endLoading);
	}

	public static void OpenTutoTransitionHub(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Transition Hub", closeAllBefore, endLoading);
	}

	public static void OpenTutoTransitionLine(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Transition Line", closeAllBefore, endLoading);
	}

	public static void OpenTutoTransitionPlanning(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Transition Planning", closeAllBefore, endLoading);
	}

	/// <summary>
	/// "Tuto Tycoon Explanation" and "Tuto Tycoon Explanation Delivery" are separate keys, and both
	/// differ from "Tuto Delivery".
	/// </summary>
	public static void OpenTutoTycoonExplanation(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Tycoon Explanation", closeAllBefore, endLoading);
	}

	public static void OpenTutoTycoonExplanationDelivery(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Tuto Tycoon Explanation Delivery", closeAllBefore, endLoading);
	}

	/// <summary>
	/// "Vols Aircraft" and "Vols Ligne" are forwarded exactly as written; nothing here maps them to
	/// other names.
	/// </summary>
	public static void OpenVolsAircraft(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Vols Aircraft", closeAllBefore, endLoading);
	}

	public static void OpenVolsLigne(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Vols Ligne", closeAllBefore, endLoading);
	}

	/// <summary>
	/// Last table-less wrapper in this alphabetical run. The Hash forms that follow repeat these
	/// names in the same order and add a few that have no table-less form.
	/// </summary>
	public static void OpenWorkersRepartition(bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopup ("Workers Repartition", closeAllBefore, endLoading);
	}

	/// <summary>
	/// Parameterized form: the caller's Hashtable is forwarded as the same reference, with no copy
	/// and no null check in this wrapper, and the four flags pass through unchanged. A call with
	/// only a table forwards (name, hash, false, false, true, true). None of the Hash forms takes
	/// fromNotification.
	/// </summary>
	public static void HashOpenAccountBook(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Account Book", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenAccountGestion(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Account Gestion", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenAircraftBuying(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Aircraft Buying", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenAircraftBuyingList(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Aircraft Buying List", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenAircraftBuyingParameters(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Aircraft Buying Parameters", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenAircraftBuyingSkins(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Aircraft Buying Skins", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenAircraftDetails(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Aircraft Details", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	/// <summary>
	/// This Hash method is the only wrapper in this class for "Aircraft Lease Configuration".
	/// </summary>
	public static void HashOpenAircraftLeaseConfiguration(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Aircraft Lease Configuration", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	/// <summary>
	/// Also reachable only through a Hash wrapper here, as are the purchase Configuration and
	/// Reconfiguration names that follow.
	/// </summary>
	public static void HashOpenAircraftLeaseReconfiguration(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Aircraft Lease Reconfiguration", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenAircraftPurchaseConfiguration(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Aircraft Purchase Configuration", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenAircraftPurchaseConfirmation(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Aircraft Purchase Confirmation", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenAircraftPurchaseLiveryChoice(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Aircraft Purchase Livery Choice", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenAircraftPurchaseModelChoice(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Aircraft Purchase Model Choice", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenAircraftPurchaseReconfiguration(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Aircraft Purchase Reconfiguration", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	/// <summary>
	/// The only wrapper that changes the caller's table: it adds "catName" = "Aircraft Purchase"
	/// before forwarding, so the popup gets that entry alongside whatever the caller put in.
	/// </summary>
	public static void HashOpenAircraftPurchaseTransitionPopup(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		// Hashtable.Add throws ArgumentException if "catName" is already a key, and
		// NullReferenceException if hash is null. The entry stays in the caller's table
		// afterwards, so passing the same table to this method a second time throws on the second
		// Add.
		hash.Add ("catName", "Aircraft Purchase");
		AMPopupManager.instance.OpenPopupWithParams ("Aircraft Purchase Transition Popup", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenAircraftsList(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Aircrafts List", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenAlliance(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Alliance", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenApplyLiveries(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Apply Liveries", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenAutomaticMaintenance(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Automatic Maintenance", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	/// <summary>
	/// The Bank Hash wrappers have the same table-and-four-flag shape as the rest; none of them
	/// reads or checks what the table contains.
	/// </summary>
	public static void HashOpenBank(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Bank", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenBankDetail(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Bank Detail", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenBankEmprunt(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Bank Emprunt", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenBankList(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Bank List", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenBankLoanList(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Bank Loan List", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenBankLoanRepay(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Bank Loan Repay", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenBankMadeLoanDetail(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Bank Made Loan Detail", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenBankMakeLoanDetail(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Bank Make Loan Detail", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	/// <summary>
	/// Unlike OpenBobIntro, this form has no fromNotification parameter; a caller coming from a
	/// notification must pass closeAllBefore=true itself to send close=true.
	/// </summary>
	public static void HashOpenBobIntro(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Bob Intro", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenCarnetMaintenance(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Carnet Maintenance", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenCockpitASous(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Cockpit A Sous", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenCompanyInfos(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Company Infos", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenDailyFlights(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Daily Flights", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenFinanceStatement(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Finance Statement", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenFinancesTransitionPopup(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Finances Transition Popup", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenFinancialSummary(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Financial Summary", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenFlightDetails(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Flight Details", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenFlightFromAccounting(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Flight From Accounting", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	/// <summary>
	/// The table reaches the manager here; OpenOverlayGazette passes no table and goes through
	/// GazetteManager instead.
	/// </summary>
	public static void HashOpenGazette(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Gazette", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenHubAchatCountry(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Hub Achat Country", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenHubAgenda(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Hub Agenda", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	/// <summary>
	/// The Hub Purchase Hash wrappers forward one shared table only if the caller passes the same
	/// object to each; nothing here carries data from one step to the next.
	/// </summary>
	public static void HashOpenHubPurchaseContinentSelection(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Hub Purchase Continent Selection", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenHubPurchaseCountrySelection(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Hub Purchase Country Selection", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenHubPurchaseHubSelection(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Hub Purchase Hub Selection", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenHubPurchaseRecap(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Hub Purchase Recap", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenIncidentsHistory(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Incidents History", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenIncidentsHistoryMyLine(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Incidents History My Line", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenIncidentsHistoryMyPlane(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Incidents History My Plane", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenLigneAchat(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Ligne Achat", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenLigneAchatCountry(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Ligne Achat Country", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenLineAgenda(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Line Agenda", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	/// <summary>
	/// Line Creation Hash wrappers: like the Hub Purchase ones, each call forwards only the table
	/// it is given.
	/// </summary>
	public static void HashOpenLineCreationBuyRecap(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Line Creation Buy Recap", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenLineCreationContinentSelection(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Line Creation Continent Selection", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenLineCreationCountrySelection(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Line Creation Country Selection", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenLineCreationHubSelection(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Line Creation Hub Selection", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenLineCreationLineSelection(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Line Creation Line Selection", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenLineDetails(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Line Details", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenLineEfficiency(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Line Efficiency", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenLineFlights(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Line Flights", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenLineTypicalDay(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Line Typical Day", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenLineTypicalWeek(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Line Typical Week", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenLiveryManagerTransition(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Livery Manager Transition", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenLiveryMarket(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Livery Market", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenLiverySalesHistory(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Livery Sales History", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenLivreComptable(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Livre Comptable", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenMafia(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Mafia", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenMail(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Mail", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenMaintenanceMultiple(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Maintenance Multiple", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenMyLiveries(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("My Liveries", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenNetworkHubList(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Network Hub List", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenNetworkRouteList(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Network Route List", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenPlaneAcquisitionType(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Plane Acquisition Type", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenPlaneAgenda(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Plane Agenda", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	/// <summary>
	/// Planning Hash wrappers use the default flags (false, false, true, true) unless the caller
	/// overrides them one by one.
	/// </summary>
	public static void HashOpenPlanningAgenda(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Planning Agenda", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenPlanningAircraftSelection(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Planning Aircraft Selection", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenPlanningCopy(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Planning Copy", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenPlanningHubSelection(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Planning Hub Selection", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenPlanningInfos(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Planning Infos", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenPlanningLineSelection(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Planning Line Selection", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenPlanningWeeklyFlights(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Planning Weekly Flights", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenPopupTutoEnd(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Popup Tuto End", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenPricesManagement(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Prices Management", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenRanking(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Ranking", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenRankingTycoon(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Ranking Tycoon", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenRatingManager(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Rating Manager", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenResearchCenter(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Research Center", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenSalaryGrid(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Salary Grid", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenServices(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Services", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenShop(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Shop", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenShopBonusEffectsPopup(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Shop Bonus Effects Popup", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenShopCardsCollectionPopup(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Shop Cards Collection Popup", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	/// <summary>
	/// Called with a fresh table holding only "catName" and all default flags, this forwards
	/// exactly what OpenShopPacks and its siblings forward; the only difference is who builds the
	/// table.
	/// </summary>
	public static void HashOpenShopPopup(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Shop Popup", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenSkinsShop(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Skins Shop", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenSlotCockpit(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Slot Cockpit", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenSponsorship(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Sponsorship", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	/// <summary>
	/// The Staff Hash wrappers forward their names unchanged; HashOpenStaffGeneralInformations has
	/// no fromNotification, unlike its table-less form.
	/// </summary>
	public static void HashOpenStaffDistribution(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Staff Distribution", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenStaffGeneralInformations(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Staff General Informations", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenStaffHiring(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Staff Hiring", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenStaffSalary(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Staff Salary", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenStaffSalaryBonus(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Staff Salary Bonus", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenStaffTrainingHome(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Staff Training Home", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenStaffTrainingRecruits(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Staff Training Recruits", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenStaffTrainingRetirementChoice(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Staff Training Retirement Choice", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenStaffTrainingRetirementDistribution(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Staff Training Retirement Distribution", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	/// <summary>
	/// Forwards "Subsidiary Details Worker Distribution"; the trailing Popup in the method name is
	/// not part of the key.
	/// </summary>
	public static void HashOpenSubsidiaryDetailsWorkerDistributionPopup(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Subsidiary Details Worker Distribution", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	/// <summary>
	/// Narrower signature than the other Hash wrappers: it takes closeAllBefore and endLoading,
	/// passes them as the third and fourth arguments of OpenPopupWithParams, and fixes the last two
	/// arguments to true, so callers cannot set those two flags through it.
	/// </summary>
	public static void HashOpenSubsidiaryDetailsPopup(Hashtable hash, bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Subsidiary Details", hash, closeAllBefore, endLoading, true, true);
	}

	/// <summary>
	/// Same three-parameter shape as HashOpenSubsidiaryDetailsPopup; "Subsidiary Details Bonus" has
	/// no table-less opener in this class.
	/// </summary>
	public static void HashOpenSubsidiaryDetailsBonusPopup(Hashtable hash, bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Subsidiary Details Bonus", hash, closeAllBefore, endLoading, true, true);
	}

	/// <summary>
	/// Same shape again; "Subsidiary Details Retrieve Conditions" and "Subsidiary Details Retrieve
	/// Recap" are distinct keys, each with its own wrapper.
	/// </summary>
	public static void HashOpenSubsidiaryDetailsRetrieveConditionsPopup(Hashtable hash, bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Subsidiary Details Retrieve Conditions", hash, closeAllBefore, endLoading, true, true);
	}

	public static void HashOpenSubsidiaryDetailsRetrieveRecapPopup(Hashtable hash, bool closeAllBefore = false, bool endLoading = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Subsidiary Details Retrieve Recap", hash, closeAllBefore, endLoading, true, true);
	}

	/// <summary>
	/// Sits among the Hash wrappers but is a table-less, notification-aware opener like
	/// OpenAccountBook: (false, true, true) forwards ("TC Wheel", true, true).
	/// </summary>
	public static void OpenTCWheel(bool closeAllBefore = false, bool endLoading = true, bool fromNotification = false)
	{
		AMPopupManager.instance.OpenPopup ("TC Wheel", closeAllBefore || fromNotification, endLoading);
	}

	/// <summary>
	/// Hash form for "TC Wheel" with the standard four flags and no fromNotification.
	/// </summary>
	public static void HashOpenTCWheel(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("TC Wheel", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	/// <summary>
	/// Unlike HashOpenAircraftPurchaseTransitionPopup, this leaves the table as given; any
	/// "catName" entry must already be in hash when the caller passes it.
	/// </summary>
	public static void HashOpenTransitionPopup(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Transition Popup", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	/// <summary>
	/// The tutorial Hash wrappers from here on forward the table unchanged; only their name strings
	/// differ.
	/// </summary>
	public static void HashOpenTutoAircraftConfiguration(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Aircraft Configuration", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoAircraftSelection(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Aircraft Selection", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoCategoryExplanation(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Category Explanation", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoChooseDirector(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Choose Director", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoCompanyMap(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Company Map", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoCompanyName(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Company Name", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoContinentsHub(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Continents Hub", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoContinentsLine(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Continents Line", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoCountriesHub(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Countries Hub", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoCountriesLine(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Countries Line", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoDelivery(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Delivery", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoFirstStarReward(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto First Star Reward", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoHubSelection(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Hub Selection", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoIntroduction(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Introduction", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoLineExplanation(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Line Explanation", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoLineSelection(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Line Selection", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoMoneyCongrats(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Money Congrats", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoPlanning(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Planning", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoPlanningAircraftSelection(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Planning Aircraft Selection", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoPlanningHubSelection(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Planning Hub Selection", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoPlanningLineSelection(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Planning Line Selection", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoTransition(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Transition", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoTransitionAircraft(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Transition Aircraft", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoTransitionHub(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Transition Hub", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoTransitionLine(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Transition Line", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoTransitionPlanning(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Transition Planning", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoTycoonExplanation(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Tycoon Explanation", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenTutoTycoonExplanationDelivery(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Tuto Tycoon Explanation Delivery", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenVolsAircraft(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Vols Aircraft", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	public static void HashOpenVolsLigne(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Vols Ligne", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	/// <summary>
	/// Last forwarding wrapper; the helpers after it build their own tables instead of taking one.
	/// </summary>
	public static void HashOpenWorkersRepartition(Hashtable hash, bool closeAllBefore = false, bool skipToBackward = false, bool withLoadingBegin = true, bool withLoadingEnd = true)
	{
		AMPopupManager.instance.OpenPopupWithParams ("Workers Repartition", hash, closeAllBefore, skipToBackward, withLoadingBegin, withLoadingEnd);
	}

	/// <summary>
	/// Builds a new Hashtable on each call, so its single Add never meets a duplicate key, and
	/// opens "Shop Popup" with (false, false, true, true), the same flags HashOpenShopPopup uses by
	/// default. The six shop helpers differ only in the "catName" value.
	/// </summary>
	public static void OpenShopPacks()
	{
		Hashtable hash = new Hashtable();
		// The popup receives "Packs" under the same "catName" key that
		// HashOpenAircraftPurchaseTransitionPopup writes.
		hash.Add ("catName", "Packs");
		AMPopupManager.instance.OpenPopupWithParams ("Shop Popup", hash, false, false, true, true);
	}

	/// <summary>
	/// Same construction with "AmCoins"; because the table is local, the caller cannot add further
	/// entries before it is forwarded.
	/// </summary>
	public static void OpenShopAmCoins()
	{
		Hashtable hash = new Hashtable();
		hash.Add ("catName", "AmCoins");
		AMPopupManager.instance.OpenPopupWithParams ("Shop Popup", hash, false, false, true, true);
	}

	public static void OpenShopTravelCards()
	{
		// Category values such as "TravelCards" have no spaces, unlike the popup names; they are
		// passed exactly as written.
		Hashtable hash = new Hashtable();
		hash.Add ("catName", "TravelCards");
		AMPopupManager.instance.OpenPopupWithParams ("Shop Popup", hash, false, false, true, true);
	}

	/// <summary>
	/// Takes no parameters, so the close flag is always false here and the caller cannot ask for
	/// other popups to be closed first.
	/// </summary>
	public static void OpenShopWorkshop()
	{
		Hashtable hash = new Hashtable();
		hash.Add ("catName", "Workshop");
		AMPopupManager.instance.OpenPopupWithParams ("Shop Popup", hash, false, false, true, true);
	}

	/// <summary>
	/// Opens "Shop Popup" with a category value, not the separate "Shop Cards Collection Popup"
	/// key.
	/// </summary>
	public static void OpenShopCardsWallet()
	{
		Hashtable hash = new Hashtable();
		hash.Add ("catName", "CardsWallet");
		AMPopupManager.instance.OpenPopupWithParams ("Shop Popup", hash, false, false, true, true);
	}

	/// <summary>
	/// Last of the six category helpers; since none takes the category as an argument, a new
	/// category needs another method of this shape.
	/// </summary>
	public static void OpenShopAmPlus()
	{
		Hashtable hash = new Hashtable();
		hash.Add ("catName", "AmPlus");
		AMPopupManager.instance.OpenPopupWithParams ("Shop Popup", hash, false, false, true, true);
	}

	/// <summary>
	/// Calls Toggle on LeftOverlayPanelManager.Instance before SetDisplayType. Both calls go to the
	/// same singleton, and the display type passed is the shared Instance of
	/// HomePage.SideOverlay.WaitingList.
	/// </summary>
	public static void OpenOverlayWaitingList()
	{
		LeftOverlayPanelManager.Instance.Toggle();
		LeftOverlayPanelManager.Instance.SetDisplayType(HomePage.SideOverlay.WaitingList.Instance);
	}

	/// <summary>
	/// Same two-step sequence as OpenOverlayWaitingList, with HomePage.Agenda.Instance, which sits
	/// directly under HomePage rather than under HomePage.SideOverlay.
	/// </summary>
	public static void OpenOverlayAgenda()
	{
		LeftOverlayPanelManager.Instance.Toggle();
		LeftOverlayPanelManager.Instance.SetDisplayType(HomePage.Agenda.Instance);
	}

	/// <summary>
	/// Third method using the Toggle-then-SetDisplayType pair, here with
	/// HomePage.SideOverlay.CashFlow.Instance; none of these three overlay methods goes through
	/// AMPopupManager.
	/// </summary>
	public static void OpenOverlayCashflow()
	{
		LeftOverlayPanelManager.Instance.Toggle();
		LeftOverlayPanelManager.Instance.SetDisplayType(HomePage.SideOverlay.CashFlow.Instance);
	}

	/// <summary>
	/// Calls MailManager.Instance.OpenMailbox with no flags or table, unlike OpenMail, which names
	/// the "Mail" popup.
	/// </summary>
	public static void OpenOverlayMailbox()
	{
		MailManager.Instance.OpenMailbox();
	}

	/// <summary>
	/// Calls the static GazetteManager.OpenGazette, so no instance lookup happens here, unlike the
	/// mailbox, options and profile openers.
	/// </summary>
	public static void OpenOverlayGazette()
	{
		GazetteManager.OpenGazette();
	}

	/// <summary>
	/// Static call to AlliancesManager.OpenAlliances, separate from OpenAlliance and
	/// HashOpenAlliance above.
	/// </summary>
	public static void OpenOverlayAlliance()
	{
		AlliancesManager.OpenAlliances();
	}

	/// <summary>
	/// Goes through Options.Instance; there is no options popup name among the strings in this
	/// class.
	/// </summary>
	public static void OpenOverlayOptions()
	{
		Options.Instance.OpenOptions();
	}

	/// <summary>
	/// Uses Profile.Instance, the same singleton that OpenOverlayRanking calls through a different
	/// method.
	/// </summary>
	public static void OpenOverlayProfile()
	{
		Profile.Instance.OpenMyProfile();
	}

	/// <summary>
	/// Reaches ranking through Profile.Instance.OpenRanking rather than the "Ranking" popup name
	/// that OpenRanking uses.
	/// </summary>
	public static void OpenOverlayRanking()
	{
		Profile.Instance.OpenRanking();
	}

	/// <summary>
	/// A struct used only as a container for const strings; consts are static by definition, so no
	/// instance is needed, and each value is compiled into every place that reads it. Each field
	/// name replaces every space with an underscore, e.g. Bank_Loan_List holds "Bank Loan List".
	/// </summary>
	public struct PopupConstantNames
	{
		/// <summary>
		/// These literals duplicate the wrapper strings above instead of being referenced by them,
		/// so renaming a popup means changing both the constant and the matching wrapper string.
		/// </summary>
		public const string Account_Book = "Account Book";
		public const string Account_Gestion = "Account Gestion";
		public const string Aircraft_Buying = "Aircraft Buying";
		public const string Aircraft_Buying_List = "Aircraft Buying List";
		public const string Aircraft_Buying_Parameters = "Aircraft Buying Parameters";
		public const string Aircraft_Buying_Skins = "Aircraft Buying Skins";
		public const string Aircraft_Details = "Aircraft Details";
		/// <summary>
		/// The lease and purchase Configuration and Reconfiguration constants match the names
		/// reached in this class only through Hash wrappers.
		/// </summary>
		public const string Aircraft_Lease_Configuration = "Aircraft Lease Configuration";
		public const string Aircraft_Lease_Reconfiguration = "Aircraft Lease Reconfiguration";
		public const string Aircraft_Purchase_Configuration = "Aircraft Purchase Configuration";
		public const string Aircraft_Purchase_Confirmation = "Aircraft Purchase Confirmation";
		public const string Aircraft_Purchase_Livery_Choice = "Aircraft Purchase Livery Choice";
		public const string Aircraft_Purchase_Model_Choice = "Aircraft Purchase Model Choice";
		public const string Aircraft_Purchase_Reconfiguration = "Aircraft Purchase Reconfiguration";
		/// <summary>
		/// This value keeps "Popup" inside it, whereas Subsidiary_Details below has no Popup suffix
		/// even though its wrapper's method name does.
		/// </summary>
		public const string Aircraft_Purchase_Transition_Popup = "Aircraft Purchase Transition Popup";
		public const string Aircrafts_List = "Aircrafts List";
		public const string Alliance = "Alliance";
		public const string Apply_Liveries = "Apply Liveries";
		public const string Automatic_Maintenance = "Automatic Maintenance";
		public const string Bank = "Bank";
		public const string Bank_Detail = "Bank Detail";
		public const string Bank_Emprunt = "Bank Emprunt";
		public const string Bank_List = "Bank List";
		public const string Bank_Loan_List = "Bank Loan List";
		public const string Bank_Loan_Repay = "Bank Loan Repay";
		public const string Bank_Made_Loan_Detail = "Bank Made Loan Detail";
		public const string Bank_Make_Loan_Detail = "Bank Make Loan Detail";
		public const string Bob_Intro = "Bob Intro";
		public const string Carnet_Maintenance = "Carnet Maintenance";
		public const string Cockpit_A_Sous = "Cockpit A Sous";
		public const string Company_Infos = "Company Infos";
		public const string Daily_Flights = "Daily Flights";
		public const string Finance_Statement = "Finance Statement";
		public const string Finances_Transition_Popup = "Finances Transition Popup";
		public const string Financial_Summary = "Financial Summary";
		public const string Flight_Details = "Flight Details";
		public const string Flight_From_Accounting = "Flight From Accounting";
		public const string Gazette = "Gazette";
		public const string Hub_Achat_Country = "Hub Achat Country";
		public const string Hub_Agenda = "Hub Agenda";
		public const string Hub_Purchase_Continent_Selection = "Hub Purchase Continent Selection";
		public const string Hub_Purchase_Country_Selection = "Hub Purchase Country Selection";
		public const string Hub_Purchase_Hub_Selection = "Hub Purchase Hub Selection";
		public const string Hub_Purchase_Recap = "Hub Purchase Recap";
		public const string Incidents_History = "Incidents History";
		public const string Incidents_History_My_Line = "Incidents History My Line";
		public const string Incidents_History_My_Plane = "Incidents History My Plane";
		public const string Ligne_Achat = "Ligne Achat";
		public const string Ligne_Achat_Country = "Ligne Achat Country";
		public const string Line_Agenda = "Line Agenda";
		public const string Line_Creation_Buy_Recap = "Line Creation Buy Recap";
		public const string Line_Creation_Continent_Selection = "Line Creation Continent Selection";
		public const string Line_Creation_Country_Selection = "Line Creation Country Selection";
		public const string Line_Creation_Hub_Selection = "Line Creation Hub Selection";
		public const string Line_Creation_Line_Selection = "Line Creation Line Selection";
		public const string Line_Details = "Line Details";
		public const string Line_Efficiency = "Line Efficiency";
		public const string Line_Flights = "Line Flights";
		public const string Line_Typical_Day = "Line Typical Day";
		public const string Line_Typical_Week = "Line Typical Week";
		public const string Livery_Manager_Transition = "Livery Manager Transition";
		public const string Livery_Market = "Livery Market";
		public const string Livery_Sales_History = "Livery Sales History";
		public const string Livre_Comptable = "Livre Comptable";
		public const string Mafia = "Mafia";
		public const string Mail = "Mail";
		public const string Maintenance_Multiple = "Maintenance Multiple";
		public const string My_Liveries = "My Liveries";
		public const string Network_Hub_List = "Network Hub List";
		public const string Network_Route_List = "Network Route List";
		public const string Plane_Acquisition_Type = "Plane Acquisition Type";
		public const string Plane_Agenda = "Plane Agenda";
		public const string Planning_Agenda = "Planning Agenda";
		public const string Planning_Aircraft_Selection = "Planning Aircraft Selection";
		public const string Planning_Copy = "Planning Copy";
		public const string Planning_Hub_Selection = "Planning Hub Selection";
		public const string Planning_Infos = "Planning Infos";
		public const string Planning_Line_Selection = "Planning Line Selection";
		public const string Planning_Weekly_Flights = "Planning Weekly Flights";
		/// <summary>
		/// Popup_Tuto_End sorts under P rather than with the Tuto_ constants further down, because
		/// its value begins with "Popup".
		/// </summary>
		public const string Popup_Tuto_End = "Popup Tuto End";
		public const string Prices_Management = "Prices Management";
		public const string Ranking = "Ranking";
		public const string Ranking_Tycoon = "Ranking Tycoon";
		public const string Rating_Manager = "Rating Manager";
		public const string Research_Center = "Research Center";
		public const string Salary_Grid = "Salary Grid";
		public const string Services = "Services";
		/// <summary>
		/// Shop and Shop_Popup hold separate values; the category helpers all pass the value held
		/// by Shop_Popup.
		/// </summary>
		public const string Shop = "Shop";
		public const string Shop_Bonus_Effects_Popup = "Shop Bonus Effects Popup";
		public const string Shop_Cards_Collection_Popup = "Shop Cards Collection Popup";
		public const string Shop_Popup = "Shop Popup";
		public const string Skins_Shop = "Skins Shop";
		public const string Slot_Cockpit = "Slot Cockpit";
		public const string Sponsorship = "Sponsorship";
		public const string Staff_Distribution = "Staff Distribution";
		public const string Staff_General_Informations = "Staff General Informations";
		public const string Staff_Hiring = "Staff Hiring";
		public const string Staff_Salary = "Staff Salary";
		public const string Staff_Salary_Bonus = "Staff Salary Bonus";
		public const string Staff_Training_Home = "Staff Training Home";
		public const string Staff_Training_Recruits = "Staff Training Recruits";
		public const string Staff_Training_Retirement_Choice = "Staff Training Retirement Choice";
		public const string Staff_Training_Retirement_Distribution = "Staff Training Retirement Distribution";
		/// <summary>
		/// There are five Subsidiary constants; the Bonus, Retrieve Conditions and Retrieve Recap
		/// values are reached only through the three-parameter Hash wrappers.
		/// </summary>
		public const string Subsidiary_Details = "Subsidiary Details";
		public const string Subsidiary_Details_Bonus = "Subsidiary Details Bonus";
		public const string Subsidiary_Details_Retrieve_Conditions = "Subsidiary Details Retrieve Conditions";
		public const string Subsidiary_Details_Retrieve_Recap = "Subsidiary Details Retrieve Recap";
		public const string Subsidiary_Details_Worker_Distribution = "Subsidiary Details Worker Distribution";
		/// <summary>
		/// TC_Wheel is listed here in alphabetical order, although its two wrappers sit among the
		/// Hash methods above.
		/// </summary>
		public const string TC_Wheel = "TC Wheel";
		public const string Transition_Popup = "Transition Popup";
		/// <summary>
		/// The Tuto_ constants run from here to Tuto_Tycoon_Explanation_Delivery, 28 values
		/// matching the 28 tutorial wrappers one for one.
		/// </summary>
		public const string Tuto_Aircraft_Configuration = "Tuto Aircraft Configuration";
		public const string Tuto_Aircraft_Selection = "Tuto Aircraft Selection";
		public const string Tuto_Category_Explanation = "Tuto Category Explanation";
		public const string Tuto_Choose_Director = "Tuto Choose Director";
		public const string Tuto_Company_Map = "Tuto Company Map";
		public const string Tuto_Company_Name = "Tuto Company Name";
		public const string Tuto_Continents_Hub = "Tuto Continents Hub";
		public const string Tuto_Continents_Line = "Tuto Continents Line";
		public const string Tuto_Countries_Hub = "Tuto Countries Hub";
		public const string Tuto_Countries_Line = "Tuto Countries Line";
		public const string Tuto_Delivery = "Tuto Delivery";
		public const string Tuto_First_Star_Reward = "Tuto First Star Reward";
		public const string Tuto_Hub_Selection = "Tuto Hub Selection";
		public const string Tuto_Introduction = "Tuto Introduction";
		public const string Tuto_Line_Explanation = "Tuto Line Explanation";
		public const string Tuto_Line_Selection = "Tuto Line Selection";
		public const string Tuto_Money_Congrats = "Tuto Money Congrats";
		public const string Tuto_Planning = "Tuto Planning";
		public const string Tuto_Planning_Aircraft_Selection = "Tuto Planning Aircraft Selection";
		public const string Tuto_Planning_Hub_Selection = "Tuto Planning Hub Selection";
		public const string Tuto_Planning_Line_Selection = "Tuto Planning Line Selection";
		public const string Tuto_Transition = "Tuto Transition";
		public const string Tuto_Transition_Aircraft = "Tuto Transition Aircraft";
		public const string Tuto_Transition_Hub = "Tuto Transition Hub";
		public const string Tuto_Transition_Line = "Tuto Transition Line";
		public const string Tuto_Transition_Planning = "Tuto Transition Planning";
		public const string Tuto_Tycoon_Explanation = "Tuto Tycoon Explanation";
		public const string Tuto_Tycoon_Explanation_Delivery = "Tuto Tycoon Explanation Delivery";
		public const string Vols_Aircraft = "Vols Aircraft";
		public const string Vols_Ligne = "Vols Ligne";
		/// <summary>
		/// Last constant; Workers_Repartition, Staff_Distribution and
		/// Subsidiary_Details_Worker_Distribution are three separate keys despite their similar
		/// meaning.
		/// </summary>
		public const string Workers_Repartition = "Workers Repartition";
	}
}
