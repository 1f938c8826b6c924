using System;
using System.Collections.Generic;

namespace Ac.Model.Accounting.IntelligentTransfer
{
    /// <summary>
    /// 期末结转模板编辑,传输对象: the template with its rows and their formulas, as the edit page
    /// shows and saves them.
    /// </summary>
    [Serializable]
    public class Ac_Bas_End_Transfer_Edit_Dto : Ac_Bas_End_Transfer_Index_Dto
    {
        /// <summary>
        /// 模板明细
        /// </summary>
        public List<Ac_Bas_End_Transfer_Item_Dto> Details { get; set; } = new List<Ac_Bas_End_Transfer_Item_Dto>();

        /// <summary>
        /// 明细的转结公式, joined to their row by RowGuid
        /// </summary>
        public List<Ac_Bas_End_Transfer_Item_Formula_Dto> DetailsFormula { get; set; } = new List<Ac_Bas_End_Transfer_Item_Formula_Dto>();
    }
}
