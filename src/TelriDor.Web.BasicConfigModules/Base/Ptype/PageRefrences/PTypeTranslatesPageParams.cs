/*
 * Serializable page parameters that add integer Id and Uid values to PageBaseParams.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype.PageRefrences
{
    /// <summary>
    /// 商品进率变更记录参数传递.
    /// </summary>
    [Serializable]
    public class PtypeTranslatesPageParams : PageBaseParams
    {
        public int Id { get; set; }
        public int Uid { get; set; }
    }
}
