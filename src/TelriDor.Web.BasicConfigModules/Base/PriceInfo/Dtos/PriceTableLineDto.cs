/*
 * Serializable paging parameters for querying price-table lines, grouped into the operator's
 * session id, price-table header filters and line-level filters. Ids such as CID, Sid and Pid are
 * strings, while PriceStype, the two sort keys and OperType are ints.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos 
{
    /// <summary>
    /// 价格表单行查询条件
    /// </summary>
    [System.SerializableAttribute()]
    public class PriceTableLineDto : PageBaseParams
    {
        #region  用户Session
        /// <summary>
        /// When unset, OperatorID is 0; nothing in this class fills it from the session.
        /// </summary>
        public int OperatorID { get; set; }
        #endregion

        #region 价格表信息
        /// <summary>
        /// 价格表编号
        /// </summary>
        public string UserCode
        {
            get; set;
        }
        /// <summary>
        /// 价格表名称
        /// </summary>
        public string FullName
        {
            get; set;
        }
        /// <summary>
        /// 价格表行分类
        /// </summary>
        public string CID
        {
            get; set;
        }
        /// <summary>
        /// 供应商ID
        /// </summary>
        public string Sid
        {
            get; set;
        }
        /// <summary>
        /// 价格表主单状态
        /// </summary>
        public bool Vailding
        {
            // The four status booleans default to false, so a caller that sets none of them sends
            // all four as false.
            get; set;
        }
        public bool Vailded
        {
            get; set;
        }
        public bool Deleted
        {
            get; set;
        }
        public bool Tvailding
        {
            get; set;
        }
        public string Pid
        {
            get; set;
        }
        public int PriceStype
        {
            get; set;
        }

        #endregion

        #region 价格表行查询条件
        /// <summary>
        /// Date bounds are kept as strings and are not parsed or ordered in this class.
        /// </summary>
        public string StartDate
        {
            get; set;
        }
        public string EndDate
        {
            get; set;
        }
        public string Maker
        {
            get; set;
        }
        public string Auditor
        {
            get; set;
        }
        public string Vitiator
        {
            get; set;
        }
        public int Sort1
        {
            get; set;
        }
        public int Sort2
        {
            get; set;
        }
        public int OperType
        {
            get; set;
        }
        #endregion
    }
}
