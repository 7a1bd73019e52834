/*
 * Serializable messages for the ticket game. PlayResults wraps wheel values, a Gain and a ticket
 * count; Exchange wraps tickets and AmCoins remaining; ValidateAds wraps a ticket count and a play
 * flag. RulesResult wraps costs, winnings, exchange options and VIP fields.
 */
using APIJSON.GLOBAL;

namespace APIJSON.COCKPITASOUS
{
	[System.Serializable]
	public class PlayResults : BaseMessage
	{
		public Results result;
	}

	[System.Serializable]
	public class Exchange : BaseMessage
	{
		public ExchangeResult exchangeResult;
	}

	[System.Serializable]
	public class ValidateAds : BaseMessage
	{
		public Data data;
	}

	[System.Serializable]
	public class RulesResult : BaseMessage
	{
		public Rules rules;
	}

	[System.Serializable]
	public class Results
	{
		public int nbOfTickets;
		public int[] wheels;
		public Gain gain;
		/// <summary>
		/// isAllowToPlay and nbOfTickets also appear in Data and Rules, so each reply carries its
		/// own copy of the play state.
		/// </summary>
		public bool isAllowToPlay;
	}

	[System.Serializable]
	public class Gain
	{
		public bool isJackpot;
		public string gainLabel;
		public string gainType;
		public double gainAmount;
	}

	[System.Serializable]
	public class ExchangeResult
	{
		public int nbOfTickets;
		public int AmCoinsRemaining;
	}

	/// <summary>
	/// This Data is COCKPITASOUS.Data, separate from APIJSON.AIRCRAFTS.Data.
	/// </summary>
	[System.Serializable]
	public class Data
	{
		public int nbOfTickets;
		public bool isAllowToPlay;
	}

	[System.Serializable]
	public class Rules
	{
		public bool isAllowToPlay;
		public int nbOfTickets;
		public int nbTicketsToWinWithVideo;
		public int nbTicketsToWinWithAmCoins;
		public int nbAmCoinsToUseToWinTickets;
		public int costToPlay;
		public Winnings[] winnings;
		public ExceptionalEvent exceptionalEvent;
		public int[] lots;
		public int maxGameByDay;
		public AmCoinExchangesOptions[] amCoinExchangeOptions;
		public int nbRemainingGames;
		public bool isVip;
		public int vipBonus;
	}

	[System.Serializable]
	public class Winnings
	{
		public int[] lots;
		public string label;
		public Gains[] gains;
	}

	[System.Serializable]
	public class ExceptionalEvent
	{
		public string label;
		public DateTime startDate;
		public DateTime endDate;
	}

	/// <summary>
	/// Holds a type with a normal amount and a separate VIP amount.
	/// </summary>
	[System.Serializable]
	public class Label
	{
		public string type;
		public int amount;
		public int amountVip;
	}

}
