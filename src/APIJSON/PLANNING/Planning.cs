/*
 * Serializable aircraft scheduling data. PlanningTypePage returns aircraft together with
 * pagination, each aircraft with its model and scheduled Planning entries. PlanningAdd carries one
 * AddPlanning and PlanningAddAuto carries several. AddPlanning and Planning have identical fields:
 * take-off time and duration, each also given as a daily value, plus the Line flown, identified by
 * id, name and colour.
 */
using System;
using APIJSON.AIRCRAFTS;
using APIJSON.GLOBAL;

namespace APIJSON.PLANNING
{
    [Serializable]
    public class PlanningTypePage : BaseMessage
    { 
        public Plannings planning;
        public Pagination paging;
    }

    [Serializable]
    public class PlanningAdd : BaseMessage
    {
        public AddPlanning planning;
    }
    
    [Serializable]
    public class PlanningAddAuto : BaseMessage
    {
        public AddPlanning[] planning;
    }

    [Serializable]
    public class AddPlanning
    {
        public int id;
        public double takeOffTime;
        public double dailyTakeOffTime;
        public double duration;
        public double dailyDuration;
        public Line line;
    }
    
    [Serializable]
    public class Plannings
    { 
        public Aircrafts[] aircrafts;
    }

    [Serializable]
    public class Aircrafts
    { 
        public int id;
        public string name;
        public Aircraft model;
        public Planning[] plannings;
    }

    [Serializable]
    public class Planning
    { 
        public int id;
        public double takeOffTime;
        public double dailyTakeOffTime;
        public double duration;
        public double dailyDuration;
        public Line line;
    }

    [Serializable]
    public class Line
    { 
        public int id;
        public string name;
        public string color;
    }

}
