using System.Collections.Generic;
using TelriDor.Web.Config;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
namespace TelriDor.Web.BasicConfigModules.Base.Btype.PageRefrences
{
    /// <summary>
    /// Carries the edit page's state between requests. Type selects how
    /// BtypeEdit_InitDataBind.GetData fills the form.
    /// </summary>
    [System.Serializable]
    public class BtypeEditPageParams: PageBaseParams
    {
        /// <summary>
        /// 操作编号 
        /// </summary>
        public int BId { get; set; }
        /// <summary>
        /// 操作类型
        /// </summary>
        public OperationType Type { get; set; }
        /// <summary>
        /// 复制类型;1普通复制，2 复制添加下级类
        /// </summary>
        public int CopyType { get; set; }

        /// <summary>
        /// 上级类别
        /// </summary>
        public string ParentTypeId { get; set; }

        /// <summary>
        /// 基本信息系列类别标识
        /// </summary>
        public BtypeType BtypeType { get; set; }= BtypeType.往来单位;

        /// <summary>
        /// 用户编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 区分表单
        /// </summary>
        public int isBillLook { get; set; }

        /// <summary>
        /// PageId
        /// </summary>
        public string PageId { get; set; }


        /// <summary>
        /// 数据来源
        /// </summary>
        public string FromPage { get; set; } = "";
        /// <summary>
        /// 排序字段
        /// </summary>
        public string Sort { get; set; }
        /// <summary>
        ///升序/降序
        /// </summary>
        public string Order { get; set; }
        /// <summary>
        /// 当前行
        /// </summary>
        public int __rowIndex { get; set; }

        /// <summary>
        /// 列表数据
        /// </summary>
        public List<BillBtype> rows { get; set; }

        /// <summary>
        /// One row of the list the edit page was opened from. The neighbour ids default to -1 when
        /// a row has no such neighbour.
        /// </summary>
        [System.Serializable]
        public class BillBtype
        {
            public int Bid { get; set; }
            /// <summary>
            /// A default of -1 is used because it can never match a real positive bid.
            /// </summary>
            public int PreBid { get; set; } = -1;
            public int NextBid { get; set; } = -1;
            public int FirstBid { get; set; } = -1;
            public int LastBid { get; set; } = -1;
            public int __rowIndex { get; set; }
        }
    }
}
