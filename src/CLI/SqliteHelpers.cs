using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;

namespace CLI
{
    /// <summary>
    /// SQLite tables of the tool. Table and column names come from the code, values go in as parameters.
    /// </summary>
    public class SqliteHelpers
    {
        private string connectionString;

        public void Connect(string path)
        {
            connectionString = new SqliteConnectionStringBuilder { DataSource = path }.ToString();
        }

        public void CreateTable(string table, string columns)
        {
            Run("CREATE TABLE IF NOT EXISTS " + table + " (ID INTEGER PRIMARY KEY AUTOINCREMENT, " + columns + ");", c => c.ExecuteNonQuery());
        }

        public void addColumn(string table, string column)
        {
            bool exists = ReadData("PRAGMA table_info(" + table + ");").Any(r => string.Equals(r["name"].ToString(), column, StringComparison.OrdinalIgnoreCase));
            if (!exists)
            {
                Run("ALTER TABLE " + table + " ADD COLUMN " + column + " TEXT DEFAULT '';", c => c.ExecuteNonQuery());
            }
        }

        public List<Dictionary<string, object>> ReadData(string sql)
        {
            return Run(sql, Read);
        }

        public List<Dictionary<string, object>> ReadDataPage(string sql, int page, int perPage)
        {
            return Run("SELECT * FROM (" + sql.Trim().TrimEnd(';') + ") LIMIT @p0 OFFSET @p1;", Read, perPage, (page - 1) * perPage);
        }

        public int updateCellById(string table, string column, int id, string value)
        {
            return Run("UPDATE " + table + " SET " + column + " = @p0 WHERE ID = @p1;", c => c.ExecuteNonQuery(), value, id);
        }

        public int InsertBatchData(string table, string[] columns, List<string[]> rows)
        {
            string sql = "INSERT INTO " + table + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ");";
            return Run(sql, cmd =>
            {
                int count = 0;
                using (SqliteTransaction tran = cmd.Connection.BeginTransaction())
                {
                    cmd.Transaction = tran;
                    foreach (string[] row in rows)
                    {
                        cmd.Parameters.Clear();
                        for (int i = 0; i < columns.Length; i++)
                        {
                            cmd.Parameters.AddWithValue("@p" + i, row[i]);
                        }
                        count += cmd.ExecuteNonQuery();
                    }
                    tran.Commit();
                }
                return count;
            });
        }

        /// <summary>Writes the rows with these ids to a CSV file; false when it cannot.</summary>
        public bool SaveDataToFile(string table, List<int> ids, string path)
        {
            try
            {
                var rows = Run("SELECT * FROM " + table + " WHERE ID IN (" + In(ids) + ");", Read, ids.Cast<object>().ToArray());
                var lines = new List<string>();
                if (rows.Count > 0)
                {
                    lines.Add(string.Join(",", rows[0].Keys.Select(Csv)));
                }
                lines.AddRange(rows.Select(r => string.Join(",", r.Values.Select(v => Csv(v.ToString())))));
                File.WriteAllLines(path, lines, new UTF8Encoding(true));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public int DeleteBatchData(string table, List<int> ids)
        {
            return Run("DELETE FROM " + table + " WHERE ID IN (" + In(ids) + ");", c => c.ExecuteNonQuery(), ids.Cast<object>().ToArray());
        }

        private static string In(List<int> ids)
        {
            return string.Join(", ", ids.Select((id, i) => "@p" + i));
        }

        private static string Csv(string value)
        {
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        private static List<Dictionary<string, object>> Read(SqliteCommand cmd)
        {
            var rows = new List<Dictionary<string, object>>();
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[reader.GetName(i)] = reader.GetValue(i);
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        private T Run<T>(string sql, Func<SqliteCommand, T> action, params object[] values)
        {
            using (var con = new SqliteConnection(connectionString))
            {
                con.Open();
                using (SqliteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = sql;
                    for (int i = 0; i < values.Length; i++)
                    {
                        cmd.Parameters.AddWithValue("@p" + i, values[i]);
                    }
                    return action(cmd);
                }
            }
        }
    }
}
