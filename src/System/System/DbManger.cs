/*
 * Manages one SqlSugarScope that holds the master database under ConfigId -1. It gains one
 * connection per tenant account, keyed by the logged-in user's AccountID, the first time BizDb is
 * read for that account, and that first read also attaches the command timeout and the hooks that
 * log executed and failed SQL. Most public helpers run on BizDb, so their inserts, updates,
 * queries, deletes and raw SQL go to the current user's account database, while MasterDb returns
 * the master connection. ExecuteNonQuery and GetDataTable open their own SqlConnection instead and
 * bypass those hooks. The Db field builds the master connection string through the container when
 * the type loads.
 */
using Ac.Core.Db;
using Ac.Model.System;
using SqlSugar;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using DbType = SqlSugar.DbType;

namespace System
{
    /// <summary>
    /// Every member is static and shares the one Db scope; nothing in this class removes a tenant
    /// connection once it is added.
    /// </summary>
    public class DbManger
    {
        /// <summary>
        /// ConfigId -1 marks the master database. Its connection string is fetched through the
        /// container when the class first loads, so a failure there stops DbManger from being used
        /// at all.
        /// </summary>
        private static SqlSugarScope Db = new SqlSugarScope(new ConnectionConfig()
        {
            ConfigId = -1,
            DbType = DbType.SqlServer,
            ConnectionString = GetMasterDbConnectionString(),   //必须有
            IsAutoCloseConnection = true,
        },
        (db) =>
        {

        });

