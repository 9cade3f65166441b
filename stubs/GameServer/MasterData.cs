// Stand-in for the game server's master data: it reads the tables from the "table" bundle in the
// data folder (the plain text bundle format), and each caller keeps its own default when a table
// or a column is missing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GameServer
{
    public sealed class MasterData
    {
        readonly Dictionary<string, Table> _tables = new Dictionary<string, Table>();

        /// <summary>Reads dataDir/table/table.prefab.unity3d; an absent file gives no tables.</summary>
        public static MasterData Load(string path)
        {
            var md = new MasterData();
            if (!File.Exists(path))
            {
                return md;
            }
            Table cur = null;
            foreach (var raw in File.ReadAllLines(path, Encoding.UTF8))
            {
                var line = raw.TrimEnd('\r');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    cur = new Table();
                    md._tables[Key(line.Substring(1, line.Length - 2))] = cur;
                    continue;
                }
                if (cur == null || line.Length == 0 || (line.StartsWith("#") && cur.Columns != null) || line.StartsWith("@"))
                {
                    if (line.StartsWith("@")) cur = null;
                    continue;
                }
                var cells = line.Split('\t');
                if (cur.Columns == null)
                {
                    cur.Columns = cells;
                    for (int i = 0; i < cells.Length; i++) cur.Index[Key(cells[i])] = i;
                }
                else
                {
                    // A row goes at its "#" number, as the client's accessors read it; skipped numbers stay empty.
                    int row;
                    if (!int.TryParse(cells[0], out row) || row < cur.Rows.Count) row = cur.Rows.Count;
                    while (cur.Rows.Count < row) cur.Rows.Add(new string[0]);
                    cur.Rows.Add(cells);
                }
            }
            return md;
        }

        static string Key(string name)
        {
            var sb = new StringBuilder();
            foreach (var ch in name)
            {
                if (char.IsLetterOrDigit(ch)) sb.Append(char.ToLowerInvariant(ch));
            }
            var k = sb.ToString();
            if (k.EndsWith("accessor")) k = k.Substring(0, k.Length - 8);
            return k;
        }

        /// <summary>The table named like the accessor (CardParam for _cardParamAccessor), or null.</summary>
        public Table Get(string name)
        {
            Table t;
            var k = Key(name);
            if (_tables.TryGetValue(k, out t) || _tables.TryGetValue(k + "table", out t)) return t;
            if (k.EndsWith("table") && _tables.TryGetValue(k.Substring(0, k.Length - 5), out t)) return t;
            return null;
        }

        public sealed class Table
        {
            public string[] Columns;
            public List<string[]> Rows = new List<string[]>();
            public Dictionary<string, int> Index = new Dictionary<string, int>();

            public int Count { get { return Rows.Count; } }

            public bool Has(string col)
            {
                return Index.ContainsKey(Key(col));
            }

            /// <summary>Element i of an array cell (0 for a plain cell); def when absent or not a number.</summary>
            public long Long(int row, string col, int i, long def)
            {
                int c;
                if (row < 0 || row >= Rows.Count || !Index.TryGetValue(Key(col), out c) || c >= Rows[row].Length)
                {
                    return def;
                }
                var parts = Rows[row][c].Split(',');
                long v;
                if (i >= parts.Length || !long.TryParse(parts[i].Trim(), out v)) return def;
                return v;
            }

            public int Int(int row, string col, int def)
            {
                return (int)Long(row, col, 0, def);
            }

            public int Int(int row, string col, int i, int def)
            {
                return (int)Long(row, col, i, def);
            }

            /// <summary>The first row whose column holds the value, or -1.</summary>
            public int Find(string col, long value)
            {
                for (int r = 0; r < Rows.Count; r++)
                {
                    if (Long(r, col, 0, long.MinValue) == value) return r;
                }
                return -1;
            }
        }
    }
}
