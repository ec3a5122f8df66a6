// Stand-in for System.Data.OleDb, compiled into the program where the OS is not Windows (Mono's
// OleDb throws NotImplementedException). It holds only the members that DbUtility calls.
// A Jet data source is a SQLite database reached through Mono.Data.Sqlite, created from ALLANEX.sql
// when the file is absent, and the given Access SQL is turned into SQLite's; an Excel data source
// (Extended Properties naming Excel) is read with ExcelDataReader.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using ExcelDataReader;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }

    public sealed class OleDbConnection : IDisposable
    {
        private readonly string dataSource;
        private readonly string extendedProperties = "";
        internal SqliteConnection Database;
        internal DataSet Workbook;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            dataSource = ((string)builder["data source"]).Replace('\\', '/');
            if (builder.ContainsKey("extended properties"))
            {
                extendedProperties = (string)builder["extended properties"];
            }
        }

        public void Open()
        {
            if (extendedProperties.IndexOf("Excel", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                Workbook = ReadWorkbook(dataSource, extendedProperties.IndexOf("HDR=NO", StringComparison.OrdinalIgnoreCase) < 0);
                return;
            }
            bool create = !File.Exists(dataSource);
            Database = new SqliteConnection("Data Source=" + dataSource);
            Database.Open();
            if (create)
            {
                string schema = File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(OleDbConnection).Assembly.Location), "ALLANEX.sql"));
                using (SqliteCommand cmd = new SqliteCommand(schema, Database))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public void Close()
        {
            if (Database != null)
            {
                Database.Close();
            }
            Database = null;
            Workbook = null;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Only the Tables schema of a workbook: one row a sheet, named "Sheet$".
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            DataTable tables = new DataTable();
            tables.Columns.Add("TABLE_NAME");
            foreach (DataTable sheet in Workbook.Tables)
            {
                tables.Rows.Add(sheet.TableName + "$");
            }
            return tables;
        }

        /// <summary>
        /// Each sheet becomes a table of strings; with headings its first row names the columns,
        /// else they are F1, F2, ...
        /// </summary>
        private static DataSet ReadWorkbook(string path, bool headings)
        {
            DataSet workbook = new DataSet();
            using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    DataTable sheet = workbook.Tables.Add(reader.Name);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        sheet.Columns.Add("F" + (i + 1));
                    }
                    bool firstRow = true;
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        for (int i = 0; i < values.Length; i++)
                        {
                            values[i] = reader.GetValue(i) == null ? (object)DBNull.Value : Convert.ToString(reader.GetValue(i));
                            if (headings && firstRow && values[i] != DBNull.Value)
                            {
                                sheet.Columns[i].ColumnName = (string)values[i];
                            }
                        }
                        if (!(headings && firstRow))
                        {
                            sheet.Rows.Add(values);
                        }
                        firstRow = false;
                    }
                } while (reader.NextResult());
            }
            return workbook;
        }
    }

    public sealed class OleDbParameterCollection
    {
        internal readonly List<object> Values = new List<object>();

        /// <summary>
        /// OLE DB parameters are positional: the name is only a label and the order of the calls
        /// fills the "?" marks.
        /// </summary>
        public void AddWithValue(string parameterName, object value)
        {
            Values.Add(value);
        }
    }

    public sealed class OleDbCommand : IDisposable
    {
        private readonly OleDbParameterCollection parameters = new OleDbParameterCollection();

        public OleDbCommand()
        {
        }

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }

        public string CommandText { get; set; }

        public OleDbConnection Connection { get; set; }

        public OleDbParameterCollection Parameters
        {
            get { return parameters; }
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand cmd = ToSqlite())
            {
                return cmd.ExecuteNonQuery();
            }
        }

        internal IDataReader ExecuteReader()
        {
            if (Connection.Workbook != null)
            {
                string sheet = Regex.Match(CommandText, @"\[(.*)\$\]").Groups[1].Value;
                return Connection.Workbook.Tables[sheet].CreateDataReader();
            }
            // The rows are read at once so that the command is disposed here: SQLite keeps the file
            // open after Close while a command is left undisposed.
            using (SqliteCommand cmd = ToSqlite())
            {
                DataTable rows = new DataTable();
                rows.Load(cmd.ExecuteReader());
                return rows.CreateDataReader();
            }
        }

        /// <summary>
        /// Access SQL to SQLite: "delete * from" loses its star, SWITCH(c1,v1,c2,v2,...) becomes
        /// CASE WHEN c1 THEN v1 ... END, and the values fill the "?" marks in order.
        /// </summary>
        private SqliteCommand ToSqlite()
        {
            string sql = Regex.Replace(CommandText, @"^\s*delete\s+\*\s+from", "delete from", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"SWITCH\s*\(([^()]*)\)", delegate (Match m)
            {
                string[] args = m.Groups[1].Value.Split(',');
                StringBuilder caseSql = new StringBuilder("CASE");
                for (int i = 0; i + 1 < args.Length; i += 2)
                {
                    caseSql.Append(" WHEN ").Append(args[i]).Append(" THEN ").Append(args[i + 1]);
                }
                return caseSql.Append(" END").ToString();
            }, RegexOptions.IgnoreCase);
            SqliteCommand cmd = new SqliteCommand(sql, Connection.Database);
            foreach (object value in parameters.Values)
            {
                SqliteParameter parameter = cmd.CreateParameter();
                parameter.Value = value;
                cmd.Parameters.Add(parameter);
            }
            return cmd;
        }

        public void Dispose()
        {
        }
    }

    public sealed class OleDbDataAdapter : IDisposable
    {
        public OleDbDataAdapter()
        {
        }

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public OleDbCommand SelectCommand { get; set; }

        public int Fill(DataSet dataSet, string srcTable)
        {
            return Fill(dataSet.Tables.Contains(srcTable) ? dataSet.Tables[srcTable] : dataSet.Tables.Add(srcTable));
        }

        public int Fill(DataTable dataTable)
        {
            using (IDataReader reader = SelectCommand.ExecuteReader())
            {
                dataTable.Load(reader);
            }
            return dataTable.Rows.Count;
        }

        public void Dispose()
        {
        }
    }
}
