namespace TelriDor.Web.BillPublicService.Common.Dto;

/// <summary>
/// 参考:Bill_OtherDataRecord表的Type字段
/// </summary>
public enum OtherDataType
{
    /// <summary>
    /// 商品最大件数限制
    /// </summary>
    Bill_GoodsNumber_AutoQty = 0,
    
    /// <summary>
    /// 数据交互路径
    /// </summary>
    DataTransferPath = 1,
}
