using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// English strings from Resources/Language.txt ("KEY=text" lines, '#' starts a comment line),
/// loaded on first use. An unknown key comes back as itself.
/// </summary>
public static class Language
{
	private static Dictionary<string, string>	dStrings;

	public static string Get(string _sKey)
	{
		if (dStrings == null)
		{
			dStrings = new Dictionary<string, string>();
			TextAsset taFile = Resources.Load("Language") as TextAsset;
			if (taFile != null)
			{
				foreach (string sLine in taFile.text.Split('\n'))
				{
					string sTrimmed = sLine.Trim();
					int iEqual = sTrimmed.IndexOf('=');
					if (iEqual > 0 && !sTrimmed.StartsWith("#"))
						dStrings[sTrimmed.Substring(0, iEqual).Trim()] = sTrimmed.Substring(iEqual + 1).Trim();
				}
			}
		}

		string sText;
		return dStrings.TryGetValue(_sKey, out sText) ? sText : _sKey;
	}
}
