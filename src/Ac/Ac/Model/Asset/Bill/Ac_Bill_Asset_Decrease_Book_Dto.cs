using System;
using Ac.Model.Enum;

namespace Ac.Model.Asset.Bill
{
    /// <summary>
    /// 固定资产批量减少异动管理
    /// </summary>
    [Serializable]
    public class Ac_Bill_Asset_Decrease_Book_Dto : Ac_Bill_Asset_Decrease_Edit_Dto
    {
        /// <summary>
        /// 交易相关客户判断类型
        /// </summary>
        public bool CheckBtypeDealings { get; set; }

        /// <summary>
        /// 交易相关部门是否核算
        /// </summary>
        public bool CheckDepartmentDealings { get; set; }

        /// <summary>
        /// 交易相关职员是否核算
        /// </summary>
        public bool CheckEmployeeDealings { get; set; }

        /// <summary>
        /// 清理相关客户判断类型
        /// </summary>
        public bool CheckBtypeClear { get; set; }

        /// <summary>
        /// 交易清理相关部门是否核算
        /// </summary>
        public bool CheckDepartmentClear { get; set; }

        /// <summary>
        /// 交易清理相关职员是否核算
        /// </summary>
        public bool CheckEmployeeClear { get; set; }


        /// <summary>
        /// 清理相关客户判断类型
        /// </summary>
        public bool CheckBtypeResidual { get; set; }

        /// <summary>
        /// 交易清理相关部门是否核算
        /// </summary>
        public bool CheckDepartmentResidual { get; set; }

        /// <summary>
        /// 交易清理相关职员是否核算
        /// </summary>
        public bool CheckEmployeeResidual { get; set; }

        /// <summary>
        /// 清理相关客户判断类型
        /// </summary>
        public bool CheckBtypeClearOther { get; set; }

        /// <summary>
        /// 交易清理相关部门是否核算
        /// </summary>
        public bool CheckDepartmentClearOther { get; set; }

        /// <summary>
        /// 交易清理相关职员是否核算
        /// </summary>
        public bool CheckEmployeeClearOther { get; set; }
    }
}
