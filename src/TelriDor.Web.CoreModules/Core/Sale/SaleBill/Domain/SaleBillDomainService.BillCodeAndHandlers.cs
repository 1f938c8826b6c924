/*
 * Generates bill codes and runs the sale bill's save and pass side steps, all on the shared
 * IDbContext and its open transaction. GetBillCode asks IfAutoBillCode which numbering mode
 * applies, fills the parameters for the Gp_GetBillCode stored procedure, and reads the code back
 * from an output parameter. BeforSaveHandle and AfterPassHandle both work on the SaleBillEntity
 * held by this partial class and pass its id, type and date on to other services.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;
using SqlSugar;
using System;
using System.Data;
using System.Linq;
using System.Security.Policy;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain
{
    /// <summary>
    /// 销售单处理领域服务
    /// </summary>
    public partial class SaleBillDomainService : ISaleBillDomainService, ITransientDependency
    {
        private string GetBillCode(IDbContext db, BillType billType, string billDate,
          int sid, int eid, string efullname, string markerName, string dfullname, string dealbfullname, string wfullname)
        {
            string billCode = string.Empty;
            // @BCode starts as an empty output parameter and is read only after the procedure has
            // run, so the returned code is whatever the procedure wrote into it.
            var param = new SqlDbParameters();
            param.Add("@BCode", "", DbType.String, ParameterDirection.Output);
            param.Add("@BType", billType);
            //如果单据是自动生成的单据编号  重置为月份
            if (IfAutoBillCode(db, (int)billType))
            {
                // In automatic mode, @Month gets the efullname argument and @Day stays empty.
                // Otherwise both come from today's date without zero padding, so on 3 July they
                // are "7" and "3".
                param.Add("@Month", efullname);
                param.Add("@Day", "");
            }
            else
            {
                param.Add("@Month", Convert.ToString(DateTime.Now.Month));
                param.Add("@Day", Convert.ToString(DateTime.Now.Day));
            }
            param.Add("@BillDate", billDate);
            param.Add("@BillFlag", billType.BillSettings(2, 1));
            param.Add("@sid", sid);
            param.Add("@DFullName", dfullname);
            param.Add("@DealBFullName", dealbfullname);
            param.Add("@WFullName", wfullname);
            param.Add("@CEFullName", markerName);
            param.Add("@BillNumberId", 0);
            param.Add("@needUpdateCodeSeed", false);
            // Runs inside db.Transaction, so code generation takes part in the same transaction as
            // the rest of the save.
            db.Query("Gp_GetBillCode", param, db.Transaction, true, null, CommandType.StoredProcedure);
            billCode = param.Get<string>("@BCode");
            return billCode;
        }

        /// <summary>
        /// Returns true only when a BillCodeConfig row has value "1" and Sys_CodeConfig has a row
        /// for this bill type. A value of "0", or no row for the type, gives false, and a missing
        /// BillCodeConfig row returns before the second query runs.
        /// </summary>
        private bool IfAutoBillCode(IDbContext db, int billType)
        {
            dynamic value = db.Query("SELECT TOP 1 value FROM Sys_Userconfig WHERE ConfigName='BillCodeConfig'", transaction: db.Transaction).FirstOrDefault();
            if (value == null)
            {
                return false;
            }
            var data = db.Query("SELECT TOP 1 * FROM Sys_CodeConfig WHERE BillType=@billType", new { billType }, transaction: db.Transaction).ToList();
            if (data.Count > 0 && value.value == "1")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 审核后处理
        /// <param name="isAllModify">是否全部修改</param>
        /// </summary>
        private void AfterPassHandle(bool isAllModify)
        {
            // Fee and price follow-up runs only for sale bills. ValetAdvances produces
            // gather-and-pay records, any other FeePayType produces fee records, and price
            // response data is written after either one.
            if (SaleBillEntity.BillType == BillType.SALE_VCHTYPE)
            {
                if (SaleBillEntity.FeePayType == FeePayType.ValetAdvances)
                    AutoGenerateGatherAndPayCore(false);
                else
                {
                    AutoGenerateFeeCore();
                }

                WritePriceResponseData();
            }                        

            // Runs for every bill type, passing null in place of a detail list.
            BtypeRecordAppService btypeRecordAppService = new BtypeRecordAppService();

            btypeRecordAppService.BtypeRecordByPid(SaleBillEntity.BillNumberId, SaleBillEntity.BillType, SaleBillEntity.BillDate, null, isAllModify, IDbContext);//审核后处理
        }

        /// <summary>
        /// 保存前处理
        /// <param name="IsCruxDataModify">核心资料是否修改保存时处理</param>
        /// </summary>
        private void BeforSaveHandle(bool IsCruxDataModify)
        {
            // The purchase request plan update runs on every save, new or existing, with
            // BillNumberId cast to int.
            BillDeleteService billDeleteService = new BillDeleteService();
            // 【采购请购单】状态数变化
            billDeleteService.HandleBuyRequestPlanState(SaleBillEntity.BillType, (int)SaleBillEntity.BillNumberId, SaleBillEntity.BillCode, IDbContext);

            // Deduction applies only to a bill that already has an id and whose core data changed.
            // Each detail becomes a record that carries the header's DealBID, and Details must be
            // non-null, because Select throws on a null list.
            if (SaleBillEntity.BillNumberId > 0 && (IsCruxDataModify))
            {
                BtypeRecordAppService btypeRecordAppService = new();
                btypeRecordAppService.BtypeRecordByPidDeduction(SaleBillEntity.BillNumberId, SaleBillEntity.BillType, SaleBillEntity.BillDate, 
                    SaleBillEntity.Details.Select(a => new BtypeRemenberByPidDto() { BillID = a.ID, DealBID = SaleBillEntity.DealBID, DiscountMoney = a.DiscountTotal, PID = a.PID, Price = a.Price, Qty = a.Qty }).ToList(), false, IDbContext);//审核前保存后处理
            }
        }
    }
}