        /// <summary>
        /// 获取当前账套用户的数据库
        /// </summary>
        public static ISqlSugarClient BizDb
        {
            get
            {
                // The user is read once here, so the key used to test, add and finally fetch the
                // connection is the same AccountID throughout this call.
                var user = LoginUserInfo.GetUserInfo();
                // One connection is added for each AccountID, the first time that account is used;
                // its logging hooks look up the current user for each statement.
                if (!Db.IsAnyConnection(user.AccountID))
                {
                    // ConfigId is the account id, and IsAutoCloseConnection makes SqlSugar close
                    // the connection after each operation instead of keeping it open between
                    // calls.
                    Db.AddConnection(new ConnectionConfig()
                    {
                        ConfigId = user.AccountID,
                        ConnectionString = user.ConnectionString, //必须有
                        DbType = DbType.SqlServer,
                        IsAutoCloseConnection = true,
                    });
                    // The timeout and the two hooks below are set on this account's connection
                    // object only; the lambdas capture currentDb so they can read the timing and
                    // stack trace of the statement that just ran.
                    var currentDb = Db.GetConnection(user.AccountID);//联合事务
                    // This is a process-wide setting, switched on when any account database is
                    // first added.
                    StaticConfig.EnableAllWhereIF = true;
                    // Command timeout of 3600 seconds, i.e. one hour.
                    currentDb.Ado.CommandTimeOut = 3600;
                    // Runs after each statement this connection executes. With SQL logging on, the
                    // record is built before the threshold check, so the user lookup and SQL
                    // rendering happen even for statements that are then skipped.
                    currentDb.Aop.OnLogExecuted = (sql, pars) =>
                    {
                        // Both log settings are read on every statement, so they can be changed at
                        // run time.
                        if (!AppSettings.AcSqlLogEnable && !AppSettings.AcSqlTxtLogEnable)
                            return;
                        // Element 1 of the trace is taken as the caller; the list must have at
                        // least two frames.
                        var stackTraceInfo = currentDb.Ado.SqlStackTrace.MyStackTraceList[1];
                        // The user is fetched again when the statement runs rather than taken from
                        // the getter, so the record holds whoever GetUserInfo returns at that
                        // moment.
                        var logUser = LoginUserInfo.GetUserInfo();
                        // SqlSugar renders the SQL and its parameters into one statement string
                        // for the log, and Timer takes the execution time SqlSugar measured for
                        // this statement.
                        var sqlLog = new SqlLogDb()
                        {
                            ConnectionString = logUser.ConnectionString,
                            TenantId = logUser.AccountID,
                            CreatorId = logUser.UserID,
                            Timer = currentDb.Ado.SqlExecutionTime.TotalMilliseconds,
                            SqlStatement = UtilMethods.GetSqlString(DbType.SqlServer, sql, pars, false)
                        };

                        // The caller frame's own file, line and method are preferred; SqlSugar's
                        // first recorded file details are the fallback.
                        if (!string.IsNullOrEmpty(stackTraceInfo.FileName))
                        {
                            // Keeps only the file name after the last backslash, e.g.
                            // "C:\\src\\A.cs" gives "A.cs"; with no backslash, sep is -1 and the
                            // whole name is kept.
                            int sep = stackTraceInfo.FileName.LastIndexOf("\\");
                            sqlLog.FileName = stackTraceInfo.FileName.Substring(sep + 1, stackTraceInfo.FileName.Length - sep - 1);
                            sqlLog.FirstLine = stackTraceInfo.Line;
                            sqlLog.MethodName = stackTraceInfo.MethodName;
                        }
                        else
                        {
                            // In the fallback, line and method are copied even when the first file
                            // name is also empty, leaving FileName unset.
                            var firstFile = currentDb.Ado.SqlStackTrace;
                            if (!string.IsNullOrEmpty(firstFile.FirstFileName))
                            {
                                int sep = firstFile.FirstFileName.LastIndexOf("\\");
                                sqlLog.FileName = firstFile.FirstFileName.Substring(sep + 1, firstFile.FirstFileName.Length - sep - 1);
                            }
                            sqlLog.FirstLine = firstFile.FirstLine;
                            sqlLog.MethodName = firstFile.FirstMethodName;
                        }

                        // The threshold is compared in milliseconds: with AcSqlLogMilliSecond 500,
                        // a 620 ms statement is written and a 40 ms one is skipped.
                        if (AppSettings.AcSqlLogEnable)
                        {
                            // A threshold of 0 logs every statement; otherwise only those that
                            // take at least that many milliseconds.
                            if (AppSettings.AcSqlLogMilliSecond == 0 || currentDb.Ado.SqlExecutionTime.TotalMilliseconds >= AppSettings.AcSqlLogMilliSecond)
                            {
                                // The log provider is resolved from the container on every write
                                // rather than held in a field.
                                IocManager.Resolve<ISqlLogProvider>().WriteExecuted(sqlLog);
                            }
                        }
                        // The text copy ignores the millisecond threshold, so with text logging on
                        // every statement is written to text.
                        if (AppSettings.AcSqlTxtLogEnable)
                        {
                            IocManager.Resolve<ISqlLogProvider>().WriteExecutedToTxt(sqlLog);
                        }
                    };

                    //错误SQL日志
                    currentDb.Aop.OnError = (sqlException) =>
                    {
                        // OnError receives SqlSugar's exception for the failed statement; its
                        // Parametres are cast with as, so a value that is not a SugarParameter
                        // array reaches GetSqlString as null.
                        var logUser = LoginUserInfo.GetUserInfo();
                        var sqlLog = new SqlLogDb()
                        {
                            ConnectionString = logUser.ConnectionString,
                            TenantId = logUser.AccountID,
                            CreatorId = logUser.UserID,
                            ErrorMessage = sqlException.Message,
                            SqlStatement = UtilMethods.GetSqlString(DbType.SqlServer, sqlException.Sql, sqlException.Parametres as SugarParameter[], false)
                        };
                        // Errors always go to the log provider; the text file copy depends on the
                        // setting.
                        var logProvider = IocManager.Resolve<ISqlLogProvider>();
                        logProvider.WriteError(sqlLog);
                        if (AppSettings.AcSqlTxtLogEnable)
                        {
                            logProvider.WriteErrorToTxt(sqlLog);
                        }
                    };
                }
                // Each call resolves the current user again, so the connection follows whoever is
                // logged in.
                return Db.GetConnection(user.AccountID);
            }
        }

        /// <summary>
        /// 获取母库所有账套信息
        /// </summary>
        public static ISqlSugarClient MasterDb
        {
            get
            {
                // ConfigId -1 is the master connection created with the scope, so it needs no add
                // step, unlike the account connections.
                return Db.GetConnection(-1);
            }
        }

        /// <summary>
        /// Called by the Db field initializer, so it runs once when the class is first used; the
        /// provider from the container supplies the server, login and database name.
        /// </summary>
        private static string GetMasterDbConnectionString()
        {
            try
            {
                return ToConnectionString(IocManager.Resolve<IDbMasterProvider>().GetDbConnectionInfo());
            }
            catch (Exception e)
            {
                // Only the message is logged before the exception is rethrown to the initializer.
                LogTools.Error(e.Message);
                throw e;
            }
        }

