/*
 * Saves one operator's bill-generation settings for a bill type and page, and checks an entered
 * discount against the current employee's minimum discount. SetGenPQBillRecord reads its values
 * from a HashObject. It then asks GetGeBillRecord whether a row exists for the bill type, page and
 * session employee, and runs either an INSERT or an UPDATE with the same parameter set.
 * CheckDiscount reads the employee's sale and purchase minimums and reports FAIL when the discount
 * falls below the minimum that fits the bill type. Each method opens and disposes its own
 * connection.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.IO;
using JalviTec.ORM;
namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        public void SetGenPQBillRecord(HashObject data)
        {
            // An absent billtype becomes -1 cast to BillType, and that value is still used as part
            // of the lookup and the stored row.
            BillType billtype = (BillType)data.GetValue<int>("billtype", (int)-1);
            string PageId = data.GetValue<string>("pageid", "");
            int gentype = data.GetValue<int>("gentype", 0);
            int genbillispass = data.GetValue<int>("genbillispass", 0);
            string genscope = data.GetValue<string>("genscope", "");
            int gridcount = data.GetValue<int>("gridcount", 0);
            // The eid read here fills the EID column, while OperatorID always comes from the
            // session.
            int BID = data.GetValue<int>("bid", 0);
            int koutid = data.GetValue<int>("koutid", 0);
            int kid = data.GetValue<int>("kid", 0);
            int eid = data.GetValue<int>("eid", 0);
            int did = data.GetValue<int>("did", 0);
            bool Record = data.GetValue<bool>("record", false);
            int araid = data.GetValue<int>("araid", 0);
            int apaid = data.GetValue<int>("apaid", 0);
            bool gengatheringbill = data.GetValue<bool>("gengatheringbill", false);
            bool genpaymentbill = data.GetValue<bool>("genpaymentbill", false);

            string sql = @"INSERT INTO Bill_GenBillRecord (BillType,PageId,OperatorID,GenType,GenBillIsPass,GenScope,GridCount,KOUTID,KID,BID,EID,DID,Record,GenGatheringBill,GenPaymentBill,ARAID,APAID) VALUES(@BillType,@PageId,@OperatorID,@GenType,@GenBillIsPass,@GenScope,@GridCount,@KOUTID,@KID,@BID,@EID,@DID,@Record,@GenGatheringBill,@GenPaymentBill,@ARAID,@APAID)";
            // The lookup key must match the UPDATE's WHERE clause (page, bill type, session EID),
            // so the first call for a page inserts and later calls overwrite that row.
            var recode = GetGeBillRecord(billtype, PageId, SessionManager.EID);
            if (recode != null)
            {
                // BillType, PageId and OperatorID act as the key and are left unchanged, while
                // every other column is rewritten from the request.
                sql = @"update Bill_GenBillRecord  set GenType=@GenType,GenBillIsPass=@GenBillIsPass,GenScope=@GenScope,GridCount=@GridCount,KOUTID=@KOUTID,KID=@KID,BID=@BID,EID=@EID,DID=@DID,Record=@Record,
                GenGatheringBill=@GenGatheringBill,GenPaymentBill=@GenPaymentBill,ARAID=@ARAID,APAID=@APAID
                where PageId =@PageId and BillType=@BillType and OperatorID=@OperatorID ";
            }
            using (var db = _dbConnectionFacotry.Create())
            {
                // One parameter set serves both statements, so any column added to either SQL
                // string needs a matching parameter here.
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@BillType", billtype, DbType.Int32);
                parameters.Add("@PageID", PageId, DbType.String);
                parameters.Add("@OperatorID", SessionManager.EID, DbType.Int32);
                parameters.Add("@GenType", gentype, DbType.Int32);
                parameters.Add("@GenBillIsPass", genbillispass, DbType.Int32);
                parameters.Add("@GenScope", genscope, DbType.String);
                parameters.Add("@GridCount", gridcount, DbType.Int32);
                parameters.Add("@BID", BID, DbType.Int32);
                parameters.Add("@KOUTID", koutid, DbType.Int32);
                parameters.Add("@KID", kid, DbType.Int32);
                parameters.Add("@EID", eid, DbType.Int32);
                parameters.Add("@DID", did, DbType.Int32);
                parameters.Add("@Record", Record, DbType.Boolean);
                parameters.Add("@ARAID", araid, DbType.Int32);
                parameters.Add("@APAID", apaid, DbType.Int32);
                parameters.Add("@GenGatheringBill", gengatheringbill, DbType.Boolean);
                parameters.Add("@GenPaymentBill", genpaymentbill, DbType.Boolean);

                // The affected row count is not checked, so an update that matches nothing passes
                // silently.
                db.Execute(sql, parameters);
            }
        }

        public ResultInfo CheckDiscount(BillType billtype, decimal discount)
        {
            ResultInfo result = new ResultInfo();
            var sql = "SELECT BuyerMinvalue,SaleMinvalue FROM bas_employee_assist WHERE eid=@eid";
            using (var db = _dbConnectionFacotry.Create())
            {
                // The employee row is looked up by the session EID, not by any value passed in.
                var employee = db.QueryFirstOrDefault(sql, new { eid = SessionManager.EID });
                // Without an employee row both minimums stay 0, so a discount of 0 or more passes
                // either check.
                decimal salevalue = 0, purchasevalue = 0;
                if (employee != null)
                {
                    salevalue = employee.SaleMinvalue;
                    purchasevalue = employee.BuyerMinvalue;
                }
                // The comparison is strict. With a SaleMinvalue of 0.8 on a sale bill, a discount
                // of 0.75 fails, while 0.8 passes.
                if ((salevalue > discount)
                    && (billtype == BillType.SALEORDER_VCHTYPE || billtype == BillType.SALE_VCHTYPE || billtype == BillType.SALEBACK_VCHTYPE || billtype == BillType.零售出库单
                        || billtype == BillType.SALE_VCHTYPE || billtype == BillType.SALEGOODS_EXCHANGE_VCHTYPE || billtype == BillType.COMMISSION_SALE_SEND_VCHTYPE))
                {
                    result.Code = "FAIL";
                    result.Msg = string.Format("您所输入的折扣值低于您权限的最低折扣值【{0}】，不能保存，请确认后重试！", DigitConfigSetting.FormaDigit(salevalue, DigitType.Discount));
                }
                else
                {
                    // The purchase minimum is checked only when the sale check did not fail, and
                    // only for the purchase-side bill types listed.
                    if ((purchasevalue > discount)
                        && (billtype == BillType.BUYORDER_VCHTYPE || billtype == BillType.采购进货单 || billtype == BillType.BUYBACK_VCHTYPE || billtype == BillType.BUY_VCHTYPE
                            || billtype == BillType.采购单 || billtype == BillType.BUYGOODS_EXCHANGE_VCHTYPE))
                    {
                        result.Code = "FAIL";
                        result.Msg = string.Format("您所输入的折扣值低于您权限的最低折扣值【{0}】，不能保存，请确认后重试！", DigitConfigSetting.FormaDigit(purchasevalue, DigitType.Discount));
                    }
                }
            }
            // When no check fails, the result is returned as constructed, with Code and Msg not
            // set here.
            return result;
        }
    }


}
