/*
 * BaseMessage subtype carrying a list of offers and a list of Features, each feature being a key,
 * image, label and int value.
 */
using System;
using System.Collections.Generic;
using APIJSON.GLOBAL;

namespace APIJSON.BUSINESS
{
	[Serializable]
	public class Subscription : BaseMessage
	{
		public List<Offers> offers;

		public List<Features> features;
	}

	[Serializable]
	public class Features
	{
		public string key;

		public string image;

		public string label;

		public int value;
	}
}
