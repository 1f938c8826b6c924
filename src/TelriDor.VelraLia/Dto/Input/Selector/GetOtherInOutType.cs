namespace TelriDor.VelraLia.Dto.Input.Selector
{
    /// <summary>
    /// 获取其它出入库类型
    /// </summary>
    public class GetOtherInOutType : SelectorPublicModel
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; }

        /// <summary>
        /// 业务类型内码
        /// </summary>
        public string BusineTypeID { get; set; }
    }
}
