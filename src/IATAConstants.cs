using APIJSON.IATA;

// Constants of the staff (IATA) screens: the names and pictos of the staff levels, the direction of a caract's bonus.
public static class IATAConstants
{
    // Staff levels of a training tree, as the dashboard's levels[] order them: 0 beginners, 1 professionals, 2 managers.
    private static readonly string[] LevelKeys =
    {
        "Popup/StaffGeneralInformationsPopup/Level/Beginners",
        "Popup/StaffGeneralInformationsPopup/Level/Professionals",
        "Popup/StaffGeneralInformationsPopup/Level/Managers"
    };

    private static int ClampLevel(int level)
    {
        return level < 0 ? 0 : (level >= LevelKeys.Length ? LevelKeys.Length - 1 : level);
    }

    public static string GetEmployeeLevelTranslationKey(int level)
    {
        return LevelKeys[ClampLevel(level)];
    }

    // +1 when a higher value of the caract is a gain, -1 when it is a loss (a caract whose max is negative, e.g. expenses).
    public static float GetCaracBonusMultiplicator(IATACarac carac)
    {
        return carac != null && carac.max < 0 ? -1f : 1f;
    }

    public static class PictoLevel
    {
        private static readonly string[] Pictos = { "Picto_Staff_Beginner", "Picto_Staff_Professional", "Picto_Staff_Manager" };

        public static string GetPicto(int level)
        {
            return Pictos[ClampLevel(level)];
        }
    }
}
