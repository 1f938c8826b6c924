/*
 * Details starts as an empty list, so callers can add or loop without a null check.
 */
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.QcOption
{
    /// <summary>
    /// 批量删除质检路线实体
    /// </summary>
    public class DeleteQcOptionEntity
    {
        public List<TB_Bas_QcOption_Entity> Details { get; set; } = new List<TB_Bas_QcOption_Entity>();
    }
}
