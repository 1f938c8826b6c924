/*
 * Serializable hash-based parameters for bill pages that add nothing to FxHashBaseParams.
 */
using Galbenia.Web.Script;
using System;

namespace TelriDor.Web.Core.Pages
{
    [Serializable]
    public class BillBaseParams : FxHashBaseParams
    {
    }
}
