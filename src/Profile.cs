/*
 * Side overlay with four category tabs. Each Open method highlights its tab button and shows the
 * category at index 0 to 3, then opens the overlay panel. The first instance becomes the static
 * Instance and listens for player airline updates to show or hide the tycoon ranking tab.
 */
using System;
using APIJSON.AIRLINE;
using Helper;
using I2.Loc;
using UnityEngine;

public class Profile : SideOverlayWithCat
{
    [SerializeField] private ButtonSelector _profileButton;
    [SerializeField] private ButtonSelector _rankingButton;
    [SerializeField] private ButtonSelector _rankingTycoonButton;
    [SerializeField] private ButtonSelector _competitorButton;
    private System.Collections.Generic.List<ButtonSelector> _buttons;

    public static Profile Instance;
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // List order matches the indexes the Open methods pass to DisplayCat.
            _buttons = new System.Collections.Generic.List<ButtonSelector>(4) { _profileButton, _rankingButton, _rankingTycoonButton, _competitorButton };
            AirlineInfo.OnPlayerAirlineUpdated += OnPlayerAirlineUpdated;
        }
    }

    private void OnDestroy()
    {
        AirlineInfo.OnPlayerAirlineUpdated -= OnPlayerAirlineUpdated;
    }

    private void OnPlayerAirlineUpdated(Airline airline)
    {
        // The tycoon ranking tab is shown only in speed mode; its state is rechecked on every
        // player airline update.
        _rankingTycoonButton.gameObject.SetActive(API_AM_Info.IsSpeed);
    }
    private void SelectAndDisplayCat(ButtonSelector button, int index)
    {
        foreach (var b in _buttons)
        {
            // Inactive buttons are skipped, so a hidden tycoon tab keeps whatever state it had.
            if(b.gameObject.activeInHierarchy)
                b.ChangeButtonState(b.Equals(button));
        }
        DisplayCat(index);
    }

    public void OpenMyProfile()
    {
        SelectAndDisplayCat(_profileButton, 0);
        overlayPanel.Open(true);
    }

    public void OpenRanking()
    {
        SelectAndDisplayCat(_rankingButton, 1);
        overlayPanel.Open(true);
    }

    public void OpenRankingTycoon()
    {
        SelectAndDisplayCat(_rankingTycoonButton, 2);
        overlayPanel.Open(true);
    }

    public void OpenCompetitor()
    {
        SelectAndDisplayCat(_competitorButton, 3);
        overlayPanel.Open(true);
    }
}
