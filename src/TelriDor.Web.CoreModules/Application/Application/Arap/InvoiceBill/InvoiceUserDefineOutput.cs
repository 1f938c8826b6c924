/*
 * Output model that adds user-defined rows to the inherited bill header fields: Details holds
 * user-define detail entities and IndexDetails holds user-defined header records.
 */
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.UserDefine;

namespace TelriDor.Web.CoreModules.Application.Application.Arap.InvoiceBill
{
    /// <summary>
    /// Keys are serialized in lower case, like the other invoice outputs.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class InvoiceUserDefineOutput : BillBase_IndexModel, IBillUserDefineIndexAgreeOn
    {
        /// <summary>
        /// 是否索引单据
        /// </summary>
        public int IsIndex { get; set; }

        /// <summary>
        /// 制单模式
        /// </summary>
        public int MakeOutMode { get; set; }
        /// <summary>
        /// 客户编号
        /// </summary>
        public int BID { get; set; }


        /// <summary>
        /// 操作员ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 分店编号
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// Has no initializer, so it is null until assigned, unlike the pre-created lists on
        /// InvoiceBillOutput.
        /// </summary>
        public IList<UserDefineBillDetailEntity> Details { get; set; }


        /// <summary>
        /// Also null until assigned. Each entry carries its own BillNumberID and BillType.
        /// </summary>
        public IList<InvoiceUserDefineIndexDetailOutput> IndexDetails { get; set; }
    }
}
