/*
 * Carries a whole self-made profit bill as it is loaded: header fields, the four row lists (raw
 * materials, products, procedure flows, fees) and a list of user-defined column definitions for
 * each. The class is marked [Serializable] and has [EntityClass(LowerCaseKey = true)]. Many header
 * totals and audit fields are stored as given and are not computed here. At the end, the class
 * implements INewBillResponse and IBillIndexAgreeOn explicitly. Each of those members reads and
 * writes the matching property of BillBase_IndexModel, so both interfaces and the base class share
 * one stored value.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.LoadBill
{
    /// <summary>
    ///自制利润核算单 读取单据视图Dto
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeProfitBillIndex_LoadBillDto : BillBase_IndexModel, INewBillResponse, IBillIndexAgreeOn
    {
        public int GridType { get; set; }
        /// <summary>
        ///整个单据的自定义项
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        ///产品清单自定义项集合
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineProduct { get; set; }

        /// <summary>
        ///原料清单自定义项集合
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// Holds user-defined column definitions for the procedure-flow rows, following the same
        /// pattern as UserDefineProduct and UserDefineDetail.
        /// </summary>
        public List<UserDefineBillDetailDto> ProcedureFlowUserDefineDetail { get; set; }

        /// <summary>
        /// Holds user-defined column definitions for the fee rows.
        /// </summary>
        public List<UserDefineBillDetailDto> FeeUserDefineDetail { get; set; }


        /// <summary>
        ///原料清单明细
        /// </summary>
        public List<SelfMadeProfitBillDetail_LoadBillDto> Details { get; set; }

        /// <summary>
        ///产品清单明细
        /// </summary>
        public List<SelfMadeProfitBillProduct_LoadBillDto> Products { get; set; }

        /// <summary>
        ///工序流程明细
        /// </summary>
        public List<SelfMadeProfitBillProcedureFlow_LoadBillDto> ProcedureFlows { get; set; }

        /// <summary>
        ///费用清单明细
        /// </summary>
        public List<SelfMadeProfitBillFee_LoadBillDto> Fees { get; set; }


        /// <summary>
        ///归属组织ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        ///归属组织单据中文
        /// </summary>
        public String SFullName { get; set; }
        /// <summary>
        ///制单人ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        ///制单人单据中文
        /// </summary>
        public String EFullName { get; set; }
        /// <summary>
        ///部门ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        ///部门单据中文
        /// </summary>
        public String DFullName { get; set; }

        /// <summary>
        /// DDeleted and EDeleted are typed as int, not bool, so readers compare them against
        /// numbers.
        /// </summary>
        public int DDeleted { get; set; }

        public int EDeleted { get; set; }

        /// <summary>
        ///负责人ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        ///负责人单据中文
        /// </summary>
        public String KFullName { get; set; }
        /// <summary>
        ///业务员ID
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        ///业务员单据中文
        /// </summary>
        public String BFullName { get; set; }
        /// <summary>
        ///经手人ID
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        ///经手人单据中文
        /// </summary>
        public String DealBFullName { get; set; }

        /// <summary>
        ///客户ID
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        ///客户单据中文
        /// </summary>
        public String CFullName { get; set; }
        /// <summary>
        ///汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        ///是否审核
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        ///审核人ID
        /// </summary>
        public int Auditor { get; set; }
        /// <summary>
        ///审核人姓名
        /// </summary>
        public String AuditorName { get; set; }

        /// <summary>
        /// AuditTime is nullable, so a bill with no audit time carries null rather than
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? AuditTime
        {
            get; set;

        }

        /// <summary>
        /// LastEstimateTime is also stored on every row type, so the header and its rows each carry
        /// their own value.
        /// </summary>
        public DateTime? LastEstimateTime { get; set; }


        public String FileIDList { get; set; }


        /// <summary>
        /// A new instance starts with -999 here, not 0. Code that checks whether a loader assigned
        /// ImportType has to compare against -999.
        /// </summary>
        public int ImportType { get; set; } = -999;

        public bool Draft { get; set; }

        public bool WithFile { get; set; }


        /// <summary>
        /// ProfitRate is nullable while Profit is not. A missing rate therefore shows as null, but
        /// a missing profit shows as 0.
        /// </summary>
        public decimal? ProfitRate { get; set; }

        public decimal Tax { get; set; }

        public decimal Discount { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal NTotalMoney { get; set; }

        public decimal TotalQty { get; set; }

        /// <summary>
        /// CostTotal is nullable, matching the cost fields on the row types.
        /// </summary>
        public decimal? CostTotal { get; set; }

        public decimal Profit { get; set; }

        public bool IsPriceResponseRefer { get; set; }

        public bool IsSaleOrderRefer { get; set; }

        #region 实现接口方法
        /// <summary>
        /// These four explicit members forward to the base properties. Setting BillCode through
        /// INewBillResponse changes the same value that IBillIndexAgreeOn and the base class read.
        /// </summary>
        string INewBillResponse.BillCode { get => base.BillCode; set => base.BillCode = value; }
        string INewBillResponse.BillDate { get => base.BillDate; set => base.BillDate = value; }
        BillType INewBillResponse.BillType { get => base.BillType; set => base.BillType = value; }
        long INewBillResponse.BillNumberID { get => base.BillNumberID; set => base.BillNumberID = value; }

        string IBillIndexAgreeOn.BillCode { get => base.BillCode; set => base.BillCode = value; }
        string IBillIndexAgreeOn.BillDate { get => base.BillDate; set => base.BillDate = value; }
        BillType IBillIndexAgreeOn.BillType { get => base.BillType; set => base.BillType = value; }
        long IBillIndexAgreeOn.BillNumberID { get => base.BillNumberID; set => base.BillNumberID = value; }
        /// <summary>
        /// IBillIndexAgreeOn adds the maker, reviser and creation-date members, which
        /// INewBillResponse lacks. All of them forward to the base class in the same way.
        /// </summary>
        int IBillIndexAgreeOn.Maker { get => base.Maker; set => base.Maker = value; }
        string IBillIndexAgreeOn.MakerName { get => base.MakerName; set => base.MakerName = value; }
        int IBillIndexAgreeOn.Reviser { get => base.Reviser; set => base.Reviser = value; }
        string IBillIndexAgreeOn.ReviserName { get => base.ReviserName; set => base.ReviserName = value; }
        DateTime IBillIndexAgreeOn.CreateDate { get => base.CreateDate; set => base.CreateDate = value; }

        #endregion
    }
}
