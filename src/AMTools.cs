// The game's shared helpers (number/date formatting, currency strings, prefs, layers, loaders), written from their callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class AMTools
{
    // Culture used to store and read back dates and numbers (PlayerPrefs, server strings).
    public static readonly CultureInfo Cult = CultureInfo.InvariantCulture;

    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private static readonly string[] ServerDateFormats =
    {
        "yyyy-MM-dd HH:mm:ss.ffffff", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ssK",
        "yyyy-MM-ddTHH:mm:ss.fffK", "yyyy-MM-dd HH:mm", "yyyy-MM-dd"
    };

    // Placeholder of the unused `using Screen = AMTools.Screen;` alias (AircraftOnTheMap.cs).
    public static class Screen
    {
    }

    #region Device

    // HD assets are used on screens whose long side exceeds 1280 pixels.
    public static bool isHD => Mathf.Max(UnityEngine.Screen.width, UnityEngine.Screen.height) > 1280;

    public static bool IsHd => isHD;

    public static bool CloseEnoughForMe(float value1, float value2, float acceptableDifference = 0.01f)
    {
        return Math.Abs(value1 - value2) <= acceptableDifference;
    }

    #endregion

    #region Numbers

    // "1 234 567": groups of three digits separated by a space; doubles are rounded to the unit.
    // shortenMillions: from 1 000 000 on, "12.35 M"; shortenBillions: from 1 000 000 000 on, "1.23 B".
    public static string FormatNumberWithSpace(this double number, bool shortenMillions = false, bool shortenBillions = false)
    {
        return Format(number, " ", ".", shortenMillions, shortenBillions);
    }

    public static string FormatNumberWithSpace(this float number, bool shortenMillions = false, bool shortenBillions = false)
    {
        return Format(number, " ", ".", shortenMillions, shortenBillions);
    }

    public static string FormatNumberWithSpace(this long number, bool shortenMillions = false, bool shortenBillions = false)
    {
        return Format(number, " ", ".", shortenMillions, shortenBillions);
    }

    public static string FormatNumberWithSpace(this int number, bool shortenMillions = false, bool shortenBillions = false)
    {
        return Format(number, " ", ".", shortenMillions, shortenBillions);
    }

    // Same with up to three decimals kept: 1234.5 -> "1 234.5".
    public static string FormatNumberWithSpaceAndDecimal(double number, bool shortenMillions = false)
    {
        if (shortenMillions && Math.Abs(number) >= 1000000d)
        {
            return Format(number, " ", ".", true, false);
        }
        double rounded = Math.Round(number, 3, MidpointRounding.AwayFromZero);
        double integral = Math.Truncate(rounded);
        string result = Group((long)Math.Abs(integral), " ");
        string decimals = Math.Abs(rounded - integral).ToString("0.###", CultureInfo.InvariantCulture);
        if (decimals.Length > 1)
        {
            result += decimals.Substring(1);
        }
        return (rounded < 0 ? "-" : "") + result;
    }

    // Like FormatNumberWithSpace, with the group and decimal separators of the player's language: "1,234,567" in
    // English, "1 234 567" in French (so that long.TryParse(text, NumberStyles.AllowThousands, that culture) reads it back).
    // colored: the text is wrapped in the NGUI colour of its sign, green "[66ff00]" from 0 up, red "[fe070f]" below.
    public static string FormatNumberWithSeparator(this long number, bool shortenMillions = false, bool shortenBillions = false, bool colored = false)
    {
        return Colorize(FormatWithCulture(number, shortenMillions, shortenBillions), number >= 0, colored);
    }

    public static string FormatNumberWithSeparator(this int number, bool shortenMillions = false, bool shortenBillions = false, bool colored = false)
    {
        return FormatNumberWithSeparator((long)number, shortenMillions, shortenBillions, colored);
    }

    public static string FormatNumberWithSeparator(this double number, bool shortenMillions = false, bool shortenBillions = false, bool colored = false)
    {
        return Colorize(FormatWithCulture(number, shortenMillions, shortenBillions), number >= 0, colored);
    }

    public static string FormatNumberWithSeparator(this float number, bool shortenMillions = false, bool shortenBillions = false, bool colored = false)
    {
        return FormatNumberWithSeparator((double)number, shortenMillions, shortenBillions, colored);
    }

    // "1,234 :dollars:": the number as FormatNumberWithSeparator gives it, a space and the currency's NGUI emoticon.
    public static string AddCurrencyAndFormat(this double value, string currency = ":dollars:", bool shortenMillions = false, bool shortenBillions = false)
    {
        return FormatNumberWithSeparator(value, shortenMillions, shortenBillions) + " " + currency;
    }

    public static string AddCurrencyAndFormat(this long value, string currency = ":dollars:", bool shortenMillions = false, bool shortenBillions = false)
    {
        return FormatNumberWithSeparator(value, shortenMillions, shortenBillions) + " " + currency;
    }

    public static string AddCurrencyAndFormat(this int value, string currency = ":dollars:", bool shortenMillions = false, bool shortenBillions = false)
    {
        return FormatNumberWithSeparator(value, shortenMillions, shortenBillions) + " " + currency;
    }

    public static string AddCurrencyAndFormat(this float value, string currency = ":dollars:", bool shortenMillions = false, bool shortenBillions = false)
    {
        return FormatNumberWithSeparator(value, shortenMillions, shortenBillions) + " " + currency;
    }

    // 12.3456, 2 -> "12.35" (decimal separator of the player's language).
    public static string FormatDecimal(double value, int decimals)
    {
        return Math.Round(value, decimals, MidpointRounding.AwayFromZero).ToString("F" + decimals, UserCulture().NumberFormat);
    }

    // "12 345 $" -> 12345: every digit of the text (a leading minus kept).
    public static long GetNumberFromCurrency(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return 0;
        }
        string digits = new string(text.Where(char.IsDigit).ToArray());
        if (digits.Length == 0)
        {
            return 0;
        }
        long value;
        long.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out value);
        return text.TrimStart().StartsWith("-") ? -value : value;
    }

    // The label shows the number (and suffix); with colour, green from 0 up and red below.
    public static void SetNumberTextAndColor(UILabel label, double value, string suffix = "", bool withColor = true)
    {
        label.text = FormatNumberWithSeparator(value) + suffix;
        if (withColor)
        {
            label.color = value >= 0 ? AMColors.PositiveNumberColor : AMColors.NegativeNumberColor;
        }
    }

    public static float RemapNumber(float value, float from1, float to1, float from2, float to2)
    {
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }

    public static long LongClamp(this long value, long min, long max)
    {
        return value < min ? min : (value > max ? max : value);
    }

    private static string Format(double number, string groupSeparator, string decimalSeparator, bool shortenMillions, bool shortenBillions)
    {
        double abs = Math.Abs(number);
        string sign = number < 0 && Math.Round(abs, MidpointRounding.AwayFromZero) > 0 ? "-" : "";
        if (shortenBillions && abs >= 1000000000d)
        {
            return sign + Shorten(abs / 1000000000d, groupSeparator, decimalSeparator) + " B";
        }
        if (shortenMillions && abs >= 1000000d)
        {
            return sign + Shorten(abs / 1000000d, groupSeparator, decimalSeparator) + " M";
        }
        return sign + Group((long)Math.Round(abs, MidpointRounding.AwayFromZero), groupSeparator);
    }

    private static string Shorten(double value, string groupSeparator, string decimalSeparator)
    {
        double rounded = Math.Round(value, 2, MidpointRounding.AwayFromZero);
        double integral = Math.Truncate(rounded);
        string result = Group((long)integral, groupSeparator);
        int cents = (int)Math.Round((rounded - integral) * 100d);
        if (cents > 0)
        {
            result += decimalSeparator + (cents % 10 == 0 ? (cents / 10).ToString(CultureInfo.InvariantCulture) : cents.ToString("00", CultureInfo.InvariantCulture));
        }
        return result;
    }

    private static string Group(long value, string separator)
    {
        string digits = value.ToString(CultureInfo.InvariantCulture);
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < digits.Length; i++)
        {
            if (i > 0 && (digits.Length - i) % 3 == 0)
            {
                builder.Append(separator);
            }
            builder.Append(digits[i]);
        }
        return builder.ToString();
    }

    private static string FormatWithCulture(double number, bool shortenMillions, bool shortenBillions)
    {
        NumberFormatInfo format = UserCulture().NumberFormat;
        // A blank separator (French: narrow no-break space) is written as a plain space, which the fonts have and
        // which long.TryParse(..., AllowThousands, that culture) still reads.
        string group = format.NumberGroupSeparator.Trim('\u00A0', '\u202F', ' ').Length == 0 ? " " : format.NumberGroupSeparator;
        return Format(number, group, format.NumberDecimalSeparator, shortenMillions, shortenBillions);
    }

    private static string Colorize(string text, bool positive, bool colored)
    {
        if (!colored)
        {
            return text;
        }
        return "[" + RGBToHex(positive ? AMColors.PositiveNumberColor : AMColors.NegativeNumberColor) + "]" + text + "[-]";
    }

    #endregion

    #region Colours

    // "FF1A00", "#fec00d" or "RRGGBBAA" -> Color.
    public static Color HexToColor(string hex)
    {
        hex = (hex ?? "").Trim().TrimStart('#');
        if (hex.Length != 6 && hex.Length != 8)
        {
            throw new FormatException("Not a hexadecimal colour: " + hex);
        }
        byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        byte a = hex.Length == 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : (byte)255;
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    // Color -> "RRGGBB", the form NGUI's "[RRGGBB]" colour tags take.
    public static string RGBToHex(Color color)
    {
        int r = Mathf.Clamp(Mathf.RoundToInt(color.r * 255f), 0, 255);
        int g = Mathf.Clamp(Mathf.RoundToInt(color.g * 255f), 0, 255);
        int b = Mathf.Clamp(Mathf.RoundToInt(color.b * 255f), 0, 255);
        return r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
    }

    #endregion

    #region Dates and times

    // Server dates ("2019-05-03 12:34:56.000000") and dates saved with Cult -> DateTime.
    public static DateTime GetDateTime(string date)
    {
        DateTime result;
        if (DateTime.TryParseExact(date, ServerDateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result)
            || DateTime.TryParse(date, Cult, DateTimeStyles.None, out result))
        {
            return result;
        }
        throw new FormatException("Not a date: " + date);
    }

    public static DateTime GetDateTime(this APIJSON.GLOBAL.DateTime date)
    {
        return GetDateTime(date.date);
    }

    // "yyyy-MM-dd HH:mm:ss" exactly (flight times of the map).
    public static DateTime GetDateTimeExact(string date)
    {
        return DateTime.ParseExact(date, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    // Seconds since 1970-01-01 UTC, of now or of the given date.
    public static int TimeStamp()
    {
        return TimeStamp(DateTime.UtcNow);
    }

    public static int TimeStamp(DateTime? date)
    {
        return TimeStamp(date ?? DateTime.UtcNow);
    }

    public static int TimeStamp(this DateTime date)
    {
        DateTime utc = date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : DateTime.SpecifyKind(date, DateTimeKind.Utc);
        return (int)Math.Floor((utc - Epoch).TotalSeconds);
    }

    public static DateTime TimestampToDatetime(long timestamp)
    {
        return DateTime.SpecifyKind(Epoch.AddSeconds(timestamp), DateTimeKind.Unspecified);
    }

    public static double ConvertToUnixTimestampSeconds(DateTime date)
    {
        return (DateTime.SpecifyKind(date, DateTimeKind.Utc) - Epoch).TotalSeconds;
    }

    public static double TimeBetweenTwoDateTimeSeconds(DateTime date1, DateTime date2)
    {
        return (date1 - date2).TotalSeconds;
    }

    public static double TimeBetweenTwoDateTimeDays(DateTime date1, DateTime date2)
    {
        return (date1 - date2).TotalDays;
    }

    // Whole hours between the dates (shown with ToString("00") before the minutes).
    public static int TimeBetweenTwoDateHours(DateTime date1, DateTime date2)
    {
        return (int)(date1 - date2).TotalHours;
    }

    // "03/05/2019 14:30" in the player's language ("g").
    public static string GetStringFormatedFromDate(DateTime date)
    {
        return date.ToString("g", UserCulture());
    }

    public static string GetStringFormatedFromDateWithFormat(this string format, DateTime date)
    {
        return date.ToString(format, UserCulture());
    }

    // "14:30" of a date written with DateTime.ToString().
    public static string GetHourFromString(string date)
    {
        return DateTime.Parse(date, CultureInfo.CurrentCulture).ToString("HH:mm", CultureInfo.InvariantCulture);
    }

    // 14:30 -> 14.5
    public static double GetDecimalFromHours(string date)
    {
        return DateTime.Parse(date, CultureInfo.CurrentCulture).TimeOfDay.TotalHours;
    }

    // Take-off second of the day and duration in seconds -> "08:15 - 11:45".
    public static string GetFlightDuration(int dailyTakeOffTime, int duration)
    {
        TimeSpan start = TimeSpan.FromSeconds(dailyTakeOffTime);
        TimeSpan end = TimeSpan.FromSeconds((dailyTakeOffTime + duration) % 86400);
        return start.Hours.ToString("00") + ":" + start.Minutes.ToString("00") + " - " + end.Hours.ToString("00") + ":" + end.Minutes.ToString("00");
    }

    // Time left from now to end, as FormatTime writes it.
    public static string GetElapsedTime(DateTime now, DateTime end)
    {
        return FormatTime(end - now, false);
    }

    // Time left until the date (from the device's clock), as below.
    public static string FormatTime(DateTime until, bool forceDay = true)
    {
        return FormatTime(until - DateTime.Now, forceDay);
    }

    // "2d 03:04:05"; without forceDay the days are written only when there is at least one. Negative spans show zero.
    public static string FormatTime(TimeSpan time, bool forceDay = true)
    {
        if (time < TimeSpan.Zero)
        {
            time = TimeSpan.Zero;
        }
        UpdateTimeTranslationsIfNeeded();
        string clock = time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
        if (forceDay || time.Days > 0)
        {
            return time.Days + _dayShort + " " + clock;
        }
        return clock;
    }

    private static string _dayShort;

    // Caches the short day unit of the current language.
    public static void UpdateTimeTranslationsIfNeeded()
    {
        if (_dayShort == null)
        {
            string term = I2.Loc.LocalizationManager.GetTermTranslation("Duration/Day/Short");
            _dayShort = string.IsNullOrEmpty(term) || term == "Duration/Day/Short" ? "d" : term;
        }
    }

    // Forgets translations cached for the previous language.
    public static void ClearLocalizationValues()
    {
        _dayShort = null;
    }

    #endregion

    #region Language

    // Culture name of the language the player chose ("fr", "en" ...), for CultureInfo.CreateSpecificCulture.
    public static string GetUserLanguagePreference()
    {
        string language = I2.Loc.LocalizationManager.CurrentLanguage;
        if (!string.IsNullOrEmpty(language))
        {
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
            {
                if (culture.EnglishName == language || culture.Name == language)
                {
                    return culture.Name.Length > 0 ? culture.Name : "en";
                }
            }
        }
        return "en";
    }

    private static CultureInfo UserCulture()
    {
        try
        {
            return CultureInfo.CreateSpecificCulture(GetUserLanguagePreference());
        }
        catch (CultureNotFoundException)
        {
            return CultureInfo.InvariantCulture;
        }
    }

    public static string GetTermTranslation(this string term)
    {
        return I2.Loc.LocalizationManager.GetTermTranslation(term);
    }

    // The term's translation, or the term itself when it has none.
    public static string locRaw(this string term)
    {
        string translation = I2.Loc.LocalizationManager.GetTermTranslation(term);
        return string.IsNullOrEmpty(translation) ? term : translation;
    }

    public static string GetEnumDescription(Enum value)
    {
        var field = value.GetType().GetField(value.ToString());
        var attributes = field == null ? null : (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
        return attributes != null && attributes.Length > 0 ? attributes[0].Description : value.ToString();
    }

    #endregion

    #region Strings and collections

    public static bool IsNullEmpty(this string value)
    {
        return string.IsNullOrEmpty(value);
    }

    public static bool IsNotNullEmpty(this string value)
    {
        return !string.IsNullOrEmpty(value);
    }

    public static bool IsNullEmpty<T>(this ICollection<T> collection)
    {
        return collection == null || collection.Count == 0;
    }

    public static bool IsNotEmpty<T>(this ICollection<T> collection)
    {
        return collection != null && collection.Count > 0;
    }

    public static bool CustomStartsWith(this string value, string prefix)
    {
        return value != null && prefix != null && value.StartsWith(prefix, StringComparison.Ordinal);
    }

    public static T[] ConcatenateArray<T>(T[] first, T[] second)
    {
        return (first ?? new T[0]).Concat(second ?? new T[0]).ToArray();
    }

    // A copy that shares nothing with the original (through Unity's JSON: its serialized fields are copied).
    public static T DeepCopy<T>(T source)
    {
        if (source == null)
        {
            return default(T);
        }
        return JsonUtility.FromJson<T>(JsonUtility.ToJson(source));
    }

    // Ids whose name contains the searched text (case and accents ignored).
    public static List<int> SearchAirportName(string text, Dictionary<int, string> names)
    {
        return FindValuesInDictionary(text, names);
    }

    public static List<int> FindValuesInDictionary(string text, Dictionary<int, string> values)
    {
        var result = new List<int>();
        if (values == null)
        {
            return result;
        }
        string searched = Simplify(text);
        foreach (var pair in values)
        {
            if (searched.Length == 0 || Simplify(pair.Value).Contains(searched))
            {
                result.Add(pair.Key);
            }
        }
        return result;
    }

    private static string Simplify(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return "";
        }
        string decomposed = text.Normalize(NormalizationForm.FormD);
        var builder = new StringBuilder();
        foreach (char c in decomposed)
        {
            if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
            {
                builder.Append(char.ToLowerInvariant(c));
            }
        }
        return builder.ToString().Trim();
    }

    // Quotes become HTML entities (so the text can be stored in the cache); UnEscapeCharacters turns every
    // HTML entity and \uXXXX escape back into its character (server names come with both).
    public static string EscapeCharacters(string text)
    {
        return text == null ? null : text.Replace("&", "&amp;").Replace("\"", "&quot;").Replace("'", "&#039;");
    }

    public static string UnEscapeCharacters(string text)
    {
        if (text == null)
        {
            return null;
        }
        string unicode = Regex.Replace(text, @"\\u([0-9a-fA-F]{4})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
        return WebUtility.HtmlDecode(unicode);
    }

    // "https://host/images/aircraft/A320.png?v=2" -> "A320.png".
    public static string GetImageNameFromURL(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return "";
        }
        string path = url.Split('?', '#')[0];
        return path.Substring(path.LastIndexOf('/') + 1);
    }

    // "https://host/images/aircraft/A320.png" -> "A320".
    public static string GetAircraftNameFromURL(string url)
    {
        string file = GetImageNameFromURL(url);
        int dot = file.LastIndexOf('.');
        return dot > 0 ? file.Substring(0, dot) : file;
    }

    // Lower-case hexadecimal MD5 of the strings put end to end (request signatures, guest names).
    public static string HashStringArray(this string[] values)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(values ?? new string[0])));
            var builder = new StringBuilder();
            foreach (byte b in hash)
            {
                builder.Append(b.ToString("x2"));
            }
            return builder.ToString();
        }
    }

    public static string Base64Encode(string plainText)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText ?? ""));
    }

    #endregion

    #region Player preferences

    public static bool GetPlayerPrefBool(string key, bool defaultValue = false)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    public static void SetPlayerPrefBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        PlayerPrefs.Save();
    }

    #endregion

    #region Game objects and widgets

    public static void SetLayerRecursively(GameObject gameObject, int layer)
    {
        if (gameObject == null)
        {
            return;
        }
        gameObject.layer = layer;
        foreach (Transform child in gameObject.transform)
        {
            SetLayerRecursively(child.gameObject, layer);
        }
    }

    // A loader under parent: a container with its own panel at the given depth, the prefab's copy in it.
    // The indicator is returned; DestroyIndicator(indicator.transform.parent.gameObject) removes the whole.
    public static LoadingIndicator SpawnLoadingPrefab(GameObject prefab, GameObject parent, float scale = 1f, int depth = 11000, int yOffset = 0)
    {
        GameObject container = NGUITools.AddChild(parent);
        container.name = "LoadingIndicator";
        UIPanel panel = container.AddComponent<UIPanel>();
        panel.depth = depth;
        GameObject instance = prefab != null ? NGUITools.AddChild(container, prefab) : NGUITools.AddChild(container);
        instance.transform.localScale = Vector3.one * scale;
        instance.transform.localPosition = new Vector3(0f, yOffset, 0f);
        LoadingIndicator indicator = instance.GetComponent<LoadingIndicator>();
        return indicator != null ? indicator : instance.AddComponent<LoadingIndicator>();
    }

    public static void DestroyIndicator(this GameObject container)
    {
        if (container != null)
        {
            UnityEngine.Object.Destroy(container);
        }
    }

    // The atlas (of AtlasesManager's) that holds the sprite, or null.
    public static UIAtlas GetAtlasForSprite(string spriteName)
    {
        if (AtlasesManager.Instance == null || AtlasesManager.GetAtlases() == null)
        {
            return null;
        }
        foreach (UIAtlas atlas in AtlasesManager.GetAtlases())
        {
            if (atlas != null && atlas.GetSprite(spriteName) != null)
            {
                return atlas;
            }
        }
        return null;
    }

    // The sprite shows spriteName, taken from the atlas that holds it.
    public static void ApplySprite(this UISprite sprite, string spriteName)
    {
        UIAtlas atlas = GetAtlasForSprite(spriteName);
        if (atlas != null)
        {
            sprite.atlas = atlas;
        }
        sprite.spriteName = spriteName;
    }

    public static void LoadTexture(string url, UITexture texture, bool needToCompleteURL = true)
    {
        Helper.WebTextureHelper.Instantiate(url, texture).Load(1f, needToCompleteURL);
    }

    // Halves a texture on devices that do not use HD assets.
    public static void ResizeTexture(ref Texture2D texture)
    {
        if (texture == null || isHD)
        {
            return;
        }
        int width = Mathf.Max(1, texture.width / 2);
        int height = Mathf.Max(1, texture.height / 2);
        Texture2D resized = new Texture2D(width, height);
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                resized.SetPixel(x, y, texture.GetPixelBilinear((x + 0.5f) / width, (y + 0.5f) / height));
            }
        }
        resized.Apply();
        texture = resized;
    }

    // Utilization gauge: filled to the percentage, green from 50 % up, red below.
    public static void UpdateAircraftUtilizationInformation(UIGauge gauge, int utilization)
    {
        gauge.SetGaugeFill(utilization, utilization + "%");
        gauge.SetColor(utilization >= 50 ? AMColors.GreenGaugeColor : AMColors.NegativeNumberColor);
    }

    // Length of the animator's clip of that name, in seconds.
    public static float GetAnimationDuration(Animator animator, string clipName)
    {
        foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
        {
            if (clip.name == clipName)
            {
                return clip.length;
            }
        }
        throw new ArgumentException("No animation clip named " + clipName);
    }

    #endregion

    #region Account, analytics, guarded calls

    // A guest account that has not yet set its own mail and password (AirlineInfo holds the rule).
    public static bool IsGuest()
    {
        return AirlineInfo.IsGuest().bol;
    }

    // A design event "name[:label]"; each parameter is sent as "name:key:value".
    public static void AnalyticsTrackEvent(string eventName, string label = null, Dictionary<string, object> parameters = null)
    {
        string name = string.IsNullOrEmpty(label) ? eventName : eventName + ":" + label;
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(name);
        if (parameters != null)
        {
            foreach (var parameter in parameters)
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent(name + ":" + parameter.Key + ":" + parameter.Value);
            }
        }
    }

    // Runs the action; an exception of type TException is logged with the suspects' state and the call answers false.
    public static bool CallBackFunction<TException>(string where, GameObject context, Dictionary<string, object> suspects, Action action)
        where TException : Exception
    {
        try
        {
            action();
            return true;
        }
        catch (TException exception)
        {
            var report = new StringBuilder(where + " failed on " + (context != null ? context.name : "null") + ": " + exception.Message);
            if (suspects != null)
            {
                foreach (var suspect in suspects)
                {
                    report.Append("\n  " + suspect.Key + " = " + (suspect.Value == null ? "null" : suspect.Value.ToString()));
                }
            }
            Debug.LogWarning(report.ToString());
            return false;
        }
    }

    #endregion
}
