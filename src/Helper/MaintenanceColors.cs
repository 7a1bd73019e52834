/*
 * Maps maintenance severities to fixed colors and draws an incident marker on a sprite from an
 * incident state. The color lookup searches the table linearly. The sprite setter picks a picto
 * and a severity color for each state.
 */
namespace Helper
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public static class MaintenanceColors
    {
        public enum Severity
        {
            Low,
            Medium,
            High,
            Ultra,
            Max
        }
        
        public enum IncidentState
        {
            None,
            Minor,
            Heavy,
            Fatal
        }

        private static readonly KeyValuePair<Severity, Color>[] colors =
        {
            new KeyValuePair<Severity, Color>(Severity.Low, AMTools.HexToColor("#6dfc0d")),
            new KeyValuePair<Severity, Color>(Severity.Medium, AMTools.HexToColor("#fec00d")),
            new KeyValuePair<Severity, Color>(Severity.High, AMTools.HexToColor("#fe840d")),
            new KeyValuePair<Severity, Color>(Severity.Ultra, AMTools.HexToColor("#fe070f")),
            new KeyValuePair<Severity, Color>(Severity.Max, AMTools.HexToColor("#000000")),
        };
        public static Color GetColorWithSeverity(Severity sev)
        {
            // FirstOrDefault yields a default pair for a severity missing from the table, so an
            // out-of-range cast value returns default(Color) rather than throwing.
            return colors.FirstOrDefault(color => color.Key == sev).Value;
        }
        
        public static void SetIncidentLevelOnSprite(UISprite sprite, IncidentState state)
        {
            // Minor uses Medium and Heavy uses Ultra with the same picto, while Fatal switches to
            // a separate picto with Max. Low and High are not used here. None hides the sprite
            // without changing its picto or color.
            switch (state)
            {
                case IncidentState.None:
                    sprite.enabled = false;
                    break;
                case IncidentState.Minor:
                    sprite.enabled = true;
                    AMTools.ApplySprite(sprite, "Picto_Incident");
                    sprite.color = GetColorWithSeverity(Severity.Medium);
                    break;
                case IncidentState.Heavy:
                    sprite.enabled = true;
                    AMTools.ApplySprite(sprite, "Picto_Incident");
                    sprite.color = GetColorWithSeverity(Severity.Ultra);
                    break;
                case IncidentState.Fatal:
                    sprite.enabled = true;
                    AMTools.ApplySprite(sprite, "Picto_IncidentGrave");
                    sprite.color = GetColorWithSeverity(Severity.Max);
                    break;
                default:
                    // Values outside the four states throw instead of leaving the sprite
                    // unchanged.
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
        }
    }
}
