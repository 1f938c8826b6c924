/*
 * Reads fields from a parsed JSON object held as an IDictionary. Nested objects are wrapped in new
 * readers and handed to a caller-supplied DAopConvert delegate, which builds the typed result. A
 * list may be a JSON array stored directly under the list name, or an object that wraps the array
 * under the item name or under the list name minus its last character. Jayrock JsonNumber elements
 * are converted to long, int or double to match the requested element type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Galbenia.Web.Script;

namespace GartaDor.SDK.Parser
{
    public class AopJsonReader : IAopReader
    {
        private IDictionary json = null;

        public AopJsonReader(IDictionary json)
        {
            this.json = json;
        }

        public bool HasReturnField(object name)
        {
            return json.Contains(name);
        }

        public object GetPrimitiveObject(object name)
        {
            return json[name];
        }

        public object GetReferenceObject(object name, Type type, DAopConvert convert)
        {
            // A missing field, a value that is not an object, and an empty object all give null
            // instead of a converted instance.
            IDictionary val = json[name] as IDictionary;
            if (val != null && val.Count > 0)
            {
                return convert(new AopJsonReader(val), type);
            }

            return null;
        }

        public IList GetListObjects(string listName, string itemName, Type type, DAopConvert convert)
        {
            IList list = null;

            object retObject = json[listName];
            IList listObject = null;

            if (retObject is IList)
            {
                listObject = retObject as IList;
            }
            else if (retObject is IDictionary)
            {
                IDictionary retDic = retObject as IDictionary;
                if (retDic.Count > 0)
                {
                    object listDicObj = retDic[itemName];
                    // Fallback for wrappers keyed by the list name without its last character; for
                    // example a listName of "items" is retried as "item". An empty listName makes
                    // Substring throw here.
                    if (listDicObj == null && listName != null)
                    {
                        listDicObj = retDic[listName.Substring(0, listName.Length - 1)];
                    }

                    if (listDicObj is IList)
                    {
                        listObject = listDicObj as IList;
                    }
                }
            }

            // Returns null, not an empty list, when nothing list-like was found or the array has
            // no elements.
            if (listObject != null && listObject.Count > 0)
            {
                // Builds a List<T> of the requested element type at runtime, so the IList handed
                // back is strongly typed.
                list = Activator.CreateInstance(typeof(List<>).MakeGenericType(type)) as IList;

                foreach (object obj in listObject)
                {
                    if (typeof(IDictionary).IsAssignableFrom(obj.GetType()))
                    {
                        IDictionary retDic = obj as IDictionary;

                        // A null result from the converter is dropped, so the returned list can be
                        // shorter than the source array.
                        object item = convert(new AopJsonReader(retDic), type);
                        if (item != null)
                        {
                            list.Add(item);
                        }
                    }
                    else if (!typeof(IList).IsAssignableFrom(obj.GetType()))
                    {
                        // Nested arrays are skipped. A JSON number is added only if the requested
                        // type is long, int or double; for any other type it is left out.
                        if (typeof(Jayrock.Json.JsonNumber).IsAssignableFrom(obj.GetType()))
                        {
                            Jayrock.Json.JsonNumber j = (Jayrock.Json.JsonNumber)obj;

                            if (typeof(long).IsAssignableFrom(type))
                            {
                                list.Add(j.ToInt64());
                            }
                            else if (typeof(int).IsAssignableFrom(type))
                            {
                                list.Add(j.ToInt32());
                            }
                            else if (typeof(double).IsAssignableFrom(type))
                            {
                                list.Add(j.ToDouble());
                            }
                        }
                        else
                        {
                            // Other scalars, such as strings or booleans, are added unchanged.
                            list.Add(obj);
                        }
                    }
                }
            }

            return list;
        }

    }//end AopJsonReader
}
