using System;

namespace TelriDor.Web.Models.Bill.AllotModules
{
    ///<summary>
    /// 对应【AllotBill_Index】
    /// </summary>
    public class AllotBill_IndexBaseModel : BillBase_IndexModel
    {
        /// <summary>草稿是否</summary>
        public bool Draft { get; set; }


        /// <summary>审核时间</summary>
        public DateTime CheckTime { get; set; }
        /// <summary>过账时间</summary>
        public DateTime PostTime { get; set; }
        /// <summary>过账人名称</summary>
        public string PosterName { get; set; }

        /// <summary>过账人</summary>
        public int Poster { get; set; }
        /// <summary>经手人ID</summary>
        public int EID { get; set; }

        /// <summary>经手人名称</summary>
        public string EFullName { get; set; }
        /// <summary>调入仓库ID</summary>
        public int KInID { get; set; }

        /// <summary>调入仓库名称</summary>
        public string KInFullName { get; set; }

        /// <summary>调出仓库ID</summary>
        public int KOutID { get; set; }

        /// <summary>调出仓库名称</summary>
        public string KOutFullName { get; set; }
        /// <summary>部门ID</summary>
        public int DID { get; set; }

        /// <summary>部门名称</summary>
        public string DFullName { get; set; }

        /// <summary>店铺ID</summary>
        public int SID { get; set; }

        /// <summary>店铺名称</summary>
        public string SFullName { get; set; }

    }
}
