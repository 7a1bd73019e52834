/*
 * RankingResult pairs one RankingInfo with an array of RankedPlayer rows, each pointing at an
 * Airline.
 */
using System;
using APIJSON.GLOBAL;

namespace APIJSON.RANKING
{
    [Serializable]
    public class RankingResult: BaseMessage
    {
        public RankingInfo ranking;
        public RankedPlayer[] list;
    }
    
    [Serializable]
    public class RankingInfo
    { 
        public string name;
        public int stars;
        public int rank;
        /// <summary>
        /// These are long, so profit values beyond the int range fit.
        /// </summary>
        public long structuralProfit;
        public long previousStructuralProfit;
    }

    [Serializable]
    public class RankedPlayer
    {
        public int rank;
        public Airline airline;
        public long valorization;
        public long structuralProfit;
        public int stars;
    }

    [Serializable]
    public class Airline
    { 
        public int id;
        public string name;
        /// <summary>
        /// Both are strings, not bools, so they carry text as received.
        /// </summary>
        public string isBannedName;
        public string isFromSameAlliance;
    }
}
