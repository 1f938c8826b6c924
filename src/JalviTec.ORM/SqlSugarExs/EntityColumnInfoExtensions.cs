/*
 * Copies an EntityColumnInfo into an EntityColumnSettings and back, so a callback can edit column
 * settings without holding the SqlSugar column itself. Both directions cover the same fifteen
 * fields, and other column properties are not passed. SetIgnore and SetReadonly only ever add
 * exclusions from insert and update; they never remove them.
 */
using SqlSugar;

namespace JalviTec.ORM.SqlSugarExs;

public static class EntityColumnInfoExtensions
{
    public static EntityColumnSettings Create(this EntityColumnInfo column)
    {
        return new EntityColumnSettings()
        {
            ColumnDescription = column.ColumnDescription,
            DataType = column.DataType,
            DbColumnName = column.DbColumnName,
            DbTableName = column.DbTableName,
            DecimalDigits = column.DecimalDigits,
            DefaultValue = column.DefaultValue,
            EntityName = column.EntityName,
            IsIdentity = column.IsIdentity,
            IsIgnore = column.IsIgnore,
            IsNullable = column.IsNullable,
            IsPrimarykey = column.IsPrimarykey,
            Length = column.Length,
            PropertyName = column.PropertyName,
            IsOnlyIgnoreInsert = column.IsOnlyIgnoreInsert,
            IsOnlyIgnoreUpdate = column.IsOnlyIgnoreUpdate
        };
    }

    public static void Reset(this EntityColumnInfo column, EntityColumnSettings settings)
    {
        // A null settings object leaves the column unchanged.
        if (settings == null) return;
        column.ColumnDescription = settings.ColumnDescription;
        column.DataType = settings.DataType;
        column.DbColumnName = settings.DbColumnName;
        column.DbTableName = settings.DbTableName;
        column.DecimalDigits = settings.DecimalDigits;
        column.DefaultValue = settings.DefaultValue;
        column.EntityName = settings.EntityName;
        column.IsIdentity = settings.IsIdentity;
        column.IsNullable = settings.IsNullable;
        column.IsPrimarykey = settings.IsPrimarykey;
        column.Length = settings.Length;
        column.PropertyName = settings.PropertyName;
        column.IsOnlyIgnoreInsert = settings.IsOnlyIgnoreInsert;
        column.IsOnlyIgnoreUpdate = settings.IsOnlyIgnoreUpdate;
        // Applied last, so an ignored column ends up excluded from insert and update even if the
        // settings cleared those two flags.
        SetIgnore(column, settings.IsIgnore);
    }

    public static void SetIgnore(this EntityColumnInfo entityColumnInfo, bool isIgnore)
    {
        entityColumnInfo.IsIgnore = isIgnore;
        // Passing false clears IsIgnore only; insert and update exclusions set earlier stay.
        if (isIgnore)
        {
            entityColumnInfo.IsOnlyIgnoreInsert = isIgnore;
            entityColumnInfo.IsOnlyIgnoreUpdate = isIgnore;
        }
    }

    public static void SetReadonly(this EntityColumnInfo entityColumnInfo, bool isReadonly)
    {
        // Works as a logical OR with the current flag: IsOnlyIgnoreInsert true with isReadonly
        // false stays true, and false with true becomes true.
        entityColumnInfo.IsOnlyIgnoreInsert = entityColumnInfo.IsOnlyIgnoreInsert ? true : isReadonly;
        entityColumnInfo.IsOnlyIgnoreUpdate = entityColumnInfo.IsOnlyIgnoreUpdate ? true : isReadonly;
    }
}
