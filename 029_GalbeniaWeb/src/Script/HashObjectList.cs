using System.Collections.Generic;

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
    }
}
