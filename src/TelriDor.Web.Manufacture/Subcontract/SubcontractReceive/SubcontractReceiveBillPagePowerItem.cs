using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractReceive
{

    /// <summary>
    /// 加工完工验收单
    /// </summary>
    public enum SubcontractReceiveBillPagePowerItem
    {
        ///<summary>
        /// 委外完工验收单查看权限
        ///</summary>

        [PowerAttribute("委外完工验收单查看权限")]
        SeePage = 0,
        ///<summary>
        /// 委外完工验收单录入
        ///</summary>

        [PowerAttribute("委外完工验收单录入")]
        SaveDraft = 1,
        ///<summary>
        /// 委外完工验收单修改
        ///</summary>

        [PowerAttribute("委外完工验收单修改")]
        Modify = 2,
        ///<summary>
        /// 委外完工验收单过账
        ///</summary>

        [PowerAttribute("委外完工验收单过账")]
        Pass = 3,
        ///<summary>
        /// 委外完工验收单调阅
        ///</summary>

        [PowerAttribute("委外完工验收单调阅")]
        Load = 4,
        ///<summary>
        /// 委外完工验收单删除
        ///</summary>

        [PowerAttribute("委外完工验收单删除")]
        Delete = 5,
        ///<summary>
        /// 打印
        ///</summary>

        [PowerAttribute("打印")]
        Print = 6,
        ///<summary>
        /// 导入
        ///</summary>

        [PowerAttribute("导入")]
        Import = 7,
        ///<summary>
        /// 导出
        ///</summary>

        [PowerAttribute("导出")]
        Export = 8,
    }
}
