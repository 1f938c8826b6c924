#nullable disable
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeDoneComputing.Entity;

/// <summary>
/// 这个是自制件完工计算的结果实体类，创建此实体类的目的是因为完工计算太复杂了，所以单独创建一个实体类来存储完工计算的结果
/// </summary>
[Serializable]
[EntityClass(LowerCaseKey = true)]
public class SelfMadeDoneEntity : IObjectClone
{
    /// <summary>
    /// 物料库存
    /// </summary>
    public List<MaterialStock> MaterialStock { get; set; }
    /// <summary>
    /// 完工计算配置
    /// </summary>
    public SelfMadeDoneComputingConfig SelfMadeDoneComputingConfig { get; set; }
    /// <summary>
    /// 完工计算存货结果
    /// </summary>
    public List<SelfMadeDoneProduct> SelfMadeDoneProduct { get; set; }
    /// <summary>
    /// 完工计算物料结果
    /// </summary>
    public List<SelfMadeDoneMaterial> SelfMadeDoneMaterial { get; set; }
}
