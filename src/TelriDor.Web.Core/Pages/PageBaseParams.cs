/*
 * Abstract, serializable base for page parameters that adds an OrderBy string.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Core.Pages
{
    [Serializable]
    public abstract class PageBaseParams : IPageParams, IPageOrderBy
    {
        public string OrderBy { get; set; }
    }
}
