/*
 * Base for predicates that render SQL given a SqlParameters collection. GetColumnName maps an
 * entity type's property to its database column through the context's SqlSugar client.
 */
using System;
using System.Linq.Expressions;

namespace JalviTec.ORM.DapperExtensions
{
    public abstract class BasePredicate : IBasePredicate
    {
        public  abstract string GetSql(IORMContext ormContext, SqlParameters parameters);


        public string PropertyName { get; set; }
        protected virtual string GetColumnName(Type entityType, IORMContext ormContext, string propertyName)
        {
            var sqlsugarClient = ormContext.Client();

            var fieldName = sqlsugarClient.EntityMaintenance.GetDbColumnName(propertyName, entityType);

            return fieldName;

        }
    }
}
