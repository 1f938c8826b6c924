/*
 * Merges two string dictionaries so that entries from the second overwrite matching keys from the
 * first.
 */
using System.Collections.Generic;

namespace JalviTec.DogClient.Utils
{
    internal static class Utils
    {
        public static IDictionary<string, string> MergeOverwrite(this IDictionary<string, string> dict1, IDictionary<string, string> dict2)
        {
            // A null dict2 returns dict1 itself, not a copy, and that may be null.
            if (dict2 == null)
                return dict1;
            if (dict1 == null)
                dict1 = new Dictionary<string, string>();
            // For example, {a:1,b:2} with {b:3} gives a new {a:1,b:3}; the copy uses the default
            // key comparer.
            var tMerges = new Dictionary<string, string>(dict1);
            foreach (var kvp in dict2)
                tMerges[kvp.Key] = kvp.Value;
            return tMerges;
        } 
    }
}
