/*
 * Serializable free-skin state; its date uses APIJSON.GLOBAL.DateTime, not System.DateTime.
 */
using System;
using APIJSON.GLOBAL;

namespace APIJSON.AIRCRAFTS
{
	[Serializable]
	public class Painter
	{
		public int nbFreeSkin;

		public bool isFreePeriodicSkinAvailable;

		public APIJSON.GLOBAL.DateTime dateNextFreeSkin;
	}
}
