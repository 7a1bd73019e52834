/*
 * Serializable shapes for a gazette of company events. Gazette holds three arrays of CompanyEvent.
 * Each event carries publish, choice and event time windows, a chosen reaction id and the Reaction
 * entries offered. Each Reaction lists its Effect entries and AirlineReaction records, and each
 * AirlineReaction has an id and a choice date.
 */
using System;
using APIJSON.GLOBAL;
using DateTime = APIJSON.GLOBAL.DateTime;

namespace APIJSON.GAZETTE
{
    [Serializable]
    public class Gazette
    {
        public CompanyEvent[] currentEvents;
        public CompanyEvent[] publishedEvents;
        public CompanyEvent[] oldEvents;
    }

    [Serializable]
    public class CompanyEvent
    {
        public int id;
        public string title;
        public string subtitle;
        public string description;
        public bool isSpecial;
        public DateTime startPublishDate;
        public DateTime endPublishDate;
        public DateTime startChoiceDate;
        public DateTime endChoiceDate;
        public DateTime startEventDate;
        public DateTime endEventDate;
        public DateTime updateAt;
        public Reaction[] reactions;
        public AirlineReaction[] airlineReactions;
        public int selectedReactionId;
        public bool isNewArticleForPlayer;
        public string image;
    }

    [Serializable]
    public class Reaction
    {
        public int id;
        public string title;
        public string description;
        public int displayOrder;
        public AirlineReaction[] airlineReactions;
        public Effect[] effects;
    }

    [Serializable]
    public class Effect
    {
        public int id;
        public int displayOrder;
        public string description;
        public bool isSurpriseEffect;
    }

    [Serializable]
    public class AirlineReaction
    {
        public int id;
        public DateTime choiceDate;
    }
}
