/*
 * Carries a cash expense bill and its detail rows in the shape returned to callers. Its members
 * mirror CashExpenseBillEntity, but several types and names differ, so the two types are not
 * assignable member for member. CashExpenseBillDetailOutputEntity does the same for the rows.
 * Details is a field that starts as an empty list, so it is never null unless something replaces
 * it.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;

namespace TelriDor.Web.CoreModules.Core.Expense.CashExpenseBill.Domain
{
    //出参类
    public class CashExpenseBillOutputEntity
    {
          public long BillNumberID { get; set; }
          
          public string BillDate { get; set; }
          
          public string BillCode { get; set; }
          
          public BillType BillType { get; set; }
          
          /// <summary>
          /// WithFile appears only in this output type, while the entity carries FileIDList
          /// instead.
          /// </summary>
          public int WithFile { get; set; }
          
          public int EID { get; set; }
          
           public string EFullName { set; get; }
          
          public int DID { get; set; }
          
           public string DFullName { set; get; }
          
          public int SID { get; set; }
          
           public string SFullName { set; get; }
          
          /// <summary>
          /// This type names the field CFullName, while the entity names it CName.
          /// </summary>
          public int CID { get; set; }
          
           public string CFullName { set; get; }
          
          /// <summary>
          /// AID is a plain int here but nullable in the entity, so a missing value shows up as 0.
          /// </summary>
          public int AID { get; set; }
          
           public string AFullName { set; get; }
          
          public decimal Rate { get; set; }
          
          public int Maker { get; set; }
          /// <summary>
          /// Starts at -999, the same initial value the entity uses.
          /// </summary>
          public int ImportType { get; set; } = -999;

          public string MakerName { set; get; }
          
          public int Reviser { get; set; }
          
          public int Poster { get; set; }
          
           public string ReviserName { set; get; }
          
           public string PosterName { set; get; }
          
          public DateTime CreateDate { get; set; }
          
          public DateTime LastUpdateTime { get; set; }
          
          public DateTime CheckTime { get; set; }
          
          public DateTime PostTime { get; set; }
          
          public decimal NTotalInMoney { get; set; }
          
          public decimal TotalInMoney { get; set; }
          
          public decimal TotalMoney { get; set; }
          
          public decimal NTotalMoney { get; set; }
          
          public int Period { get; set; }
          
          public string Comment { get; set; }
          
          public string Explain { get; set; }
          
          public string RedReason { get; set; }
          
          public bool Draft { get; set; }
          
          /// <summary>
          /// IfAudit is an int here instead of the IfAuditStatus enum in the entity.
          /// </summary>
          public int IfAudit { get; set; }
          
          public int RedWord { get; set; }
          
          public int ATID { get; set; }
          
          public int ARAPACID { get; set; }
          
          public int WriteOff { get; set; }
          
          public DateTime WriteOffDate { get; set; }

          /// <summary>
          /// IfMulAccount is an int here instead of the bool in the entity.
          /// </summary>
          public int IfMulAccount { get; set; }
          public List<ATypeDetailEntity> MultAType { get; set; }
          public UserDefineBillIndexEntity UserDefineIndex { get; set; }
          public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// Details is declared as a field, not a property, and starts as an empty list, unlike the
        /// entity's Details, which starts as null.
        /// </summary>
        public List<CashExpenseBillDetailOutputEntity> Details = new List<CashExpenseBillDetailOutputEntity>();
    }
    //出参类
    public class CashExpenseBillDetailOutputEntity
    {
          public long BillNumberID { get; set; }

        public BillType BillType { get; set; }
        
          public int AID { get; set; }
          
           /// <summary>
           /// Detail rows carry both AFullName and a separate FullName further down, and the two
           /// are not linked in this type.
           /// </summary>
           public string AFullName { set; get; }
          
          public decimal Total { get; set; }
          
          public string Remarks { get; set; }
          
          public string TeamNo { get; set; }
          
          public int ID { get; set; }
          
          public int SID { get; set; }
          
           public string SFullName { set; get; }
          
          public decimal NTotal { get; set; }
          
          public int DID { get; set; }
          
           public string DFullName { set; get; }
          
          public int EID { get; set; }
          
           public string EFullName { set; get; }
          
          public int ShowOrder { get; set; }
          
          public bool Draft { get; set; }
          
          public bool IsIni { get; set; }
          
          public int RedWord { get; set; }
          
           /// <summary>
           /// This type has only UserCode, while the detail entity also has a separate lowercase
           /// usercode.
           /// </summary>
           public string UserCode { set; get; }

        public string FullName { set; get; }
    }
}