        #region 新增

        /// <summary>
        /// Returns the row count from ExecuteCommand, not a generated key.
        /// </summary>
        public static int Insertable<T>(T entity) where T : class, new()
        {
            int result = 0;
            // IgnoreColumns(true) leaves out columns whose value is null.
            result = BizDb.Insertable(entity).IgnoreColumns(true).ExecuteCommand();
            return result;
        }

        public static int InsertableAppointColumns<T>(T entity, Expression<Func<T, object>> columns) where T : class, new()
        {
            int result = 0;
            // InsertColumns limits the insert to the chosen columns, and IgnoreColumns(true) then
            // drops any of those whose value is null.
            result = BizDb.Insertable(entity).InsertColumns(columns).IgnoreColumns(true).ExecuteCommand();
            return result;
        }

        public static int InsertableIgnoreColumns<T>(T entity, Expression<Func<T, object>> columns) where T : class, new()
        {
            int result = 0;
            // The named columns are left out, and so are all columns whose value is null.
            result = BizDb.Insertable(entity).IgnoreColumns(columns).IgnoreColumns(true).ExecuteCommand();
            return result;
        }

        public static int InsertableList<T>(List<T> entityList, Expression<Func<T, object>> columns = null) where T : class, new()
        {
            int result = 0;
            if (columns == null)
            {
                // Unlike the single-entity inserts, the list inserts include null columns.
                result = BizDb.Insertable(entityList).ExecuteCommand();
            }
            else
            {
                // With a column expression, only those columns are inserted for each entity, null
                // values included.
                result = BizDb.Insertable(entityList).InsertColumns(columns).ExecuteCommand();
            }
            return result;
        }

        public static int InsertableBulk<T>(List<T> entityList) where T : class, new()
        {
            // Bulk copy goes past the per-statement AOP logging used for normal commands.
            return BizDb.Fastest<T>().BulkCopy(entityList);
        }

        #endregion 新增

        #region 更新

        /// <summary>
        /// Matches the row by the entity's primary key and writes all of its columns, so a null
        /// property overwrites the stored value.
        /// </summary>
        public static int Updateable<T>(T entity) where T : class, new()
        {
            return BizDb.Updateable(entity).ExecuteCommand();
        }

        public static int UpdateableAppointColumns<T>(T entity, Expression<Func<T, object>> columns) where T : class, new()
        {
            // Only the chosen columns are written; the row is still matched by primary key.
            return BizDb.Updateable(entity).UpdateColumns(columns).ExecuteCommand();
        }

        public static int UpdateableIgnoreColumns<T>(T entity, Expression<Func<T, object>> columns) where T : class, new()
        {
            // Every column except the chosen ones is written, nulls included.
            return BizDb.Updateable(entity).IgnoreColumns(columns).ExecuteCommand();
        }

        public static int Updateable<T>(List<T> entityList) where T : class, new()
        {
            // Each entity is matched by its own primary key; the result is the total count of
            // affected rows.
            return BizDb.Updateable(entityList).ExecuteCommand();
        }

        public static int UpdateableAppointColumns<T>(List<T> entityList, Expression<Func<T, object>> columns) where T : class, new()
        {
            return BizDb.Updateable(entityList).UpdateColumns(columns).ExecuteCommand();
        }

        public static int UpdateableIgnoreColumns<T>(List<T> entityList, Expression<Func<T, object>> columns) where T : class, new()
        {
            return BizDb.Updateable(entityList).IgnoreColumns(columns).ExecuteCommand();
        }

        public static int UpdateableBulk<T>(List<T> entityList) where T : class, new()
        {
            return BizDb.Fastest<T>().BulkUpdate(entityList);
        }

        /// <summary>
        /// Sets columns from an expression such as it =&gt; new T { Name = "x" } on every row where
        /// condition holds, without loading entities first.
        /// </summary>
        public static int Updateable<T>(Expression<Func<T, T>> columns, Expression<Func<T, bool>> condition) where T : class, new()
        {
            return BizDb.Updateable<T>().SetColumns(columns).Where(condition).ExecuteCommand();
        }

        /// <summary>
        /// Returns an unexecuted builder bound to the current user's account connection; nothing
        /// runs until the caller executes it.
        /// </summary>
        public static IUpdateable<T> Updateable<T>() where T : class, new()
        {
            return BizDb.Updateable<T>();
        }

