using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeCheck
{
    /// <summary>
    /// 盘点单页面权限项目
    /// </summary>
    public enum SelfMadeCheckBillPagePowerItem
    {
        /// <summary>
        /// 车间库存盘点单查看权限
        /// </summary>
        [PowerAttribute("车间库存盘点单查看权限", false)]
        SeePage,

        /// <summary>
        /// 车间库存盘点单录入
        /// </summary>
        [PowerAttribute("车间库存盘点单录入", false)]
        SaveDraft,

        /// <summary>
        /// 车间库存盘点单修改
        /// </summary>
        [PowerAttribute("车间库存盘点单修改", false)]
        Modify,

     
        /// <summary>
        /// 车间库存盘点单删除
        /// </summary>
        [PowerAttribute("车间库存盘点单删除", false)]
        Delete,

        /// <summary>
        /// 打印
        /// </summary>
        [PowerAttribute("打印", false)]
        Print,
        /// <summary>
        /// 导入
        /// </summary>
        [PowerAttribute("导入", false)]
        Import,

        /// <summary>
        /// 导出 
        /// </summary>
        [PowerAttribute("导出", false)]
        Export
    }
}
