/*
 * Currency list request that extends PubReqDataModel directly, so it has no selector paging
 * fields.
 */
namespace TelriDor.VelraLia.Dto.Input.Selector
{
    public class GetCurrencyListModel: PubReqDataModel
    {
        /// <summary>
        /// // 币种ID
        /// </summary>
        public string CID { get; set; }
    }
}