        public static IUpdateable<T> Updateables<T>(List<T> UpdateObjs) where T : class, new()
        {
            // Like the list update above, but returned unexecuted so the caller can add column
            // choices first.
            return BizDb.Updateable(UpdateObjs);
        }

        #endregion 更新

        #region 查询
        public static T GetModelById<T>(long id) where T : BaseDb
        {
            // First returns null when no row has that id.
            return BizDb.Queryable<T>().First(a => a.Id == id);
        }
        public static T GetFirst<T>(Expression<Func<T, bool>> expression)
        {
            // Returns default (null for classes) when nothing matches, otherwise the first row the
            // query returns.
            return BizDb.Queryable<T>().Where(expression).First();
        }
        public static List<T> GetList<T>(params long[] ids) where T : BaseDb
        {
            // An empty ids array matches no rows.
            return BizDb.Queryable<T>().Where(a => ids.Contains(a.Id)).ToList();
        }
        public static List<T> GetList<T>()
        {
            // Loads the whole table with no filter.
            return BizDb.Queryable<T>().ToList();
        }

        public static List<T> GetList<T>(Expression<Func<T, bool>> expression)
        {
            return BizDb.Queryable<T>().Where(expression).ToList();
        }

        public static List<T> GetList<T>(Expressionable<T> expression) where T : class, new()
        {
            // ToExpression joins the conditions collected in the Expressionable into one
            // predicate.
            return BizDb.Queryable<T>().Where(expression.ToExpression()).ToList();
        }

        public static ISugarQueryable<T> Queryable<T>() where T : class, new()
        {
            // Returns an unexecuted query that the caller can extend with Where, OrderBy or
            // paging.
            return BizDb.Queryable<T>();
        }

        /// <summary>
        /// 两表连接查询，如 Queryable&lt;A, B&gt;((a, b) =&gt; new object[] { JoinType.Inner, a.Sid == b.sid })
        /// </summary>
        public static ISugarQueryable<T, T2> Queryable<T, T2>(Expression<Func<T, T2, object[]>> joinExpression) where T : class, new() where T2 : class, new()
        {
            return BizDb.Queryable(joinExpression);
        }

        public static ISugarQueryable<T> SqlQueryable<T>(string sql) where T : class, new()
        {
            // The given SQL becomes the source of the query, so callers can keep chaining onto it.
            return BizDb.SqlQueryable<T>(sql);
        }

        #endregion

        #region 删除

        public static int Deleteable<T>(params long[] id) where T : class, new()
        {
            // Deletes the rows whose primary key is among the given ids.
            return BizDb.Deleteable<T>().In(id).ExecuteCommand();
        }

        public static int Deleteable<T>(T entity) where T : class, new()
        {
            // The row is found by the entity's primary key.
            return BizDb.Deleteable(entity).ExecuteCommand();
        }

        public static int Deleteable<T>(List<T> entityList) where T : class, new()
        {
            return BizDb.Deleteable(entityList).ExecuteCommand();
        }

        public static int Deleteable(string tableName, string sqlWhere, object parameters = null)
        {
            // The table name is put inside brackets, but the where text goes in as written; only
            // its values are passed as parameters.
            return BizDb.Deleteable<object>().AS($"[{tableName}]").Where(sqlWhere, parameters).ExecuteCommand();
        }

        public static int Deleteable(string tableName, string whereString, params SugarParameter[] parameters)
        {
            // Same as the overload above, with the where values given as SugarParameter objects.
            return BizDb.Deleteable<object>().AS($"[{tableName}]").Where(whereString, parameters).ExecuteCommand();
        }

        public static int Deleteable<T>(Expression<Func<T, bool>> expression) where T : class, new()
        {
            // Deletes every row the predicate matches in one statement.
            return BizDb.Deleteable<T>().Where(expression).ExecuteCommand();
        }

        public static IDeleteable<T> Deleteable<T>() where T : class, new()
        {
            // Returns an unexecuted delete builder; nothing is removed until the caller executes
            // it.
            return BizDb.Deleteable<T>();
        }

        public static bool TruncateTable<T>() where T : class, new()
        {
            // TRUNCATE removes every row of T's mapped table in the account database.
            return BizDb.DbMaintenance.TruncateTable<T>();
        }

