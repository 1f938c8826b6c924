/*
 * Serializable page parameters for the combination product set page, carrying CombinModelID.
 */
namespace TelriDor.Web.BasicConfigModules.Base.Combination.PageRefrences
{
    using Galbenia.Web.Script;
    using TelriDor.Web.Core.Pages;
    using System;

    [Serializable]
    public class CombinationProductSetPageParams : PageBaseParams
    {
        public int CombinModelID { get; set; }
    }
}
