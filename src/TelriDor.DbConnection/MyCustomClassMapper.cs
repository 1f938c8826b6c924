/*
 * Keeps properties carrying IgnoreColumnAttribute out of the table mapping, so they are neither
 * read from nor written to the database, and leaves every other property to the rules of the base
 * AutoScanTableMapper.
 */
using System;
using JalviTec.ORM.DapperExtensions.Mapper;
using System.Reflection;
using System.Linq;
using JalviTec.ORM.DapperExtensions;
using System.CodeDom;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.DbConnection
{
    /// <summary>
    /// 自定义映射规则（忽略某些列）
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class MyCustomClassMapper<T> : AutoScanTableMapper<T> where T : class
    {
        /// <summary>
        /// 由Mapper开发者重写此方法自行判断某属性是否能够参与映射。
        ///  即决定此属性是否能够被读取和写入到数据库。
        /// </summary>
        /// <param name="type"></param>
        /// <param name="propertyInfo"></param>
        /// <returns></returns>
        protected override bool CanMaper(Type type, PropertyInfo propertyInfo)
        {
            // Only whether the attribute is present matters; FirstOrDefault returns null when the
            // property has none, and the attribute's contents are never read.
            IgnoreColumnAttribute customAttribute = propertyInfo.GetCustomAttributes<IgnoreColumnAttribute>()
                                      .FirstOrDefault();

            if (customAttribute != null)
            {
                return false;
            }

            return base.CanMaper(type, propertyInfo);
        }
    }
}
