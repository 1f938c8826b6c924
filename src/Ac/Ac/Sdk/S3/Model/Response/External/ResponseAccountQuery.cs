namespace Ac.Sdk.S3.Model.Response.External;


/// <summary>
/// 科目查询返回参数
/// </summary>
[Serializable]
public class ResponseAccountQuery
{
    /// <summary>
    /// 科目ID
    /// </summary>
    public int Id { get; set; }
    /// <summary>
    /// 科目编码
    /// </summary>
    public string UserCode { get; set; }

    /// <summary>
    /// 科目全称
    /// </summary>
    public string FullName { get; set; }

    /// <summary>
    /// 科目简称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 拼音码
    /// </summary>
    public string PyCode { get; set; }

    /// <summary>
    /// 是否停用
    /// </summary>
    public bool IsStop { get; set; }

    /// <summary>
    /// 科目类型 1资产2负债3权益4成本5损益
    /// </summary>
    public int Type { get; set; }

    /// <summary>
    /// 4位每级9位
    /// </summary>
    public string TypeId { get; set; }

    /// <summary>
    /// 父级TypeId
    /// </summary>
    public string ParId { get; set; }

    /// <summary>
    /// 科目级次
    /// </summary>
    public int Leveal { get; set; }

    /// <summary>
    /// 下级科目个数
    /// </summary>
    public int SonNum { get; set; }

    /// <summary>
    /// 向导类型类型 0无向导  1现金类  2银行类  3往来类（客户/供应商）  4往来类(员工)  5往来类(部门)
    /// </summary>
    public int Type1 { get; set; }

    /// <summary>
    /// 方向 true=借、false=贷
    /// </summary>
    public bool Direction { get; set; }

    /// <summary>
    /// 币别核算
    /// </summary>
    public bool ValidCurrency { get; set; }

    /// <summary>
    /// 期末调汇
    /// </summary>
    public bool FinalAdjustment { get; set; }

    /// <summary>
    /// 数量核算
    /// </summary>
    public bool ValidQty { get; set; }

    /// <summary>
    /// 往来单位核算
    /// </summary>
    public bool CheckBtype { get; set; }

    /// <summary>
    /// 部门核算
    /// </summary>
    public bool CheckDepartment { get; set; }

    /// <summary>
    /// 人员核算
    /// </summary>
    public bool CheckEmployee { get; set; }

    /// <summary>
    /// 项目核算
    /// </summary>
    public bool CheckPtype { get; set; }

    /// <summary>
    /// 单位id
    /// </summary>
    public int UnitId { get; set; }

    /// <summary>
    /// 本位币ID
    /// </summary>
    public int ValidCid { get; set; }

    /// <summary>
    /// 单位代码
    /// </summary>
    public string UnitCode { get; set; }

    /// <summary>
    /// 单位简称
    /// </summary>
    public string UnitName { get; set; }

    /// <summary>
    /// 币别代码
    /// </summary>
    public string CurrencyCode { get; set; }

    /// <summary>
    /// 币别简称
    /// </summary>
    public string CurrencyName { get; set; }

}
