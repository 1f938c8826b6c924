/*
 * Splits a dotted method path into the part before the last dot and the name after it. The string
 * constructor stores the full path and fills NameSpace and Method from it. The parameterless
 * constructor leaves only an empty FullName, with NameSpace and Method null.
 */
using System;
using System.Linq;

namespace TelriDor.Web.Api.Dto
{
    [Serializable]
    public class ApiMethodInfo
    {
        /// <summary>
        /// 方法名称
        /// </summary>
        public string FullName { get; set; }

        public ApiMethodInfo()
        {
            FullName = string.Empty;
        }

        public ApiMethodInfo(string methodPath)
        {
            this.FullName = methodPath;
            Parse(methodPath);
        }

        /// <summary>
        /// 方法分类
        /// </summary>
        /// <param name="methodPath"></param>
        /// <returns></returns>
        private ApiMethodInfo Parse(string methodPath)
        {

            this.FullName = methodPath;
            var paths = methodPath.Split(new char[] { '.' },
                StringSplitOptions.RemoveEmptyEntries);
            if (paths == null || paths.Length == 0)
            {
                return new ApiMethodInfo();
            }
            // With three or more segments, everything before the last dot becomes NameSpace:
            // "a.b.c" gives NameSpace "a.b" and Method "c".
            if (paths.Length >= 3)
            {

                var index = methodPath.LastIndexOf('.');
                var nameSpace = methodPath.Substring(0, index);

                this.NameSpace = nameSpace;
                this.Method = methodPath.Substring(index + 1);

            }
            else
            {
                // With one or two segments NameSpace keeps the whole path, so "a.b" gives
                // NameSpace "a.b" and Method "b", and "x" gives both as "x".
                this.NameSpace = methodPath;
                this.Method = paths.Last();
            }

            return this;


        }
        /// <summary>
        /// 方法所在域名，不含方法名称
        /// </summary>
        public string NameSpace { get; set; }
        /// <summary>
        /// 方法名
        /// </summary>
        public string Method { get; set; }
    }
}
