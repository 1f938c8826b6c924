using Ac.Model.Attr;
using Ac.Sdk.S3.Model.Response;
namespace Ac.Sdk.S3.Model.Request.External;


/// <summary>
/// 凭证查询参数
/// <para>不能同时使用单据Id、日期+类型、日期+凭证字</para>
/// </summary>
[Serializable]
public class RequestVoucherQuery : PageInfoRequest
{
    /// <summary>
    /// 日期查询范围开始-格式 yyyy-MM-dd<br/>
    /// </summary>
    [ApiColumn(true)]
    public DateTime DateStart
    {
        // Required; only the date part is used when filtering.
        get; set;
    }

    /// <summary>
    /// 日期查询范围结束-格式 yyyy-MM-dd<br/>
    /// </summary>
    [ApiColumn(true)]
    public DateTime DateEnd
    {
        // Required; together with DateStart it bounds the range.
        get; set;
    }

    /// <summary>
    /// 凭证字开始
    /// </summary>
    public string UserCodeStart
    {
        get; set;
    }

    /// <summary>
    /// 凭证字结束
    /// </summary>
    public string UserCodeEnd
    {
        get; set;
    }

    /// <summary>
    /// 凭证类型；取值范围：1收款、2付款、3转款、4通用
    /// </summary>
    public int Type
    {
        // Must not be combined with a UserCode range, as the class summary states.
        get; set;
    }

    /// <summary>
    /// 凭证号开始
    /// </summary>
    public int VoucherNoStart
    {
        get; set;
    }

    /// <summary>
    /// 凭证号结束；
    /// </summary>
    public int VoucherNoEnd
    {
        get; set;
    }

    /// <summary>
    /// 单据状态
    /// <para>单据状态：0=未审核-未作废、3=已作废；如果为null则查询所有状态</para>
    /// </summary>
    public int[] VoucherState
    {
        // Null means every state; an empty array is a different value from null.
        get; set;
    }

    /// <summary>
    /// 来源类型
    /// <para>来源类型：0=手工、1=单据、2=公共、3=结转、4=自动</para>
    /// </summary>
    public int SourceType
    {
        get; set;
    }
}
