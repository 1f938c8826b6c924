// Stand-in replacement for the SqlSugar library: creates an entity's table from its mapping, or
// adds the columns the table lacks.
using System;
using System.Linq;

namespace SqlSugar
{
    public class CodeFirstProvider
    {
        private readonly SqlSugarProvider context;

        internal CodeFirstProvider(SqlSugarProvider context) { this.context = context; }

        public void InitTables<T>()
        {
            var entity = context.EntityMaintenance.GetEntityInfo(typeof(T));
            var columns = entity.Columns.Where(c => !c.IsIgnore).ToList();
            var table = "[" + entity.DbTableName + "]";
            // Unlike SqlSugar, which picks its SQL by the configured database type, this stub
            // always reads SQL Server's sys.columns and writes SQL Server DDL with bracketed
            // names.
            var existing = context.Ado.SqlQuery<string>("SELECT name FROM sys.columns WHERE object_id = OBJECT_ID(@table)", new SugarParameter("@table", entity.DbTableName));
            if (existing.Count == 0)
            {
                var keys = columns.Where(c => c.IsPrimarykey).Select(c => "[" + c.DbColumnName + "]").ToList();
                context.Ado.ExecuteCommand("CREATE TABLE " + table + " (" + string.Join(", ", columns.Select(Definition))
                    + (keys.Count > 0 ? ", PRIMARY KEY (" + string.Join(",", keys) + ")" : "") + ")");
                return;
            }
            foreach (var column in columns.Where(c => !existing.Contains(c.DbColumnName, StringComparer.OrdinalIgnoreCase)))
                context.Ado.ExecuteCommand("ALTER TABLE " + table + " ADD " + Definition(column));
        }

        /// <summary>The column's declared data type, else one that holds its property's type.</summary>
        private static string Definition(EntityColumnInfo column)
        {
            var type = Nullable.GetUnderlyingType(column.PropertyInfo.PropertyType) ?? column.PropertyInfo.PropertyType;
            var sqlType = column.DataType ?? (type == typeof(int) || type.IsEnum ? "INT" : type == typeof(long) ? "BIGINT" : type == typeof(short) ? "SMALLINT"
                : type == typeof(byte) ? "TINYINT" : type == typeof(bool) ? "BIT" : type == typeof(decimal) ? "DECIMAL(18,4)" : type == typeof(double) ? "FLOAT"
                : type == typeof(DateTime) ? "DATETIME" : type == typeof(Guid) ? "UNIQUEIDENTIFIER" : type == typeof(byte[]) ? "VARBINARY(MAX)"
                : "NVARCHAR(" + (column.Length > 0 ? column.Length.ToString() : "MAX") + ")");
            var nullable = column.IsNullable || (!column.IsPrimarykey && Nullable.GetUnderlyingType(column.PropertyInfo.PropertyType) != null);
            return "[" + column.DbColumnName + "] " + sqlType + (column.IsIdentity ? " IDENTITY(1,1)" : "") + (nullable ? " NULL" : " NOT NULL");
        }
    }
}
