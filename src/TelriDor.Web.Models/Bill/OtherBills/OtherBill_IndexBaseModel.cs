using System;

namespace TelriDor.Web.Models.Bill.OtherBills
{
    /// <summary>
    /// 对应【SIndex】
    /// </summary>
    public class OtherBill_IndexBaseModel : BillBase_IndexModel
    {

        ///<summary>类型</summary>
        public int OtherInOutType { get; set; }

        ///<summary>类型全名</summary>
        public string OtherTypeFullName { get; set; }

        ///<summary>草稿</summary>
        public bool Draft { get; set; }

        ///<summary>过账人</summary>
        public int Poster { get; set; }

        ///<summary>过账人全名</summary>
        public string PosterName { get; set; }

        ///<summary>审核日期</summary>
        public DateTime CheckTime { get; set; }

        ///<summary>过账时候</summary>
        public DateTime PostTime { get; set; }

        ///<summary>部门ID</summary>
        public int DID { get; set; }

        ///<summary>供应商ID</summary>
        public int SID { get; set; }

        ///<summary>客户ID</summary>
        public int BID { get; set; }

        ///<summary>往来单位</summary>
        public int DealBID { get; set; }

        ///<summary>经手人ID</summary>
        public int EID { get; set; }

        ///<summary>供应商全名</summary>
        public string SFullName { get; set; }

        ///<summary>部门全名</summary>
        public string DFullName { get; set; }

        ///<summary>经手人全名</summary>
        public string EFullName { get; set; }

        ///<summary>客户全名</summary>
        public string BFullName { get; set; }

        ///<summary>往来单位全名</summary>
        public string DealbName { get; set; }
        
    }
}
