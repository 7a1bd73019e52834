/*
 * Data classes for the IATA staff screens. DashboardResult nests an IATADashboard that gathers
 * staff totals, per-domain course trees (domain, then IATALevel, then IATACourses, each with
 * IATACarac arrays), config and a salary grid. The hire, train, retrain and retire results each
 * wrap a resumeOfAction summary, and the last three share IATACourseResult to name the course
 * acted on. Worker repartition comes either as one result with hubs, lines and aircrafts or as
 * three single-list results using the same element type.
 */
using System;

namespace APIJSON.IATA
{
    #region DashboardResult

    [Serializable]
    public class DashboardResult : GLOBAL.BaseMessage
    {
        public IATADashboard iataDashboard;
    }

    [Serializable]
    public class IATADashboard
    {
        public IATAStaff iataStaff;
        public IATAStaffCoursesTree[] iataStaffCoursesTree;
        public IATACarac[] iataTotalCaracs;
        public IATAConfig iataConfig;
        public SalaryGrid[] salaryGrid;
        /// <summary>
        /// A single IATALevel, not an array like levels in the course tree, so it holds one level
        /// with its courses.
        /// </summary>
        public IATALevel iataStaffRecruitsCourse;
    }

    [Serializable]
    public class IATAStaff
    {
        /// <summary>
        /// Totals are typed long, so they hold counts beyond int.MaxValue.
        /// </summary>
        public long iataTotalPositions;
        public long iataTotalWorkers;
        public long iataTotalAgencyWorkers;
        public long iataTotalIdleWorkers;
        public float salaryAgencyWorkers;
        public long totalSalaryAgencyWorkers;
        public long totalSalaryPerDay;
    }

    [Serializable]
    public class IATAStaffCoursesTree
    {
        public int id;
        public string label;
        public string description;
        public string picture;
        public string pictureMini;
        public int displayOrder;
        public long workersOfThisDomain;
        public long managersExcess;
        public long managerCountBeforeExcess;
        /// <summary>
        /// Each domain holds its levels and each level its courses; caracs appear per course, per
        /// domain and as dashboard totals.
        /// </summary>
        public IATALevel[] levels;
        public IATACarac[] totalCaracArrayForThisDomain;
    }

    [Serializable]
    public class IATAConfig
    {
        public int workersThreshold;
        public int oneManagerManage;
        public float managerReduceSalary;
        public string retirePicture;
    }

    [Serializable]
    public class SalaryGrid
    {
        public string label;
        public int salaryPerPerson;
        public int totalSalaryPerLevel;
        public long currentWorkers;
        /// <summary>
        /// simplifiedBonus is a plain string array, unlike the IATACarac arrays used elsewhere.
        /// </summary>
        public string[] simplifiedBonus;
    }

    [Serializable]
    public class IATALevel
    {
        public int id;
        public string label;
        public int displayOrder;
        public bool hasTraining;
        public int retrainAmCoinsAmount;
        public int trainingIncomingEventId;
        public long workersOfThisLevel;
        public IATACourses[] courses;
    }

    [Serializable]
    public class IATACourses
    {
        public int id;
        public string label;
        public float trainingCost;
        public long trainingDuration;
        public float salary;
        public IATACarac[] caracArray;
        public string linkToIata;
        public int displayOrder;
        public long workers;
        public long recruitsInTraining;
        public string picture;
    }

    [Serializable]
    public class IATACarac
    {
        public string name;
        public float value;
        public int points;
        public string label;
        public int max;
        public string image;
        public bool isMax;
    }

    #endregion DashboardResult

    #region HireResult

    [Serializable]
    public class HireResult : GLOBAL.BaseMessage
    {
        public ResumeOfActionHire resumeOfAction;
    }

    [Serializable]
    public class ResumeOfActionHire
    {
        /// <summary>
        /// Each entry pairs a domainId with a worker count; the two totals sit beside the array.
        /// </summary>
        public HiredWorkerList[] hiredWorkerList;
        public long totalWorkersToHire;
        public long totalPrice;
    }

    [Serializable]
    public class HiredWorkerList
    {
        public int domainId;
        public long workers;
    }

    #endregion HireResult

    #region TrainResult

