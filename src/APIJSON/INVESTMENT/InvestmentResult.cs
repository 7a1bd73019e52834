/*
 * Serializable investment result holding the current step number, a reset flag and the scenario
 * steps to play. PercentageRange is a separate min, max and step triple.
 */
using System;

namespace APIJSON.INVESTMENT
{
    [Serializable]
    public class InvestmentResult
    {
        public Investment investment;
        public ScenarioStep[] investmentScenarioStep;
    }

    [Serializable]
    public class Investment
    {
        public int step;
        public bool isReset;
    }

    [Serializable]
    public class PercentageRange
    {
        public int min;
        public int max;
        public int step;
    }
}
