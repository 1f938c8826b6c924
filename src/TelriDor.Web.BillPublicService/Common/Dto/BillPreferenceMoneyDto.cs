namespace TelriDor.Web.BillPublicService.Common.Dto;

/// <summary>
/// 亏盈
/// </summary>
public class BillPreferenceMoneyDto
{
    /// <summary>
    /// The amount fields below are all decimal and carry no rounding here, so any scale or rounding
    /// is up to the code that fills them. The lower-case name stays because the class has no
    /// key-case attribute, unlike the lookup classes below.
    /// </summary>
    public long billnumberid { get; set; }
    /// <summary>
    /// 亏盈
    /// </summary>
    public decimal PreferenceMoney { get; set; }
    /// <summary>
    /// 折前亏盈
    /// </summary>
    public decimal NPreferenceMoney { get; set; }
    /// <summary>
    /// 实际亏盈-收款(万元)
    /// </summary>
    public decimal UsedPreferenceMoney { get; set; }
    /// <summary>
    /// 实际亏盈-折前(万元)
    /// </summary>
    public decimal UsedNPreferenceMoney { get; set; }
    /// <summary>
    /// 未实际亏盈(万元)-收款
    /// </summary>
    public decimal NotUsedPreferenceMoney { get; set; }
    /// <summary>
    /// 未实际亏盈(万元)-折前
    /// </summary>
    public decimal NotUsedNPreferenceMoney { get; set; }


}

/// <summary>
/// 商品的成本价的表
/// </summary>
[Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
public class PtypeCostPriceDto
{
    /// <summary>
    /// 商品ID
    /// </summary>
    public int PID { get; set; }
    /// <summary>
    /// 用户ID
    /// </summary>
    public int UID { get; set; }
    /// <summary>
    /// 成本价
    /// </summary>
    public decimal? CostPrice { get; set; }
    /// <summary>
    /// 需要修改成本价的来源
    /// </summary>
    public string? PriceSource { get; set; }
}


/// <summary>
/// 查询单据数据的环境参数
/// </summary>
[Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
public class LoadBillRecordDto
{
    /// <summary>
    /// 单据ID
    /// </summary>
    public string ID { get; set; }

    /// <summary>
    /// 单据类型
    /// </summary>
    public int EID { get; set; }

    /// <summary>
    /// 页面Key
    /// </summary>
    public string PageID { get; set; }

    /// <summary>
    /// 表字段
    /// </summary>
    public string DataField { get; set; }

    /// <summary>
    /// 字段值
    /// </summary>
    public string DataValue { get; set; }
}


/// <summary>
///  供内部方法使用的批次查询DTO
/// </summary>
public class PtypeCargoBatchSelectDto
{
    /// <summary>
    /// 商品ID
    /// </summary>
    public int PID { get; set; }
    /// <summary>
    /// 仓库ID
    /// </summary>
    public int KID { get; set; }

    /// <summary>
    /// 单据的商品ID
    /// </summary>
    public int ItemId { get; set; }
}


/// <summary>
/// Bill_OtherDataRecord表对应的实体
/// </summary>
public class SysOtherDataRecordDto
{
    /// <summary>
    /// 业务类型,参考枚举OtherDataType
    /// </summary>
    public OtherDataType Type { get; set; }
    
    /// <summary>
    /// 单据,或权限方式
    /// </summary>
    public int EID { get; set; }
    
    /// <summary>
    /// 字段名，如BillNumberId,或Key名
    /// </summary>
    public string DataField { get; set; }
    
    /// <summary>
    /// 值
    /// </summary>
    public string DataValue { get; set; }
}
