/*
 * Page parameters for the card type editor; VipCardTypeid defaults to -1, the value used for a new
 * type.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.VipModules.UI.VipCardTypeSet.PageParams
{
    [Serializable]
    public class VipCardTypeSetEditPageParams : PageBaseParams
    {
        public string Ntype { get; set; }
        public string VipCardTypeid { get; set; } = "-1";
        public decimal Point { get; set; }
    }
}
