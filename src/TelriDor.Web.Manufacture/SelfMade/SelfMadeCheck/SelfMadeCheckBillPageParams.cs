namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeCheck
{
    using TelriDor.Web.Core.Pages;

    /// <summary>
    /// 页面参数
    /// </summary>
    public class SelfMadeCheckBillPageParams : BillPageBaseParams
    {
        /// <summary>
        /// 是否已完成 1：是 0：否
        /// </summary>
        public bool IsDone { get; set; }
        /// <summary>
        /// 条码套号启用标志 0：关闭，1： 开启
        /// 该参数如需添加，则需在模板里的<script>标签的data-params属性内增加 IfSerialCheck: <#= IfSerialCheck #>
        /// 如果因为解决bug，则该参数可以取消
        /// </summary>

        public int IfSerialCheck { get; set; }

        /// <summary>
        /// 添加条码套号辅助窗口进入方式 1：生成条码 2：打印条码
        /// </summary>
        public int type { get; set; }
    }
}
