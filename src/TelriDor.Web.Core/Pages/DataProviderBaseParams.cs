/*
 * Empty, serializable, abstract base that lets data-provider parameter types count as IPageParams.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Core.Pages
{
    [Serializable]
    public abstract class DataProviderBaseParams : IPageParams
    {
        
    }
}
