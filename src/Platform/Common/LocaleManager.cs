using System.Collections.Generic;
using System.Text;
using UnityEngine;

/**
 * Gives the texts of the game by text id, from the strings file of a language.
 *
 * The strings file is the text asset "Strings_<language>" (src/Data/Strings_en.txt): one text a
 * line, "id<TAB>text"; empty lines and lines starting with '#' are skipped. In a text, "\n" stands
 * for a new line, "\t" for a tab and "\\" for a backslash.
 */
public static class LocaleManager
{
	// language used when none is given
	private const string DefaultLanguage = "en";
	
	// prefix of the strings assets
	private const string StringsAssetPrefix = "Strings_";
	
	// texts by id, as written in the file (null until a database is loaded)
	private static Dictionary<string, string> _strings;
	
	// whether a failed load was already reported
	private static bool _loadFailureReported;
	
	/**
	 * Whether a strings database is loaded.
	 */
	public static bool Initialized
	{
		get
		{
			return _strings != null;
		}
	}
	
	/**
	 * Loads the strings of a language (the default language when empty or missing).
	 *
	 * @param language language code, e.g. "en"
	 */
	public static void LoadDatabase(string language)
	{
		if(string.IsNullOrEmpty(language))
		{
			language = DefaultLanguage;
		}
		
		TextAsset asset = Resources.Load<TextAsset>(StringsAssetPrefix + language);
		
		if(asset == null && language != DefaultLanguage)
		{
			Debug.LogWarning("LocaleManager: no strings for language '" + language + "', using '" + DefaultLanguage + "'");
			asset = Resources.Load<TextAsset>(StringsAssetPrefix + DefaultLanguage);
		}
		
		if(asset == null)
		{
			if(!_loadFailureReported)
			{
				Debug.LogError("LocaleManager: strings asset '" + StringsAssetPrefix + language + "' not found");
				_loadFailureReported = true;
			}
			
			return;
		}
		
		_strings = Parse(asset.text);
		_loadFailureReported = false;
	}
	
	/**
	 * Gets the text of an id, ready to show (escapes such as "\n" turned into their characters).
	 * A missing id gives the id itself.
	 *
	 * @param id text id
	 */
	public static string GetString(string id)
	{
		return Unescape(GetUnformattedString(id));
	}
	
	/**
	 * Gets the text of an id as written in the strings file. A missing id gives the id itself.
	 *
	 * @param id text id
	 */
	public static string GetUnformattedString(string id)
	{
		if(string.IsNullOrEmpty(id))
		{
			return id;
		}
		
		if(!Initialized)
		{
			LoadDatabase(DefaultLanguage);
		}
		
		string text;
		
		if(_strings != null && _strings.TryGetValue(id, out text))
		{
			return text;
		}
		
		return id;
	}
	
	// reads the lines "id<TAB>text" of a strings file
	private static Dictionary<string, string> Parse(string fileText)
	{
		Dictionary<string, string> strings = new Dictionary<string, string>();
		
		if(string.IsNullOrEmpty(fileText))
		{
			return strings;
		}
		
		string[] lines = fileText.Split('\n');
		
		for(int i = 0; i < lines.Length; i++)
		{
			string line = lines[i].TrimEnd('\r');
			
			if(line.Length == 0 || line[0] == '#')
			{
				continue;
			}
			
			int tab = line.IndexOf('\t');
			
			if(tab <= 0)
			{
				Debug.LogWarning("LocaleManager: line " + (i + 1) + " has no id<TAB>text: " + line);
				continue;
			}
			
			strings[line.Substring(0, tab)] = line.Substring(tab + 1);
		}
		
		return strings;
	}
	
	// turns the escapes \n, \t and \\ into their characters
	private static string Unescape(string text)
	{
		if(text == null || text.IndexOf('\\') < 0)
		{
			return text;
		}
		
		StringBuilder builder = new StringBuilder(text.Length);
		
		for(int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			
			if(c == '\\' && i + 1 < text.Length)
			{
				char next = text[i + 1];
				
				if(next == 'n')
				{
					builder.Append('\n');
					i++;
					continue;
				}
				
				if(next == 't')
				{
					builder.Append('\t');
					i++;
					continue;
				}
				
				if(next == '\\')
				{
					builder.Append('\\');
					i++;
					continue;
				}
			}
			
			builder.Append(c);
		}
		
		return builder.ToString();
	}
}
