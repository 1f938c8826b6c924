/*
 * Plain data holder with no behaviour; all three properties stay null until set.
 */
namespace Galbenia.Web.UI.Grid.BaseInfoExpand.Model;

/// <summary>
/// 基础资料查询: 表名、主键值(逗号分隔)及要取的字段(逗号分隔)
/// </summary>
public class BaseInfoInputEntity
{
    public string TableName { get; set; }

    public string QueryValue { get; set; }

    public string QueryDataField { get; set; }
}
