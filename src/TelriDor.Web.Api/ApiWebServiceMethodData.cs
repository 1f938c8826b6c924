/*
 * Builds a static table from API names to reflected methods. SetMethodData loads each assembly
 * named in the configured PathMap and walks every public method of every type. It records each
 * method that carries WebMethodAttribute under an uppercase key: the attribute's ApiName when that
 * is set, otherwise the type's full name plus the method name. Methods exposes the table.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Configuration;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace TelriDor.Web.Api
{
    public static class ApiWebServiceMethodData
    {
        public static Dictionary<string, MethodInfo> Methods
        {
            get { return _methods; }
        }

        /// <summary>
        /// A plain Dictionary: a later entry with the same key replaces the earlier one, so calling
        /// SetMethodData again overwrites entries instead of duplicating them.
        /// </summary>
        static Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();

        public static void SetMethodData()
        {
            System.Collections.Hashtable paths = GalbeniaWebSection.ApplicationSettings.PathMap;
            foreach (string key in paths.Keys)
            {
                string vl = paths[key].ToString();
                // A load or reflection failure skips the rest of that assembly without any
                // message, and entries already added from it stay.
                try
                {
                    Assembly assembly = Assembly.Load(vl);
                    Type[] types = assembly.GetTypes();
                    foreach (Type t in types)
                    {
                        // GetMethods returns public methods including inherited ones, so a marked
                        // base method is recorded again under each derived type's name.
                        MethodInfo[] methods = t.GetMethods();
                        foreach (MethodInfo info in methods)
                        {
                            if (Attribute.IsDefined(info, typeof(WebMethodAttribute)))
                            {
                                var attribute = (WebMethodAttribute)info.GetCustomAttribute(typeof(WebMethodAttribute));
                                if (string.IsNullOrEmpty(attribute.ApiName))
                                {
                                    // For example, method Run on type A.B gives the key "A.B.RUN".
                                    var nameSpace = t.FullName + "." + info.Name;
                                    nameSpace = nameSpace.ToUpper();
                                    if (_methods.ContainsKey(nameSpace))
                                        _methods[nameSpace] = info;
                                    else
                                        _methods.Add(nameSpace, info);
                                }
                                else
                                {
                                    var nameSpace = attribute.ApiName.ToUpper();

                                    if (_methods.ContainsKey(nameSpace))
                                        _methods[nameSpace] = info;
                                    else
                                        _methods.Add(nameSpace, info);
                                }
                            }
                        }
                    }
                }
                catch
                { }
            }
        }
    }
}
