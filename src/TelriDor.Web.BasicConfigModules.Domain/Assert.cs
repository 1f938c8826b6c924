/*
 * Guard helpers that throw ArgumentException when a check fails, putting the given name into a
 * Chinese "cannot be empty" message.
 */
using System;

namespace TelriDor.Web.BasicConfigModules.Domain
{
    /// <summary>
    /// 基础断言
    /// </summary>
    internal class Assert
    {
        public static void IsNotNull(string name, object obj)
        {
            if (obj == null)
                throw new ArgumentException(string.Format("{0}不能为空", name));
        }

        public static void IsNotNullOrEmpty(string name, string input)
        {
            if (string.IsNullOrEmpty(input))
                throw new ArgumentException(string.Format("{0}不能为空", name));
        }

        /// <summary>
        /// Unlike IsNotNullOrEmpty, a string made only of spaces or tabs also fails this check.
        /// </summary>
        public static void IsNotNullOrWhiteSpace(string name, string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                throw new ArgumentException(string.Format("{0}不能为空", name));
        }

        /// <summary>
        /// 断言两个Id相同
        /// </summary>
        /// <param name="id1">id1</param>
        /// <param name="id2">id2</param>
        /// <param name="errorMessageFormat">出错消息 支持id1和id2占位符</param>
        public static void AreEqual(string id1, string id2, string errorMessageFormat)
        {
            // Uses ordinal string equality, so "A1" and "a1" differ; errorMessageFormat receives
            // id1 as {0} and id2 as {1}.
            if (id1 != id2)
                throw new ArgumentException(string.Format(errorMessageFormat, id1, id2));
        }
    }
}
