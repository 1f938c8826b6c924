// Stand-in replacement for the SqlSugar library: tree shapes (children, parents, descendants)
// built from the rows of a query by their key and parent-key properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace SqlSugar
{
    internal static class TreeBuilder
    {
        internal static string Name(LambdaExpression expression)
        {
            var body = expression.Body;
            while (body is UnaryExpression u) body = u.Operand;
            return ((MemberExpression)body).Member.Name;
        }

        private static object Get(object item, string property) => item.GetType().GetProperty(property).GetValue(item);
        private static bool Same(object a, object b) => a == null ? b == null : b != null && a.ToString() == b.ToString();

        /// <summary>
        /// Items whose parent is rootValue, each with its child list filled down the tree. With
        /// childIds, only those items and their ancestors take part.
        /// </summary>
        internal static List<T> ToTree<T>(List<T> list, string childProperty, string parentProperty, object rootValue, string keyProperty, object[] childIds)
        {
            if (childIds != null)
            {
                var keep = new List<T>();
                foreach (var id in childIds)
                    foreach (var item in ToParentList(list, parentProperty, keyProperty, id))
                        if (!keep.Contains(item)) keep.Add(item);
                list = keep;
            }
            var children = typeof(T).GetProperty(childProperty);
            foreach (var item in list)
            {
                var key = Get(item, keyProperty);
                var childList = (IList)Activator.CreateInstance(children.PropertyType.IsInterface ? typeof(List<T>) : children.PropertyType);
                foreach (var child in list.Where(c => Same(Get(c, parentProperty), key))) childList.Add(child);
                children.SetValue(item, childList);
            }
            return list.Where(i => Same(Get(i, parentProperty), rootValue)).ToList();
        }

        /// <summary>The item with the given key, then its parent, up to the root.</summary>
        internal static List<T> ToParentList<T>(List<T> list, string parentProperty, string keyProperty, object keyValue)
        {
            var result = new List<T>();
            var current = list.FirstOrDefault(i => Same(Get(i, keyProperty), keyValue));
            while (current != null && !result.Contains(current))
            {
                result.Add(current);
                var parent = Get(current, parentProperty);
                current = list.FirstOrDefault(i => Same(Get(i, keyProperty), parent));
            }
            return result;
        }

        /// <summary>All descendants of the given keys, with the items themselves when asked.</summary>
        internal static List<T> ToChildList<T>(List<T> list, string parentProperty, string keyProperty, object[] keyValues, bool isContainOneself)
        {
            var result = isContainOneself ? list.Where(i => keyValues.Any(k => Same(Get(i, keyProperty), k))).ToList() : new List<T>();
            var level = keyValues.ToList();
            while (level.Count > 0)
            {
                var next = list.Where(i => level.Any(k => Same(Get(i, parentProperty), k)) && !result.Contains(i)).ToList();
                result.AddRange(next);
                level = next.Select(i => Get(i, keyProperty)).ToList();
            }
            return result;
        }
    }
}
