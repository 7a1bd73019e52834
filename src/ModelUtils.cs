// Aircraft model helpers, written from their callers: the haul type's translation key and names cut to a length.
public static class ModelUtils
{
	// SH/MH/LH -> "ShortHaul"/"MediumHaul"/"LongHaul" (with a final "s" for the plural), under "BaseTranslation/".
	public static string AircraftTypeToTranslationKey(MaintenanceAircraftTypeData.AircraftType type, bool plural)
	{
		string key;
		switch (type)
		{
			case MaintenanceAircraftTypeData.AircraftType.SH: key = "ShortHaul"; break;
			case MaintenanceAircraftTypeData.AircraftType.MH: key = "MediumHaul"; break;
			default: key = "LongHaul"; break;
		}
		return plural ? key + "s" : key;
	}

	// A name longer than maxLength characters is cut and ends with "...", the whole keeping maxLength characters.
	public static string ShortenAircraftNameIfNeeded(string name, int maxLength)
	{
		if (name == null || name.Length <= maxLength)
		{
			return name;
		}
		return maxLength <= 3 ? name.Substring(0, System.Math.Max(0, maxLength)) : name.Substring(0, maxLength - 3) + "...";
	}

	// The aircraft's name, after its model's name when withModelName.
	public static string ShortenAircraftNameIfNeeded(APIJSON.BFA_AIRCRAFT.SimpleAircraftProfile aircraft, int maxLength, bool withModelName = false)
	{
		string name = withModelName && aircraft.model != null ? aircraft.model.name + " - " + aircraft.name : aircraft.name;
		return ShortenAircraftNameIfNeeded(name, maxLength);
	}
}
