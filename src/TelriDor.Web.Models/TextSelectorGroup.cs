namespace TelriDor.Web.Models
{
    /// <summary>
    /// 文本控件选择器组别
    /// </summary>
    public enum TextSelectorGroup
    {
        /// <summary>
        /// 无
        /// </summary>
        [EnumDescription("无")]
        None = 0,

        /// <summary>
        /// 往来单位联系人
        /// </summary>
        [EnumDescription("往来单位联系人")]
        TS_Dealbtype,

        /// <summary>
        /// 结算单位联系人
        /// </summary>
        [EnumDescription("结算单位联系人")]
        TS_Btype
    }
}
