using System;
using Models;

namespace Ac.Model.BasicSet.Finance
{
    /// <summary>
    /// 保存参数实体
    /// </summary>
    [Serializable]
    public class FinanceInitParams : Ac_Bas_Account_Dto
    {
        /// <summary>
        /// 当年是否可编辑
        /// </summary>
        public bool CanModifyCurrentYear { get; set; } = false;
    }
}
