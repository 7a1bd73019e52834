using UnityEngine;

// The device's screen resolution before the game changes it (screens that cover the whole screen size themselves by it).
public static class PerformanceManager
{
	public enum ResolutionName { Original }

	public class ResolutionSetting
	{
		public ResolutionName Name;
		public Resolution ResolutionValue;
	}

	private static ResolutionSetting _originalResolution;

	public static ResolutionSetting OriginalResolution
	{
		get
		{
			if (_originalResolution == null)
			{
				_originalResolution = new ResolutionSetting { Name = ResolutionName.Original, ResolutionValue = Screen.currentResolution };
			}
			return _originalResolution;
		}
	}
}
