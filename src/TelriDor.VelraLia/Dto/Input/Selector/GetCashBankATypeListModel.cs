namespace TelriDor.VelraLia.Dto.Input.Selector
{
    /// <summary>
    /// 现金银行
    /// </summary>
    public class GetCashBankATypeListModel: SelectorPublicModel
    {
        /// <summary>
        /// Cash and bank account selector; the partner, currency and account IDs narrow down the
        /// result.
        /// </summary>
        public string PreType { get; set; }

        /// <summary>
        /// 是否获取应收应付金额
        /// </summary>
        public string HasYRYPTotalData { get; set; }

        /// <summary>
        ///查询当前往来单位ID下的科目信息
        /// </summary>
        public string BID { get; set; }

        /// <summary>
        ///查询当前币种ID下的科目信息
        /// </summary>
        public string CID { get; set; }

        /// <summary>
        /// 查出指定的科目信息
        /// </summary>
        public string AID { get; set; }
    }
}
