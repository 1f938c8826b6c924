/*
 * Holds IHashObject rows, adds one from parallel key and value arrays, and reorders itself in
 * place by one key, reading DBNull values as null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Galbenia.Web.Script
{
    public class HashObjectList : List<IHashObject>, IHashObjectList
    {
        public HashObjectList()
        {
        }

        public HashObjectList(IEnumerable<IHashObject> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Adds a row whose keys and values stand at the same places of the two arrays.
        /// </summary>
        public void Add(string[] keys, object[] values)
        {
            Add(new HashObject(keys, values));
        }

        public void Sort(string key, bool desc = false)
        {
            // ToList copies the ordered rows before Clear empties this same list, which the lazy
            // OrderBy would otherwise still be reading from.
            var sorted = desc ? this.OrderByDescending(r => Value(r, key)).ToList()
                : this.OrderBy(r => Value(r, key)).ToList();
            Clear();
            AddRange(sorted);
        }

        private static object Value(IHashObject row, string key)
        {
            var value = row[key];
            return value is System.DBNull ? null : value;
        }
    }
}
