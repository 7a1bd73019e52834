/*
 * Drives the two dropdown filters of the accounting popup: one picks a history period, the other a
 * forecast period, each shown as a closed button object and an opened list object. The period
 * methods check the LivreComptableUpdater on the same GameObject, highlight the chosen button,
 * close the other list, reload data through RefreshAccounting and relabel the chosen button. Every
 * period method is ignored while the updater reports IsLoading.
 */
using UnityEngine;

public class FiltreLivreComptableHandler : MonoBehaviour
{
	public GameObject closedHistory;
	public GameObject openedHistory;
	public GameObject closedPrevision;
	public GameObject openedPrevision;


	/// <summary>
	/// Swaps the closed history button for its list, then turns off each active descendant carrying
	/// a UISprite except the list root itself; GetComponentsInChildren without arguments only
	/// returns components on active objects.
	/// </summary>
	public void OpenHistory()
	{
		closedHistory.SetActive (false);
		openedHistory.SetActive (true);
		foreach (UISprite tmpSprite in openedHistory.GetComponentsInChildren<UISprite>()) {
			if (tmpSprite.gameObject != openedHistory) {
				tmpSprite.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Collapses the history list without touching the data.
	/// </summary>
	public void CloseHistoryWithoutChange()
	{
		closedHistory.SetActive (true);
		openedHistory.SetActive (false);
	}

	/// <summary>
	/// Skipped while loading; otherwise snaps sprites, collapses the history list, resets the
	/// forecast button text to its default key and asks the updater to reload history for period,
	/// which sets its loading flag.
	/// </summary>
	private void CloseHistoryWithChange(string period)
	{
		if (!GetComponent<LivreComptableUpdater> ().IsLoading()) {
			Snap ();
			closedHistory.SetActive (true);
			openedHistory.SetActive (false);
			closedPrevision.GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Prevision1");
			GetComponent<LivreComptableUpdater> ().RefreshAccounting ("history", period);
		}
	}

	/// <summary>
	/// Same as OpenHistory for the forecast list.
	/// </summary>
	public void OpenPrevision()
	{
		closedPrevision.SetActive (false);
		openedPrevision.SetActive (true);
		foreach (UISprite tmpSprite in openedPrevision.GetComponentsInChildren<UISprite>()) {
			if (tmpSprite.gameObject != openedPrevision) {
				tmpSprite.gameObject.SetActive (false);
			}
		}
	}

	public void ClosePrevisionWithoutChange()
	{
		closedPrevision.SetActive (true);
		openedPrevision.SetActive (false);
	}

	/// <summary>
	/// Forecast counterpart of CloseHistoryWithChange: it resets the history button text and
	/// reloads forecast data.
	/// </summary>
	private void ClosePrevisionWithChange(string period)
	{
		if (!GetComponent<LivreComptableUpdater> ().IsLoading()) {
			Snap ();
			closedPrevision.SetActive (true);
			openedPrevision.SetActive (false);
			closedHistory.GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Prevision1");
			GetComponent<LivreComptableUpdater> ().RefreshAccounting ("forecast", period);
		}
	}

	/// <summary>
	/// Highlights the history button, dims the forecast one and closes the forecast list without
	/// reloading. The outer loading check has already passed, so the same check inside
	/// CloseHistoryWithChange passes too; this button's text is set last.
	/// </summary>
	public void HistoryDay()
	{
		if (!GetComponent<LivreComptableUpdater> ().IsLoading()) {
			Snap ();
			closedPrevision.GetComponent<UISprite> ().spriteName = "BT-selection";
			closedHistory.GetComponent<UISprite> ().spriteName = "BT-selection_ON";
			ClosePrevisionWithoutChange ();
			CloseHistoryWithChange ("daily");
			closedHistory.GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Prevision2");
		}
	}

	/// <summary>
	/// Same steps as HistoryDay with the weekly period and its label key.
	/// </summary>
	public void HistoryWeek()
	{
		if (!GetComponent<LivreComptableUpdater> ().IsLoading()) {
			Snap ();
			closedPrevision.GetComponent<UISprite> ().spriteName = "BT-selection";
			closedHistory.GetComponent<UISprite> ().spriteName = "BT-selection_ON";
			ClosePrevisionWithoutChange ();
			CloseHistoryWithChange ("weekly");
			closedHistory.GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Prevision3");
		}
	}

	public void HistoryMonth()
	{
		if (!GetComponent<LivreComptableUpdater> ().IsLoading()) {
			Snap ();
			closedPrevision.GetComponent<UISprite> ().spriteName = "BT-selection";
			closedHistory.GetComponent<UISprite> ().spriteName = "BT-selection_ON";
			ClosePrevisionWithoutChange ();
			CloseHistoryWithChange ("monthly");
			closedHistory.GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Prevision4");
		}
	}

	/// <summary>
	/// Mirror of HistoryDay for forecasts: the forecast button gets the _ON sprite and the history
	/// list closes without reloading.
	/// </summary>
	public void PrevisionDay()
	{
		if (!GetComponent<LivreComptableUpdater> ().IsLoading()) {
			Snap ();
			closedHistory.GetComponent<UISprite> ().spriteName = "BT-selection";
			closedPrevision.GetComponent<UISprite> ().spriteName = "BT-selection_ON";
			CloseHistoryWithoutChange ();
			ClosePrevisionWithChange ("daily");
			closedPrevision.GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Prevision2");
		}
	}

	public void PrevisionWeek()
	{
		if (!GetComponent<LivreComptableUpdater> ().IsLoading()) {
			Snap ();
			closedHistory.GetComponent<UISprite> ().spriteName = "BT-selection";
			closedPrevision.GetComponent<UISprite> ().spriteName = "BT-selection_ON";
			CloseHistoryWithoutChange ();
			ClosePrevisionWithChange ("weekly");
			closedPrevision.GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Prevision3");
		}
	}

	public void PrevisionMonth()
	{
		if (!GetComponent<LivreComptableUpdater> ().IsLoading()) {
			Snap ();
			closedHistory.GetComponent<UISprite> ().spriteName = "BT-selection";
			closedPrevision.GetComponent<UISprite> ().spriteName = "BT-selection_ON";
			CloseHistoryWithoutChange ();
			ClosePrevisionWithChange ("monthly");
			closedPrevision.GetComponentInChildren<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Popup/PopupLivreComptable/Prevision4");
		}
	}

	/// <summary>
	/// Shows the first child of the clicked object; sender must have at least one child.
	/// </summary>
	public void ActivateBackground(GameObject sender)
	{
		sender.transform.GetChild (0).gameObject.SetActive (true);
	}

	/// <summary>
	/// Calls MakePixelPerfect on the sprites of all four filter objects, resizing each to its
	/// sprite's native size. Sprites on inactive objects are not returned, so this affects
	/// whichever objects are active when it runs, before the callers toggle them.
	/// </summary>
	private void Snap()
	{
		foreach (UISprite tmpSprite in closedHistory.GetComponentsInChildren<UISprite>())
		{
			tmpSprite.MakePixelPerfect();
		}

		foreach (UISprite tmpSprite in openedHistory.GetComponentsInChildren<UISprite>())
		{
			tmpSprite.MakePixelPerfect();
		}

		foreach (UISprite tmpSprite in closedPrevision.GetComponentsInChildren<UISprite>())
		{
			tmpSprite.MakePixelPerfect();
		}

		foreach (UISprite tmpSprite in openedPrevision.GetComponentsInChildren<UISprite>())
		{
			tmpSprite.MakePixelPerfect();
		}
	}
}
