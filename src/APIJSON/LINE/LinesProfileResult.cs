/*
 * Serializable line data. LinesProfileResult holds many LineProfile entries, LineProfileResult
 * holds one, and SimulationResult wraps a Simulation of per-class prices, passengers, carried
 * passengers and demand. Each LineProfile gathers purchase and selling figures, per-class values
 * through Classes, a lock date, an audit with its cost and profile, and a simulation cost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using APIJSON.AUDIT;
using APIJSON.GLOBAL;
using DateTime = APIJSON.GLOBAL.DateTime;

namespace APIJSON.LINE
{
    [Serializable]
    public class LinesProfileResult : BaseMessage
    {
        public LineProfile[] lines;

        /// <summary>
        /// Appends the given lines after the existing ones by copying through a List and rebuilding
        /// the array. Duplicates are kept. this.lines must already be non-null, or ToList throws.
        /// </summary>
        public void AddLines(LineProfile[] lines)
        {
            List<LineProfile> currentLines = this.lines.ToList();
            currentLines.AddRange(lines);
            this.lines = currentLines.ToArray();
        }
    }

    [Serializable]
    public class LineProfileResult : BaseMessage
    {
        public LineProfile line;
    }

    [Serializable]
    public class LineProfile
    {
        public int id;
        public string name;
        public string flagPath;
        public int distance;
        public int purchasePrice;
        public DateTime purchaseDate;
        public int category;
        public int ca;
        public int benefits;
        public int performance;
        public Classes price;
        public Classes demand;
        public Classes remainingDemand;
        public LineAudit audit;
        public DateTime lockedUntil;
        public LineSimulation simulation;
        public int sellingPrice;
    }

    [Serializable]
    public class LineSimulation
    {
        public int cost;
    }
    
    [Serializable]
    public class LineAudit
    {
        public int cost;
        public AuditWithInt profile;
    }

    [Serializable]
    public class SimulationResult : BaseMessage
    { 
        public Simulation simulation;
    }

    [Serializable]
    public class Simulation
    { 
        public Classes price;
        public Classes pax;
        public Classes paxCarried;
        public Classes demand;
        public Classes remainingDemand;
    }
}
