/*
 * Fills null members of objects in place, walking into nested objects and list items. For each
 * runtime type a delegate is built once from expression trees and cached. The delegate sets null
 * strings to empty and other null Nullable<T> values, except DateTime?, to default(T). It also
 * recurses into class-typed members through HandleObjectMemberValue and loops over List<T>
 * members, calling the same method on each item. Those recursive calls go back through the cache,
 * so each nested type is compiled the first time it is met.
 */
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Linq.Expressions;
using System.Collections.Concurrent;
using System.Collections;
using Galbenia.Dependency;

namespace TelriDor.Web.Core.Billings.ValueHandlers
{
    public class DefaultObjectMemberNullValueHandler :  IObjectMemberNullValueHandler, ISingletonDependency
    {
        /// <summary>
        /// Keyed by each object's runtime type. GetOrAdd may run the factory more than once for the
        /// same type when callers race on first use, but only one delegate is stored.
        /// </summary>
        private static ConcurrentDictionary<Type, Delegate> _handlerCache = new ConcurrentDictionary<Type, Delegate>();

        static DefaultObjectMemberNullValueHandler()
        {
            // The compiled delegates call this MethodInfo to recurse. NonPublic is needed because
            // the method is internal.
            HandleObjectMemberValueMethod = typeof(DefaultObjectMemberNullValueHandler).GetMethod("HandleObjectMemberValue", BindingFlags.NonPublic | BindingFlags.Static);
        }

        private static MethodInfo HandleObjectMemberValueMethod { get; }

        public void HandleObject(params object[] objs)
        {
            // A null or empty argument list does nothing, and null entries are skipped by
            // HandleObjectMemberValue.
            if (objs == null || objs.Count() == 0) return;
            objs.ToList().ForEach(obj =>
            {
                HandleObjectMemberValue(obj);
            });
        }

        internal static void HandleObjectMemberValue(object obj)
        {
            if (obj == null) return;
            // DynamicInvoke is needed because each cached delegate's parameter has the object's
            // own type. Example: the first Order builds and stores its handler, and later Orders
            // reuse it.
            _handlerCache.GetOrAdd(obj.GetType(), k =>
            {
                return CreateObjectMemberValueHandler(k);
            }).DynamicInvoke(obj);
        }

        protected static Delegate CreateObjectMemberValueHandler(Type objectType)
        {

            // The parameter has the exact runtime type, so member access needs no cast.
            ParameterExpression parameter = Expression.Parameter(objectType);

            List<Expression> expressions = new List<Expression>();

            // GetProperties() with no flags returns public properties, while the fields are
            // limited to public instance ones.
            List<Expression> properies = HandleMembers(parameter, objectType.GetProperties());
            List<Expression> fields = HandleMembers(parameter, objectType.GetFields(BindingFlags.Public | BindingFlags.Instance));

            if (properies != null)
            {
                expressions.AddRange(properies);
            }
            if (fields != null)
            {
                expressions.AddRange(fields);
            }

            // A type with nothing to handle still gets a one-parameter delegate that returns the
            // constant 1, so it can always be invoked.
            if (expressions.Count == 0) return Expression.Lambda(Expression.Constant(1), parameter).Compile();

            return Expression.Lambda(Expression.Block(expressions), parameter).Compile();

        }


