/*
 * Declares a generic Test extension for IModel classes that returns null.
 */
using System;

namespace TelriDor
{
    [Serializable]
    public static class IModelExtensions
    {

        public static T Test<T>(this T model) where T : class, IModel, new()
        {
            return null;
        }
    }
}
