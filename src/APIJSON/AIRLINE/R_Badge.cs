/*
 * Serializable badge record: numeric id plus title, description and picture strings.
 */
using System;

namespace APIJSON.AIRLINE
{
	[Serializable]
	public class Badge
	{
		public int id;

		public string title;

		public string description;

		public string picture;
	}
}
