/*
 * Deletes asset entry bills in batches and lists them with filters. Delete narrows the id array
 * through a series of checks: posted vouchers, depreciation records, asset decrease records, and
 * linked business bills that could not be removed by the S3 bill service. Each rejected group adds
 * one message to listMsg, and GetDeleteMessage returns early once no id is left. The remaining ids
 * are then removed in one SQL transaction. GetList builds its columns, joins and conditions from
 * the query parameters, passes the dates and LIKE patterns as named parameters, and resolves
 * display names for the rows it returns.
 */
using Ac.Business.Core.Extension;
using Ac.Business.TypeS.Extension;
using Ac.Business.TypeS.S3Service;
using Ac.IBusiness.Asset.Report;
using Ac.Model.Asset;
using Ac.Model.QueryParams.Asset;
using S3.Sdk.ForAc.Models;
using System;
using System.Collections.Generic;
using static System.DbManger;
using System.Linq;
using System.Text;

namespace Ac.Business.TypeS.Asset.Report
{
    public class AssetEntryListService: IAssetEntryListService
    {

        #region 删除

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public ObjResult<List<string>> Delete(long[] ids)
        {
            // Failures in the queries, the bill service call or the transactional batch are logged
            // and returned as an error result instead of being thrown to the caller.
            try
            {
                // Holds one message per rejected group of bills and becomes the result data,
                // whether or not any bill ends up deleted.
                List<string> listMsg=new List<string>();

                #region 校验存在已记账的凭证的单据

                // Picks bills linked through Ac_Bill_Voucher_Relation to a voucher with BillState
                // 3. A bill with several such vouchers can appear more than once here, which
                // Except tolerates.
                List<long> existVoucherIds = Ado.SqlQuery<long>($@" select a.id from Ac_Bill_Asset_Entry_Index a 
                                                            join Ac_Bill_Voucher_Relation r on a.id = r.BillNumberId
                                                            join Ac_Bill_Voucher_Index b on b.id = r.VoucherId  and b.BillState = 3  where a.id in ({String.Join(",", ids)})");

                if(existVoucherIds.Count > 0)
                {
                    // Except also drops duplicates within ids, so {5, 5, 7} minus {7} gives {5}.
                    ids= ids.Except(existVoucherIds).ToArray();
                    listMsg.Add($"单据【{String.Join(",", existVoucherIds)}】对应的会计凭证已记账，不能删除！");
                }

                // Every check ends this way: once no id survives, the messages gathered so far are
                // returned and nothing is deleted.
                if (ids.Length == 0)
                    return GetDeleteMessage(listMsg);
                #endregion

                #region 校验是否存在折旧

                // A bill is blocked if any of its item lines refers to an asset card (AsId) that
                // has a depreciation row. DISTINCT lists each bill only once in the message.
                List<long> existIds = Ado.SqlQuery<long>($"select DISTINCT a.Mid from  Ac_Bill_Asset_Entry_Item a join Ac_Bill_Asset_Provision_Depreciation b on a.AsId = b.AsId where a.Mid in ({String.Join(",", ids)})");

                if (existIds.Count > 0)
                {
                    ids = ids.Except(existIds).ToArray();
                    listMsg.Add($"单据【{String.Join(",", existIds)}】明细行卡片有折旧记录，不能删除！");
                }

                if(ids.Length == 0)
                    return GetDeleteMessage(listMsg);
                #endregion

                #region 校验是否存在资产减少单

                // Applies the same item-level test as the depreciation check, but against asset
                // decrease items.
                List<long> existIds2 = Ado.SqlQuery<long>($"select DISTINCT a.Mid from  Ac_Bill_Asset_Entry_Item a join Ac_Bill_Asset_Decrease_Item b on a.AsId = b.AsId where a.Mid in ({String.Join(",", ids)})");

                if (existIds2.Count > 0)
                {
                    ids = ids.Except(existIds2).ToArray();
                    listMsg.Add($"单据【{String.Join(",", existIds2)}】明细行卡片有资产减少单记录，不能删除！");
                }

                if(ids.Length == 0)
                    return GetDeleteMessage(listMsg);
                #endregion

                #region 删除关联的业务单据

                // Keys are business bill numbers and values are asset entry bill ids, so one bill
                // with two relation rows yields two keys that map to the same id. A repeated
                // BillNumberId makes ToDictionary throw, and the outer catch turns that into an
                // error result.
                Dictionary<long, long> relationDic = Ado.SqlQuery<Ac_Bill_Asset_Entry_Relation_Dto>($"select b.BillId,b.BillNumberId from Ac_Bill_Asset_Entry_Index a join Ac_Bill_Asset_Entry_Relation b on a.id = b.BillId where a.id in ({String.Join(",", ids)})")
                    .ToDictionary(p => p.BillNumberId, p => p.BillId);

                // Every business bill number is sent with BillType 128.
                List<BillBaseParams> billParams = relationDic.Select(p => new BillBaseParams { BillnumberId = p.Key, BillType = 128 }).ToList();

                List<long> failedIds = new List<long>();

                if (billParams.Any())
                {
                    // Linked business bills are deleted after the depreciation and decrease
                    // checks above, so a bill rejected there keeps its business bill.
                    var deleteResult = new S3BillService().DeleteBills(billParams);
                    if (deleteResult.Code == 200)
                    {
                        // Each failed business bill is looked up in relationDic. A number the
                        // service returns that is not a key throws, and the outer catch handles
                        // it.
                        long billId = 0;
                        // A reply without MetaData is treated as having no failures. A reply with
                        // a Code other than 200 keeps all linked bills out of the set to be deleted.
                        foreach (var failedBill in deleteResult.MetaData?.FailedBills ?? new())
                        {
                            billId = relationDic[failedBill.BillnumberId];
                            failedIds.Add(billId);
                            listMsg.Add($"单据【{billId}】对应业务单据删除:{failedBill.Msg ?? string.Empty}");
                        }
                    }
                    else
                    {
                        // Values can repeat when one bill has several business bills. Distinct
                        // applies only to the message, and the later Except removes the duplicates
                        // anyway.
                        failedIds.AddRange(relationDic.Values);
                        listMsg.Add($"单据【{String.Join(",", relationDic.Values.Distinct())}】对应业务单据删除失败！");
                    }
                }

                // Bills whose business bills failed to delete are skipped. Business bills the
                // service did remove are outside the SQL transaction below, so they stay removed
                // even if that transaction rolls back.
                if (failedIds.Count > 0)
                    ids = ids.Except(failedIds).ToArray();

                if (ids.Length == 0)
                    return GetDeleteMessage(listMsg);
                #endregion

                #region 批量删除操作

                // Removal runs as one SQL transaction: asset cards are set to AssetState 2, then
                // the bill index, items and account rows, the vouchers generated from these bills
                // (SourceType 5) with their items and relations, and finally the business relation
                // rows. Any SQL error rolls everything back inside the CATCH block and is raised
                // again, so the caller gets an error result.
                string sql = $@"
                    DECLARE @TransactionName VARCHAR(50) = 'DeleteAssetBillTransaction';  
                    BEGIN TRY  
                    BEGIN TRAN @TransactionName 

                    update b set b.AssetState = 2 from Ac_Bill_Asset_Entry_Item a join Ac_Bas_Asset_Index b on a.AsId = b.Id where a.Mid in ({String.Join(",", ids)}) 

                    delete Ac_Bill_Asset_Entry_Index where id in ({String.Join(",", ids)})
                    delete Ac_Bill_Asset_Entry_Item where mid in ({String.Join(",", ids)})
                    delete Ac_Bill_Asset_Entry_Account where mid in({String.Join(",", ids)})

                    select VoucherId into #voucherIdTable from Ac_Bill_Voucher_Relation where SourceType = 5 and BillNumberId in ({String.Join(",", ids)})
                    if exists(select top 1 1 from #voucherIdTable)
                    begin
	                    delete Ac_Bill_Voucher_Index where id in(select VoucherId from #voucherIdTable)
                        delete Ac_Bill_Voucher_Item where mid in(select VoucherId from #voucherIdTable)
                        delete Ac_Bill_Voucher_Relation where VoucherId in(select VoucherId from #voucherIdTable)
                    end 
                    drop table #voucherIdTable

                    delete Ac_Bill_Asset_Entry_Relation where BillId in({String.Join(",", ids)})

                    COMMIT TRAN @TransactionName 
                    END TRY  
                    BEGIN CATCH  
                       ROLLBACK TRAN @TransactionName;
                       THROW;
                    END CATCH  ";

                // A THROW from the CATCH block surfaces here as an exception and reaches the outer
                // catch.
                Ado.ExecuteCommand(sql);

                #endregion

                // If messages remain, some bills were rejected, so a note about partial success is
                // put first. When every bill is deleted, the result data is an empty list.
                if (listMsg.Count > 0)
                    listMsg.Insert(0, "部分单据删除成功！");

                return new ObjResult<List<string>>(listMsg);
            }
            catch (Exception ex)
            {
                LogTools.Error(ex, "批量删除入账单失败");

                return ObjResult<List<string>>.Error($"操作异常：{ex.Message}");
            }
        }

        /// <summary>
        /// Wraps the messages in a normal result. Delete uses it for early returns where no bill
        /// was deleted.
        /// </summary>
        public ObjResult<List<string>> GetDeleteMessage(List<string> listMsg)
        {
            return new ObjResult<List<string>>(listMsg);
        }
        #endregion

        #region 资产入账单列表查询服务
        /// <summary>
        /// 资产入账单列表查询服务
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public List<Ac_Bill_Asset_Entry_Index_Dto> GetList(AssetEntryListQueryParams par)
        {

            #region 查询字段处理

            // Begins with every index column. The voucher and business-relation branches append
            // their own columns.
            string columns = " a.* ";
            string joinSql = string.Empty;
            #endregion

            #region 查询条件处理
            StringBuilder whereBuilder = new StringBuilder(2048);
            // Set when a join can repeat a bill row, such as one row per matching item or per
            // relation row. The voucher joins do not set it.
            bool isHasSubQuery = false;

            // The dates are bound as parameters that GetList formats as yyyy-MM-dd strings.
            whereBuilder.Append($@" a.PostingDate >= @PostingDateStart AND a.PostingDate <= @PostingDateEnd ");
            #region 结算单位处理 若数组为空处理

            // Bills with a SettlementId of 0 pass regardless of the permission condition built for
            // the settlement ids.
            whereBuilder.Append($@" AND ( { par.IdsSettlement.PermissionFiltering("a.SettlementId", Model.S3.Enum.BaseInfoType.Customer)} OR a.SettlementId = 0 )");
            #endregion

            #region 采购员数据处理 若数组为空处理
            whereBuilder.Append($@" AND { par.IdsEmployee.PermissionFiltering("a.Eid", Model.S3.Enum.BaseInfoType.Employee)}");

            #endregion

            #region 单据状态处理
            // A BillState of -1 disables the state filter. Any other value is written directly
            // into the condition.
            whereBuilder.AppendIf(par.BillState != -1, $" AND a.BillState = {par.BillState}");
            #endregion

            #region 资产编码或名称处理
            // Code and name filters are added as join conditions on the asset card, so only bills
            // with at least one matching item line remain. The patterns are wrapped in % on both
            // sides for substring matching.
            if (!par.UserCode.IsNullOrEmpty() || !par.FullName.IsNullOrEmpty())
            {
                isHasSubQuery = true;
                joinSql = $@" 
                         JOIN dbo.Ac_Bill_Asset_Entry_Item b ON a.Id = b.Mid 
                         JOIN dbo.Ac_Bas_Asset_Index b1 ON b1.Id = b.AsId  {(!par.UserCode.IsNullOrEmpty() ? "  AND b1.UserCode Like @UserCode " : string.Empty)} {(!par.FullName.IsNullOrEmpty() ? "  AND b1.FullName Like @FullName " : string.Empty) } ";

            }

            #endregion

            #region 凭证处理
            // CreateVoucher chooses one of three cases. With -1, LEFT JOINs keep every bill and
            // leave VoucherId and VoucherNo null where no voucher exists. Any other nonzero value
            // uses inner joins, which keep only bills that have a relation with BillType 6610.
            // With 0, only bills without such a relation are kept.
            if (par.CreateVoucher != 0)
            {
                columns += $" , vri.id AS VoucherId , vri.VoucherNo ";

                joinSql += $" {(par.CreateVoucher == -1 ? " LEFT " : string.Empty)} JOIN dbo.Ac_Bill_Voucher_Relation vr ON vr.BillNumberId = a.Id AND vr.BillType = 6610  ";
                joinSql += $" {(par.CreateVoucher == -1 ? " LEFT " : string.Empty)} JOIN dbo.Ac_Bill_Voucher_Index vri ON vri.Id = vr.VoucherId ";
            }
            else
            {
                whereBuilder.Append($" AND NOT EXISTS ( SELECT TOP 1 1 FROM dbo.Ac_Bill_Voucher_Relation vr WHERE vr.BillNumberId = a.Id AND vr.BillType = 6610 )");
            }

            #endregion

            #region 业务处理
            // JoinBusiness follows the same three cases as CreateVoucher. IsJoinBusiness is 1 when
            // a relation row with a nonzero id was joined, and 0 otherwise.
            if (par.JoinBusiness != 0)
            {
                isHasSubQuery = true;

                columns += " , CASE WHEN ISNULL(aer.id,0) = 0 THEN 0 ELSE 1 END AS IsJoinBusiness ";
                joinSql += $" {(par.JoinBusiness == -1 ? " LEFT " : string.Empty)} JOIN dbo.Ac_Bill_Asset_Entry_Relation aer ON aer.BillId = a.Id   ";
            }
            else
            {
                whereBuilder.Append($" AND NOT EXISTS ( SELECT TOP 1 1 FROM dbo.Ac_Bill_Asset_Entry_Relation aer WHERE aer.BillId = a.Id ) ");
            }
            #endregion

            #endregion

            #region 组装查询 SQL 语句
            string sql = $@"SELECT {(isHasSubQuery ? " DISTINCT " : string.Empty)}{columns} FROM dbo.Ac_Bill_Asset_Entry_Index a {joinSql} WHERE {whereBuilder} ";

            // All four parameters are supplied even when the SQL does not reference UserCode or
            // FullName.
            var err = new
            {
                PostingDateStart = par.PostingDateStart.Format("yyyy-MM-dd"),
                PostingDateEnd = par.PostingDateEnd.Format("yyyy-MM-dd"),
                UserCode = "%" + par.UserCode + "%",
                FullName = "%" + par.FullName + "%",
            };
            var voucherPost = Ado.SqlQuery<Ac_Bill_Asset_Entry_Index_Dto>(sql, err);

            #endregion

            // An empty result skips the name lookups.
            if (!voucherPost.Any())
                return voucherPost;

            #region 基础资料转换
            // Each call pairs an id property with the name property to fill in. The lookups for
            // the department and settlement ids also pass an explicit BasType.
            voucherPost.SetFullName(p => p.DId, p => p.DFullName, BasType.Dtype);
            voucherPost.SetFullName(p => p.EId, p => p.EFullName);
            voucherPost.SetFullName(p => p.SettlementId, p => p.SettlementFullName, BasType.Customer);
            voucherPost.SetFullName(p => p.CreateId, p => p.CreateName);
            voucherPost.SetFullName(p => p.ModifyId, p => p.ModifyName);
            voucherPost.SetFullName(p => p.BookId, p => p.BookName);
            #endregion

            return voucherPost;
        }
        #endregion
    }
}
