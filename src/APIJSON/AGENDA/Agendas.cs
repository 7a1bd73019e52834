/*
 * Serializable data classes for agendas and their achievements. Agendas holds five AgendaBase
 * slots read through an indexer, and each AgendaBase wraps one Agenda whose achievements carry
 * progress, rewards and steps. An Achievement can also be built from a GLOBAL Objective to show a
 * reward that was just earned.
 */
using APIJSON.GLOBAL;

namespace APIJSON.AGENDA
{

    public class Agendas
    {
        public AgendaBase[] agendasList;
        public Agendas ()
        {
            // All five slots start null until something assigns them.
            agendasList = new AgendaBase[5];
        }
        /// <summary>
        /// There is no bounds or null check: a row outside 0 to 4 throws IndexOutOfRangeException,
        /// and an unfilled slot returns null.
        /// </summary>
        public AgendaBase this[int row]
        {
            get
            {
                return agendasList[row];
            }
        }
    }

    [System.Serializable]
    public class AgendaBase : BaseMessage
    {
        public Agenda agenda;

        public AgendaBase ()
        {
            UnityEngine.Debug.Log("Agenda Created");
        }
    }

    [System.Serializable]
    public class Agenda
    {
        public int agendaId;
        public string title;
        public string subTitle;
        public bool isTuto;
        public Achievement[] achievementList;
    }

    [System.Serializable]
    public class Achievement
    {
        public string objectiveName;
        public bool isCompleted;
        public float progress;
        public long currentValue;
        public long successValue;
        public int currentStep;
        public int maxSteps;
        public string description;
        public string libele;
        public string rewardType;
        public int rewardAmount;
        public int displayOrder;
        public string appName;
        public Step[] stepList;

        public Achievement()
        {
            UnityEngine.Debug.Log("Achievement Created");
        }

        // A just-completed objective (from BaseMessage.objective) shown in the reward popup
        public Achievement(APIJSON.GLOBAL.Objective objective)
        {
            appName = objective.appName;
            objectiveName = objective.label;
            rewardType = objective.rewardType;
            rewardAmount = objective.rewardAmount;
        }
    }

    [System.Serializable]
    public class AchievementDone : BaseMessage
    {
        /// <summary>
        /// This resolves to APIJSON.AGENDA.Objective, not the GLOBAL type the Achievement
        /// constructor takes, so it has no appName.
        /// </summary>
        public Objective[] objective;
    }

    [System.Serializable]
    public class Objective
    {
        public string label;
        public string rewardType;
        public int rewardAmount;
    }
}
