/*
 * Holds a chosen Language; the static ToString returns that value's name.
 */
using UnityEngine;

public class LanguageEnum : MonoBehaviour {
	public LanguageEnum.Language language;

	public enum Language
	{
		French, English
	}

	public static string ToString(Language language) { return language.ToString(); }
}
