/*
 * Fills upstream plan and sale-order details onto loaded product lines, and gathers the product
 * and material rows used to generate self-made receive bills. Generation sends the chosen details
 * to the Web_SelfMade_Transfer_GenLoad procedure as a table. It groups the returned product lines
 * either by source bill or by a mix of their WID, EID and DID values picked from the generation
 * scope. The material query then reads every distinct source line id across those groups. FillInfo
 * uses the caller's context and transaction, while the generation helpers each open and dispose
 * their own context.
 */
using AutoMapper;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive
{
    public partial class SelfMadeReceiveAppService : BillBaseAppProvider, ISelfMadeReceiveAppService,
        ISaveBillAppProvider<SelfMadeReceiveBillIndex_SaveDto>, ISaveBillProvider, IBillProvider, ILicenseIdentifier,
        INewBillAppProvider<SelfMadeReceiveBillIndex_LoadBillDto, LoadBillInputDto>,
        ILoadBillAppProvider<SelfMadeReceiveBillIndex_LoadBillDto, LoadBillInputDto>,
        IAuditBillAppProvider<SelfMadeReceiveBillIndex_SaveDto>, IPassBillAppProvider, IPassBillProvider, ITransientDependency
    {
        private  void FillInfo(IDbContext db, List<SelfMadeReceiveBill_Product_LoadBillDto> products)
        {

            // Every product contributes its TaskBillID, even those not created from a task bill,
            // and the ids reach the procedure as one comma-separated string such as "12,40".
            var taskBillNumberids = products.Select(product => product.TaskBillID);
            var TaskBillnumberids = string.Join(",", taskBillNumberids);
            var result = Gp_GetReceivgeBillUpBillInfo(db, TaskBillnumberids);


            foreach (var product in products)
            {
                // 确认是从计划任务生单上来的
                if (product.TaskBillNumberID > 0)
                {
                    // A row lacking an "id" column reads as -1, so it never matches a real
                    // TaskBillID.
                    var row = result.Where(item => item.GetValue("id", -1) == product.TaskBillID).FirstOrDefault();
                    if (row == null)
                    {
                        // A missing row ends the whole method, so this product and every later one
                        // keep their unfilled values.
                        return;
                    }
                    // Missing columns fall back to empty strings here and to 0 for the ids and
                    // types below.
                    product.PlanBillCode = row.GetValue("planbillcode", "");
                    product.EfullName = row.GetValue("efullname", "");

                    product.SaleOrderBillcode = row.GetValue("saleorderbillcode", "");
                    product.BfullName = row.GetValue("bfullname", "");

                    product.SaleOrderBillnumberId = row.GetValue("saleorderbillnumberid", 0);
                    product.SaleOrderBillType = row.GetValue("saleorderbilltype", 0);
                    product.PlanBillnumberId = row.GetValue("planbillnumberid", 0);
                    product.PlanBillType = row.GetValue("planbilltype", 0);
                }
            }
        }

        private Galbenia.Web.Script.IHashObjectList Gp_GetReceivgeBillUpBillInfo(IDbContext db, string TaskBillnumberids)
        {
            // Running on the caller's transaction lets the procedure see changes made earlier in
            // that same transaction.
            return db.Select("[Gp_GetReceivgeBillUpBillInfo]", new
            {
                TaskBillnumberids
            }, db.Transaction, null, System.Data.CommandType.StoredProcedure);
        }

        private ILookup<string, GenSelfMadeReceiveBill_Product_Output> GetGenSelfMadeReceiveBillOutputIookup(GenSelfMadeReceiveBillInput input)
        {
           
            IEnumerable<GenSelfMadeReceiveBill_Product_Output> description;
            using (var db = this.dbFactory.Create())
            {
                var parms = new SqlDbParameters();

                parms.Add("@OperatorId", SessionManager.EID);
                parms.Add("@BillType", input.BillType);

                // The whole table is passed as @transferInfo, so these names and their order set
                // the shape the procedure receives.
                var infoCols = new string[] { "BillNumberId", "ID", "FailType", "FailBillID", "ShowOrder" };
                var transferInfoTable = new DataTable();
                foreach (var item in infoCols)
                {
                    transferInfoTable.Columns.Add(item);
                }
                var showOrder = 0;
                foreach (var detail in input.Details)
                {
                    var dtRow = transferInfoTable.NewRow();
                    dtRow["BillNumberId"] = detail.BillNumberID;
                    dtRow["ID"] = detail.ID;
                    dtRow["FailType"] = detail.FailType;
                    dtRow["FailBillID"] = detail.FailBillID;
                    // DataTable column lookup ignores case when only one column matches, so
                    // "showOrder" writes the ShowOrder column; the counter numbers rows 0, 1, 2 in
                    // input order.
                    dtRow["showOrder"] = showOrder;
                    showOrder++;
                    transferInfoTable.Rows.Add(dtRow);
                }


                parms.Add("@transferInfo", transferInfoTable);
               // The 1200 argument is the command timeout given to the query.
               description = db.Query<GenSelfMadeReceiveBill_Product_Output>("Web_SelfMade_Transfer_GenLoad", parms, null, true, 1200, CommandType.StoredProcedure);
            }


            if (input.GenType == 0)
            {
                // Each source bill becomes one group, keyed "15_7" for FromBillNumberID 15 and
                // FromBillType 7.
                return description.ToLookup(s => $"{s.FromBillNumberID}_{s.FromBillType}");
            }
            else
            {
                var keys = this.GetGroupKey(input.GenScope);
                // The key always lists WID, EID, DID in that order, whatever the scope order, so
                // scope "2,0" with WID 3 and DID 8 gives "3_8".
                return description.ToLookup(s =>
                {
                    var keyList = new List<int>(keys.Length);
                    if (keys.Contains("wid"))
                    {
                        keyList.Add(s.WID);
                    }
                    if (keys.Contains("eid"))
                    {
                        keyList.Add(s.EID);
                    }
                    if (keys.Contains("did"))
                    {
                        keyList.Add(s.DID);
                    }
                    return string.Join("_", keyList);
                });
            }
        }


        private ILookup<long, GenSelfMadeReceiveBill_Material_Output> GetGenSelfMadeReceiveBillMaterialIookup(ILookup<string, GenSelfMadeReceiveBill_Product_Output> product)
        {
            using (var db = this.dbFactory.Create())
            {
                // SelectMany flattens all groups; zero ids are dropped and duplicates removed, so
                // a source line shared by several groups is queried once.
                var SAONumbers = string.Join(",", product.SelectMany(a => a.Where(b => b.FromBillID != 0).Select(b => b.FromBillID)).Distinct());
                var material = db.Query<GenSelfMadeReceiveBill_Material_Output>("Gp_LoadUpBill_Material_TaskBillDetail", new
                {
                    TransferIDs = SAONumbers,
                    IsFromTran = 1
                }, null, true, null, CommandType.StoredProcedure).ToList();
                // Keying by FromBillID lets a caller fetch each product line's materials through
                // that line's FromBillID.
                return material.ToLookup(a => a.FromBillID);
            }
        }


        private string[] GetGroupKey(string genScope)
        {
            // A null scope throws here; each comma-separated token maps to a key at the same
            // position.
            string[] arr1 = genScope.Split(',');
            string[] arr2 = new string[arr1.Length];
            foreach (string t in arr1)
            {
                string genScopeStr;
                switch (t)
                {
                    case "0":
                        genScopeStr = "wid";
                        break;
                    case "1":
                        genScopeStr = "eid";
                        break;
                    // Any token other than "0" or "1", such as "2" or " 0" with a space, maps to
                    // "did".
                    default:
                        genScopeStr = "did";
                        break;
                }
                // IndexOf returns the first match, so a repeated token as in "0,0" rewrites slot 0
                // and leaves slot 1 null, giving ["wid", null]; the caller's Contains checks pass
                // over null slots.
                int index = Array.IndexOf(arr1, t);
                arr2[index] = genScopeStr;
            }
            return arr2;
        }
    }
}
