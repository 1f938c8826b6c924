/*
 * Holds the request values that the item pages receive. Ac_itemsEditPageParams carries an item's
 * fields, its Aid and the list it was opened from into the edit page, which copies them into the
 * page context. The defaults matter there: Aid -1 marks a new item, and an empty FromPage means no
 * previous/next navigation is worked out. OperatorId takes SessionManager.EID when each instance
 * is built.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.Ac_ItemsList.PageRefrences
{
		/// <summary>
		/// Serializable because the page parameters are kept between requests.
		/// </summary>
		[Serializable]
		public class Ac_itemsEditPageParams : PageBaseParams
		{ 
			/// <summary>
			/// One-letter code such as "C" or "L" that the edit page maps to its title; an
			/// unmatched code gives an empty title.
			/// </summary>
			public string TypeName { get; set; }
            
			/// <summary>操作人ID，登陆帐套ID</summary>
			public int OperatorId { get; set; } = SessionManager.EID;
			/// <summary>主键编码</summary>
			public string ParId { get; set; }
			/// <summary>科汁编码</summary>
			public string UserCode { get; set; }
			/// <summary>全名</summary>
            public string FullName { get; set; } = "";
			/// <summary>科汁注释</summary>
			public string Comment { get; set; }
			/// <summary>科汁名</summary>
			public string Name { get; set; }
			/// <summary>科汁拼音简码</summary>
            public string PyCode { get; set; }
            /// <summary>银行类型</summary>
            public string BankType { get; set; }
            /// <summary>是否是银行</summary>
            public int IsBank { get; set; }
            /// <summary>转账业务创建时，是否创建银行科汁</summary>
            public string CreateBank { get; set; }          
			/// <summary>流水行号</summary>
			public int Sysrow { get; set; }
			/// <summary>Ac科汁类型ID，仅Ac科汁编辑页面使用</summary>
			public int Aid { get; set; } = -1;
			/// <summary>编辑类型，1新增，2，修改</summary>
			public string EditType { get; set; }
			/// <summary>数据类型，1、科汁，2、被投单位</summary>
			public int Type { get; set; } = 1;
			/// <summary>记录ID 15-10-16修改，编辑时传此ID处理PageId</summary>
			public string PageId { get; set; }
			/// <summary>排序列格式{aa,desc，bb,acs...},Order可以没有Sort</summary>
			public string Sort { get; set; }
			/// <summary>排序列名</summary>
			public string Order { get; set; }
			/// <summary>
			/// Passed through unchanged as "modify" to the page and to GetAcEntry's reply.
			/// </summary>
			public bool Modify { get; set; }
			public bool Deleted { get; set; }
            /// <summary>从哪个列表点击进来：list,line,query</summary>
            public string FromPage { get; set; } = "";
			public int ObjectId { get; set; }
			public int itemtype { get; set; }
			/// <summary>
			/// GetAcEntry reads feerate from the cached list row, not from this property.
			/// </summary>
			public decimal FeeRate { get; set; }                      
        }

    /// <summary>科汁类别列表页</summary>
    public partial class Ac_itemsListPageParams : PageBaseParams
    {

    }
}
