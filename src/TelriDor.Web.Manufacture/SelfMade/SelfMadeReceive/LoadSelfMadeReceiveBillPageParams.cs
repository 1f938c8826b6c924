using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeReceive
{
    /// <summary>
    /// Keys are lower-cased when the client binds to these parameters; [Serializable] lets them be
    /// stored along with the serializable data source.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class LoadSelfMadeReceiveBillPageParams : SelectBillPageBaseParams
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 业务类型ID
        /// </summary>
        public int? SID { get; set; }

        /// <summary>
        /// 仓位ID
        /// </summary>
        public string WID { get; set; }

        /// <summary>
        /// 制单员ID
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string KID { get; set; }

        /// <summary>
        /// 单据号码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 红冲
        /// </summary>
        public int IfRedword { get; set; }

        /// <summary>
        /// 业务部门
        /// </summary>
        public string DID { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string Maker { get; set; }

        /// <summary>
        /// 特殊备注
        /// </summary>
        public string Remarks { get; set; } = "";

        /// <summary>
        /// 自定义条件
        /// </summary>
        public string DiyConditon { get; set; } = "";
    }
}
