using System;
using Ac.Model.Enum;


namespace Ac.Model.Cashier
{
    /// <summary>
    /// 银行账户余额调节年初表
    /// 描述：
    /// </summary>
     
    [Serializable]
    public class Ac_Bas_Cashier_Bank_Init_Annual_Dto : Ac_Bas_Cashier_Bank_Init_Db
    {         
        /// <summary>
        /// 年初企业账户余额
        /// </summary>
        public decimal EnterpriseIniTotal { get; set; }
        /// <summary>
        /// 年初企业账户本币余额
        /// </summary>
        public decimal EnterpriseIniTotalY { get; set; }

    }
}
