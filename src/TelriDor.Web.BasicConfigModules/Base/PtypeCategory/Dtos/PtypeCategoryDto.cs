/*
 * Carries the query parameters for the category pages and the fields of one category record that
 * save and delete work on.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeCategory.Dtos
{
  [Serializable]
  public class PtypeCategoryPageParams : PageBaseParams
  {
  public bool Getenter { get; set; }
  /// <summary>
  /// 员工编号
  /// </summary>
  public int OperatorID { get; set; } = SessionManager.EID;
  /// <summary>
  /// 过滤条件
  /// </summary>
  public string Filter { get; set; } = string.Empty;
  /// <summary>
  /// 类型编号
  /// </summary>
  public string TypeID { get; set; } = string.Empty;
  /// <summary>
  /// 查询条件1
  /// </summary>
  public string PID { get; set; } = string.Empty;
    public long DataVersion { get; set; }
  }
  public class PtypeCategoryDto
  {
    public int PCID { get; set; }
    public string UserCode { get; set; }
    public string FullName { get; set; }
    public string Parid { get; set; }
    public string TypeId { get; set; }
    public int Leveal { get; set; }
    public string Comment { get; set; }
    /// <summary>
    /// "a" marks an add; the save code and the edit page treat any other value as a modify.
    /// </summary>
    public string OpType { get; set; }
    public long DataVersion { get; set; }
  }
}
