/*
 * Extends Ac_Bill_Asset_Entry_Index_Dto with lists of item rows and account rows.
 */
using Ac.Model.Enum;
using System.Collections.Generic;

namespace Ac.Model.Asset.Bill
{
    /// <summary>
    /// 固定资产期初数据录入
    /// </summary>
    public class Ac_Bill_Asset_Entry_Edit_Dto : Ac_Bill_Asset_Entry_Index_Dto
    {
        /// <summary>
        /// No initialiser, so this list and ListAccount stay null until assigned.
        /// </summary>
        public List<Ac_Bill_Asset_Entry_Item_Dto> ListAsset { get; set; }

        public List<Ac_Bill_Asset_Entry_Account_Dto> ListAccount { get; set; }
    }
}
