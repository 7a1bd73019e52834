/*
 * Aircraft profile read through properties over private serialized fields. The model, hub and skin
 * properties look up their ids through LoadingHandler and cache the result in a WeakReference.
 * They reuse it while the target is alive and repeat the lookup once it is collected. The rental
 * end date is kept as a short date string.
 */
using System;
using APIJSON.BFA_MODEL;
using APIJSON.GLOBAL;
using UnityEngine;
using DateTime = System.DateTime;

namespace APIJSON.BFA_AIRCRAFT
{
	[Serializable]
	public class SimpleAircraftProfile
	{
		public int id;

		[SerializeField]
		private int as_id;

		[SerializeField]
		private string n;

		[SerializeField]
		private float w;

		[SerializeField]
		private int se;

		[SerializeField]
		private int sb;

		[SerializeField]
		private int sf;

		[SerializeField]
		private int sp;

		[SerializeField]
		private long bs;

		/// <summary>
		/// Empty or null means not a rental; see isRental.
		/// </summary>
		[SerializeField]
		private string red;

		[SerializeField]
		private bool rip;

		[SerializeField]
		private int up;

		[SerializeField]
		private int h_id;

		[SerializeField]
		private int al_id;

		private WeakReference _model;

		private WeakReference _hub;

		private WeakReference _skin;

		public int skinId => as_id;

		public string name => n;

		public float wear => w;

		public int ecoSeats => se;

		public int busSeats => sb;

		public int firstSeats => sf;

		public int payload => sp;

		public long benefits => bs;

		public DateTime rentEndDate
		{
			get
			{
				return AMTools.GetDateTime(red);
			}
			set
			{
				red = value.ToString("d", AMTools.Cult);
			}
		}

		public bool isRental => !string.IsNullOrEmpty(red);

		public bool infiniteRent => rip;

		public int utilization => up;

		public int hubId => h_id;

		public int modelId => al_id;

		public APIJSON.BFA_MODEL.Model model
		{
			get
			{
				// A null target means not loaded yet or already collected, so the lookup runs
				// again.
				if (_model?.Target != null)
				{
					return _model.Target as APIJSON.BFA_MODEL.Model;
				}
				_model = LoadingHandler.Models.GetModelWithId(modelId);
				return _model.Target as APIJSON.BFA_MODEL.Model;
			}
		}

		public BFA_HUBS.Hub hub
		{
			get
			{
				if (_hub?.Target != null)
				{
					return _hub.Target as BFA_HUBS.Hub;
				}
				_hub = LoadingHandler.Hubs.GetHubWithId(hubId);
				return _hub.Target as BFA_HUBS.Hub;
			}
		}

		public BFA_SKINS.Skin skin
		{
			get
			{
				if (_skin?.Target != null)
				{
					return _skin.Target as BFA_SKINS.Skin;
				}
				_skin = LoadingHandler.Skins.GetSkinWithID(skinId);
				return _skin.Target as BFA_SKINS.Skin;
			}
		}

		public bool IsFullCargo()
		{
			// True only when the model has payload, this aircraft has payload and all three seat
			// counts are zero; e.g. seats 0/0/0 with payload 20 gives true, while any seat gives
			// false.
			return model.payload > 0 && ecoSeats == 0 && busSeats == 0 && firstSeats == 0 && payload > 0;
		}

		public SimpleAircraftProfile()
		{
		}

		public SimpleAircraftProfile(int aircraftId, string name, int eco, int bus, int first, double payLoad, WeakReference hub, int modelId)
		{
			id = aircraftId;
			n = name;
			se = eco;
			sb = bus;
			sf = first;
			// Truncates toward zero, e.g. 12.9 becomes 12.
			sp = (int)payLoad;
			// The passed reference becomes the hub cache directly.
			_hub = hub;
			al_id = modelId;
		}
	}
}