        public static bool TruncateTable(string tableName)
        {
            // Truncates the named table in the current account database.
            return BizDb.DbMaintenance.TruncateTable(tableName);
        }

        #endregion

        #region 执行SQL

        /// <summary>
        /// Each read goes through BizDb, so raw SQL runs on the current account connection with its
        /// logging and error hooks.
        /// </summary>
        public static IAdo Ado { get { return BizDb.Ado; } }

        /// <summary>
        /// A SqlException is logged and 0 is returned, so an error can't be told apart from zero
        /// rows affected.
        /// </summary>
        internal static int ExecuteNonQuery(string connectionString, string commandText, params SqlParameter[] par)
        {
            // The using blocks dispose the connection and command on every path, including
            // exceptions other than SqlException, which are not caught here.
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                using (SqlCommand cmd = new SqlCommand(commandText, con))
                {
                    try
                    {
                        // A new connection starts closed, so this always opens it.
                        if (con.State != ConnectionState.Open)
                        {
                            con.Open();
                        }
                        if (par != null)
                        {
                            // The same SqlParameter objects are added; ADO.NET lets a parameter
                            // belong to one collection at a time, so callers pass fresh ones for
                            // each call.
                            cmd.Parameters.AddRange(par);
                        }
                        // Gives the rows affected, or -1 for statements that report no row count.
                        int result = cmd.ExecuteNonQuery();
                        if (con.State != ConnectionState.Closed)
                        {
                            con.Close();
                        }
                        return result;
                    }
                    catch (SqlException ex)
                    {
                        LogTools.Error(ex.Message);
                        if (con.State != ConnectionState.Closed)
                        {
                            con.Close();
                        }
                    }
                }
            }
            // Reached only after a SqlException.
            return 0;
        }

        private static DataTable GetDataTable(string commandText, params SqlParameter[] par)
        {
            // Uses the current user's connection string directly, not the SqlSugar pool; a
            // SqlException gives null.
            using (SqlConnection con = new SqlConnection(LoginUserInfo.GetUserInfo().ConnectionString))
            {
                using (SqlCommand cmd = new SqlCommand(commandText, con))
                {
                    try
                    {
                        if (con.State != ConnectionState.Open)
                        {
                            con.Open();
                        }

                        if (par != null)
                        {
                            cmd.Parameters.AddRange(par);
                        }

                        DataTable dt = new DataTable();
                        SqlDataAdapter sqlda = new SqlDataAdapter(cmd);
                        // Fill runs the query and loads every returned row into dt; since the
                        // connection is already open, the adapter leaves it open.
                        sqlda.Fill(dt);

                        if (con.State != ConnectionState.Closed)
                        {
                            con.Close();
                        }
                        return dt;
                    }
                    catch (SqlException ex)
                    {
                        if (con.State != ConnectionState.Closed)
                        {
                            con.Close();
                        }
                        LogTools.Error(ex.Message);
                    }
                }
            }
            // Reached only after a SqlException, so callers must handle null.
            return null;
        }

        /// <summary>
        /// 获取最终执行的SQL
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="pars"></param>
        /// <returns></returns>
        private static string ToSql(string sql, SugarParameter[] pars)
        {
            // pars must not be null; each parameter name is replaced wherever it appears in the
            // text.
            foreach (var item in pars)
            {
                // String and DateTime values are put in quotes, and a null value becomes an empty
                // string, so the SQL is only for reading.
                if (item.DbType == System.Data.DbType.String || item.DbType == System.Data.DbType.DateTime)
                    sql = sql.Replace($"{item.ParameterName}", item.Value != null ? $"'{item.Value.ToString()}'" : string.Empty);
                else
                    sql = sql.Replace(item.ParameterName, item.Value != null ? item.Value.ToString() : string.Empty);
            }
            return sql;
        }

        /// <summary>
        /// Example: Server db1, UserName u1, Password p1 and Name Ac01 give Data Source=db1;User
        /// ID=u1;Password=p1;Initial Catalog=Ac01;Persist Security Info=False;
        /// </summary>
        public static string ToConnectionString(DbConnectionModel model)
        {
            // Builds a SQL Server connection string with SQL login from the model fields, used as
            // they are.
            return $"Data Source={model.Server};User ID={model.UserName};Password={model.Password};Initial Catalog={model.Name};Persist Security Info=False;";
        }

        #endregion
    }
}
