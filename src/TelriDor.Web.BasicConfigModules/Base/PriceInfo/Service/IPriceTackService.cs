using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.Service
{
    /// <summary>
    /// Single-record changes take PriceTrackDto, while the batch operations and Copy each take
    /// their own DTO type.
    /// </summary>
    internal interface IPriceTackService
    {
        int AddOrModify(PriceTrackDto dto);

        int DelRecord(PriceTrackDto dto);

        /// <summary>
        /// SQL语句 DELETE FROM Bd_PQ WHERE SID=3　注意：Bd_PQ是物价信息表，dto是传来的价格类型
        /// </summary>
        int BatchDel(PriceTrackBatchDelDto dto);

        /// <summary>
        /// 拿到的数据有DTO的参数类型，数据传来的是整个页面的参数（一个Array[Hashtable]）
        /// </summary>
        int BatchUpdate(PriceTrackBatchUpdateDto dto);

        /// <summary>
        /// dto的参数类型，数据传来的是整个页面的参数（一个Array[Hashtable]）
        /// </summary>
        int Copy(PriceTrackCopyDto dto);
    }
}
