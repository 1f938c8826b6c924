/*
 * Derives table names, primary keys and identity columns for entity types from
 * TableMapperAttribute and ColumnMapperAttribute, with a naming rule as fallback.
 * DoEntityNameService runs per type: it sets the table name, builds one mapping per property and
 * picks at most one key column, which it caches in PrimaryKeyWithIdentityColumns under the table
 * name. DoPropertyInfoService runs per column and reads that cache by the column's table name, so
 * a key chosen by the naming rule only reaches the column if the type's entity pass ran first. A
 * callback registered with RegGlobalEventArgs then edits each column, after which identity columns
 * are kept out of inserts.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Reflection;
using SqlSugar;
using JalviTec.ORM.SqlSugarExs;

namespace JalviTec.ORM;

public static class SqlSugarEntityService
{
    /// <summary>
    /// Only the keys are used: a property must have one of these integer or Guid types to be chosen
    /// as a key by its name in UseIdToPrimaryKey.
    /// </summary>
    private static Dictionary<Type, bool> PropertyTypePrimaryKeyTypeMapping = new()
    {
        { typeof(byte), true },
        { typeof(byte?), true },
        { typeof(sbyte), true },
        { typeof(sbyte?), true },
        { typeof(short), true },
        { typeof(short?), true },
        { typeof(ushort), true },
        { typeof(ushort?), true },
        { typeof(int), true },
        { typeof(int?), true },
        { typeof(uint), true },
        { typeof(uint?), true },
        { typeof(long), true },
        { typeof(long?), true },
        { typeof(ulong), true },
        { typeof(ulong?), true },
        { typeof(BigInteger), true },
        { typeof(BigInteger?), true },
        { typeof(Guid), true },
        { typeof(Guid?), true }
    };

    /// <summary>
    /// Static cache with one chosen key column per table name, shared by all entity types and
    /// threads; entries are only added or updated, so two types mapped to the same table name share
    /// one entry.
    /// </summary>
    private static ConcurrentDictionary<string, ColumnMapperAttribute> PrimaryKeyWithIdentityColumns =
        new ConcurrentDictionary<string, ColumnMapperAttribute>();

    /// <summary>
    /// Replaces any earlier callback; the callback runs for every column after the attribute and
    /// cache rules.
    /// </summary>
    public static void RegGlobalEventArgs(Func<PropertyInfo, EntityColumnSettings, EntityColumnSettings>
        globalPropertyInfoFun)
    {
        globalPropertyInfoService = globalPropertyInfoFun;
    }


    private static Func<PropertyInfo, EntityColumnSettings, EntityColumnSettings> globalPropertyInfoService
    { get; set; }

    internal static void DoEntityNameService(Type type, EntityInfo entity)
    {
        var tableAttr = type.GetCustomAttributes<TableMapperAttribute>().FirstOrDefault();
        if (tableAttr is not null)
        {
            entity.DbTableName = tableAttr.TableName;
            entity.TableDescription = tableAttr.Description;
        }

        GetPrimaryKeyAndIdentity(type, entity);
    }

    internal static void GetPrimaryKeyAndIdentity(Type type, EntityInfo entity)
    {
        // Each GetCustomAttributes call builds new attribute instances, so the names filled in
        // here live only in this list; a property without the attribute gets a plain mapping named
        // after the property.
        var colMapAttrs = type.GetProperties()?.Select(selector =>
        {
            var colImpl = selector.GetCustomAttributes<ColumnMapperAttribute>().FirstOrDefault();
            if (colImpl != null)
            {
                colImpl.PropertyName = selector.Name;
                colImpl.ColumnName = string.IsNullOrWhiteSpace(colImpl.ColumnName) ? selector.Name : colImpl.ColumnName;
            }

            return colImpl ?? new ColumnMapperAttribute
            {
                ColumnName = selector.Name, PropertyName = selector.Name
            };
        })?.ToList();
        // Declared keys and identities are handled first; the naming rule then returns early if
        // the table is cached or anything is declared.
        UseIdentityToPrimaryKey(colMapAttrs, type, entity);
        UseIdToPrimaryKey(colMapAttrs, type, entity);
    }

    private static void UseIdentityToPrimaryKey(IEnumerable<ColumnMapperAttribute> colMapAttrs, Type type,
        EntityInfo entity)
    {
        // Ignored properties count as neither key nor identity.
        var colAttrs = colMapAttrs?.Where(pre => !pre.IsIgnored && (pre.IsIdentity || pre.IsPrimaryKey))?.ToList();

        if (colAttrs == null || colAttrs.Count() <= 0) return;

        // Example: one declared key plus one identity gives counts 1 and 1, which match neither
        // branch below, so nothing is cached and the attribute flags alone decide those columns.
        var isPrimaryKeyCount = colAttrs.Count(pre => pre.IsPrimaryKey);
        var isIdentityCount = colAttrs.Count(pre => pre.IsIdentity);
        // Two identity columns are an error even when other columns are declared keys.
        if (isIdentityCount > 1)
            throw new ORMException($"对象{entity.EntityName}包含的Attribute存在多个IsIdentity属性");
        // A lone identity with no declared key becomes the key. If the table already has a cache
        // entry, that entry is kept and only marked as key, and the new mapping is not stored.
        if (isPrimaryKeyCount == 0 && isIdentityCount == 1)
        {
            var clsAttr = colAttrs.FirstOrDefault(pre => pre.IsIdentity);
            if (clsAttr == null) return;
            clsAttr.IsPrimaryKey = true;
            PrimaryKeyWithIdentityColumns.AddOrUpdate(entity.DbTableName, k => clsAttr, (k, mapAttr) =>
            {
                mapAttr.IsPrimaryKey = true;
                return mapAttr;
            });
        }

        // With declared keys and no identity, only the first declared key is cached, and an
        // existing cache entry is marked as primary key.
        if (isPrimaryKeyCount > 0 && isIdentityCount == 0)
        {
            var clsAttr = colAttrs.FirstOrDefault(pre => pre.IsPrimaryKey);
            if (clsAttr == null) return;
            PrimaryKeyWithIdentityColumns.AddOrUpdate(entity.DbTableName, k => clsAttr, (k, mapAttr) =>
            {
                mapAttr.IsPrimaryKey = true;
                return mapAttr;
            });
        }
    }

    private static void UseIdToPrimaryKey(IEnumerable<ColumnMapperAttribute> mapAttrs, Type type,
        EntityInfo entity)
    {
        // Runs only when nothing is cached for the table and no non-ignored property declares a
        // key or identity.
        if (PrimaryKeyWithIdentityColumns.TryGetValue(entity.DbTableName, out _)) return;
        if (mapAttrs == null || mapAttrs.Count() <= 0) return;

        var datas = mapAttrs.Any(pre => !pre.IsIgnored && (pre.IsIdentity || pre.IsPrimaryKey));

        if (datas) return;

        // Candidates are matched case-insensitively on column name, not property name, and must
        // have a type from PropertyTypePrimaryKeyTypeMapping. "Id" passes both tests, and so does
        // an int column named "Paid", because it ends with "id".
        var id = mapAttrs?
            .Where(selector => ((selector.ColumnName.Equals("id", StringComparison.InvariantCultureIgnoreCase) ||
                                 selector.ColumnName.EndsWith("id", true, CultureInfo.InvariantCulture)) &&
                                PropertyTypePrimaryKeyTypeMapping.ContainsKey(type
                                    .GetProperty(selector.PropertyName)
                                    .PropertyType)))?
            .ToList();
        if (id == null || id.Count() <= 0) return;
        // An exact "id" column wins; otherwise the first candidate in GetProperties order is
        // taken. Example: UserId (int) and Id (long) gives Id; UserId (int) and OrderId (Guid)
        // gives UserId if it is listed first.
        var clsAttr = id.Where(pre => pre.ColumnName.Equals("id", StringComparison.InvariantCultureIgnoreCase))
                          .FirstOrDefault() ??
                      id.FirstOrDefault();
        if (clsAttr == null) return;
        // The chosen column is flagged as both key and identity, Guid ones included, and it
        // replaces any cache entry.
        clsAttr.IsPrimaryKey = true;
        clsAttr.IsIdentity = true;
        PrimaryKeyWithIdentityColumns.AddOrUpdate(entity.DbTableName, k => clsAttr, (k, v) => clsAttr);
    }


    internal static void DoPropertyInfoService(PropertyInfo property, EntityColumnInfo column)
    {
        // The cached column is applied after the attribute, so for the matching column it
        // overrides the attribute's identity and key flags.
        var mapList = PrimaryKeyWithIdentityColumns.TryGetValue(column.DbTableName, out var colAttr);
        var attributes = property.GetCustomAttributes<ColumnMapperAttribute>();
        var attribute = attributes.FirstOrDefault();

        if (attribute is not null)
        {
            attribute.PropertyName = property.Name;
            attribute.ColumnName =
                string.IsNullOrWhiteSpace(attribute.ColumnName) ? property.Name : attribute.ColumnName;
            column.DbColumnName = attribute.ColumnName;
            // IsNullable can only be switched on here; false in the attribute keeps the column's
            // existing value. A blank description or data type also keeps the existing value.
            if (attribute.IsNullable) column.IsNullable = true;

            if (!string.IsNullOrWhiteSpace(attribute.ColumnDescription))
                column.ColumnDescription = attribute.ColumnDescription;
            if (!string.IsNullOrWhiteSpace(attribute.ColumnDataType)) column.DataType = attribute.ColumnDataType;
            column.IsIgnore = attribute.IsIgnored;
            // Read-only or ignored columns are left out of both INSERT and UPDATE.
            if (attribute.IsReadOnly || attribute.IsIgnored)
            {
                column.IsOnlyIgnoreUpdate = true;
                column.IsOnlyIgnoreInsert = true;
            }

            // An ignored column keeps whatever identity and key flags it already had.
            if (!column.IsIgnore)
            {
                column.IsIdentity = attribute.IsIdentity;
                column.IsPrimarykey = attribute.IsPrimaryKey;
            }
        }

        if (mapList && colAttr != null)
        {
            // Matched by database column name; the cached ColumnName was filled in by the same
            // rule, falling back to the property name when blank.
            if (column.DbColumnName == colAttr?.ColumnName)
            {
                column.IsIdentity = colAttr.IsIdentity;
                column.IsPrimarykey = colAttr.IsPrimaryKey;
            }
        }

        // The callback gets a copy; a null return leaves the column as it is, otherwise every
        // copied field is written back.
        if (globalPropertyInfoService != null)
            column.Reset(globalPropertyInfoService(property, column.Create()));

        // Runs last, so neither an attribute nor the callback can put an identity column back into
        // inserts.
        if (column.IsIdentity)
            column.IsOnlyIgnoreInsert = true;
    }
}
