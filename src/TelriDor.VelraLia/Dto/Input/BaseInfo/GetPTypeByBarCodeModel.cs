/*
 * Request to find goods by barcode. SearchMode 1 matches EntryCode as given, and 2 matches it with
 * the weighing-changed two-digit part left out.
 */
namespace TelriDor.VelraLia.Dto.Input.BaseInfo
{
    /// <summary>
    /// 获取商品信息列表
    /// </summary>
    public class GetPTypeByBarCodeModel : PubReqDataModel
    {
        //搜索模式 SearchMode   1--通过通用条码 EntryCode ； 2--通过通用条码除去因为称重的条码改变二位编号EntryCodeEdit；
        public string SearchMode { get; set; }
        public string EntryCode { get; set; }
    }
}