        protected static List<Expression> HandleMembers(Expression instance, IEnumerable<MemberInfo> members)
        {
            if (members == null)
            {
                return null;
            }
            List<Expression> expressions = new List<Expression>();
            foreach (var item in members.Where(item => item.MemberType == MemberTypes.Property || item.MemberType == MemberTypes.Field))
            {

                MemberExpression memberExpression = Expression.MakeMemberAccess(instance, item);

                Type type = item.MemberType == MemberTypes.Property ? (item as PropertyInfo).PropertyType : (item as FieldInfo).FieldType;

                // Members marked SkipHandler get no expression at all, neither null filling nor
                // recursion.
                if (item.GetCustomAttribute<SkipHandlerAttribute>(false) != null)
                {
                    continue;
                }

                // Null filling needs a writable member: any field, or a property with a setter.
                // Read-only properties go straight to the list and object checks below.
                if (item.MemberType != MemberTypes.Property || (item as PropertyInfo).SetMethod != null)
                {
                    Expression expr = null;

                    // DateTime? gets no default, so a null date stays null. Being a struct, it
                    // also matches none of the later checks.
                    if (type == typeof(DateTime?))
                    {
                        expr = null;
                    }
                    else if (type == typeof(string))
                    {
                        expr = Expression.Constant(string.Empty);

                    }
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        // For example, int? and decimal? become 0 and bool? becomes false.
                        // Non-nullable value types match nothing and are left alone.
                        expr = Expression.Convert(Expression.Default(type.GetGenericArguments()[0]), type);
                    }

                    if (expr != null)
                    {
                        // The generated code is if (member == null) member = value, so non-null
                        // values are never overwritten.
                        expressions.Add(
                                  Expression.IfThen(
                                            Expression.Equal(
                                                memberExpression,
                                                Expression.Constant(null)
                                            ),
                                            Expression.Assign(
                                                memberExpression,
                                                expr
                                            )
                                        )
                                );
                        continue;
                    }


                }
                // Only List<T> is walked; arrays and other collections are IEnumerable and are
                // skipped by the next check too. A null list stays null because the loop checks
                // for null before reading Count.
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    expressions.Add(HandleListItemNullValue(memberExpression));
                    continue;
                }

                // Strings are IEnumerable, so a read-only string property is not recursed into.
                // Any other class-typed member, including one typed object, is handled at run time
                // by its value's own type, and a null member is left null.
                if (type.IsClass && !typeof(IEnumerable).IsAssignableFrom(type))
                {
                    expressions.Add(Expression.Call(
                            null,
                            HandleObjectMemberValueMethod,
                            memberExpression)
                    );
                    continue;
                }

            }
            return expressions;
        }
        protected static BlockExpression HandleListItemNullValue(Expression listExpression)
        {
            // Relies on the list's indexer getter and its Count property, both of which List<T>
            // has.
            MethodInfo getItemMethod = listExpression.Type.GetMethod("get_Item");
            if (getItemMethod == null) throw new Exception($"类型:{listExpression.Type.Name} 未找到获取元素的方法!");

            MemberExpression lengthExpression = Expression.MakeMemberAccess(
                   listExpression,
                   listExpression.Type.GetProperty("Count"));

            if (lengthExpression == null) throw new Exception($"类型:{listExpression.Type.Name} 未找到Count属性!");

            ParameterExpression loopIndex = Expression.Parameter(typeof(int), "i");
            LabelTarget label = Expression.Label();

            MethodCallExpression getItemExpression = Expression.Call(
                        listExpression,
                        getItemMethod,
                        loopIndex);

            MethodCallExpression handleItemExpression = Expression.Call(
                        null,
                        HandleObjectMemberValueMethod,
                        Expression.Convert(getItemExpression, typeof(object)));

            // AndAlso reads Count only after the list is known to be non-null. On each pass the
            // item is converted to object for HandleObjectMemberValue, which ignores null items,
            // and then i is incremented.
            ConditionalExpression checkLoopCondition = Expression.IfThenElse(Expression.AndAlso(
             Expression.NotEqual(listExpression, Expression.Constant(null)),
             Expression.LessThan(loopIndex, lengthExpression)),
                 Expression.Block(
                     handleItemExpression,
                     Expression.PostIncrementAssign(
                         loopIndex)),
                 Expression.Break(label));

            // i is scoped to this block and starts at 0. A list of 3 items runs the body for i =
            // 0, 1 and 2 and breaks when i reaches 3.
            return Expression.Block(
                      new[] { loopIndex },
                      Expression.Assign(loopIndex, Expression.Constant(0, typeof(int))),
                      Expression.Loop(checkLoopCondition, label)
            );
        }
    }
}
