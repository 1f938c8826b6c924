/*
 * Deletes asset decrease bills in bulk and lists them for the report page. Delete narrows the
 * requested ids in stages. It first drops bills whose voucher is in state 3, then bills whose
 * linked business bills the S3 bill service did not delete. It then runs one SQL transaction on
 * the rest. Messages about skipped bills are returned in a success result, and only an exception
 * yields an error result. GetList builds a parameterized WHERE clause from the page filters, then
 * fills display names on the rows.
 */
using Ac.Business.Core.Bill;
using Ac.Business.Core.Extension;
using Ac.Business.TypeS.S3Service;
using Ac.Business.TypeS.Extension;
using Ac.IBusiness.Asset.Report;
using Ac.Model.Asset;
using Ac.Model.S3.Enum;
using S3.Sdk.ForAc.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.Core.Cache;
using Ac.Model.QueryParams.Asset;
using Tallenex.Model.Asset;
using Ac.Model.Enum.Asset;

namespace Ac.Business.TypeS.Asset.Report
{
    public class AssetDecreaseListService : IAssetDecreaseListService
    {
        public ObjResult<List<string>> Delete(long[] ids)
        {
            try
            {
                var lstInfo = new List<string>();
                // startDate is either the cached period's begin date or the start-using period's
                // begin date, depending on IsAccountOpening(2). The SQL below uses it to choose
                // which in-use state a restored asset gets.
                var startDate = PeriodService.IsAccountOpening(2) ? CachePeriod.GetData(2).FbeginData : PeriodService.GetStartUsingPeroidInfo(2).FbeginData;
                var voucherPosted = DbManger.Ado.SqlQuery<long>(@" select a.id from Ac_Bill_Asset_Decrease_Index a 
                                                            join Ac_Bill_Voucher_Relation r on a.id = r.BillNumberId
                                                            join Ac_Bill_Voucher_Index b on b.id = r.VoucherId  and b.BillState = 3  where a.id in (" + string.Join(",", ids) + ")");

                if (voucherPosted.Count > 0)
                {
                    // Except also removes duplicates. For example, ids {5,7,7} with posted {7}
                    // gives {5}.
                    ids = ids.Except(voucherPosted).ToArray();
                    lstInfo.Add($"单据【{string.Join(",", voucherPosted)}】对应的会计凭证已记账，不能删除！");
                }

                if (ids.Length == 0)
                {
                    return GetDeleteMessage(lstInfo);
                }


                // 查询对应的单据
                var ralationMap = DbManger.Ado.SqlQuery<Ac_Bill_Asset_Decrease_Relation_Dto>($"select b.BillId,b.BillNumberId from Ac_Bill_Asset_Decrease_Index a join Ac_Bill_Asset_Decrease_Relation b on a.id = b.BillId where a.id in ({string.Join(",", ids)})").ToDictionary(p => p.BillNumberId, p => p.BillId);
                // The dictionary is keyed by the linked business bill and maps to its decrease
                // bill, so a business bill id appearing twice makes ToDictionary throw, which ends
                // in the error result. Each key becomes one delete request of type AssetDecrease.
                // Decrease bills with no relation rows send nothing and go straight to the SQL
                // delete.
                var billBaseParamsArray = ralationMap.Select(p => new BillBaseParams { BillnumberId = p.Key, BillType = (int)NextBillType.AssetDecrease }).ToList();

                // Collects decrease bills to leave out of the SQL delete because their business
                // bills were not removed.
                var deleteIds = new List<long>();
                if (billBaseParamsArray.Any())
                {
                    //删除单据
                    var delResult = new S3BillService().DeleteBills(billBaseParamsArray);
                    // Failures are read only when the call as a whole succeeds; a call that fails
                    // outright keeps every linked bill out of the batch.
                    if (delResult.Code == (int)OpenApiCode.Success)
                    {
                        long id = 0;
                        // A null FailedBills list counts as no failures. For example, with
                        // relations {101→5, 102→7} and failed bill 102, bill 7 is kept and only 5
                        // is deleted.
                        foreach (var v in delResult.MetaData?.FailedBills ?? new())
                        {
                            id = ralationMap[v.BillnumberId];
                            deleteIds.Add(id);
                            lstInfo.Add($"单据【{id}】对应业务单据删除:{v.Msg ?? string.Empty}");
                        }
                    }
                    else
                    {
                        deleteIds.AddRange(ralationMap.Values);
                        // Distinct is used because several business bills can map to one decrease
                        // bill.
                        lstInfo.Add($"单据【{string.Join(",", ralationMap.Values.Distinct())}】对应业务单据删除失败！");
                    }
                }

                if (deleteIds.Count > 0)
                {
                    ids = ids.Except(deleteIds).ToArray();
                }

                if (ids.Length == 0)
                {
                    return GetDeleteMessage(lstInfo);
                }

                // The asset state update runs first because it reaches the assets through
                // Ac_Bill_Asset_Decrease_Item, which is deleted next. Assets whose PostingDate is
                // on or after startDate get InUseAfterStartingUpsage, and others get Using.
                // Vouchers linked with SourceType 5 are then removed with their items and relation
                // rows.
                var sql = $@"
                    DECLARE @TransactionName VARCHAR(50) = 'DeleteBillTransaction';  
                    BEGIN TRY  
                    BEGIN TRAN @TransactionName 

                    update b set b.AssetState  = case when b.PostingDate >='{startDate}' then {(int)AssetStateType.InUseAfterStartingUpsage} else {(int)AssetStateType.Using} end  from Ac_Bill_Asset_Decrease_Item a join Ac_Bas_Asset_Index b on a.AsId = b.Id where a.Mid in ({string.Join(",", ids)}) 

                    delete Ac_Bill_Asset_Decrease_Index where id in ({string.Join(",", ids)})
                    delete Ac_Bill_Asset_Decrease_Item where mid in ({string.Join(",", ids)})
                    delete Ac_Bill_Asset_Decrease_Account where mid in({string.Join(",", ids)})

                    select VoucherId into #voucherIdTable from Ac_Bill_Voucher_Relation where SourceType = 5 and BillNumberId in ({string.Join(",", ids)})
                    if exists(select top 1 1 from #voucherIdTable)
                    begin
	                    delete Ac_Bill_Voucher_Index where id in(select VoucherId from #voucherIdTable)
                        delete Ac_Bill_Voucher_Item where mid in(select VoucherId from #voucherIdTable)
                        delete Ac_Bill_Voucher_Relation where VoucherId in(select VoucherId from #voucherIdTable)
                    end 
                    drop table #voucherIdTable

                    delete Ac_Bill_Asset_Decrease_Relation where BillId in({string.Join(",", ids)})

                    COMMIT TRAN @TransactionName 
                    END TRY  
                    BEGIN CATCH  
                       ROLLBACK TRAN @TransactionName;
                       THROW;
                    END CATCH  ";

                // The script rolls back inside its own CATCH and raises the error again, so a
                // failed delete ends in the error result below.
                DbManger.Ado.ExecuteCommand(sql);

                // The leading message is added only when some bills were skipped. The result is a
                // success either way.
                if (lstInfo.Count > 0)
                {
                    lstInfo.Insert(0, "部分单据删除成功！");
                }
                return new ObjResult<List<string>>(lstInfo);
            }
            catch (Exception ex)
            {
                // Any exception, including one raised again by the SQL script, is logged and
                // turned into an error result instead of propagating.
                LogTools.Error(ex, "批量删除减少单失败");
                return ObjResult<List<string>>.Error($"操作异常：{ex.Message}");
            }
        }

        public ObjResult<List<string>> GetDeleteMessage(List<string> listMsg)
        {
            return new ObjResult<List<string>>(listMsg);
        }

        /// <summary>
        /// The decrease bills of the date range that the list page filters on: asset code or name
        /// on their rows, change types, handlers, and state (-1 any), with their names.
        /// </summary>
        public List<Ac_Bill_Asset_Decrease_Index_Dto> GetList(AssetDecreaseListQueryParams par)
        {
            // The date bounds are bound as parameters formatted "yyyy-MM-dd", and both ends are
            // inclusive.
            string where = " a.DecreaseDate >= @DecreaseDateStart AND a.DecreaseDate <= @DecreaseDateEnd ";
            where += $" AND {par.IdsEmployee.PermissionFiltering("a.EId", BaseInfoType.Employee)}";
            // A BillState of -1 disables the state filter.
            if (par.BillState != -1)
            {
                where += $" AND a.BillState = {par.BillState}";
            }
            // IdsChangeType is a comma list. Empty entries are dropped, so "3,,8" gives [3,8],
            // while a non-numeric entry makes long.Parse throw.
            long[] changeTypeIds = (par.IdsChangeType ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToArray();
            if (changeTypeIds.Length > 0)
            {
                where += $" AND a.ChangeTypeId IN ({string.Join(",", changeTypeIds)})";
            }
            // EXISTS keeps one row per bill even when several of its items match. Both LIKE
            // patterns wrap the text in %, so they match anywhere in the code or name.
            if (!par.UserCode.IsNullOrEmpty() || !par.FullName.IsNullOrEmpty())
            {
                where += $@" AND EXISTS ( SELECT TOP 1 1 FROM dbo.Ac_Bill_Asset_Decrease_Item b JOIN dbo.Ac_Bas_Asset_Index b1 ON b1.Id = b.AsId WHERE b.Mid = a.Id {(!par.UserCode.IsNullOrEmpty() ? " AND b1.UserCode Like @UserCode " : string.Empty)} {(!par.FullName.IsNullOrEmpty() ? " AND b1.FullName Like @FullName " : string.Empty)} )";
            }

            // The UserCode and FullName parameters are always passed, even when the WHERE clause
            // does not reference them.
            var list = DbManger.Ado.SqlQuery<Ac_Bill_Asset_Decrease_Index_Dto>($"SELECT a.* FROM dbo.Ac_Bill_Asset_Decrease_Index a WHERE {where}", new
            {
                DecreaseDateStart = par.DecreaseDateStart.Format("yyyy-MM-dd"),
                DecreaseDateEnd = par.DecreaseDateEnd.Format("yyyy-MM-dd"),
                UserCode = "%" + par.UserCode + "%",
                FullName = "%" + par.FullName + "%",
            });
            // An empty result returns early and skips the name lookups.
            if (!list.Any())
            {
                return list;
            }

            list.SetFullName(p => p.DId, p => p.DFullName, BasType.Dtype);
            list.SetFullName(p => p.EId, p => p.EFullName);
            list.SetFullName(p => p.ChangeTypeId, p => p.ChangeTypeFullName, BasType.BillDevalChange);
            list.SetFullName(p => p.SettlementId, p => p.SettlementFullName, BasType.Entor);
            list.SetFullName(p => p.CreateId, p => p.CreateName);
            list.SetFullName(p => p.BookId, p => p.BookName);
            return list;
        }
    }
}
