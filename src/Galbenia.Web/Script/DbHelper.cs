/*
 * Every execute method goes through Fill or Run. Run builds a SqlCommand with the pending
 * parameters and the current transaction, runs it, empties the pending list and hands timing and
 * any error to LogSql. Callers add parameters and then make exactly one execute call, getting back
 * a DataTable, DataRow, IHashObject, list or item list, converted by the static helpers at the
 * end. Dispose rolls back a transaction still open and closes the connection, so uncommitted work
 * is lost.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using Galbenia.Dependency;
using Galbenia.Web.ApplicationConfig;
using Galbenia.Web.Common;
using Galbenia.Web.Models;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Runs SQL and stored procedures on one SQL Server connection. Parameters added with
    /// AddParameter are used by the next command and then cleared; a transaction begun here covers
    /// every command until it is committed or rolled back.
    /// </summary>
    public class DbHelper : IDisposable
    {
        /// <summary>
        /// Read once when the type is first used and shared by every instance; RereshDbHelperConfig
        /// reads both again.
        /// </summary>
        private static bool logSql = GalbeniaConfig.GetConfig<bool>("SysConfig.LogConfig.LogSql", false);
        /// <summary>
        /// Minimum elapsed milliseconds for a successful command to be logged; 0 logs every one
        /// while logSql is on.
        /// </summary>
        private static int logSqlElapsedThreshold = GalbeniaConfig.GetConfig<int>("SysConfig.LogConfig.LogSqlElapsedThreshold", 0);

        private readonly string connectionString;
        private readonly bool fieldNameIgnoreCase;
        /// <summary>
        /// Pending parameters for the next command only; Run empties the list whether that command
        /// succeeds or fails.
        /// </summary>
        private readonly List<SqlParameter> parameters = new List<SqlParameter>();
        /// <summary>
        /// Null until Connection is first read. Dispose closes it and sets it back to null, so a
        /// later call would open a new connection.
        /// </summary>
        private SqlConnection connection;
        /// <summary>
        /// Non-null while a transaction is open; Run hands it to every SqlCommand.
        /// </summary>
        private SqlTransaction transaction;

        public DbHelper(string connectionString)
            : this(connectionString, false)
        {
        }

        /// <param name="fieldNameIgnoreCase">Rows read by Select carry their field names in lower case.</param>
        public DbHelper(string connectionString, bool fieldNameIgnoreCase)
            : this(connectionString, fieldNameIgnoreCase, true)
        {
        }

        public DbHelper(string connectionString, bool fieldNameIgnoreCase, bool isLoggingSql)
        {
            this.connectionString = connectionString;
            this.fieldNameIgnoreCase = fieldNameIgnoreCase;
            this.IsLoggingSql = isLoggingSql;
            // In seconds, as SqlCommand expects; it applies to every command built by Run.
            this.CommandTimeout = 30;
        }

        /// <summary>
        /// The helper of the current request, made by the registered IDbHelperCreator.
        /// </summary>
        public static DbHelper GetContextDbHelper()
        {
            // Resolves IDbHelperCreator from IocManager.Instance on every call.
            return IocManager.Instance.Resolve<IDbHelperCreator>().CreateDbHelper();
        }

        /// <summary>
        /// Reads the SQL log settings again after they changed.
        /// </summary>
        public static void RereshDbHelperConfig()
        {
            logSql = GalbeniaConfig.GetConfig<bool>("SysConfig.LogConfig.LogSql", false);
            logSqlElapsedThreshold = GalbeniaConfig.GetConfig<int>("SysConfig.LogConfig.LogSqlElapsedThreshold", 0);
        }

        public bool IsSelecting { get; set; }

        /// <summary>
        /// Off for the helpers that write the logs themselves.
        /// </summary>
        public bool IsLoggingSql { get; set; }

        public int CommandTimeout { get; set; }

        /// <summary>
        /// A failed command is written to the SQL log; off for the helpers that write the log
        /// itself.
        /// </summary>
        public bool saveLogErrorToDb = true;

        public DbType DbType
        {
            get { return DbType.SqlServer; }
        }

        public SqlConnection Connection
        {
            get
            {
                // The first command opens the connection; later commands and any transaction reuse
                // it.
                if (this.connection == null)
                {
                    this.connection = new SqlConnection(this.connectionString);
                    this.connection.Open();
                }
                return this.connection;
            }
        }

        public bool HasBegunTransaction
        {
            get { return this.transaction != null; }
        }

        public void BeginTransaction()
        {
            // A second BeginTransaction while one is open does nothing. There is no nesting: one
            // Commit or Rollback ends all of it.
            if (this.transaction == null)
                this.transaction = this.Connection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            if (this.transaction == null)
                return;
            try
            {
                this.transaction.Commit();
            }
            finally
            {
                // Cleared even when Commit throws, so the helper never keeps a finished or broken
                // transaction, and later commands run outside any transaction.
                this.transaction = null;
            }
        }

        public void RollbackTransaction()
        {
            if (this.transaction == null)
                return;
            try
            {
                this.transaction.Rollback();
            }
            finally
            {
                this.transaction = null;
            }
        }

        public DbHelper AddParameter(string name, object value)
        {
            // A null value is sent as DBNull.Value.
            this.parameters.Add(new SqlParameter(ParameterName(name), value ?? DBNull.Value));
            return this;
        }

        public void AddOutputParameter(string name, object value)
        {
            var parameter = new SqlParameter(ParameterName(name), value ?? DBNull.Value);
            parameter.Direction = ParameterDirection.InputOutput;
            // A string output parameter gets room for 4000 characters to receive the value the
            // procedure writes; other types keep SqlParameter's own size.
            if (value is string)
                parameter.Size = 4000;
            this.parameters.Add(parameter);
        }

        private static string ParameterName(string name)
        {
            // Example: "id" becomes "@id" and "@id" stays as it is, so names that already carry
            // '@' pass through unchanged.
            return name.StartsWith("@") ? name : "@" + name;
        }

        // -------------------------- SQL text -------------------------- //
        public DataTable ExecuteSQL(string sql)
        {
            return this.Fill(sql, CommandType.Text);
        }

        public IHashObjectList Select(string sql)
        {
            return this.ToHashObjectList(this.ExecuteSQL(sql));
        }

        public IHashObject SelectFirstRow(string sql)
        {
            DataTable table = this.ExecuteSQL(sql);
            // An empty result gives null; otherwise only the first row is converted and the rest
            // are ignored.
            return table.Rows.Count == 0 ? null : this.ToHashObject(table.Rows[0]);
        }

        /// <summary>
        /// Like SelectFirstRow, and more than one row is an error.
        /// </summary>
        public IHashObject SelectSingleRow(string sql)
        {
            DataRow row = this.ExecuteSingleRowSQL(sql);
            return row == null ? null : this.ToHashObject(row);
        }

        public DataRow ExecuteFirstRowSQL(string sql)
        {
            DataTable table = this.ExecuteSQL(sql);
            return table.Rows.Count == 0 ? null : table.Rows[0];
        }

        public DataRow ExecuteSingleRowSQL(string sql)
        {
            DataTable table = this.ExecuteSQL(sql);
            // Two or more rows throw before any row is returned; no rows gives null.
            if (table.Rows.Count > 1)
                throw new InvalidOperationException("查询返回了多于一行的数据");
            return table.Rows.Count == 0 ? null : table.Rows[0];
        }

        public _ScriptDbItemList ExecuteItemList(string sql)
        {
            DataTable table = this.ExecuteSQL(sql);
            // All rows, from 0 to the row count.
            return DataTableToItemList(table, 0, table.Rows.Count);
        }

        public object ExecuteScalerSQL(string sql)
        {
            return this.Run(sql, CommandType.Text, command => command.ExecuteScalar());
        }

        public int ExecuteIntSQL(string sql)
        {
            object value = this.ExecuteScalerSQL(sql);
            // No row (null) and a NULL value both give 0. Other values go through Convert.ToInt32,
            // so for example 12.7 becomes 13.
            return value == null || value is DBNull ? 0 : Convert.ToInt32(value);
        }

        public int ExecuteNonQuerySQL(string sql)
        {
            // Run returns ExecuteNonQuery's affected-row count as an object, which is unboxed
            // here.
            return (int)this.Run(sql, CommandType.Text, command => command.ExecuteNonQuery());
        }

        /// <summary>
        /// Inserts one row: each key of data is a column, its value goes in as a parameter.
        /// </summary>
        public int Insert(string tableName, IHashObject data)
        {
            var columns = new List<string>();
            var names = new List<string>();
            int i = 0;
            foreach (var pair in data)
            {
                // Example: data with keys Name and Age builds "insert into T ([Name],[Age]) values
                // (@__p0,@__p1)" with the two values as parameters. Parameters added before this
                // call are sent too.
                string name = "@__p" + i++;
                columns.Add("[" + pair.Key + "]");
                names.Add(name);
                this.AddParameter(name, pair.Value);
            }
            string sql = "insert into " + tableName + " (" + string.Join(",", columns) + ") values (" + string.Join(",", names) + ")";
            return this.ExecuteNonQuerySQL(sql);
        }

        // -------------------------- Stored procedures -------------------------- //
        public DataTable ExecuteProcedure(string procedureName)
        {
            return this.Fill(procedureName, CommandType.StoredProcedure);
        }

        public int ExecuteNonQueryProcedure(string procedureName)
        {
            return (int)this.Run(procedureName, CommandType.StoredProcedure, command => command.ExecuteNonQuery());
        }

        /// <summary>
        /// Returns the procedure's RETURN value.
        /// </summary>
        public int ExecuteReturnValueProcedure(string procedureName)
        {
            // Added before Run, so it goes into the command. Its Value is still read after Run has
            // cleared the list, because this method keeps the parameter object itself.
            SqlParameter returnValue = this.AddReturnValue();
            this.Run(procedureName, CommandType.StoredProcedure, command => command.ExecuteNonQuery());
            return returnValue.Value == null || returnValue.Value is DBNull ? 0 : Convert.ToInt32(returnValue.Value);
        }

        /// <summary>
        /// Runs the procedure; its output parameters are written into output (without the '@'),
        /// and its RETURN value is returned.
        /// </summary>
        public int ExecuteOutputParameterProcedureAndReturnValue(string procedureName, ref IHashObject output)
        {
            SqlParameter returnValue = this.AddReturnValue();
            // Collected before Run, which empties the pending list; the captured objects still
            // hold the values the procedure wrote into them.
            List<SqlParameter> outputs = this.OutputParameters();
            this.Run(procedureName, CommandType.StoredProcedure, command => command.ExecuteNonQuery());
            // A null output becomes a new HashObject; keys drop the '@', so "@total" is stored as
            // "total".
            output = ReadOutputs(outputs, output);
            return returnValue.Value == null || returnValue.Value is DBNull ? 0 : Convert.ToInt32(returnValue.Value);
        }

        /// <summary>
        /// Runs the procedure and returns its rows; its output parameters are written into output.
        /// </summary>
        public DataTable ExecuteProcedureAndOutputParameter(string procedureName, ref IHashObject output)
        {
            List<SqlParameter> outputs = this.OutputParameters();
            DataTable table = this.Fill(procedureName, CommandType.StoredProcedure);
            // Outputs are read only after Fill has loaded and closed the reader, because SqlClient
            // sets output values once the reader is done.
            output = ReadOutputs(outputs, output);
            return table;
        }

        private SqlParameter AddReturnValue()
        {
            var returnValue = new SqlParameter("@__return_value", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
            this.parameters.Add(returnValue);
            return returnValue;
        }

        private List<SqlParameter> OutputParameters()
        {
            // Both InputOutput (from AddOutputParameter) and Output parameters count; the return
            // value parameter does not.
            return this.parameters.FindAll(p => p.Direction == ParameterDirection.InputOutput || p.Direction == ParameterDirection.Output);
        }

        private static IHashObject ReadOutputs(List<SqlParameter> outputs, IHashObject output)
        {
            output = output ?? new HashObject();
            foreach (var parameter in outputs)
                output[parameter.ParameterName.TrimStart('@')] = parameter.Value;
            return output;
        }

        // -------------------------- Running -------------------------- //
        private DataTable Fill(string commandText, CommandType commandType)
        {
            var table = new DataTable();
            // Run's result here is the number of rows loaded, which LogSql records.
            this.Run(commandText, commandType, command =>
            {
                using (var reader = command.ExecuteReader())
                    table.Load(reader);
                return table.Rows.Count;
            });
            return table;
        }

        private object Run(string commandText, CommandType commandType, Func<SqlCommand, object> execute)
        {
            var watch = Stopwatch.StartNew();
            string error = null;
            object result = null;
            try
            {
                // Each command uses the shared connection and the current transaction, which is
                // null outside one.
                using (var command = new SqlCommand(commandText, this.Connection, this.transaction))
                {
                    command.CommandType = commandType;
                    command.CommandTimeout = this.CommandTimeout;
                    command.Parameters.AddRange(this.parameters.ToArray());
                    try
                    {
                        result = execute(command);
                    }
                    finally
                    {
                        // Removing the parameters from the command frees them from its collection.
                        // Clearing the list means the next command starts with none, even after a
                        // failure.
                        command.Parameters.Clear();
                        this.parameters.Clear();
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // Only the message is kept for the log; the exception itself is rethrown
                // unchanged.
                error = ex.Message;
                throw;
            }
            finally
            {
                // Runs on success and failure alike. The logged row count is the result when it is
                // an int (rows loaded, rows affected or an int scalar), otherwise 0.
                this.LogSql(commandText, commandType, watch.ElapsedMilliseconds, result as int? ?? 0, error);
            }
        }

        private void LogSql(string commandText, CommandType commandType, long elapsed, int rowCount, string error)
        {
            if (!this.IsLoggingSql)
                return;
            // Failures are logged whenever saveLogErrorToDb is on, whatever logSql says. Successes
            // are logged only when logSql is on and the elapsed time reaches the threshold.
            // Example: with a threshold of 500, a 120 ms query is skipped and an 800 ms one is
            // queued.
            if (error != null ? !this.saveLogErrorToDb : (!logSql || elapsed < logSqlElapsedThreshold))
                return;
            LogQueue.Add(new SqlLogItem
            {
                DateTime = DateTime.Now,
                Sql = commandType == CommandType.StoredProcedure ? null : commandText,
                ProcedureName = commandType == CommandType.StoredProcedure ? commandText : null,
                ExecuteElapsedMilliseconds = elapsed,
                ElapsedMilliseconds = elapsed,
                RowCount = rowCount,
                Error = error
            });
        }

        public void Dispose()
        {
            // A transaction still open is rolled back, so work not committed through this helper
            // is undone.
            if (this.transaction != null)
                this.RollbackTransaction();
            if (this.connection != null)
            {
                this.connection.Dispose();
                this.connection = null;
            }
        }

        // -------------------------- Conversion -------------------------- //
        private IHashObject ToHashObject(DataRow row)
        {
            var hash = new HashObject();
            foreach (DataColumn column in row.Table.Columns)
            {
                object value = row[column];
                // With fieldNameIgnoreCase, a column "UserName" is stored as "username"; DBNull is
                // stored as null.
                hash[this.fieldNameIgnoreCase ? column.ColumnName.ToLower() : column.ColumnName] = value is DBNull ? null : value;
            }
            return hash;
        }

        private IHashObjectList ToHashObjectList(DataTable table)
        {
            var list = new HashObjectList();
            foreach (DataRow row in table.Rows)
                list.Add(this.ToHashObject(row));
            return list;
        }

        /// <summary>
        /// A row as a HashObject under its column names; DBNull reads as null.
        /// </summary>
        public static IHashObject DataRowToObject(DataRow row)
        {
            // A throwaway helper with a null connection string. The conversion never reads
            // Connection, so no connection opens, and column names keep their case.
            return new DbHelper(null).ToHashObject(row);
        }

        public static IHashObjectList DataTableToObjectList(DataTable table)
        {
            return new DbHelper(null).ToHashObjectList(table);
        }

        /// <summary>
        /// The rows first .. first+count-1 of the table (as far as it has them) as an item list.
        /// </summary>
        public static _ScriptDbItemList DataTableToItemList(DataTable table, int first, int count)
        {
            var list = new _ScriptDbItemList();
            int columnCount = table.Columns.Count;
            list.fields = new string[columnCount];
            list.fieldSizes = new int[columnCount];
            list.fieldTypes = new int[columnCount];
            for (int i = 0; i < columnCount; i++)
            {
                DataColumn column = table.Columns[i];
                list.fields[i] = column.ColumnName;
                // A column without a length limit has MaxLength -1, which becomes 0.
                list.fieldSizes[i] = GetFieldSize(column.MaxLength);
                list.fieldTypes[i] = (int)GetFieldType(column.DataType);
            }
            var rows = new List<object>();
            // Example: with 12 rows, first 10 and count 5 give rows 10 and 11. With first -3 and
            // count 5, the loop starts at 0 but still ends at first+count, giving rows 0 and 1.
            for (int i = Math.Max(first, 0); i < table.Rows.Count && i < first + count; i++)
            {
                object[] values = table.Rows[i].ItemArray;
                for (int j = 0; j < values.Length; j++)
                {
                    // DBNull becomes null in each row's value array.
                    if (values[j] is DBNull)
                        values[j] = null;
                }
                rows.Add(values);
            }
            list.rows = rows.ToArray();
            return list;
        }

        /// <summary>
        /// A column's size for the client: its maximum length, or 0 when it has none.
        /// </summary>
        public static int GetFieldSize(int maxLength)
        {
            return maxLength < 0 ? 0 : maxLength;
        }

        public static DataType GetFieldType(Type type)
        {
            if (type == null)
                return DataType.String;
            // A nullable type is judged by its underlying type, so an int? column is still Number.
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(bool))
                return DataType.Boolean;
            if (type == typeof(DateTime) || type == typeof(DateTimeOffset))
                return DataType.DateTime;
            if (type == typeof(byte[]))
                return DataType.Binary;
            // Anything not matched here, such as Guid, char or string, is String.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return DataType.Number;
                default:
                    return DataType.String;
            }
        }

        /// <summary>
        /// A text to be stored through a parameter: null becomes empty.
        /// </summary>
        public static string CheckParameter(string value)
        {
            // Example: null becomes "" and any other text is returned unchanged.
            return value ?? string.Empty;
        }

        /// <summary>
        /// Runs the procedure with its parameters given by position: their names are read from the
        /// database (SqlCommandBuilder.DeriveParameters) in the procedure's order.
        /// </summary>
        public DataTable ExecuteProcedure(string procedureName, params object[] parameterValues)
        {
            using (var command = new SqlCommand(procedureName, this.Connection, this.transaction) { CommandType = CommandType.StoredProcedure })
            {
                // DeriveParameters asks the server for the procedure's parameters in declared
                // order, including the return value, which the loop skips.
                SqlCommandBuilder.DeriveParameters(command);
                int i = 0;
                foreach (SqlParameter parameter in command.Parameters)
                    if (parameter.Direction != ParameterDirection.ReturnValue && i < parameterValues.Length)
                        this.AddParameter(parameter.ParameterName, parameterValues[i++]);
            }
            // Runs through the normal path, which sends the parameters just added and then clears
            // them.
            return this.ExecuteProcedure(procedureName);
        }

        /// <summary>
        /// Runs the SQL with the parameters of the object (a key is a parameter's name).
        /// </summary>
        public DataTable ExecuteSQL(string sql, IHashObject parameters)
        {
            // AddParameter adds the '@' to a key that lacks it, and a null value is sent as
            // DBNull.
            foreach (var pair in parameters)
                this.AddParameter(pair.Key, pair.Value);
            return this.ExecuteSQL(sql);
        }
    }
}
