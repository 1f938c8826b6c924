using TelriDor.VelraLia.Dto.Enum.Basic;


namespace TelriDor.VelraLia.Dto.Input.MainBill
{
    /// <summary>
    /// 控制方式枚举
    /// </summary>
    public enum ControlWay
    {
        /// <summary>
        /// 提示不拦截
        /// </summary>
        CheckMsgWarn = 0,

        /// <summary>
        /// 严格控制
        /// </summary>
        CheckStrictControl = 1,
    }
    /// <summary>
    /// 控制项
    /// </summary>
    public enum ControlItemEnum
    {
        /// <summary>
        /// 虚拟库存负库存控制
        /// </summary>
        VirtualInventoryNegativeControl = 0,
        /// <summary>
        /// 实际库存负库存控制
        /// </summary>
        InventoryNegativeCheck = 1
    }

    /// <summary>
    /// 控制单据提交的时机
    /// </summary>
    public enum ControlBillSubmitType
    {
        /// <summary>
        /// 覆盖保存单据提交时机
        /// </summary>
        Draft = 0,
        /// <summary>
        /// 记账单据提交时机
        /// </summary>
        PostAccount = 1,
        /// <summary>
        /// 覆盖保存和记账提交时机
        /// </summary>
        All = 2,
    }

}
