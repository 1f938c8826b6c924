/*
 * Static factories that turn property selector lambdas into predicate and sort objects. Each keeps
 * only the property name, and column mapping and parameters are resolved later, when GetSql runs
 * against an IORMContext. Group nests predicates under AND or OR.
 */
using System;
using System.Linq.Expressions;

namespace JalviTec.ORM.DapperExtensions
{
    public static class Predicates
    {
        

        /// <summary>
        /// Compares a property of T with a constant, so Field&lt;User&gt;(u =&gt; u.Age,
        /// Operator.Gt, 18) becomes a FieldPredicate&lt;User&gt; for Age.
        /// </summary>
        public static IFieldPredicate Field<T>(Expression<Func<T, object>> expression, Operator op, object value, bool not = false) where T : class
        {
            var property = ReflectionHelper.GetProperty(expression) as System.Reflection.PropertyInfo;
            return new FieldPredicate<T>
            {
                PropertyName = property.Name,
                Operator = op,
                Value = value,
                Not = not
            };
        }

        /// <summary>
        /// Compares a column of T with a column of T2, relating two tables without storing any
        /// value.
        /// </summary>
        public static IPropertyPredicate Property<T,T2>(Expression<Func<T, object>> expression, Operator op, Expression<Func<T2, object>> expression2, bool not = false)
            where T : class
            where T2 : class
        {
            var property = ReflectionHelper.GetProperty(expression) as System.Reflection.PropertyInfo;
            var property2 = ReflectionHelper.GetProperty(expression2) as System.Reflection.PropertyInfo;
            return new PropertyPredicate<T, T2>()
            {
                PropertyName = property.Name,
                PropertyName2 = property2.Name,
                Operator = op,
                Not = not
            };
        }

        /// <summary>
        /// The params array itself becomes Predicates, so Group(op) with no predicates renders
        /// "(1=1)".
        /// </summary>
        public static IPredicateGroup Group(GroupOperator op, params IPredicate[] predicate)
        {
            return new PredicateGroup
            {
                Operator = op,
                Predicates = predicate
            };
        }

        /// <summary>
        /// Stores both bounds together. Not inverts the range.
        /// </summary>
        public static IBetweenPredicate Between<T>( Expression<Func<T, object>> expression, BetweenValues values, bool not = false) where T : class
        {
            var property = ReflectionHelper.GetProperty(expression) as System.Reflection.PropertyInfo;
            return new BetweenPredicate<T>
            {
                Not = not,
                PropertyName= property.Name,
                Value = values
            };
        }





        /// <summary>
        /// Keeps only the property name and the direction. Unlike the other factories, T has no
        /// class constraint here.
        /// </summary>
        public static ISort  Sort<T>(Expression<Func<T, object>> expression,  bool ascending = true)
        {
            var property = ReflectionHelper.GetProperty(expression) as System.Reflection.PropertyInfo;
            return new Sort
            {
                PropertyName = property.Name,
                Ascending = ascending
            };
        }
    }
}
