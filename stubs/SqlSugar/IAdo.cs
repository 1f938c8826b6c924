// Stand-in replacement for the SqlSugar library: plain SQL run through ADO.NET.
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace SqlSugar
{
    /// <summary>
    /// This stub declares only part of SqlSugar's IAdo; for example, the library's UseTran helpers
    /// are absent.
    /// </summary>
    public interface IAdo : IDisposable
    {
        IDbConnection Connection { get; }
        IDbTransaction Transaction { get; set; }
        int CommandTimeOut { get; set; }
        StackTraceInfo SqlStackTrace { get; }
        TimeSpan SqlExecutionTime { get; }
        IDataParameterCollection DataReaderParameters { get; set; }
        IAdo UseStoredProcedure();
        SugarParameter[] GetParameters(object parameters);
        void Open();
        void Close();
        bool IsAnyTran();
        void BeginTran();
        void BeginTran(IsolationLevel iso);
        void CommitTran();
        void RollbackTran();
        int ExecuteCommand(string sql, object parameters);
        int ExecuteCommand(string sql, params SugarParameter[] parameters);
        object GetScalar(string sql, object parameters);
        object GetScalar(string sql, params SugarParameter[] parameters);
        int GetInt(string sql, object parameters);
        int GetInt(string sql, params SugarParameter[] parameters);
        long GetLong(string sql, object parameters = null);
        decimal GetDecimal(string sql, object parameters);
        decimal GetDecimal(string sql, params SugarParameter[] parameters);
        string GetString(string sql, object parameters);
        string GetString(string sql, params SugarParameter[] parameters);
        DateTime GetDateTime(string sql, object parameters);
        DateTime GetDateTime(string sql, params SugarParameter[] parameters);
        DataTable GetDataTable(string sql, object parameters);
        DataTable GetDataTable(string sql, params SugarParameter[] parameters);
        IDataReader GetDataReader(string sql, object parameters);
        IDataReader GetDataReader(string sql, params SugarParameter[] parameters);
        List<T> SqlQuery<T>(string sql, object parameters = null);
        List<T> SqlQuery<T>(string sql, params SugarParameter[] parameters);
        Tuple<List<T>, List<T2>> SqlQuery<T, T2>(string sql, object parameters = null);
        Tuple<List<T>, List<T2>, List<T3>> SqlQuery<T, T2, T3>(string sql, object parameters = null);
        T SqlQuerySingle<T>(string sql, object parameters = null);
        T SqlQuerySingle<T>(string sql, params SugarParameter[] parameters);
        Task<List<T>> SqlQueryAsync<T>(string sql, object parameters = null);
    }
}
