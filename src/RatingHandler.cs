// When the game may ask the player to rate it, written from its callers: the asking is RatingPopupManager's.
public static class RatingHandler
{
	public static bool canDisplayRating;

	public static void DisplayRatingPopup()
	{
		if (canDisplayRating)
		{
			RatingPopupManager.OpenRatingPopup();
		}
	}
}
