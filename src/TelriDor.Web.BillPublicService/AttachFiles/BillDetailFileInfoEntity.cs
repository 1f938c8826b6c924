using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.BillPublicService.AttachFiles;

/// <summary>
/// 记录附件的参数
/// </summary>
[Serializable]
public class BillDetailFileInfoEntity
{
    /// <summary>
    /// 单据类型
    /// </summary>
    public BillType BillType { get; set; }

    /// <summary>
    /// 单据ID
    /// </summary>
    public long BillNumberId { get; set; }
    /// <summary>
    /// 显示顺序
    /// </summary>
    public int ShowOrder { get; set; }

    //添加附件
    public int InOrOut { get; set; } = 0;

    /// <summary>
    /// No default, so this stays null unless set, while DetailGrid starts as an empty string.
    /// </summary>
    public string BillGuid { get; set; }

    public string DetailGrid { get; set; } = "";
}
