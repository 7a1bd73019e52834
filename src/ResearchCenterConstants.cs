/*
 * Holds the string and numeric keys shared by the research center screens, along with a few
 * lookups over research steps. GetTitleTranslationKey maps tree slugs to title translation keys,
 * and the category element uses it for its heading. Utils checks a step's research type and
 * resolves a step's service characteristics and effects against full lists supplied by the caller.
 * Each lookup returns null when there is nothing to resolve.
 */
using APIJSON.RESEARCH;
using APIJSON.SERVICES_3_0;
using System;
using System.Collections.Generic;


public static class ResearchCenterConstants
{
    /// <summary>
    /// These values are compared against a research tree's slug, and the switch below matches them
    /// exactly, including case.
    /// </summary>
    public static class TreeSlugs
    {
        public const string General = "general";
        public const string Service = "service";
        public const string Planes = "avions";
        public const string Cargo = "cargo";
        public const string HumanResources = "humanresources";
    }

    public static class TitleTranslationPath
    {
        public const string General = "Popup/ResearchCenterPopup/General/Title";
        public const string Service = "Popup/ResearchCenterPopup/Services/Title";
        public const string Planes = "Popup/ResearchCenterPopup/Aircraft/Title";
        public const string Cargo = "Popup/ResearchCenterPopup/Cargo/Title";
        public const string HumanResources = "Popup/ResearchCenterPopup/HumanResources/Title";
    }

    /// <summary>
    /// These are matched with string Equals against Step.researchType, which is case-sensitive, so
    /// the mixed casing here must match the incoming data exactly as written.
    /// </summary>
    public static class ResearchType
    {
        public const string Service = "service";
        public const string Bank = "banque";
        public const string Audit = "Audit";
        public const string Cargo = "Cargo";
        public const string Research = "research";
        public const string Simulation = "Simulation";
        public const string IncomeTax = "incomeTax";
        public const string Aircraft = "aircraft";
        public const string BulkPurchase = "bulkPurchase";
        public const string LowWearSpeed = "lowWearSpeed";
        public const string LowIncidentCost = "lowIncidentCost";
        public const string NoIncidentUntil = "noIncidentUntil";
        public const string LowMarkSpeed = "lowMarkSpeed";
        public const string LowCheckPrice = "lowCheckPrice";
        public const string Salary = "salary";
        public const string CaractFromStaffByDomain = "caractFromStaffByDomain";
    }

    public static class ResearchTypeCode
    {
        public const int Service = 10;
        public const int ResearchDollar = 20;
        public const int Audit = 30;
        public const int Simulation = 40;
        public const int AircraftPassagers = 50;
        public const int AircraftCargo = 60;
        public const int BulkPurchase = 70;
        public const int Maintenance = 80;
        public const int HumanResources = 81;
        public const int IncomeTax = 82;
        public const int IATAStaff = 90;
        public const int Bank = 90;
        public const int NotImplemented = 99;
    }

    public static class ResearchCodeUnique
    {
        public const long Cargo = 10400;
    }

    /// <summary>
    /// Any slug not listed here falls to the default case and yields an empty key.
    /// </summary>
    public static string GetTitleTranslationKey(string treeSlug)
    {
        switch (treeSlug)
        {
            case TreeSlugs.General:
                return TitleTranslationPath.General;
            case TreeSlugs.Service:
                return TitleTranslationPath.Service;
            case TreeSlugs.Planes:
                return TitleTranslationPath.Planes;
            case TreeSlugs.Cargo:
                return TitleTranslationPath.Cargo;
            case TreeSlugs.HumanResources:
                return TitleTranslationPath.HumanResources;
            default:
                return "";
        }
    }

    public static class Utils
    {
        public static bool IsServiceStep(Step step)
        {
            return step.researchType.Equals(ResearchType.Service);
        }

        /// <summary>
        /// Returns null for a non-service step, a missing tree, or a research code with no bonus.
        /// Otherwise each light characteristic is resolved against the tree's full list and
        /// unresolved ones are dropped, so the array can be shorter than the bonus list or even
        /// empty.
        /// </summary>
        public static CaracFull[] GetServicesCaracList(Step step, ServicesFullTreeResult servicesFullTree)
        {
            if (IsServiceStep(step))
            {
                if (servicesFullTree == null)
                {
                    return null;
                }

                var bonus = servicesFullTree.GetBonus(step.researchCode);
                if (bonus != null)
                {
                    List<CaracFull> caracFullList = new List<CaracFull>();
                    foreach (var caracLight in bonus.caracList)
                    {
                        var caracFull = caracLight.GetCaracFull(servicesFullTree.caracList);
                        if (caracFull != null)
                        {
                            caracFullList.Add(caracFull);
                        }
                    }

                    return caracFullList.ToArray();
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when step.effects fails the IsNullEmpty check. Otherwise the result keeps
        /// the same length and order as step.effects, and a slug with no matching definition leaves
        /// null at that index. For example, slugs a, b, c with only a and c defined give [a, null,
        /// c].
        /// </summary>
        public static ResearchEffectFull[] GetResearchStepEffects(Step step, ResearchEffect[] researchEffects)
        {
            if (step.effects.IsNullEmpty())
            {
                return null;
            }

            int nEffects = step.effects.Length;
            ResearchEffectFull[] researchEffectsFull = new ResearchEffectFull[nEffects];
            for (int i = 0; i < nEffects; i++)
            {
                var researchEffect = GetResearchEffect(step.effects[i].slug, researchEffects);
                if (researchEffect != null)
                {
                    researchEffectsFull[i] = new ResearchEffectFull(researchEffect, step.effects[i].value);
                }
            }

            return researchEffectsFull;
        }

        /// <summary>
        /// A linear search over the definitions that returns the first one with an equal slug, or
        /// null when none matches.
        /// </summary>
        public static ResearchEffect GetResearchEffect(string slug, ResearchEffect[] researchEffects)
        {
            foreach (var researchEffect in researchEffects)
            {
                if (researchEffect.slug.Equals(slug))
                {
                    return researchEffect;
                }
            }
            return null;
        }
    }
}
