/*
 * Shared data classes: an objective with its reward, resource counters, and a picture path pair
 * whose resolution is chosen from device memory.
 */
using System;
using UnityEngine;

namespace APIJSON.GLOBAL
{
    [System.Serializable]
    public class Objective
    {
        public string appName;
        public string stepListId;
        public string label;
        public string rewardType;
        public int rewardAmount;
    }
    
    [System.Serializable]
    public class Resources
    {
        /// <summary>
        /// Counters start at long.MinValue rather than zero, so one never filled differs from a
        /// real zero balance.
        /// </summary>
        public long dollar = long.MinValue;
        public long researchDollars = long.MinValue;
        public long amCoins = long.MinValue;
        public long travelCards = long.MinValue;
    }

    [System.Serializable]
    public class FullPicturePath
    {
        public string medium;
        public string big;

        public FullPicturePath(string picturePath)
        {
            medium = picturePath;
            big = picturePath;
        }

        public string GetDefaultResolution()
        {
            // systemMemorySize is in megabytes: 1024 gives medium, 2048 gives big; built through
            // the constructor, both hold the same path.
            return SystemInfo.systemMemorySize <= 1500 ? medium : big;
        }
    }
}
