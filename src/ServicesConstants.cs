using System.Collections.Generic;

// Constants of the services screens: the server's service category ids, a bonus's price level, the caract pictos.
public static class ServicesConstants
{
    // Ids of the service categories as the server sends them (ServiceCategory.id).
    public enum ServiceCategoryId
    {
        Partnership = 1,
        Infrastructure = 2,
        OnBoardServices = 3,
        AirportServices = 4,
        InternalManagement = 5,
        CommercialSupport = 6
    }

    // Price level of a service bonus: Neutral shows no level, Cheap and Expensive their own style.
    public enum ServiceLevel
    {
        Neutral,
        Cheap,
        Expensive
    }

    public static class Caract
    {
        // The caract tags that the staff and services screens share, with their picto sprites.
        private static readonly Dictionary<string, string> Pictos = new Dictionary<string, string>
        {
            { "short", "Picto_AttractTarifs" },
            { "first", "Picto_Securite" },
            { "long", "Picto_Distraction" },
            { "eco", "Picto_Ponctualite" },
            { "luxe", "Picto_Confort" },
            { "rvnAux", "Picto_RevenusAnnexes" },
            { "frais", "Picto_Frais" },
            { "paxDemand", "Picto_Demande" },
            { "deliverySpeed", "Picto_Livraison" },
            { "attractivity", "Picto_Attractivite" }
        };

        public static string GetPictoFromCaract(string caractTag)
        {
            if (string.IsNullOrEmpty(caractTag))
                return string.Empty;
            string picto;
            return Pictos.TryGetValue(caractTag, out picto) ? picto : "Picto_" + caractTag;
        }
    }
}
