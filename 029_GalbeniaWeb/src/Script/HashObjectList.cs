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
    }
}
