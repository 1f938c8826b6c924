using System;
using System.Collections.Generic;

namespace Ac.Model.Cashier
{
    /// <summary>
    /// 
    /// </summary>
     
    [Serializable]
    public class BankReconciliationIniEditDto: Ac_Bas_Cashier_Bank_Init_Dto
    {
        /// <summary>
        /// 企业方
        /// </summary>
        public List<Ac_Bas_Cashier_Bank_Init_Item_Dto> ListEnterprise { get; set; }
        /// <summary>
        /// 银行方
        /// </summary>
        public List<Ac_Bas_Cashier_Bank_Init_Item_Dto> ListBank { get; set; }
    }
}
