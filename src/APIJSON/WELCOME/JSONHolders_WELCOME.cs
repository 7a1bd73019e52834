/*
 * Serializable holders for the welcome flow: the current step, a company name example, and the
 * step 2 and step 9 payloads. Each result derives from BaseMessage and nests its data under a list
 * key. Welcome is a helper pairing a step with a status.
 */
using System;
using UnityEngine;
// using API_AM_GLOBAL;

namespace APIJSON.WELCOME
{
	#region Helper Classes
	[Serializable]
	public class Welcome
	{
		public int step;
		public int status;
	}
	#endregion

	#region Messages

	#region Get Welcome
	[Serializable]
	public class WelcomeList : APIJSON.GLOBAL.BaseMessage
	{
		/// <summary>
		/// Despite the key name list, this holds one Step object, not an array.
		/// </summary>
		public Step list;
	}
	[Serializable]
	public class Step
	{
		public int step;
	}
	#endregion

	#region Company
	[Serializable]
	public class Company : APIJSON.GLOBAL.BaseMessage
	{
        public string nameExample;
    }
    #endregion

    #region Step2
    [Serializable]
	public class Step2 : APIJSON.GLOBAL.BaseMessage
	{
        public Step2List list;
    }
    [Serializable]
    public class Step2List
	{
		public string pseudo;
		public string companyName;
		public string secretaryAvatar;
		/// <summary>
		/// A long, unlike the int amount in Step9List.
		/// </summary>
		public long startingMoneyAmount;
	}
	#endregion

	#region Step9
	[Serializable]
	public class Step9 : APIJSON.GLOBAL.BaseMessage
	{
        public Step9List list;
    }
    [Serializable]
    public class Step9List
	{
		public int amCoinsAmount;
	}
	#endregion
	#endregion
}
