/*
 * Page parameters stored as a HashObject key-value map. Each constructor forwards to the matching
 * HashObject constructor, including the protected one used by runtime serialization, so the type
 * can be built empty, from a dictionary, from keys and values, or by deserialization.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System;

namespace TelriDor.Web.Core.Pages
{
    [Serializable]
    public class FxHashBaseParams : HashObject, IPageParams
    {
        public FxHashBaseParams()
            : base()
        {

        }


        public FxHashBaseParams(System.Collections.Generic.IDictionary<string, object> dictionary)
            : base(dictionary)
        {

        }


        public FxHashBaseParams(string[] keys, params object[] values)
            : base(keys, values)
        {
        }

        protected FxHashBaseParams(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {

        }

    }
}
