using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// A table read from CSV text: comma-separated, a field in double quotes may hold commas, line
/// breaks and doubled quotes. Rows are read by index and columns by header name, in any case
/// ("ID" and "id" are the same column). A row with no text in any field is skipped.
/// </summary>
public sealed class scCSV
{
    private List<string[]> _rows = new List<string[]>();
    private Dictionary<string, int> _columns = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// A missing resource gives an empty table.
    /// </summary>
    /// <param name="resource">Resources path of a text asset, e.g. "store_data".</param>
    /// <param name="bHasHeader">The first row names the columns; otherwise columns are named by
    /// their number from 0.</param>
    public void LoadCSVFromResource(string resource, bool bHasHeader)
    {
        TextAsset text = Resources.Load(resource, typeof(TextAsset)) as TextAsset;
        LoadCSVFromString(text != null ? text.text : string.Empty, bHasHeader);
    }

    public void LoadCSVFromString(string csv, bool bHasHeader)
    {
        _rows = Parse(csv);
        _columns.Clear();

        if (bHasHeader && _rows.Count > 0)
        {
            string[] header = _rows[0];
            _rows.RemoveAt(0);
            for (int i = 0; i < header.Length; i++)
            {
                string name = header[i].Trim();
                if (!_columns.ContainsKey(name))
                {
                    _columns.Add(name, i);
                }
            }
        }
        else
        {
            int width = 0;
            for (int i = 0; i < _rows.Count; i++)
            {
                width = Math.Max(width, _rows[i].Length);
            }
            for (int i = 0; i < width; i++)
            {
                _columns.Add(i.ToString(CultureInfo.InvariantCulture), i);
            }
        }
    }

    /// <summary>
    /// The number of rows, the header not counted.
    /// </summary>
    public int Length()
    {
        return _rows.Count;
    }

    /// <returns>The first row whose first field is value, or -1.</returns>
    public int Find(string value)
    {
        for (int i = 0; i < _rows.Count; i++)
        {
            if (_rows[i].Length > 0 && _rows[i][0] == value)
            {
                return i;
            }
        }
        return -1;
    }

    /// <returns>The field, or an empty string for a row or column that is not there.</returns>
    public string Get(int row, string column)
    {
        int index;
        if (row < 0 || row >= _rows.Count || !_columns.TryGetValue(column, out index) || index >= _rows[row].Length)
        {
            return string.Empty;
        }
        return _rows[row][index];
    }

    /// <summary>
    /// "1" and "true" (any case) are true; anything else is false.
    /// </summary>
    public bool GetBool(int row, string column)
    {
        string value = Get(row, column).Trim();
        return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// A decimal number is cut to its whole part; a field that is no number gives 0.
    /// </summary>
    public int GetInt(int row, string column)
    {
        string value = Get(row, column).Trim();
        int result;
        if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
        {
            return result;
        }
        return (int)GetFloat(row, column);
    }

    /// <summary>
    /// Read with a decimal point whatever the device's language; a field that is no number gives 0.
    /// </summary>
    public float GetFloat(int row, string column)
    {
        float result;
        if (float.TryParse(Get(row, column).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
        {
            return result;
        }
        return 0.0f;
    }

    private static List<string[]> Parse(string csv)
    {
        List<string[]> rows = new List<string[]>();
        List<string> fields = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;

        for (int i = 0; i < csv.Length; i++)
        {
            char c = csv[i];
            if (quoted)
            {
                if (c == '"' && i + 1 < csv.Length && csv[i + 1] == '"')
                {
                    field.Append('"');
                    i++;
                }
                else if (c == '"')
                {
                    quoted = false;
                }
                else
                {
                    field.Append(c);
                }
            }
            else if (c == '"')
            {
                quoted = true;
            }
            else if (c == ',')
            {
                fields.Add(field.ToString());
                field.Length = 0;
            }
            else if (c == '\n' || c == '\r')
            {
                EndRow(rows, fields, field);
                if (c == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n')
                {
                    i++;
                }
            }
            else
            {
                field.Append(c);
            }
        }
        EndRow(rows, fields, field);

        return rows;
    }

    private static void EndRow(List<string[]> rows, List<string> fields, StringBuilder field)
    {
        fields.Add(field.ToString());
        field.Length = 0;
        for (int i = 0; i < fields.Count; i++)
        {
            if (fields[i].Trim().Length > 0)
            {
                rows.Add(fields.ToArray());
                break;
            }
        }
        fields.Clear();
    }
}
