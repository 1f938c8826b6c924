/*
 * Extension methods on IORMContext give one call surface for raw SQL, scalar and stored-procedure
 * calls, DataTable loading, and entity get, list, count, insert, update and delete. Parameters
 * arrive as plain objects and are converted per call with ToDapperParameters or ToSugarParameters,
 * depending on whether the call goes through Dapper-style calls or through the Ado(...) and
 * Client(...) accessors. Predicate objects become an IPredicate, which writes a WHERE fragment and
 * fills a SqlParameters collection that is converted only after that. The DataTable helpers first
 * let ProcedureIfName pick the command type, then read every result set of the reader into tables.
 * The Insertable, Updateable, Deleteable and Queryable methods only wrap the context in the
 * SqlSugarInsertable, SqlSugarUpdateable, SqlSugarDeleteable and SqlSugarQueryable types, which
 * the caller finishes.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using System.Linq;
using JalviTec.ORM.DapperExtensions;
using JalviTec.ORM.SqlSugarExs;
using SqlSugar;
using JalviTec.ORM.Common;

namespace JalviTec.ORM
{
  public static class IORMContextExtensions
  {
    /// <summary>
    /// Enumerable.ToList always builds a new list, even when source is already a List&lt;T&gt;, and
    /// a null source throws ArgumentNullException.
    /// </summary>
    public static List<T> AsList<T>(this IEnumerable<T> source)
    {
      return source.ToList();
    }
    #region NativeSQL
    public static IDataReader QueryDataReader(this IORMContext dbContext, string sql, object param = null, IDbTransaction dbTransaction = null, int? timeout = null, CommandType commandType = CommandType.Text)
    {

      // The open reader is returned as is, so the caller owns it and must close or dispose it.
      return dbContext.ExecuteReader(sql, param.ToDapperParameters(), dbTransaction, timeout, commandType);
    }

    public static T ExecuteSingle<T>(this IORMContext cnn, T defaultValue, string sql, object param = null, IDbTransaction dbTransaction = null, int? timeout = null, CommandType mandType = CommandType.Text)
    {
      // Any exception and a null scalar both give defaultValue, so a caller cannot tell a failed
      // query from one that returned nothing.
      try
      {
        var a = cnn.ExecuteScalar<T>(sql, param, dbTransaction, timeout, mandType);
        if (a == null)
          return defaultValue;
        return a;
      }
      catch { return defaultValue; }
    }
    public static T ExecuteScalar<T>(this IORMContext dbContext, string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = null, CommandType? commandType = null)
    {
      // The raw scalar from the Ado object is converted to T by Utils.ToPrimitiveType rather than
      // cast directly.
      return Utils.ToPrimitiveType<T>(dbContext.Ado(commandType, transaction, commandTimeout).GetScalar(sql, param.ToSugarParameters()));
    }
    public static int Execute(this IORMContext dbContext, string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = null, CommandType? commandType = null)
    {
      // The context is cast to IDbConnection so that Dapper's SqlMapper.Execute runs the statement
      // and returns its affected-row count.
      return SqlMapper.Execute((IDbConnection)dbContext, sql, param.ToDapperParameters(), transaction, commandTimeout, commandType);
    }
    public static IEnumerable<dynamic> Query(this IORMContext dbContext, string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = null, CommandType? commandType = null)
    {
      // The extra true argument cannot bind to this method's int? parameter, so it selects another
      // Query overload. Dropping it would make the arguments match this method again and make it
      // call itself without end.
      return dbContext.Query(sql,param.ToDapperParameters(),transaction,true, commandTimeout,commandType);
    }
    public static IEnumerable<T> Query<T>(this IORMContext dbContext, string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = null, CommandType? commandType = null)
    {
      // As in the untyped Query above, the true argument keeps this call from resolving back to
      // this same method.
      return dbContext.Query<T>(sql, param.ToDapperParameters(), transaction, true, commandTimeout, commandType);
    }

    public static T QuerySingle<T>(this IORMContext dbContext, string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = null, CommandType? commandType = null)
    {
      return dbContext.Ado(commandType, transaction, commandTimeout).SqlQuerySingle<T>(sql, param.ToSugarParameters());
    }

    public static T QueryFirstOrDefault<T>(this IORMContext dbContext, string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = null, CommandType? commandType = null)
    {
      // The unconverted param is passed on, because the Query<T> above converts it; an empty
      // result gives default(T).
      return dbContext.Query<T>(sql, param, transaction, commandTimeout, commandType).FirstOrDefault();
    }

    public static dynamic QueryFirstOrDefault(this IORMContext dbContext, string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = null, CommandType? commandType = null)
    {
      // Goes through the untyped Query above, so each row is a dynamic object, and null is
      // returned when there are no rows.
      return dbContext.Query(sql, param, transaction, commandTimeout, commandType).FirstOrDefault();
    }

    /// <summary>
    /// sqlsugar usage(不要轻易使用，destroies):https://www.donet5.com/Home/Doc?typeId=2330
    /// </summary>
    /// <param name="dbContext"></param>
    /// <param name="procedureName"></param>
    /// <param name="param"></param>
    /// <param name="dbTransaction"></param>
    /// <param name="timeout"></param>
    /// <returns></returns>
    public static int ExecuteReturnValueProcedure(this IORMContext dbContext, string procedureName, SqlParameters param = null, IDbTransaction dbTransaction = null, int? timeout = null)
    {
      // When the caller passes a SqlParameters, that same instance gets the return-value parameter
      // added, so it still holds it after the call.
      var sqlParameters = param == null ? new SqlParameters() : param;
      sqlParameters.Add("@exec_returnValue", null, System.Data.DbType.Int32, ParameterDirection.ReturnValue);

      dbContext.Ado(CommandType.StoredProcedure, dbTransaction, timeout).ExecuteCommand(procedureName, sqlParameters.GetSugarParameters());

      // The return value can be read only after ExecuteCommand has run the procedure and filled
      // the ReturnValue parameter.
      return sqlParameters.Get<int>("@exec_returnValue");
    }
    public static int ExecuteNonQueryProcedure(this IORMContext dbContext, string procedureName, object param = null, IDbTransaction dbTransaction = null, int? timeout = null)
    {
      // The result is whatever count ExecuteCommand reports; nothing is read back into param.
      var result = dbContext.Ado(CommandType.StoredProcedure, dbTransaction, timeout).ExecuteCommand(procedureName, param.ToSugarParameters());
      return result;
    }
    /// <summary>
    /// QueryDataTable and ExecuteProcedureEx take a stored procedure's bare name or SQL text under
    /// the default command type: a text that is one name (no blank) runs as the procedure.
    /// </summary>
    private static CommandType ProcedureIfName(string sql, CommandType mandType)
    {
      // Only CommandType.Text is ever changed. The pattern accepts one token made of word
      // characters, dots and square brackets, with optional surrounding blanks. For example,
      // "dbo.GetOrders" and "[dbo].[GetOrders]" run as procedures, "select 1" stays text because
      // of the blank, and null becomes "" and stays text because the pattern needs at least one
      // character.
      return mandType == CommandType.Text && System.Text.RegularExpressions.Regex.IsMatch(sql ?? "", @"^\s*[\w.\[\]]+\s*$")
        ? CommandType.StoredProcedure : mandType;
    }
    public static DataTable[] ExecuteProcedureEx(this IORMContext dbContext, string sql, object param = null, IDbTransaction dbTransaction = null, int? timeout = null, CommandType mandType = CommandType.Text,bool columnNameToLower = true)
    {
      IDataReader reader = null;
      try
      {
        // This empty array is only a starting value; IDataReaderToDataTables replaces it.
        DataTable[] dts = new List<DataTable>().ToArray();
        var ado = dbContext.Ado(ProcedureIfName(sql, mandType), dbTransaction, timeout);
        // IDataReaderToDataTables closes the reader itself, so the finally check on IsClosed stops
        // a second Close.
        using (reader = ado.GetDataReader(sql, param.ToSugarParameters()))
        {
          dts = IDataReaderToDataTables(reader, columnNameToLower);
        }
        // This runs only after the using block, so the reader is already closed; with ADO.NET,
        // output parameter values are generally available only once a data reader is closed.
        ado.SetDataReaderParameters(param);
        return dts;
      }
      catch(Exception)
      {
        throw;
      }
      finally
      {
        if (reader != null && !reader.IsClosed)
          reader.Close();
      }
    }
    /// <summary>
    /// Only the first result set of the reader is loaded into the table; any later result sets are
    /// not read.
    /// </summary>
    public static DataTable QueryDataTable(this IORMContext dbContext, string sql, object param = null, IDbTransaction dbTransaction = null, int? timeout = null, CommandType mandType = CommandType.Text,bool columnNameToLower = true)
    {
      IDataReader reader = null;
      try
      {
        DataTable dt = new DataTable();
        var ado = dbContext.Ado(ProcedureIfName(sql, mandType), dbTransaction, timeout);
        using (reader = ado.GetDataReader(sql, param.ToSugarParameters()))
        {
          dt = IDataReaderToDataTable(reader, columnNameToLower);
        }
        // As in ExecuteProcedureEx, this is placed after the reader has been disposed.
        ado.SetDataReaderParameters(param);
        return dt;
      }
      catch (Exception)
      {
        throw;
      }
      finally
      {
        if (reader != null && !reader.IsClosed)
          reader.Close();
      }
    }
    private static DataTable IDataReaderToDataTable(IDataReader reader, bool columnNameToLower = true)
    {
      DataTable dt = new DataTable();

      // Each column takes its name and field type from the reader's schema, so an empty result
      // still produces a table with columns and no rows.
      int FieldCount = reader.FieldCount;
      for (int i = 0; i <FieldCount ; i++)
      {
        // A repeated name, including one that lower-casing makes the same, gets a counter suffix.
        string columnName = columnNameToLower ? reader.GetName(i).ToLower() : reader.GetName(i);
        string baseName = columnName;
        int count = 1;
        // The counter starts at 2. For example, with lower-casing, "Id", "ID", "id" become "id",
        // "id2", "id3". A later real column named "id2" would then become "id22".
        while (dt.Columns.Contains(columnName))
          columnName = baseName + (++count).ToString();
        dt.Columns.Add(columnName, reader.GetFieldType(i));
      }
      // BeginLoadData suspends notifications, index upkeep and constraint checks until
      // EndLoadData, which speeds up bulk loading.
      dt.BeginLoadData();
      // One buffer is reused for every row, since LoadDataRow copies the values into the new row.
      object[] values = new object[FieldCount];
      while (reader.Read())
      {
        reader.GetValues(values);
        // Passing true accepts changes, so the loaded rows are in the Unchanged state rather than
        // Added.
        dt.LoadDataRow(values, true);
      }
      dt.EndLoadData();
      return dt;
    }

    private static DataTable[] IDataReaderToDataTables(IDataReader reader, bool columnNameToLower = true)
    {
      IList<DataTable> result = new List<DataTable>();

      try
      {
        // The do-while reads the current result set before NextResult is called, so the first set
        // is never skipped. Each set becomes one table, in the order the sets arrive.
        do
        {
          var dt = IDataReaderToDataTable(reader, columnNameToLower);
          result.Add(dt);
        }
        while (reader.NextResult());
      }
      finally
      {
        // The reader is closed here even when loading a table throws, and callers rely on this.
        if (reader != null && !reader.IsClosed) reader.Close();
      }

      var resultArray = new DataTable[result.Count];
      result.CopyTo(resultArray, 0);
      return resultArray;
    }

    public static DataRow ExecuteFirstRowSQL(this IORMContext dbContext, string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = null, CommandType? commandType = null)
    {
      // The command timeout parameter is not passed here; only the command type and the
      // transaction reach the Ado accessor.
      var dt = dbContext.Ado(commandType, transaction).GetDataTable(sql, param.ToSugarParameters());
      if (dt == null)
        return null;
      if (dt.Rows == null)
        return null;

      // Two or more rows throw, with a message that includes the SQL text and the row count. Zero
      // rows, or a null table or row collection, give null. Exactly one row is returned.
      if (dt.Rows.Count >= 2)
      {
        throw new InvalidOperationException(string.Format("执行SQL“{0}”时期待返回一行，现在返回了 {1} 行", sql, dt.Rows.Count));

      }

      if (dt.Rows.Count <= 0)
      {
        return null;
      }

      return dt.Rows[0];
    }
    #endregion

    #region DapperExtensions
    public static T Get<T>(this IORMContext dbContext,object id, IDbTransaction transaction = null, int? commandTimeout = null) where T : class,new()
    {
      // The client is taken through Set and Client with the timeout and transaction, not through
      // the Client(transaction, timeout) form that the other entity methods use.
      var client = SqlSugarContextExtensions.Client(SqlSugarContextExtensions.Set(dbContext, commandTimeout, transaction));

      // Only the first non-ignored primary-key column is used, so T must have one; if it has none,
      // FirstOrDefault gives null and reading DbColumnName throws.
      var primaryKey = client.EntityMaintenance.GetEntityInfo<T>().Columns
        .Where(it => !it.IsIgnore && it.IsPrimarykey).FirstOrDefault().DbColumnName;
      return client.Queryable<T>().Where(new List<IConditionalModel>() {
        new ConditionalModel()
        {
          FieldName = primaryKey,
          ConditionalType = ConditionalType.Equal,
          FieldValue = Convert.ToString((dynamic)id)
        }
      }).First();
    }

    public static IEnumerable<T> GetList<T>(this IORMContext dbContext, object predicate = null, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
    {
      var datas = dbContext.Client(transaction, commandTimeout).Queryable<T>();
      // With a null predicate no WHERE is added and every row of T is returned.
      if (predicate != null)
      {
        var param = new SqlParameters();
        // GetSql fills param while it writes the fragment, so ToSugarParameters must run after it,
        // not before.
        var whereSql = ReflectionHelper.GetPredicate<T>(predicate).GetSql(dbContext, param);
        datas = datas.Where(whereSql, param.ToSugarParameters());
      }
      return datas.ToList();
    }

    public static int Count<T>(this IORMContext dbContext, object predicate = null, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
    {
      var datas = dbContext.Client(transaction, commandTimeout).Queryable<T>();
      // The filter is built in the same way as in GetList; with no predicate, every row is
      // counted.
      if(predicate!=null)
      {
        var param = new SqlParameters();
        var whereSql = ReflectionHelper.GetPredicate<T>(predicate).GetSql(dbContext, param);
        datas = datas.Where(whereSql, param.ToSugarParameters());
      }
      return datas.Count();
    }

    public static IEnumerable<TReturn> Query<TFirst, TSecond, TReturn>(this IORMContext cnn, string sql, Func<TFirst, TSecond, TReturn> map, object param = null, IDbTransaction transaction = null, string splitOn = "Id", int? commandTimeout = null, CommandType? commandType = null)
    {
      // Passes buffered true and splitOn, which defaults to "Id"; map joins the two row parts into
      // one TReturn.
      return cnn.Query(sql, map, param.ToDapperParameters(), transaction, true, splitOn, commandTimeout, commandType);
    }

    public static IDeleteable<T> Deleteable<T>(this IORMContext dbContext, IDbTransaction transaction = null) where T : class, new()
    {
      // Only the context is passed to the builder; the transaction parameter is not used here.
      return new SqlSugarDeleteable<T>(dbContext);
    }
    public static bool Delete<T>(this IORMContext dbContext, T entity, IDbTransaction transaction = null, int? commandTimeout = default) where T: class,new()
    {
      // ExecuteCommandHasChange gives true when at least one row was affected.
      return dbContext.Client(transaction, commandTimeout).Deleteable<T>(entity).ExecuteCommandHasChange();
    }
    public static bool DeleteWithPrimaryKey<T>(this IORMContext dbContext, object primaryKeyValue, IDbTransaction transaction = null, int? commandTimeout = default) where T : class, new()
    {
      // The dynamic cast defers overload choice to run time, so the Deleteable overload is picked
      // by the key value's actual type.
      SqlSugar.IDeleteable<T> deleteable = dbContext.Client(transaction, commandTimeout).Deleteable<T>((dynamic)primaryKeyValue);
      return deleteable.ExecuteCommandHasChange();
    }

    public static bool Delete<T>(this IORMContext dbContext, object predicate, IDbTransaction transaction = null, int? commandTimeout = null) where T : class, new()
    {
      var param = new SqlParameters();
      // Unlike GetList and Count, there is no null check, so a predicate object is always turned
      // into a WHERE fragment.
      var whereSql = ReflectionHelper.GetPredicate<T>(predicate).GetSql(dbContext,param);
      return dbContext.Client(transaction, commandTimeout).Deleteable<T>().Where(whereSql, param.ToSugarParameters()).ExecuteCommandHasChange();
    }

    public static IInsertable<T> Insertable<T>(this IORMContext dbContext, T entity, IDbTransaction transaction = null) where T : class, new()
    {
      // A single entity is wrapped in a one-item list so that one builder type serves both this
      // call and InsertableRange.
      return new SqlSugarInsertable<T>(dbContext, new List<T>() { entity });
    }
    public static IInsertable<T> InsertableRange<T>(this IORMContext dbContext, IEnumerable<T> entitys, IDbTransaction transaction = null) where T : class, new()
    {
      return new SqlSugarInsertable<T>(dbContext, entitys.ToList());
    }
    public static void Insert<T>(this IORMContext dbContext,IEnumerable<T> entities, IDbTransaction transaction = null, int? commandTimeout = null) where T:class,new()
    {
      // The count returned by ExecuteCommand is discarded, so callers get no feedback on how many
      // rows were inserted.
      dbContext.Client(transaction, commandTimeout).Insertable<T>(entities.ToList()).ExecuteCommand();
    }
    /// <summary>
    /// Returns the generated identity as a long; InsertEntity below returns it as an int.
    /// </summary>
    public static long InsertLong<T>(this IORMContext dbContext, T entity, IDbTransaction transaction = null, int? commandTimeout = null) where T:class,new()
    {
      return dbContext.Client(transaction, commandTimeout).Insertable<T>(entity).ExecuteReturnBigIdentity();
    }
    public static int InsertEntity<T>(this IORMContext dbContext, T entity, IDbTransaction transaction = null, int? commandTimeout = null) where T : class, new()
    {
      return dbContext.Client(transaction, commandTimeout).Insertable<T>(entity).ExecuteReturnIdentity();
    }

    public static IQueryable<T> Queryable<T>(this IORMContext dbContext)
    {
      return new SqlSugarQueryable<T>(dbContext);
    }

    /// <summary>
    /// Each arity from two to eleven types has two forms. The SqlJoinInfos form passes the join
    /// expression to the constructor. The bool form builds the queryable first and then applies the
    /// expression through its Queryable method.
    /// </summary>
    public static IQueryable<T, T2> Queryable<T, T2>(this IORMContext dbContext, Expression<Func<T, T2, SqlJoinInfos>> joinExpression)
    {
      return new SqlSugarQueryable<T, T2>(dbContext, joinExpression);
    }

    /// <summary>
    /// Only T carries the class and new() constraint in this bool-join form.
    /// </summary>
    public static IQueryable<T, T2> Queryable<T, T2>(this IORMContext dbContext, Expression<Func<T, T2, bool>> joinExpression) where T : class, new()
    {
      return new SqlSugarQueryable<T, T2>(dbContext).Queryable(joinExpression);
    }

    public static IQueryable<T, T2, T3> Queryable<T, T2, T3>(this IORMContext dbContext, Expression<Func<T, T2, T3, SqlJoinInfos>> joinExpression)
    {
      return new SqlSugarQueryable<T, T2, T3>(dbContext, joinExpression);
    }

    public static IQueryable<T, T2, T3> Queryable<T, T2, T3>(this IORMContext dbContext, Expression<Func<T, T2, T3, bool>> joinExpression) where T : class, new()
    {
      return new SqlSugarQueryable<T, T2, T3>(dbContext).Queryable(joinExpression);
    }

    public static IQueryable<T, T2, T3, T4> Queryable<T, T2, T3, T4>(this IORMContext dbContext, Expression<Func<T, T2, T3, T4, SqlJoinInfos>> joinExpression)
    {
      return new SqlSugarQueryable<T, T2, T3, T4>(dbContext, joinExpression);
    }

    public static IQueryable<T, T2, T3, T4> Queryable<T, T2, T3, T4>(this IORMContext dbContext, Expression<Func<T, T2, T3, T4, bool>> joinExpression) where T : class, new()
    {
      return new SqlSugarQueryable<T, T2, T3, T4>(dbContext).Queryable(joinExpression);
    }

    public static IQueryable<T, T2, T3, T4, T5> Queryable<T, T2, T3, T4, T5>(this IORMContext dbContext, Expression<Func<T, T2, T3, T4, T5, SqlJoinInfos>> joinExpression)
    {
      return new SqlSugarQueryable<T, T2, T3, T4, T5>(dbContext, joinExpression);
    }

    public static IQueryable<T, T2, T3, T4, T5> Queryable<T, T2, T3, T4, T5>(this IORMContext dbContext, Expression<Func<T, T2, T3, T4, T5, bool>> joinExpression) where T : class, new()
    {
      return new SqlSugarQueryable<T, T2, T3, T4, T5>(dbContext).Queryable(joinExpression);
    }

    public static IQueryable<T, T2, T3, T4, T5, T6> Queryable<T, T2, T3, T4, T5, T6>(this IORMContext dbContext, Expression<Func<T, T2, T3, T4, T5, T6, SqlJoinInfos>> joinExpression)
    {
      return new SqlSugarQueryable<T, T2, T3, T4, T5, T6>(dbContext, joinExpression);
    }

    public static IQueryable<T, T2, T3, T4, T5, T6> Queryable<T, T2, T3, T4, T5, T6>(this IORMContext dbContext, Expression<Func<T, T2, T3, T4, T5, T6, bool>> joinExpression) where T : class, new()
    {
      return new SqlSugarQueryable<T, T2, T3, T4, T5, T6>(dbContext).Queryable(joinExpression);
    }

    public static IQueryable<T, T2, T3, T4, T5, T6, T7> Queryable<T, T2, T3, T4, T5, T6, T7>(this IORMContext dbContext, Expression<Func<T, T2, T3, T4, T5, T6, T7, SqlJoinInfos>> joinExpression)
    {
      return new SqlSugarQueryable<T, T2, T3, T4, T5, T6, T7>(dbContext, joinExpression);
    }

    public static IQueryable<T, T2, T3, T4, T5, T6, T7> Queryable<T, T2, T3, T4, T5, T6, T7>(this IORMContext dbContext, Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> joinExpression) where T : class, new()
    {
      return new SqlSugarQueryable<T, T2, T3, T4, T5, T6, T7>(dbContext).Queryable(joinExpression);
    }


    public static IQueryable<T, T2, T3, T4, T5, T6, T7, T8> Queryable<T, T2, T3, T4, T5, T6, T7, T8>(this IORMContext dbContext, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, SqlJoinInfos>> joinExpression)
    {
      return new SqlSugarQueryable<T, T2, T3, T4, T5, T6, T7, T8>(dbContext, joinExpression);
    }

    public static IQueryable<T, T2, T3, T4, T5, T6, T7, T8> Queryable<T, T2, T3, T4, T5, T6, T7, T8>(this IORMContext dbContext, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> joinExpression) where T : class, new()
    {
      return new SqlSugarQueryable<T, T2, T3, T4, T5, T6, T7, T8>(dbContext).Queryable(joinExpression);
    }

    public static IQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9>(this IORMContext dbContext, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, SqlJoinInfos>> joinExpression)
    {
      return new SqlSugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9>(dbContext, joinExpression);
    }

    public static IQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Queryable<T, T2, T3, T4, T5, T6, T7, T8,T9>(this IORMContext dbContext, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> joinExpression) where T : class, new()
    {
      return new SqlSugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9>(dbContext).Queryable(joinExpression);
    }

    public static IQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9,T10> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(this IORMContext dbContext,Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, SqlJoinInfos>> joinExpression)
    {
      return new SqlSugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(dbContext, joinExpression);
    }

    public static IQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9,T10> Queryable<T, T2, T3, T4, T5, T6, T7, T8,T9,T10>(this IORMContext dbContext, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> joinExpression) where T : class, new()
    {
      return new SqlSugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9,T10>(dbContext).Queryable(joinExpression);
    }

    /// <summary>
    /// Eleven entity types is the largest join these overloads offer.
    /// </summary>
    public static IQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(this IORMContext dbContext, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, SqlJoinInfos>> joinExpression)
    {
      return new SqlSugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(dbContext, joinExpression);
    }

    public static IQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10,T11> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(this IORMContext dbContext, Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> joinExpression) where T : class, new()
    {
      return new SqlSugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(dbContext).Queryable(joinExpression);
    }
    public static IUpdateable<T> Updateable<T>(this IORMContext dbContext, T entity, IDbTransaction transaction = null) where T : class, new()
    {
      // A single entity is wrapped in a one-item list, as in Insertable.
      return new SqlSugarUpdateable<T>(dbContext, new List<T>() { entity });
    }

    public static IUpdateable<T> UpdateableRange<T>(this IORMContext dbContext, IEnumerable<T> entitys, IDbTransaction transaction = null) where T : class, new()
    {
      return new SqlSugarUpdateable<T>(dbContext, entitys.ToList());
    }

    public static IUpdateable<T> Updateable<T>(this IORMContext dbContext, IDbTransaction transaction = null) where T : class, new()
    {
      // No entity is given here, so the builder starts empty and the caller must supply the values
      // and the condition.
      return new SqlSugarUpdateable<T>(dbContext);
    }

    public static bool Update<T>(this IORMContext dbContext, T entity, IDbTransaction transaction = null, IPredicate pre = null, int? commandTimeout = null) where T : class, new()
    {
      var updateable = dbContext.Client(transaction, commandTimeout).Updateable(entity);
      // The extra WHERE is added only when a predicate is given, and its parameters are collected
      // by GetSql before conversion.
      if (pre != null)
      {
        var param = new SqlParameters();
        var whereSql = pre.GetSql(dbContext, param);
        updateable = updateable.Where(whereSql, param.ToSugarParameters());
      }
      return updateable.ExecuteCommandHasChange();
    }

    public static bool Update<T>(this IORMContext dbContext, T entity, Expression<Func<T, bool>> whereExp, Expression<Func<T, object>> columns = null, IDbTransaction transaction = null, int? commandTimeout = null) where T : class, new()
    {
      
      var updateable = dbContext.Client(transaction, commandTimeout).Updateable(entity);
      // When columns is null, no column restriction is applied before the WHERE, so the update is
      // not limited to chosen columns.
      if (columns != null)
        updateable = updateable.UpdateColumns(columns);
      // whereExp is always applied, so the update affects only rows matching the expression; true
      // is returned if any row changed.
      updateable = updateable.Where(whereExp);
      return updateable.ExecuteCommandHasChange();
    }

    #endregion
  }
}
