/*
 * Serializable holders for the tycoon season ranking. A result carries the player's own ranking
 * info, the ranked player list, badges and seasons. Rewards nest in Gains, which appears both on
 * the player's info and on each listed airline. Badge here uses title, unlike the other Badge that
 * uses titre.
 */
using System;
using UnityEngine;
// using API_AM_GLOBAL;
using APIJSON.GLOBAL;

namespace APIJSON.RANKINGTYCOONSEASON
{
    [Serializable]
	public class RankingResult : APIJSON.GLOBAL.BaseMessage
	{
        public RankingInfo ranking;
        public RankedPlayer[] list;
        public Badge[] badges;
        public Season[] seasons;
    }

    [Serializable]
    public class Season
    {
        public int id;
        public GLOBAL.DateTime endDate;
    }


    [Serializable]
    public class Badge
    {
        public int id;
        public string title;
        public string picture;
    }

    [Serializable]
    public class RankingInfo
    {
        public string name;
        public int stars;
        public int rank;
        public Gains gains;
        public int valorization;
        /// <summary>
        /// These are int here, while RankedPlayer holds the same figures as long.
        /// </summary>
        public int structuralprofit;
    }
    [Serializable]
    public class Gains
    {
        /// <summary>
        /// A badge id paired with the rewards for this ranking.
        /// </summary>
        public int badgeId;
        public Rewards rewards;
    }
    [Serializable]
    public class Rewards
    {
        public int dollars;
        public int TC;
        public int AmCoins;
        public int amplusDays;
    }
    [Serializable]
    public class RankedPlayer
    {
        public int rank;
        public Airline airline;
        public long valorization;
        public long structuralprofit;
        public int stars;
    }
    [Serializable]
    public class Airline
    {
        public int id;
        public string name;
        /// <summary>
        /// These flags arrive as strings, not bools, so callers compare text.
        /// </summary>
        public string isBannedName;
        public string isFromSameAlliance;
        public Gains gains;
    }
}
