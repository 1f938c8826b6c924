namespace TelriDor.Web.CoreModules.Core.Expense.MoneyChangeBill.Domain
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// MoneyChangeBillEntity
    /// </summary>
    public class MoneyChangeBillEntity
    {
        /// <summary>
        /// BillNumberID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// BillDate
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// BillCode
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// BillType
        /// </summary>
        public Models.BillType BillType { get; set; }

        /// <summary>
        /// IfMulAccount
        /// </summary>
        public bool IfMulAccount { get; set; }

        /// <summary>
        /// TotalInMoney
        /// </summary>
        public decimal TotalInMoney { get; set; }

        /// <summary>
        /// NTotalInMoney
        /// </summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// EID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// EFullName
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// DID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// DFullName
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// SID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// SFullName
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// AID
        /// </summary>
        public int? AID { get; set; }

        /// <summary>
        /// AFullName
        /// </summary>
        public string AFullName { get; set; }

        /// <summary>
        /// CID
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// CName
        /// </summary>
        public string CName { get; set; }

        /// <summary>
        /// Rate
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// Maker
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// makername
        /// </summary>
        public string makername { get; set; }

        /// <summary>
        /// Reviser
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// Poster
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// CreateDate
        /// </summary>
        public System.DateTime CreateDate { get; set; }

        /// <summary>
        /// LastUpdateTime
        /// </summary>
        public System.DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// CheckTime
        /// </summary>
        public System.DateTime CheckTime { get; set; }

        /// <summary>
        /// PostTime
        /// </summary>
        public System.DateTime PostTime { get; set; }

        /// <summary>
        /// TotalMoney
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// NTotalMoney
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// Period
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// Comment
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Explain
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// RedReason
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// Draft
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// IfAudit
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// ImportType
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// RedWord
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// ATID
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// ARAPACID
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// WriteOff
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// MultAType
        /// </summary>
        public List<Web.BillPublicService.MultipleAccount.ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// WriteOffDate
        /// </summary>
        public System.DateTime WriteOffDate { get; set; }
        /// <summary>
        /// ModifyAuditBill
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// Details
        /// </summary>
        public List<MoneyChangeBillDetailEntity> Details { get; set; }

        /// <summary>
        /// UserDefineIndex
        /// </summary>
        public Web.BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// UserDefineDetail
        /// </summary>
        public List<Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }
}
