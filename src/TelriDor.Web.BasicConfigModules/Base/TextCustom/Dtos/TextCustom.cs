/*
 * Defines the data shapes for the custom text feature: TextCustomDto carries one
 * Bas_OftenTextCustom record to the save procedure, and TextCustomPageParam carries the list
 * filters between the pages and their data providers.
 */
using System;

using JalviTec.ORM;

using Galbenia.Web.Script;

using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.TextCustom.Dtos
{
    /// <summary>
    /// 自定义文本模型
    /// </summary>
    public class TextCustomDto
    {
        /// <summary>
        /// 编号
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 建立时间
        /// </summary>
        public DateTime Createtime { get; set; } = DateTime.Now;
        public string OpType { get; set; }
        public string Parid { get; set; }
    }
}

namespace TelriDor.Web.BasicConfigModules.Base.TextCustom
{
    /// <summary>
    /// 常用自定义人搜索条件
    /// </summary>
    [Serializable]
    public class TextCustomPageParam : PageBaseParams
    {
        /// <summary>
        /// 编号
        /// </summary>
        public string UserCode
        {
            get;
            set;
        }
        /// <summary>
        /// 备注
        /// </summary>
        public string Content
        {
            get;
            set;
        }

        /// <summary>
        /// Parent type id; both data providers fall back to the root "00000" when this is null or
        /// empty.
        /// </summary>
        public string Parid
        {
            get;
            set;
        }

        /// <summary>
        /// When true, the line list adds a per-row VPath column computed in SQL.
        /// </summary>
        public bool ShowPath
        {
            get;
            set;
        }

        /// <summary>
        /// 是否从选择界面进入
        /// </summary>
        public bool FromPage
        {
            get;
            set;
        }
    }
}
