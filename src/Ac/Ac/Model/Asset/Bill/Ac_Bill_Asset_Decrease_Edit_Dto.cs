/*
 * Extends Ac_Bill_Asset_Decrease_Index_Dto with the bill's asset rows and account rows as two
 * lists.
 */
using Ac.Model.Enum;
using Ac.Model.Enum.Asset;
using Tallenex.Model.Asset;
using System.Collections.Generic;

namespace Ac.Model.Asset.Bill
{
    /// <summary>
    /// 固定资产批量减少异动管理
    /// </summary>
    public class Ac_Bill_Asset_Decrease_Edit_Dto : Ac_Bill_Asset_Decrease_Index_Dto
    {
        /// <summary>
        /// Both lists start as null, not as empty lists.
        /// </summary>
        public List<Ac_Bill_Asset_Decrease_Item_Dto> ListAsset { get; set; }

        public List<Ac_Bill_Asset_Decrease_Account_Dto> ListAccount { get; set; }
    }
}
