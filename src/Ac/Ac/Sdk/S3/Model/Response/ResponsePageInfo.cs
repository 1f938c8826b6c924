/*
 * PageInfoRequest keeps paging requests in range, and ResponsePageData adds the total row count
 * and one page of data. PageCount rounds up, e.g. 25 rows at size 10 give (25 + 9) / 10 = 3 pages;
 * the PageSize setter never stores less than 1, so the division never sees zero.
 */
using Ac.Model.Attr;

namespace Ac.Sdk.S3.Model.Response;

/// <summary>
/// 分页信息
/// </summary>
[Serializable]
public class ResponsePageData<T> : PageInfoRequest
{
    /// <summary>
    /// 查询结果总数
    /// </summary>
    public int TotalCount { get; set; }

    /// <summary>
    /// 查询结果总页数
    /// </summary>
    public int PageCount => (TotalCount + PageSize - 1) / PageSize;

    /// <summary>
    /// 当前页数据
    /// </summary>
    public T Data { get; set; }
}

/// <summary>
/// 分页请求实体
/// </summary>
[Serializable]
public class PageInfoRequest
{
    private int _pageSize = 10;

    /// <summary>
    /// 当前页数据量;默认10
    /// <para>调用分页查询时，此属性有效；最大50条数据</para>
    /// </summary>
    [ApiColumn(true)]
    public int PageSize
    {
        get => _pageSize;
        set
        {
            // Zero or negative sizes fall back to 10 and sizes above 50 are capped, so PageSize
            // stays within 1 to 50.
            if (value <= 0)
            {
                _pageSize = 10;
            }
            else if (value > 50)
            {
                _pageSize = 50;
            }
            else
            {
                _pageSize = value;
            }
        }
    }

    private int _pageIndex = 1;
    /// <summary>
    /// 当前页号码；默认1
    /// <para>调用分页查询时，此属性有效</para>
    /// </summary>
    [ApiColumn(true)]
    public int PageIndex
    {
        get => _pageIndex;
        set
        {
            // Zero or negative page numbers become page 1.
            if (value <= 0)
            {
                _pageIndex = 1;
            }
            else
            {
                _pageIndex = value;
            }
        }
    }
}
