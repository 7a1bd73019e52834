/*
 * Serializable holders for the skins shop: the skins on sale with painter info, the result of
 * submitting a skin to the market, the player's aircraft with their skins, skin removal, and the
 * purchase history with its reward gate. Every result derives from BaseMessage. Pictures use the
 * shared FullPicturePath type.
 */
using System;
using System.Linq;
using UnityEngine;
// using API_AM_GLOBAL;
using APIJSON.GLOBAL;

namespace APIJSON.SKINSSHOP
{
	#region SKINS
	[Serializable]
	public class SkinsResult : BaseMessage
	{
        public Skin[] skins;
        public Painter painter;
	}

    [Serializable]
    public class Skin
    {
        public int id;
        public int aircraftListId;
        public string name; //: "Cool Skin",
        public int price; //": 523,
        /// <summary>
        /// Uses FullPicturePath rather than a plain string, as the other skin pictures here do.
        /// </summary>
        public FullPicturePath picture;
        public bool isPromo;
        public bool isLimited;
        public int countPromo;
        public bool isZoomed;
        /// <summary>
        /// The promotional price and its start and end dates are separate fields from price and
        /// isPromo, and each is filled on its own.
        /// </summary>
        public int promotionalPrice; //": 52,
        public GLOBAL.DateTime promotionalStartDate; //": "13/07/2017 08:00:00",
        public GLOBAL.DateTime promotionalEndDate; //": "13/07/2017 08:00:00",
        public int sold; //": 15,
        public string from;
        public string status;//""new"",
        public bool purchased;
        public bool fromMarket;
        public string creator;
        public bool canBeApplied;
        public bool canBeSubmittedToMarket;
        public int submitToMarketPrice;
    }

    [Serializable]
    public class SkinMarketResult : BaseMessage
    {
        /// <summary>
        /// The JSON key is spelled submitedSkin, so renaming this field would stop it from being
        /// filled.
        /// </summary>
        public SubmittedSkin submitedSkin;
    }

    [Serializable]
    public class SubmittedSkin
    {
        public int id;
        public string skinName;
        public string skinPicture;
    }

    [Serializable]
    public class Painter
    {
        public int nbFreeSkin;
        public bool isFreePeriodicSkinAvailable;
        public GLOBAL.DateTime dateNextFreeSkin;
    }

    #endregion

    #region my skins, apply
    [Serializable]
    public class AircraftsResult : BaseMessage
    {
        public Aircraft[] aircrafts;
    }

    [Serializable]
    public class Aircraft
    {
        public int id;
        public string name; //this is the "manufacturer name"
        public int skinId;
        public string skinName;
        public FullPicturePath skinPicture;
        public string type;
        public int aircraftsCount;
        /// <summary>
        /// Kept apart from name, which the comment above also describes as the manufacturer name;
        /// both come from their own keys.
        /// </summary>
        public string manufacturerName;
    }

    [Serializable]
    public class PlayerAircraft
    {
        public string type; //"aircraft",
        public int id; //13,
        public string name; //"xxx",
        public string skinName; //"xxx",
        public FullPicturePath skinPicture; //filepath

    }

    [Serializable]
    public class AircraftsListResult : BaseMessage
    {
        public PlayerAircraft[] playerAircrafts;

    }
    #endregion

    #region remove, history
    /// <summary>
    /// The result itself carries the removed skin's fields, not a nested object.
    /// </summary>
    [Serializable]
    public class RemovedSkin : BaseMessage
    {
        public int id;
        public string name;
        public int airlineId;
    }

    [Serializable]
    public class HistoryResult : BaseMessage
    {
        public Gate gate;
        public History[] history;
    }

    [Serializable]
    public class Gate
    {
        /// <summary>
        /// Four int values that the server sends together with the history entries.
        /// </summary>
        public int start;
        public int end;
        public int current;
        public int reward;
    }

    [Serializable]
    public class History
    {
        public FullPicturePath picture; // "pictures/piece/227/original.png",
        public string name; // "Skin Fer LP",
        public GLOBAL.DateTime date; // "2012-15-07"
        public int purchaseCount; // "12",
        public string info;
    }
    #endregion

}
