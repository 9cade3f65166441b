// The master-table accessors' common part: one parsed table of the master data text.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DBaccessor
{
	/// <summary>
	/// One table of data/table/table.prefab: a "[Name]" line, a header line of tab-separated column
	/// names whose first column "#" is the row number, then tab-separated rows. Array cells are
	/// comma-separated. Rows may skip numbers; a skipped row, a missing cell and a missing array
	/// entry read as empty (0 or "").
	/// </summary>
	public class DBTable
	{
		public string _name;
		public string[] _columns;
		public List<string[]> _rows = new List<string[]>();

		public static Dictionary<string, DBTable> ParseAll(string text)
		{
			Dictionary<string, DBTable> tables = new Dictionary<string, DBTable>();
			DBTable table = null;
			foreach (string rawLine in text.Split('\n')) {
				string line = rawLine.TrimEnd('\r');
				if (line.Trim().Length == 0) {
					continue;
				}
				if (line.StartsWith("[")) {
					table = new DBTable();
					table._name = line.Trim().Trim('[', ']');
					tables.Add(table._name, table);
				} else if (table._columns == null) {
					table._columns = line.Split('\t');
				} else {
					string[] cells = line.Split('\t');
					int row = int.Parse(cells[0], CultureInfo.InvariantCulture);
					while (table._rows.Count <= row) {
						table._rows.Add(null);
					}
					table._rows[row] = cells;
				}
			}
			return tables;
		}
	}

	/// <summary>
	/// Row number = the int argument of every getter.
	/// </summary>
	public class TableAccessorBase
	{
		protected DBTable _table;

		public TableAccessorBase(DBTable table)
		{
			_table = table;
		}

		public uint GetSize()
		{
			return (uint)_table._rows.Count;
		}

		protected string Text(int index, string column)
		{
			int col = Array.IndexOf(_table._columns, column);
			if (col < 0) {
				throw new KeyNotFoundException("table " + _table._name + " has no column " + column);
			}
			string[] row = _table._rows[index];
			if (row == null || row.Length <= col) {
				return "";
			}
			return row[col];
		}

		protected string Text(int index, string column, int arrayIndex)
		{
			string cell = Text(index, column);
			if (cell.Length == 0) {
				return "";
			}
			string[] items = cell.Split(',');
			return arrayIndex < items.Length ? items[arrayIndex].Trim() : "";
		}

		protected long Num(int index, string column)
		{
			return ToNum(Text(index, column));
		}

		protected long Num(int index, string column, int arrayIndex)
		{
			return ToNum(Text(index, column, arrayIndex));
		}

		static long ToNum(string s)
		{
			return s.Length == 0 ? 0 : long.Parse(s, CultureInfo.InvariantCulture);
		}
	}
}
