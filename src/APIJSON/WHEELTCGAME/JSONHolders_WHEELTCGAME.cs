/*
 * Serializable holders for the wheel game: the rules result, and the play result with its score
 * index, gain and multiplier. Rules also picks which multiplier slot the current bonus falls into.
 */
using System;
using UnityEngine;
// using API_AM_GLOBAL;
using APIJSON.GLOBAL;

namespace APIJSON.WHEELTCGAME
{
    [Serializable]
    public class RulesResult : BaseMessage
	{
        public Rules rules;
    }

    [Serializable]
    public class Rules
    {
        public bool isAllowToPlay;
        public int nbOfTravelCards;
        /// <summary>
        /// Kept as int and float arrays; nothing here ties winnings to multiplierList by length.
        /// </summary>
        public int[] winnings;
        public bool hasPlatinium;
        public float multiplierBonus;
        public float[] multiplierList;
        public Code[] codeList;

        /// <summary>
        /// Returns the first index whose multiplier is at least multiplierBonus; for example a list
        /// of 1, 1.5 and 2 with a bonus of 1.2 gives 1, and a bonus of 3 matches none and gives 0.
        /// </summary>
        public int GetCurrentMultiplierIndex()
        {
            for(int id = 0; id < multiplierList.Length; id++)
            {
                float multiplier = multiplierList[id];
                if(multiplier >= multiplierBonus)
                    return id;
            }

            // Case: never found -> send default 0 index
            return 0;
        }
    }

    [Serializable]
    public class Code
    {
        public bool isAlreadyUsed;
        public string label;
    }

    public class PlayResult : BaseMessage
    {
        public Result result;
    }

    [Serializable]
    public class Result
    {
        public int nbOfTravelCards;
        public bool isAllowToPlay;
        /// <summary>
        /// An int index, returned alongside the gain and the updated travel card count.
        /// </summary>
        public int indexScore;
        public float multiplierBonus;
        public int gain;
    }
}
