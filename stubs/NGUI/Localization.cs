// Stands in for the NGUI toolkit: Localization, texts by key from a plain file Resources/Localization.csv
// (first row KEY,English,<other languages>...; one key a row; fields may be quoted, "" inside quotes is ").
// A key with no text in the current language gives the English text, a key not in the file gives the key.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string[]> _rows;
	static List<string> _languages;

	/// <summary>The language in use, kept in PlayerPrefs "Language"; English until one is set.</summary>
	public static string language
	{
		get { return PlayerPrefs.GetString("Language", "English"); }
		set { PlayerPrefs.SetString("Language", value); }
	}

	public static string Get(string key)
	{
		if (key == null) return null;
		Load();
		string[] row;
		if (!_rows.TryGetValue(key, out row)) return key;
		int column = _languages.IndexOf(language);
		if (column > 0 && column < row.Length && row[column] != "") return row[column];
		return row.Length > 1 ? row[1] : key;
	}

	static void Load()
	{
		if (_rows != null) return;
		_rows = new Dictionary<string, string[]>();
		_languages = new List<string>();
		TextAsset file = Resources.Load("Localization", typeof(TextAsset)) as TextAsset;
		if (file == null) return;
		List<string[]> records = Parse(file.text);
		if (records.Count == 0) return;
		_languages.AddRange(records[0]);
		for (int i = 1; i < records.Count; i++)
			if (records[i].Length > 0 && records[i][0] != "") _rows[records[i][0]] = records[i];
	}

	/// <summary>Splits CSV text into records of fields; a quoted field may hold commas and line breaks.</summary>
	static List<string[]> Parse(string text)
	{
		var records = new List<string[]>();
		var fields = new List<string>();
		var field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"') field.Append(c);
				else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
				else quoted = false;
			}
			else if (c == '"') quoted = true;
			else if (c == ',') { fields.Add(field.ToString()); field.Clear(); }
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
				fields.Add(field.ToString()); field.Clear();
				if (fields.Count > 1 || fields[0] != "") records.Add(fields.ToArray());
				fields.Clear();
			}
			else field.Append(c);
		}
		fields.Add(field.ToString());
		if (fields.Count > 1 || fields[0] != "") records.Add(fields.ToArray());
		return records;
	}
}
