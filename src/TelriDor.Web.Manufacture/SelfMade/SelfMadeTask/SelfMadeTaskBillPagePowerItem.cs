using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeTask
{

    /// <summary>
    /// 自制生产任务
    /// </summary>
    public enum SelfMadeTaskBillPagePowerItem
    {
        ///<summary>
        /// 生产任务查看权限
        ///</summary>

        [PowerAttribute("生产任务查看权限")]
        SeePage = 0,
        ///<summary>
        /// 生产任务录入
        ///</summary>

        [PowerAttribute("生产任务录入")]
        SaveDraft = 1,
        ///<summary>
        /// 生产任务修改
        ///</summary>

        [PowerAttribute("生产任务修改")]
        Modify = 2,
        ///<summary>
        /// 生产任务过账
        ///</summary>

        [PowerAttribute("生产任务过账")]
        Pass = 3,
        ///<summary>
        /// 生产任务调阅
        ///</summary>

        [PowerAttribute("生产任务调阅")]
        Load = 4,
        ///<summary>
        /// 生产任务删除
        ///</summary>

        [PowerAttribute("生产任务删除")]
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
