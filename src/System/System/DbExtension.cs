/*
 * Fluent helpers that stamp audit fields on entities derived from BasicsDb before they are saved:
 * adds set CreateDate and a new Id, edits set ModifyDate. Each overload then runs an optional
 * caller callback and returns the same object or list, so calls can be chained. List overloads
 * apply the single-item version to each element in place and hand back the very list they
 * received.
 */
using System.Collections.Generic;
using System.Linq;

namespace System
{
    public static class DbExtension
    {
        /// <summary>
        /// 添加前的填充
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public static T AddFill<T>(this T t, Action<T> action = null) where T : BasicsDb
        {
            // The stamp and Id are set before the callback runs, so the callback sees them and may
            // overwrite either.
            t.CreateDate = DateTime.Now;
            t.Id = IdTools.NextId();
            action?.Invoke(t);
            return t;
        }

        /// <summary>
        /// 添加前的填充
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static List<T> AddFill<T>(this List<T> list, Action<T> action = null) where T : BasicsDb
        {
            // An empty list comes back unchanged with no callback run.
            if (!list.Any())
                return list;

            list.ForEach(x =>
            {
                // The single-item fill is called without the callback, which is invoked once here
                // instead, so each element gets it exactly once.
                x.AddFill();
                action?.Invoke(x);
            });
            return list;
        }

        /// <summary>
        /// 修改模型的时候进行时间的填充
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public static T EditFill<T>(this T t) where T : BasicsDb
        {
            // Only ModifyDate changes; CreateDate and Id keep the values set on add.
            t.ModifyDate = DateTime.Now;
            return t;
        }

        /// <summary>
        /// 批量修改的时候进行时间的填充
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static List<T> EditFill<T>(this List<T> list) where T : BasicsDb
        {
            if (!list.Any())
                return list;

            list.ForEach(x =>
            {
                x.EditFill();
            });
            return list;
        }

        /// <summary>
        /// 批量修改的时候进行时间的填充
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static List<T> EditFill<T>(this List<T> list, Action<T> action) where T : BasicsDb
        {
            if (!list.Any())
                return list;

            list.ForEach(x =>
            {
                x.EditFill();
                action?.Invoke(x);
            });
            return list;
        }

        /// <summary>
        /// 对象字段的填充
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static T Fill<T>(this T t, Action<T> action) where T : new()
        {
            // Unlike the other helpers this needs no BasicsDb base and stamps nothing; a null
            // action just returns t.
            action?.Invoke(t);
            return t;
        }

        public static List<T> Fill<T>(this List<T> list, Action<T> action) where T : new()
        {
            if (!list.Any())
                return list;

            list.ForEach(x =>
            {
                action?.Invoke(x);
            });
            return list;
        }
    }
}
