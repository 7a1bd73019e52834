/*
 * Plain serializable holders for user data: speed-game end time and season, a maintenance mark
 * range inside rules, and a server value whose latest constructed object is kept statically.
 */
using System;
using UnityEngine;
// using API_AM_GLOBAL;

namespace APIJSON.USER
{
	[Serializable]
	public class Speed
	{
		public long dateEndSpeedGame;
		public int saison = -1;
	}
	
	[Serializable]
	public class MaintenanceAuthenticationResult
	{
		public int server;
		public static MaintenanceAuthenticationResult Instance;        
        public MaintenanceAuthenticationResult()
        {
            // Every constructor call overwrites Instance, so it holds the most recently created
            // object.
            Instance = this;
        }
	}
	
	[Serializable]
	public class Rules
	{
		public Maintenance maintenance;
		public GLOBAL.DateTime dateEndSpeedGame;
	}
	
	[Serializable]
	public class Maintenance
	{
		public int minMark;
		public int maxMark;
	}


}
