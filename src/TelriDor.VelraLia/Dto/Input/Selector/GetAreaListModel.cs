/*
 * Area list request that extends PubReqDataModel directly, so Page, SearchType and SearchValue
 * start null rather than taking SelectorPublicModel defaults.
 */
namespace TelriDor.VelraLia.Dto.Input.Selector
{
    public class GetAreaListModel: PubReqDataModel
    {
        public string Page { get; set; }
        public string QueryMode { get; set; }
        public string ParID { get; set; }
        public string SearchType { get; set; }
        public string SearchValue { get; set; }
        public string ARID { get; set; }
    }
}
