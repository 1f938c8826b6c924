/*
 * Checks whether a self-made order can generate a dispatch bill, and loads a self-made task bill
 * for the same kind of check. The public check reads the order header and rejects it if it is
 * missing, not in audit state 1 or 4, or stopped. It then returns the IDs of product rows still
 * waiting for dispatch. The private helper fills a load DTO from three stored procedures (header,
 * details, products) on one context, then applies similar header checks. Both report failures as
 * an error on a ResultOutput.
 */
using Galbenia;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Repository.Entitys;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Languages;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using JalviTec.ORM;
using System;
using System.Data;
using System.Linq;


namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask {
    public partial class SelfMadeTaskAppService : BillBaseAppProvider, ISelfMadeTaskAppService, ISaveBillAppProvider<SelfMadeTaskOrderIndex_SaveDto>, ISaveBillProvider, IBillProvider, ILicenseIdentifier, ILoadBillAppProvider<SelfMadeTaskOrderIndex_LoadBillDto, LoadBillInputDto>, INewBillAppProvider<SelfMadeTaskOrderIndex_LoadBillDto, LoadBillInputDto>, ITransientDependency {
        /// <summary>
        /// 检查自制生检生成
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        public ResultOutput CheckGenSelfMadeDispatchBill(long billnumberID)
        {
            // Wraps the ID in an anonymous object whose member the query lambdas read.
            var db = new
            {
                billnumberID = billnumberID
            };
            ResultOutput result = new ResultOutput();
            try
            {
                using (var dbContext = dbFactory.Create())
                {
                    var Madebill = dbContext.Queryable<Bill_SelfMadeOrderIndex_Entity>().First(a => a.BillNumberID == db.billnumberID);
                    // A null result and a non-positive BillNumberID both count as a missing source
                    // bill.
                    if (Madebill == null || Madebill.BillNumberID <= 0)
                    {
                        result.Error(App_Lang.Applocation_Bill_Generate_SourceData_NotFound);
                        return result;
                    }
                    // Only IfAudit values 1 and 4 pass; any other value, such as 0, fails as not
                    // audited.
                    if (Madebill.IfAudit != 1 && Madebill.IfAudit != 4)
                    {
                        result.Error(App_Lang.Applocation_Bill_Generate_SourceData_NotAudit);
                        return result;
                    }
                    if (Madebill.IsStop)
                    {
                        result.Error(App_Lang.Applocation_Bill_Generate_SourceData_Stop);
                        return result;
                    }
                    // A product row qualifies only if it still has undispatched quantity, is not
                    // stopped, and has ProcedureType 2 or 3. For example, Qty 10 with DispatchQty
                    // 4 qualifies, but 10 with 10 does not.
                    var taskitems = dbContext.Queryable<Bill_SelfMadeTaskBill_Product>().Where(a => a.BillNumberID == db.billnumberID && a.Qty > a.DispatchQty && a.IsStop == 0 && (a.ProcedureType == 2 || a.ProcedureType == 3)).ToList();
                    // An empty list means nothing is left to dispatch, and it is returned as an
                    // error rather than an empty success.
                    if (taskitems.Count() <= 0)
                    {
                        result.Error(App_Lang.Applocation_Bill_Generate_TaskToDispatch_NotNeed);
                        return result;
                    }
                    // On success ResultData holds only the row IDs, not the rows themselves.
                    result.ResultData = taskitems.Select(a => a.ID);
                    return result;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged, and the returned error ID, when non-empty, is appended
                // to the message sent back to the caller.
                var errorID = Logger.Error("单据生成异常", ex);
                result.Error("任务单生成送检失败！" + (!string.IsNullOrEmpty(errorID) ? "异常ID：" + errorID : string.Empty));
                return result;
            }
        }



        /// <summary>
        /// Loads the bill into taskbill and then validates it. taskbill is set even when an error
        /// result is returned, but a missing header throws FatalException instead.
        /// </summary>
        private ResultOutput CheckSelfMadeTaskBill(long billnumberID, BillType billType, out SelfMadeTaskOrderIndex_LoadBillDto taskbill)
        {
            ResultOutput result = new ResultOutput();
            using (var dbContext = dbFactory.Create())
            {
                taskbill = dbContext.Query<SelfMadeTaskOrderIndex_LoadBillDto>("[Web_SelfMadeOrderIndexQuery]", new
                {
                    BillNumberID = billnumberID,
                    BillType = billType
                }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // Throwing here stops the method before the details and products queries run, and
                // the exception is not caught in this method.
                if (taskbill == null) {
                    throw new  FatalException("单据不存在！");
                }
                var details = dbContext.Query<SelfMadeTaskBill_LoadBillDto>("[Web_SelfMadeTaskDetailsQuery]", new
                {
                    BillNumberID = billnumberID,
                    BillType = billType
                }, commandType: CommandType.StoredProcedure).ToList();
                var products=dbContext.Query<SelfMadeTaskBill_Product_LoadBillDto>("[Web_SelfMadeTaskProductsQuery]", new
                {
                    BillNumberID = billnumberID,
                    BillType = billType
                }, commandType: CommandType.StoredProcedure).ToList();
                // Details and products are attached only after both queries have finished inside
                // the same context.
                taskbill.Details = details;
                taskbill.Products = products;
            }
            // These checks run on the loaded DTO after the context is disposed; here IfAudit is a
            // boolean, unlike the numeric state in the order check.
            if (taskbill.BillNumberID <= 0)
            {
                result.Error(App_Lang.Applocation_Bill_Generate_SourceData_NotFound);
                return result;
            }
            if (!taskbill.IfAudit)
            {
                result.Error(App_Lang.Applocation_Bill_Generate_SourceData_NotAudit);
                return result;
            }
            if (taskbill.IsStop)
            {
                result.Error(App_Lang.Applocation_Bill_Generate_SourceData_Stop);
                return result;
            }
            // A result with no error set means the bill passed every check.
            return result;
        }
    }
}
