using System;

namespace AircraftConfigurationConstants
{
    // Seat configuration rules: a seat class takes room in the cabin (seat units) and weight in the payload (tonnes).
    public static class Utils
    {
        private const double EcoSeatUnits = 1.0;
        private const double BusinessSeatUnits = 1.8;
        private const double FirstSeatUnits = 4.2;

        private const double EcoWeight = 0.1;
        private const double BusinessWeight = 0.125;
        private const double FirstWeight = 0.15;
        private const double CargoWeight = 1.0;

        // Percent (0..100) of the payload used by the passengers and the cargo.
        public static double GetPercentFillLoad(int eco, int business, int first, int cargo, double maxLoad)
        {
            if (maxLoad <= 0)
                return 0;
            double load = eco * EcoWeight + business * BusinessWeight + first * FirstWeight + cargo * CargoWeight;
            return 100.0 * load / maxLoad;
        }

        // Percent (0..100) of the cabin used by the seats.
        private static double GetPercentFillSeats(int eco, int business, int first, int maxSeat)
        {
            if (maxSeat <= 0)
                return 0;
            double units = eco * EcoSeatUnits + business * BusinessSeatUnits + first * FirstSeatUnits;
            return 100.0 * units / maxSeat;
        }

        // The fuller of cabin and payload; fromLoad tells that the payload is the limit.
        public static double GetBestFillPercent(int eco, int business, int first, int cargo, int maxSeat, double maxLoad, bool hasCargo, out bool fromLoad)
        {
            double seats = GetPercentFillSeats(eco, business, first, maxSeat);
            double load = GetPercentFillLoad(eco, business, first, hasCargo ? cargo : 0, maxLoad);
            fromLoad = load > seats;
            return Math.Max(seats, load);
        }

        // Percent (0..100) still free.
        public static double GetEmptiness(int eco, int business, int first, int cargo, int maxSeat, double maxLoad, bool hasCargo)
        {
            return Math.Max(0.0, 100.0 - GetBestFillPercent(eco, business, first, cargo, maxSeat, maxLoad, hasCargo, out bool _));
        }

        // The aircraft is of a bigger category than its hub's airport: ask before going on.
        public static void OpenHubIncompatibleWarningPopup(EventDelegate.Callback onConfirm)
        {
            ConfirmationPopup popup = HomePopupManager.ConfirmationPopup();
            popup.UpdatePopupLabelsWithKeys("Popup/AircraftConfiguration/HubIncompatibleTitle", "Popup/AircraftConfiguration/HubIncompatibleContent");
            popup.Action1Button.onClick.Clear();
            popup.SetAction1(() =>
            {
                popup.Close();
                onConfirm();
            });
            popup.Action2Button.onClick.Clear();
            popup.SetAction2(popup.Close);
            popup.Open();
        }
    }
}
