using System.Collections.Generic;
using System.Data;
using SqlSugar;

namespace JalviTec.ORM
{
    /// <summary>
    /// Sql语句和参数的集合定义
    /// </summary>
    internal class CommandDefinition
    {
        /// <summary>
        /// 执行SQL
        /// </summary>
        internal string Sql { get; private set; }

        /// <summary>
        /// SQL参数
        /// </summary>
        internal IList<SugarParameter> Parameters { get; }

        /// <summary>
        /// Ado,执行单元
        /// </summary>
        internal IAdo Ado { get; }

        /// <summary>
        /// A new definition starts with an empty SQL string and an empty parameter list, bound to
        /// one IAdo for its whole life.
        /// </summary>
        internal CommandDefinition(IAdo ado)
        {
            Sql = string.Empty;
            Ado = ado;
            Parameters = new List<SugarParameter>();
        }

        /// <summary>
        /// 拦截数据库操作
        /// </summary>
        internal CommandDefinition Interceptor(string sql, object parameters = null,
            CommandType? commandType = null)
        {
            // Clearing first keeps parameters from an earlier command from carrying over when the
            // same definition is reused.
            this.Parameters.Clear();
            // The SQL and its parameters are stored, a stored procedure is marked on the Ado, and
            // the same instance is returned for chaining.
            this.Sql = sql;
            foreach (var parameter in this.Ado.GetParameters(parameters))
            {
                this.Parameters.Add(parameter);
            }
            if (commandType == CommandType.StoredProcedure)
            {
                this.Ado.UseStoredProcedure();
            }
            return this;
        }
    }
}
