/*
 * Serializable message that pairs a sponsorship profile with one Gift. The gift's profile holds a
 * label, tooltip, picture paths and an availability end date, while availability itself is a
 * separate flag on Gift.
 */
using System;
using APIJSON.ACCOUNT.SPONSORSHIP;
using APIJSON.GLOBAL;
using DateTime = APIJSON.GLOBAL.DateTime;

namespace APIJSON.GIFTS
{
    [Serializable]
    public class GiftsRequest : BaseMessage
    {
        public SponsorshipProfile sponsorshipProfile;
        public Gift gift;
    }

    [Serializable]
    public class Gift
    {
        public bool availability;
        public GiftProfile giftProfile;
    }

    [Serializable]
    public class GiftProfile
    {
        public int id;
        public string label;
        public PicturePath picturesPath;
        public string tooltip;
        public DateTime availableUntil;
    }

    [Serializable]
    public class PicturePath
    {
        public string aircraft;
        public string defaultPath;
    }
}
