using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.Area.PageRefrences
{
    /// <summary>
    /// Serializable so the parameters can be stored with the page state.
    /// </summary>
    [Serializable]
    public class AreaEditPageParams : PageBaseParams
    {
        /// <summary>
        /// 0-新增类别，编辑地区
        /// 1-编辑类别
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 复制时传入：
        /// 1-原样复制
        /// 2-复制并修改
        /// </summary>
        public int CopyType { get; set; }

        /// <summary>
        /// Together with Type, this decides whether ParentTypeId must be given, as described on
        /// that property.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 当Type为1或Id小于0时传入：
        /// 当类别是新增类别时为父类别TypeId
        /// 当类别是编辑类别时为该类别TypeId
        /// </summary>
        public string ParentTypeId { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 复制的地区ID，默认为0
        /// </summary>
        public int CopyARID { get; set; }

        /// <summary>
        /// 地区所属的TypeID
        /// </summary>
        public string typeid { get; set; }

        /// <summary>
        /// Passed through from the calling page.
        /// </summary>
        public string comment { get; set; }
        public string tel { get; set; }

        /// <summary>
        /// 用于新增地区时判断是否停用
        /// </summary>
        public int Ifdelete { get; set; }

        /// <summary>
        /// 前页来源 goBack返回
        /// </summary>
        public string FromPage { get; set; } = "";
        /// <summary>
        /// 页面id
        /// </summary>
        public string PageId { get; set; }

        public string Sort { get; set; }
        public string Order { get; set; }

        /// <summary>
        /// FromPage's values: the list or line page the edit was opened from.
        /// </summary>
        public static class FROMPAGEDEFINE
        {
            public const string List = "list";
            public const string Line = "line";
        }
    }
}
