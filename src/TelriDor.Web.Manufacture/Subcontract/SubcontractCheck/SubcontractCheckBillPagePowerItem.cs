using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractCheck
{

    /// <summary>
    /// 委外库存盘点单
    /// </summary>
    public enum SubcontractCheckBillPagePowerItem
    {
        ///<summary>
        /// 委外库存盘点单查看权限
        ///</summary>

        [PowerAttribute("委外库存盘点单查看权限")]
        SeePage = 0,
        ///<summary>
        /// 委外库存盘点单录入
        ///</summary>

        [PowerAttribute("委外库存盘点单录入")]
        SaveDraft = 1,
        ///<summary>
        /// 委外库存盘点单修改
        ///</summary>

        [PowerAttribute("委外库存盘点单修改")]
        Modify = 2,
        ///<summary>
        /// 委外库存盘点单删除
        ///</summary>

        [PowerAttribute("委外库存盘点单删除")]
        Delete = 3,
        ///<summary>
        /// 打印
        ///</summary>

        [PowerAttribute("打印")]
        Print = 4,
        ///<summary>
        /// 导入
        ///</summary>

        [PowerAttribute("导入")]
        Import = 5,
        ///<summary>
        /// 导出
        ///</summary>

        [PowerAttribute("导出")]
        Export = 6,
    }
}
