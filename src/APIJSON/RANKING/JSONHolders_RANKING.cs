using System;
using UnityEngine;
// using API_AM_GLOBAL;

namespace APIJSON.RANKING
{
	#region SubHolders
	[Serializable]
	public class Badge
	{    
		public int id;
		public string titre; //without accent to be compliant with c# naming
		public string picture;
	}
	#endregion
}
