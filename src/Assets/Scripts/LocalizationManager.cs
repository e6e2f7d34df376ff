/*
 * Lazy singleton for localized strings: the first Instance access picks a language resource from
 * the system language and parses it into a key-to-text dictionary. Lookups return "INVALID ID" for
 * unknown keys, and the overload can change case and fill '#' placeholders with numbers in order.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class LocalizationManager
{
	Dictionary<string, string> m_localization;
	static LocalizationManager instance;

	private LocalizationManager()
	{
	}

	public void Initialize()
	{
	}

	/// <summary>
	/// Counts double-quote characters in the string.
	/// </summary>
	int GetQuoteCountInString(string _string)
	{
		int quoteCount = 0;
		for (int i = 0; i < _string.Length; i++)
		{
			if (_string[i] == '"')
			{
				quoteCount++;
			}
		}
		return quoteCount;
	}

	/// <summary>
	/// Replaces the whole dictionary from the chosen text resource.
	/// </summary>
	void Load()
	{
		m_localization = new Dictionary<string, string>();
		string content = Resources.Load<TextAsset>(GetLocalizationDocument()).text;
		string[] lineSeparators = new string[] { "\r\n" };
		string[] columnSeparators = new string[] { "\t" };
		// Only "\r\n" separates lines, and blank lines are dropped; loop index 1 skips the header
		// row.
		string[] lines = content.Split(lineSeparators, System.StringSplitOptions.RemoveEmptyEntries);
		for (int i = 1; i < lines.Length; i++)
		{
			string[] columns = lines[i].Split(columnSeparators, System.StringSplitOptions.None);
			// Two tab-separated columns map key to text; with three, the middle one is ignored, so
			// "menu_play\tnote\tPlay" gives "Play". Other column counts are skipped, and a
			// repeated key keeps its last value.
			if (columns.Length == 2)
			{
				m_localization[columns[0]] = columns[1];
			}
			else if (columns.Length == 3)
			{
				m_localization[columns[0]] = columns[2];
			}
		}
	}

	string GetLocalizationDocument()
	{
		string returnValue = "loc_english";
		// Utils.isHatchXendex chooses between a short language list and a longer one; any language
		// not listed falls back to loc_english.
		if (Utils.isHatchXendex)
		{
			switch (Application.systemLanguage)
			{
				case SystemLanguage.German:
					returnValue = "loc_german";
					break;
				case SystemLanguage.French:
					returnValue = "loc_french";
					break;
				case SystemLanguage.Italian:
					returnValue = "loc_italian";
					break;
				case SystemLanguage.Spanish:
					returnValue = "loc_spanish";
					break;
				case SystemLanguage.Portuguese:
					returnValue = "loc_brazilian";
					break;
				case SystemLanguage.Arabic:
					returnValue = "loc_arabic";
					break;
			}
		}
		else
		{
			switch (Application.systemLanguage)
			{
				case SystemLanguage.Russian:
					returnValue = "loc_russian";
					break;
				case SystemLanguage.Chinese:
				case SystemLanguage.ChineseSimplified:
					returnValue = "loc_chinese_simplified";
					break;
				case SystemLanguage.ChineseTraditional:
					returnValue = "loc_chinese_traditional";
					break;
				case SystemLanguage.Danish:
					returnValue = "loc_danish";
					break;
				case SystemLanguage.Portuguese:
					returnValue = "loc_brazilian";
					break;
				case SystemLanguage.Dutch:
					returnValue = "loc_dutch";
					break;
				case SystemLanguage.Finnish:
					returnValue = "loc_finnish";
					break;
				case SystemLanguage.French:
					returnValue = "loc_french";
					break;
				case SystemLanguage.German:
					returnValue = "loc_german";
					break;
				case SystemLanguage.Greek:
					returnValue = "loc_greek";
					break;
				case SystemLanguage.Indonesian:
					returnValue = "loc_indonesian";
					break;
				case SystemLanguage.Italian:
					returnValue = "loc_italian";
					break;
				case SystemLanguage.Japanese:
					returnValue = "loc_japanese";
					break;
				case SystemLanguage.Korean:
					returnValue = "loc_korean";
					break;
				case SystemLanguage.Norwegian:
					returnValue = "loc_norwegian";
					break;
				case SystemLanguage.Spanish:
					returnValue = "loc_spanish";
					break;
				case SystemLanguage.Swedish:
					returnValue = "loc_swedish";
					break;
				case SystemLanguage.Thai:
					returnValue = "loc_thai";
					break;
				case SystemLanguage.Turkish:
					returnValue = "loc_turkish";
					break;
				case SystemLanguage.Vietnamese:
					returnValue = "loc_vietnam";
					break;
				case SystemLanguage.Arabic:
					returnValue = "loc_arabic";
					break;
				// An Unknown system language falls back to the UI culture name, mapping only hi-IN
				// and ms-MY.
				case SystemLanguage.Unknown:
					{
						CultureInfo ci = CultureInfo.CurrentUICulture;
						if (ci != null)
						{
							if (ci.Name == "hi-IN")
							{
								returnValue = "loc_hindi";
							}
							else if (ci.Name == "ms-MY")
							{
								returnValue = "loc_malay";
							}
						}
					}
					break;
			}
		}
		return "localization/" + returnValue;
	}

	public string GetLocalString(string _id)
	{
		if (m_localization.ContainsKey(_id))
		{
			return m_localization[_id];
		}
		return "INVALID ID";
	}

	/// <summary>
	/// Case is changed before substitution, so placeholders and inserted digits are unaffected.
	/// Each number replaces the first remaining '#': "Level # of #" with {3, 10} gives "Level 3 of
	/// 10". Surplus numbers are ignored and surplus '#' stay.
	/// </summary>
	public string GetLocalString(string _id, int[] _numbers, bool _toUpper = false, bool _toLower = false)
	{
		string localizedString = GetLocalString(_id);
		if (_toUpper)
		{
			localizedString = localizedString.ToUpper();
		}
		if (_toLower)
		{
			localizedString = localizedString.ToLower();
		}
		if (_numbers != null)
		{
			for (int i = 0; i < _numbers.Length; i++)
			{
				int index = localizedString.IndexOf('#');
				if (index >= 0)
				{
					localizedString = localizedString.Remove(index, 1);
					localizedString = localizedString.Insert(index, _numbers[i].ToString());
				}
			}
		}
		return localizedString;
	}

	public static LocalizationManager Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new LocalizationManager();
				instance.Load();
			}
			return instance;
		}
	}
}
