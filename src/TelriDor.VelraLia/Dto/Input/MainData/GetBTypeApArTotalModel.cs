namespace TelriDor.VelraLia.Dto.Input.MainData
{
    /// <summary>
    /// Receivable and payable totals request; SID, CID and BIDs each accept several IDs separated
    /// by semicolons.
    /// </summary>
    public class GetBTypeApArTotalModel : PubReqDataModel
    {
        /// <summary>
        /// 店铺内码(多个以;号分隔)
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// 币种内码(多个以;号分隔)
        /// </summary>
        public string CID { get; set; }

        /// <summary>
        /// 往来单位内码(多个以;号分隔)
        /// </summary>
        public string BIDs { get; set; }
    }
}
