/*
 * Serializable aircraft model data with a nested Manufacturer; the only logic is category, which
 * maps takeoffDistance onto a 1 to 10 scale.
 */
using System;

namespace APIJSON.BFA_MODEL
{
	[Serializable]
	public class Model
	{
		public int id;

		public int defaultSkinId;

		public string name;

		public int range;

		public int speed;

		public float consumption;

		public int altitudeMax;

		public int seatsNbr;

		public int payload;

		public int price;

		public string educationalText;

		public int takeoffDistance;

		public float durabilityLoseRate;

		public float reparationCostRate;

		public bool isEnabled;

		public int researchCode;

		public int allianceResearchCode;

		public bool isClassic;

		public string description;

		public int amcoinsPrice;

		public int amcoinsPriceForOne;

		public Manufacturer manufacturer;

		public int maxDurationRental;

		/// <summary>
		/// Steps up one level per 250 above 1250, checking from the top down: 1250 or less gives 1,
		/// 1251 gives 2, 2600 gives 7, over 3250 gives 10. Boundaries are exclusive, so exactly
		/// 3000 gives 8.
		/// </summary>
		public int category
		{
			get
			{
				if (takeoffDistance > 3250)
				{
					return 10;
				}
				if (takeoffDistance > 3000)
				{
					return 9;
				}
				if (takeoffDistance > 2750)
				{
					return 8;
				}
				if (takeoffDistance > 2500)
				{
					return 7;
				}
				if (takeoffDistance > 2250)
				{
					return 6;
				}
				if (takeoffDistance > 2000)
				{
					return 5;
				}
				if (takeoffDistance > 1750)
				{
					return 4;
				}
				if (takeoffDistance > 1500)
				{
					return 3;
				}
				if (takeoffDistance > 1250)
				{
					return 2;
				}
				return 1;
			}
		}
	}

	[Serializable]
	public class Manufacturer
	{
		public int id;

		public string name;

		public string slug;

		public string picture;

		public string educationalText;
	}
}
