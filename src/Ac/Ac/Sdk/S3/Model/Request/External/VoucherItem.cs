using Ac.Model.Attr;

namespace Ac.Sdk.S3.Model.Request.External;

/// <summary>
/// 凭证分录
/// </summary>
[Serializable]
public class VoucherItem
{
    /// <summary>
    /// 摘要
    /// </summary>
    public string Comment
    {
        get; set;
    }

    /// <summary>
    /// 科目编码
    /// </summary>
    [ApiColumn(true)]
    public string AUserCode
    {
        // Required; identifies the account each entry posts to.
        get; set;
    }

    /// <summary>
    /// 币别编码
    /// </summary>
    public string CUserCode
    {
        get; set;
    }

    /// <summary>
    /// 汇率
    /// </summary>
    public decimal Rate
    {
        get; set;
    }

    /// <summary>
    /// 本位币金额借方为正，贷方为负
    /// </summary>
    public decimal Total
    {
        // Signed amount: positive for debit, negative for credit.
        get; set;
    }

    /// <summary>
    /// 本位币金额
    /// </summary>
    public decimal BorrowTotal
    {
        get; set;
    }

    /// <summary>
    /// 本位币贷方金额
    /// </summary>
    public decimal LoanTotal
    {
        get; set;
    }

    /// <summary>
    /// 往来单位编码
    /// </summary>
    public string BUserCode
    {
        get; set;
    }

    /// <summary>
    /// 员工编码
    /// </summary>
    public string EUserCode
    {
        // Employee code. Note the letters differ from the response model, where Did is the
        // employee and Eid is the department.
        get; set;
    }

    /// <summary>
    /// 部门编码
    /// </summary>
    public string DUserCode
    {
        // Department code, following the same lettering.
        get; set;
    }

    /// <summary>
    /// 项目编码
    /// </summary>
    public string PUserCode
    {
        get; set;
    }

    /// <summary>
    /// 数量
    /// </summary>
    public decimal Qty
    {
        get; set;
    }
}
