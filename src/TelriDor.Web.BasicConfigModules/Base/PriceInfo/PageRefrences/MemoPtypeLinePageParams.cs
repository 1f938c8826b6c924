/*
 * Paging parameters with four id-list strings, PIDs, BrandIDs, PCIDs and DealBIDs, plus an int
 * MemoType; nothing here splits or validates the strings.
 */
using TelriDor.Web.Core.Pages;
namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.PageRefrences
{
    [System.SerializableAttribute()]
    public class MemoPtypeLinePageParams : PageBaseParams
    {
        public string PIDs
        {
            get; set;
        }

        public string BrandIDs
        {
            get; set;
        }

        public string PCIDs
        {
            get; set;
        }

        public string DealBIDs
        {
            get; set;
        }

        public int MemoType
        {
            get; set;
        }
    }
}
