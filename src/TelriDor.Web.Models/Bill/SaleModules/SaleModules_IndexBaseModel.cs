using System;

namespace TelriDor.Web.Models.Bill.SaleModules
{
    /// <summary>
    /// Serializable, and sent to the client through Galbenia's entity attribute with lower-case keys,
    /// so renaming a property changes the key the browser sees.
    /// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClassAttribute(LowerCaseKey = true)]
    public class SaleModules_IndexBaseModel : BillBase_IndexModel
    {
        #region  会员ID

        /// <summary>
        /// Card number is a string while VipId is an int; the two are set independently.
        /// </summary>
        public string VipCardNo { get; set; }

        #endregion
        #region 客户详细

        ///<summary>会员卡ID</summary>
        public int VipId { get; set; }


        ///<summary>会员卡折扣</summary>
        public int VipcardKL { get; set; }

        ///<summary>是否多账户模式</summary>
        public bool IfMulAccount { get; set; }

        ///<summary>经手人ID</summary>
        public int AID { get; set; }

        ///<summary>经手人全名</summary>
        public string AFullName { get; set; }

        ///<summary>客户ID</summary>
        public int BID { get; set; }

        ///<summary>客户ID全名</summary>
        public string BFullName { get; set; }

        ///<summary>往来单位id</summary>

        public int DealBID { get; set; }

        ///<summary>往来单位全名</summary>

        public string DealBName { get; set; }

        ///<summary>职员ID</summary>
        public int EID { get; set; }

        ///<summary>职员全名</summary>
        public string EFullName { get; set; }

        ///<summary> 部门ID</summary>
        public int DID { get; set; }

        ///<summary>部门全名</summary>
        public string DFullName { get; set; }

        ///<summary>仓库ID</summary>
        public int SID { get; set; }

        ///<summary>仓库全名</summary>
        public string SFullName { get; set; }
        #endregion
        #region  客户CID

        /// <summary>
        /// CID and Rate are set apart from BID; the code does not tie the rate to the customer.
        /// </summary>
        public int CID { get; set; }

        #endregion

        #region 客户汇率

        public decimal Rate { get; set; }

        #endregion

     
    }
}
