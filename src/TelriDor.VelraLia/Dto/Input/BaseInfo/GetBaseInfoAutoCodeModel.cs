namespace TelriDor.VelraLia.Dto.Input.BaseInfo
{
    /// <summary>
    /// 获取基础资料自动编码
    /// </summary>
    public class GetBaseInfoAutoCodeModel:PubReqDataModel
    {
        /// <summary>
        /// 工作对象ID
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// 基础资料
        /// <para>BaseInfoTypeEnum  业务代码（0:商品类型,1:往来对象）</para>
        /// </summary>
        public string BaseInfo { get; set; }
    }
}
