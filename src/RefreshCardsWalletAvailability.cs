/*
 * Shows or hides the cards wallet object each time the player airline updates, following the card
 * holder status flag in the loading data rather than the airline passed in.
 */
using UnityEngine;

public class RefreshCardsWalletAvailability : MonoBehaviour {
    public GameObject CardsWalletGameObject;

    private void Awake() {
        AirlineInfo.OnPlayerAirlineUpdated += new AirlineInfo.OnPlayerAirlineUpdatedHandler(SetCardsWalletAvailability);
    }

    private void OnDestroy() {
        AirlineInfo.OnPlayerAirlineUpdated -= new AirlineInfo.OnPlayerAirlineUpdatedHandler(SetCardsWalletAvailability);
    }

    private void SetCardsWalletAvailability(APIJSON.AIRLINE.Airline airline) {
        CardsWalletGameObject.SetActive(LoadingHandler.Instance.loading1.cardHolderStatus.enabled);
    }
}
