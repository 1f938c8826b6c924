using TelriDor.Web.Core.Pages;
using System;


namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniWorkShop.Tree
{
    /// <summary>
    /// Request parameters for the goods tree; OperatorId is filled from the session, so every new
    /// instance is tied to the current user.
    /// </summary>
    [Serializable]
    public class IniWorkShopPageParam : PageBaseParams
    {
        public IniWorkShopPageParam()
        {
            OperatorId = SessionManager.EID;
        }

        /// <summary>
        /// 操作员
        /// </summary>
        public int OperatorId { get; set; }

        /// <summary>
        /// 单位ID
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 单位类别
        /// </summary>
        public string PCID { get; set; }

        /// <summary>
        /// 品牌ID
        /// </summary>
        public string BrandID { get; set; }
        /// <summary>
        /// 父ID
        /// </summary>
        public string Parid { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public string WID { get; set; }

        /// <summary>
        /// 单位编码模糊查询
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 单位名称模糊查询
        /// </summary>
        public string PFullName { get; set; }

        /// <summary>
        /// 网点ID 此处实际并未使用
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// Passed through to the procedure as-is.
        /// </summary>
        public string FromBillType { get; set; }

        /// <summary>
        /// 当前节点级次
        /// </summary>
        public int IfLine { get; set; }

        /// <summary>
        /// Not read by the tree data provider.
        /// </summary>
        public string wsonnum { get; set; }

        /// <summary>
        /// Not read by the tree data provider.
        /// </summary>
        public string conditions { get; set; }

        /// <summary>
        /// 模糊查询全称可分开按空格查询
        /// </summary>
        public string sptfullname { get; set; }
        /// <summary>
        /// 模糊查询汉字拼音码
        /// </summary>
        public string pycode { get; set; }
        /// <summary>
        /// 模糊查询助记码
        /// </summary>
        public string EntryCode { get; set; }
        /// <summary>
        /// 模糊查询规格
        /// </summary>
        public string Standard { get; set; }
        /// <summary>
        /// 模糊查询类型
        /// </summary>
        public string Type { get; set; }
    }
}
