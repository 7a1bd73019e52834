/*
 * Serializable event entry listing the aircraft ids, rental flag, name, seat counts, payload,
 * skin, hub id and model, using this namespace's own small Skin and Model records.
 */
using System;
using APIJSON.EVENT;
using UnityEngine;

namespace APIJSON.EVENT
{
	[Serializable]
	public class ValidatedEventInList
	{
		public int eventId;

		public int[] aircraftIds;

		public bool isRental;

		public string name;

		public ValidatedEventSeats seats;

		public float payload;

		/// <summary>
		/// Despite the plural name, this holds a single Skin object.
		/// </summary>
		public Skin skins;

		public int hubId;

		/// <summary>
		/// This is EVENT.Model, separate from BFA_MODEL.Model.
		/// </summary>
		public Model model;
	}

	[Serializable]
	public class Skin
	{
		public int id;

		public string picturePath;
	}

	[Serializable]
	public class Model
	{
		public int id;

		public string name;

		public string image;
	}

	[Serializable]
	public class ValidatedEventSeats
	{
		public int eco;

		public int business;

		public int first;
	}
}
