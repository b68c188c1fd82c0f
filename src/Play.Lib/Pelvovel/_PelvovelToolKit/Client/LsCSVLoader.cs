using System.Collections.Generic;
using System.Text;
using UnityEngine;

// Table loaded from a CSV TextAsset in Resources: first row column names, one column (the first) the row key.
public class LsCSVLoader
{
	// key -> row (column name -> cell text), in file order
	public Dictionary<string, Dictionary<string, string>> dicPageAll = new Dictionary<string, Dictionary<string, string>>();

	public void Load(string inPath)
	{
		Load(inPath, 0, false);
	}

	// inKeyColumn: index of the key column; isAppend: keep the rows loaded before (a table split over files).
	public void Load(string inPath, int inKeyColumn, bool isAppend)
	{
		if (!isAppend)
			dicPageAll.Clear();

		TextAsset textAsset = Resources.Load<TextAsset>(inPath);
		if (textAsset == null)
		{
			Debug.LogError("LsCSVLoader.Load - no table : " + inPath);
			return;
		}

		List<List<string>> rows = Parse(textAsset.text);
		if (rows.Count == 0)
			return;

		List<string> columns = rows[0];
		for (int r = 1; r < rows.Count; r++)
		{
			List<string> cells = rows[r];
			if (cells.Count <= inKeyColumn || cells[inKeyColumn].Length == 0)
				continue;

			Dictionary<string, string> row = new Dictionary<string, string>();
			for (int c = 0; c < columns.Count && c < cells.Count; c++)
				row[columns[c]] = cells[c];
			dicPageAll[cells[inKeyColumn]] = row;
		}
	}

	// Cell text, or null when the key or the column is missing.
	public string GetData(string inKey, string inColumnName)
	{
		Dictionary<string, string> row;
		string cell;
		if (inKey != null && inColumnName != null && dicPageAll.TryGetValue(inKey, out row) && row.TryGetValue(inColumnName, out cell))
			return cell;
		return null;
	}

	public List<string> GetKeyColumnList()
	{
		return new List<string>(dicPageAll.Keys);
	}

	// Rows of cells; a quoted field may hold commas, line breaks and "" for a quote. Blank lines are skipped.
	static List<List<string>> Parse(string inText)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> cells = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		bool blank = true;

		for (int i = 0; i < inText.Length; i++)
		{
			char ch = inText[i];
			if (quoted)
			{
				if (ch != '"')
					cell.Append(ch);
				else if (i + 1 < inText.Length && inText[i + 1] == '"')
					cell.Append(inText[++i]);
				else
					quoted = false;
			}
			else if (ch == '"')
			{
				quoted = true;
				blank = false;
			}
			else if (ch == ',')
			{
				cells.Add(cell.ToString());
				cell.Clear();
				blank = false;
			}
			else if (ch == '\n' || ch == '\r')
			{
				if (ch == '\r' && i + 1 < inText.Length && inText[i + 1] == '\n')
					i++;
				EndRow(rows, ref cells, cell, ref blank);
			}
			else if (ch != '\uFEFF')
			{
				cell.Append(ch);
				blank = false;
			}
		}
		EndRow(rows, ref cells, cell, ref blank);
		return rows;
	}

	static void EndRow(List<List<string>> rows, ref List<string> cells, StringBuilder cell, ref bool blank)
	{
		if (!blank)
		{
			cells.Add(cell.ToString());
			rows.Add(cells);
		}
		cells = new List<string>();
		cell.Clear();
		blank = true;
	}
}
