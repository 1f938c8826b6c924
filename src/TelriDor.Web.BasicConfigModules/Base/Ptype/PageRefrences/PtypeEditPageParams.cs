/*
 * Serializable request parameters for the product edit page, built on PageBaseParams. Besides the
 * product id, parent, code, copy mode and list sort settings, it carries links to the previous,
 * next, first and last product. These default to -1, so an unset link can be told apart from a
 * real positive id. A list of BillPtype rows repeats those four links for each product, together
 * with its row index.
 */
using System;
using System.Collections.Generic;

using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype.PageRefrences
{
    /// <summary>
    ///商品信息编辑页面Page请求参数类.
    /// </summary>
    [Serializable]
    public class PTypeEditPageParams : PageBaseParams
    {
        public int Type { get; set; }
        /// <summary>
        /// 复制方式 0无需复制 1只复制商品信息 2商品信息及辅助资料
        /// </summary>
        public int CopyType { get; set; }
        /// <summary>
        /// 复制模式禁用编号
        /// </summary>
        public int Id { get; set; }
        public string ParentTypeId { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string UserCode { get; set; }
        public int ShowOrder { get; set; }
        public int isBillLook { get; set; }
        public string PageId { get; set; }
        public string Sort { get; set; }

        public string Order { get; set; }
        /// <summary>
        /// Integer row position sent alongside Sort and Order. Unlike RowNum it has no default, so
        /// it is 0 when unset.
        /// </summary>
        public int __rowIndex { get; set; }
        /// <summary>
        /// 打开首位滑动附加的order条件，得分值，满分是5分，每个指标各占1分
        /// </summary>
        public string Score { get; set; } = "-1,-1,-1,-1,-1";
        /// <summary>
        /// 打开的当前行的上一条数据 -1不存在上一条数据
        /// </summary>
        public int PrePid { get; set; } = -1;
        /// <summary>
        /// 打开的商品信息下一条数据库编码 -1不存在下一条
        /// </summary>
        public int NextPid { get; set; } = -1;
        /// <summary>
        /// 第一条记录的数据库编码 -1表示需要重新获取第一条记录的编码  >0的情况表示有第一条记录的编码直接使用
        /// </summary>
        public int FirstPid { get; set; } = -1;
        /// <summary>
        /// 最后一条记录的数据库编码 -1表示需要从数据库中查询最后一条记录的编码 > 0 表示有最后一条记录的编码
        /// </summary>
        public int LastPid { get; set; } = -1;
        /// <summary>
        /// 哪个页面打开的商品信息页面
        /// </summary>
        public string FromPage { get; set; } = "";
        /// <summary>
        /// 从列表页跳转到明细页时当前行下标
        /// </summary>
        public int RowNum { get; set; } = -1;
        /// <summary>
        /// 是否停用
        /// </summary>
        public int StopUse { get; set; } = -1;

        /// <summary>
        /// One entry per product, so each can carry its own neighbour links.
        /// </summary>
        public List<BillPtype> rows { get; set; }

        /// <summary>
        /// Nested row type in which each product keeps its own pid, its list position and its own
        /// four neighbour links. Each link defaults to -1, like the page-level fields.
        /// </summary>
        [Serializable]
        public class BillPtype
        {
            public int Pid { get; set; }
            public int __rowIndex { get; set; }

            public int PrePid { get; set; } = -1;
          
            public int NextPid { get; set; } = -1;
           
            public int FirstPid { get; set; } = -1;
           
            public int LastPid { get; set; } = -1;
        }
    }
}
