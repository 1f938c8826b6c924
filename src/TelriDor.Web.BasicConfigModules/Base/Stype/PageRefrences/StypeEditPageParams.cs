using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.Stype.PageRefrences
{
    /// <summary>
    /// 分支机构编辑页URL链接参数
    /// </summary> 
    [Serializable]
    public class StypeEditPageParams : PageBaseParams
    {
        //编号
        public int Id { get; set; }
        // 标识符 0添加 1添加子节点 2编辑 3停用
        public int Type { get; set; }
        /// <summary>
        /// Read as is by the edit page; it is separate from Id.
        /// </summary>
        public int sid { get; set; }
        // 编辑分支机构上 编号
        public string TypeId { get; set; }

        /// <summary>
        /// 父级编码
        /// </summary>
        public string ParentTypeId { get; set; }

        /// <summary>
        /// 用户编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 复制来源编号
        /// </summary>
        public int CopySid { get; set; }

        /// <summary>
        /// Passed through to the edit page without being read here.
        /// </summary>
        public int Ifdelete { get; set; }
        //备注
        public string comment { get; set; }
    }
}
