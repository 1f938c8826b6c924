using System;
using SqlSugar;
namespace Ac.Model.Cashier
{
    /// <summary>
    /// 出纳开期间
    /// 描述：
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bas_Cashier_Period")]
    public class Ac_Bas_Cashier_Period_Db : BaseDb
    {
        /// <summary>
        /// 账套
        /// 
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 出纳期间
        /// 
        /// </summary>
        public long PeriodId { get; set; }

        /// <summary>
        /// 是否启用
        /// 
        /// </summary>
        public bool IsEnable { get; set; }
    }
}
