/*
 * Serializable message classes for sponsorship: Sponsorship wraps a profile with a code and a
 * status, the status nests counters and two SponsorGain rewards, and SponsorAvailability wraps one
 * string field p.
 */
using APIJSON.GLOBAL;

namespace APIJSON.ACCOUNT.SPONSORSHIP
{
    [System.Serializable]
    public class Sponsorship : BaseMessage
    {
        public SponsorshipProfile sponsorshipProfile;
    }


	[System.Serializable]
	public class SponsorshipProfile
	{
		public string sponsorshipCode;
		public SponsorshipStatus sponsorshipStatus;
	}

	[System.Serializable]
	public class SponsorshipStatus
	{
		public int numberMaxOfSponsees;
		public int numberOfSponsees;
		public bool isSponsee;
		/// <summary>
		/// This DateTime is not System.DateTime, as the file imports no System namespace.
		/// </summary>
		public DateTime endToBeSponsored;
		public SponsorGain sponsorGain;
		public SponsorGain sponseeGain;
		public News news;
	}

	[System.Serializable]
	public class SponsorGain
	{
		public int id;
		public int dollar;
	}

	[System.Serializable]
	public class SponsorAvailability : BaseMessage
    {
		public string p;
    }
}
