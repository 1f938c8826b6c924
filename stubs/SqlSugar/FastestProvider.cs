// Stand-in replacement for the SqlSugar library: bulk insert through SqlBulkCopy; bulk update as
// one UPDATE a entity by key.
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace SqlSugar
{
    public class FastestProvider<T> : IFastest<T> where T : class, new()
    {
        private readonly SqlSugarProvider context;

        internal FastestProvider(SqlSugarProvider context) { this.context = context; }

        public int BulkCopy(List<T> datas)
        {
            var entity = context.EntityMaintenance.GetEntityInfo(typeof(T));
            var columns = entity.Columns.Where(c => !c.IsIgnore && !c.IsIdentity && !c.IsOnlyIgnoreInsert).ToList();
            var table = new DataTable();
            foreach (var c in columns) table.Columns.Add(c.DbColumnName, System.Nullable.GetUnderlyingType(c.PropertyInfo.PropertyType) ?? c.PropertyInfo.PropertyType);
            foreach (var item in datas) table.Rows.Add(columns.Select(c => c.PropertyInfo.GetValue(item) ?? System.DBNull.Value).ToArray());
            var transaction = context.Ado.Transaction as SqlTransaction;
            var connection = transaction?.Connection ?? (SqlConnection)context.Ado.Connection;
            var opened = connection.State != ConnectionState.Open;
            if (opened) connection.Open();
            try
            {
                using var bulk = new SqlBulkCopy(connection, SqlBulkCopyOptions.Default, transaction) { DestinationTableName = "[" + entity.DbTableName + "]" };
                foreach (var c in columns) bulk.ColumnMappings.Add(c.DbColumnName, c.DbColumnName);
                bulk.WriteToServer(table);
                return datas.Count;
            }
            finally
            {
                if (opened && transaction == null) connection.Close();
            }
        }

        /// <summary>
        /// This stub runs an ordinary Updateable command here, whereas SqlSugar's Fastest
        /// bulk-copies the rows into a temporary table and updates the target from it.
        /// </summary>
        public int BulkUpdate(List<T> datas) => context.Updateable(datas).ExecuteCommand();
    }
}