    [Serializable]
    public class TrainResult : GLOBAL.BaseMessage
    {
        public ResumeOfActionTrain resumeOfAction;
    }

    [Serializable]
    public class ResumeOfActionTrain
    {
        /// <summary>
        /// Each entry pairs a courseDO value with a worker count; the retrain summary reuses this
        /// type for staffRetrained.
        /// </summary>
        public WorkerToBeTrained[] workerToBeTrained;
        public long staffToBeTrained;
        public long totalPrice;
        public IATACourseResult course;
    }

    [Serializable]
    public class WorkerToBeTrained
    {
        public int courseDO;
        public long workers;
    }

    #endregion TrainResult

    #region RetrainResult

    [Serializable]
    public class RetrainResult : GLOBAL.BaseMessage
    {
        public ResumeOfActionRetrain resumeOfAction;
    }

    [Serializable]
    public class ResumeOfActionRetrain
    {
        public WorkerToBeTrained[] staffRetrained;
        /// <summary>
        /// Retrain is priced in amCoinsAmount rather than the totalPrice that the hire and train
        /// summaries carry.
        /// </summary>
        public int amCoinsAmount;
        public long staffToBeTrained;
        public IATACourseResult course;
    }

    #endregion RetrainResult

    #region RetireResult

    [Serializable]
    public class RetireResult : GLOBAL.BaseMessage
    {
        public ResumeOfActionRetire resumeOfAction;
    }

    [Serializable]
    public class ResumeOfActionRetire
    {
        /// <summary>
        /// Retire reports only a count and the course, with no price.
        /// </summary>
        public long staffRetired;
        public IATACourseResult course;
    }

    #endregion RetireResult

    #region IATAIdleWorker

    /// <summary>
    /// Unlike the result types in this file, IATAIdleWorker does not derive from BaseMessage.
    /// </summary>
    [Serializable]
    public class IATAIdleWorker
    {
        public long idleWorkers;
        public RetireInformations retireInformations;
    }

    [Serializable]
    public class RetireInformations
    {
        /// <summary>
        /// Workers are listed by key and label with counts, beside sparedSalary and lostCaracs as
        /// IATACarac entries.
        /// </summary>
        public Workers[] workers;
        public long sparedSalary;
        public IATACarac[] lostCaracs;
    }

    [Serializable]
    public class Workers
    {
        public string key;
        public string label;
        public long count;
    }

    #endregion IATAIdleWorker

    #region WorkersRepartitionResult

    [Serializable]
    public class WorkersRepartitionResult : GLOBAL.BaseMessage
    {
        public IATAWorkersRepartitionElement[] hubs;
        public IATAWorkersRepartitionElement[] lines;
        public IATAWorkersRepartitionElement[] aircrafts;
    }

    /// <summary>
    /// These three types each carry one of the lists that WorkersRepartitionResult carries
    /// together, under the same field names.
    /// </summary>
    [Serializable]
    public class WorkersRepartitionHubResult : GLOBAL.BaseMessage
    {
        public IATAWorkersRepartitionElement[] hubs;
    }

    [Serializable]
    public class WorkersRepartitionLineResult : GLOBAL.BaseMessage
    {
        public IATAWorkersRepartitionElement[] lines;
    }

    [Serializable]
    public class WorkersRepartitionAircraftResult : GLOBAL.BaseMessage
    {
        public IATAWorkersRepartitionElement[] aircrafts;
    }

    /// <summary>
    /// One shape is shared by the hubs, lines and aircrafts arrays, so each element carries hub,
    /// line and aircraft fields alike.
    /// </summary>
    [Serializable]
    public class IATAWorkersRepartitionElement
    {
        public int id;
        public string name;
        public int nbLines;
        public int nbAircraft;
        public string airportName;
        public string aircraftTypeName;
        public string currentLineName;
        public long retailPrice;
        public long workers;
    }

    #endregion WorkersRepartitionResult

    #region IATACourseResult

    /// <summary>
    /// domain and level are strings here, not the int ids that IATAStaffCoursesTree and IATALevel
    /// use.
    /// </summary>
    [Serializable]
    public class IATACourseResult
    {
        public int id;
        public string domain;
        public string level;
    }

    #endregion IATACourseResult
}
