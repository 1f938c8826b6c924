// Stand-in replacement for the SqlSugar library: reads an entity type's table and column mapping
// from its attributes and the client's external-service hooks.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace SqlSugar
{
    public class EntityMaintenance
    {
        private readonly SqlSugarProvider context;
        private readonly ConcurrentDictionary<Type, EntityInfo> cache = new ConcurrentDictionary<Type, EntityInfo>();

        internal EntityMaintenance(SqlSugarProvider context) { this.context = context; }

        public EntityInfo GetEntityInfo<T>() => GetEntityInfo(typeof(T));

        public EntityInfo GetEntityInfo(Type type) => cache.GetOrAdd(type, Build);

        /// <summary>The mapped column of the property; a name that is no property is returned as it is.</summary>
        public string GetDbColumnName(string propertyName, Type entityType)
            => GetEntityInfo(entityType).Columns.FirstOrDefault(c => c.PropertyName == propertyName)?.DbColumnName ?? propertyName;

        private EntityInfo Build(Type type)
        {
            var services = context.CurrentConnectionConfig.ConfigureExternalServices;
            var entity = new EntityInfo
            {
                Type = type,
                EntityName = type.Name,
                DbTableName = type.GetCustomAttribute<SugarTable>()?.TableName ?? type.Name
            };
            services?.EntityNameService?.Invoke(type, entity);
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0))
            {
                var attribute = property.GetCustomAttribute<SugarColumn>();
                var column = new EntityColumnInfo
                {
                    PropertyInfo = property,
                    PropertyName = property.Name,
                    EntityName = entity.EntityName,
                    DbTableName = entity.DbTableName,
                    DbColumnName = string.IsNullOrEmpty(attribute?.ColumnName) ? property.Name : attribute.ColumnName,
                    IsPrimarykey = attribute?.IsPrimaryKey ?? false,
                    IsIdentity = attribute?.IsIdentity ?? false,
                    // A property that holds no plain value (a child list or object) has no column.
                    IsIgnore = (attribute?.IsIgnore ?? false) || !DataReaderMapper.IsSimple(property.PropertyType),
                    IsNullable = attribute?.IsNullable ?? false,
                    DataType = attribute?.ColumnDataType,
                    IsOnlyIgnoreInsert = attribute?.IsOnlyIgnoreInsert ?? false,
                    IsOnlyIgnoreUpdate = attribute?.IsOnlyIgnoreUpdate ?? false
                };
                services?.EntityService?.Invoke(property, column);
                entity.Columns.Add(column);
            }
            return entity;
        }
    }
}
