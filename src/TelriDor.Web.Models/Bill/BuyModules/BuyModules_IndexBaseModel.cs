using System;


namespace TelriDor.Web.Models.Bill.BuyModules
{
    /// <summary>
    /// Serialized with lower-case keys through Galbenia, so property names form part of the client
    /// contract.
    /// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClassAttribute(LowerCaseKey = true)]
    public class BuyModules_IndexBaseModel : BillBase_IndexModel
    {
        #region 客户详细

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

        ///<summary> 仓库ID</summary>
        public int SID { get; set; }

        ///<summary>仓库全名</summary>
        public string SFullName { get; set; }

        ///<summary> 部门ID</summary>
        public int DID { get; set; }

        ///<summary>部门全名</summary>
        public string DFullName { get; set; }

        ///<summary>仓库ID</summary>
        public int CID { get; set; }

        ///<summary>仓库全名汇率</summary>
        public decimal Rate { get; set; }

        ///<summary>业务人员全名</summary>
        public string FullName { get; set; }

        #endregion
    }
    /// <summary>
    /// Empty DTO that only inherits the header fields.
    /// </summary>
    public class BuyModules_IndexBaseDto: BuyModules_IndexBaseModel
    {

    }
}
