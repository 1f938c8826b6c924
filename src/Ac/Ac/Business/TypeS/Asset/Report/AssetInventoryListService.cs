/*
 * Lists assets for an inventory report and deletes assets together with their dependent bills and
 * vouchers. GetList builds a raw SQL query. It takes fixed columns and derived values, adds
 * filters for posting date, code, name, department permission, class, asset state and entry-bill
 * state, and then fills full display names. ToIdList turns the comma-separated class ids into the
 * text of an IN list. Delete narrows the requested ids through six exclusion queries, each run on
 * the survivors of the one before. It then removes the remaining assets and related records in one
 * transactional SQL batch.
 */
using Ac.Business.Core.Bill;
using Ac.Business.Core.Extension;
using Ac.Business.TypeS.Extension;
using Ac.Core.Cache;
using Ac.IBusiness.Asset.Report;
using Ac.Model;
using Ac.Model.Asset;
using Ac.Model.Asset.Report;
using Ac.Model.Enum.Asset;
using Ac.Model.QueryParams.Asset;
using Ac.Model.S3.Enum;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ac.Model.Enum.Bill;
using Tallenex.Model.Asset;


namespace Ac.Business.TypeS.Asset.Report
{
    /// <summary>
    /// 资产盘点清单
    /// </summary>
    public class AssetInventoryListService : IAssetInventoryListService
    {
        public List<AssetInventoryListDto> GetList(AssetListQueryParams par)
        {
            // For depreciation type 5 the workload columns carry expected-workload values, and
            // otherwise month counts. Net value is the original total minus both depreciation
            // totals and both impairment provisions. For example, 10000 - 2000 - 1000 - 500 - 0
            // gives 6500.
            string selectSql = $@" a.id,a.Sid,a.AssetState,a.UserCode,a.FullName,a.Did, a.UserName, a.ClassId,a.PostingDate	,a.UsageMonth,a.ChangeTypeId,a.StateId,
            a.ResidualsRate,a.ResidualsRateValue,a.OriginalTotal,a.BarCode,a.DepreciationType,a.Location,a.AssetsQty,a.Comment,
            a.IniDepreciationTotal,a.OpenDepreciationTotal,

            CASE WHEN a.depreciationtype = 5 THEN a.ExpectWorkload ELSE a.UsageMonth END AS ExpectWorkload,
            CASE WHEN a.depreciationtype = 5 THEN a.IniExpectWorkload ELSE a.IniComputeMonth END AS IniExpectWorkload,
            CASE WHEN a.depreciationtype = 5 THEN a.OpenExpectWorkload ELSE a.OpenComputeMonth END AS OpenExpectWorkload,
            CASE WHEN a.depreciationtype = 5 THEN a.IniExpectWorkload + a.OpenExpectWorkload ELSE a.IniComputeMonth + a.OpenComputeMonth  END AS CountExpectWorkload,

            a.inidepreciationtotal + a.opendepreciationtotal AS countdepreciationtotal,
            a.originaltotal - a.inidepreciationtotal - a.opendepreciationtotal - a.iniimpairmentprovision - a.openimpairmentprovision AS netvalue,
            a.iniimpairmentprovision + a.openimpairmentprovision AS impairmenttotal ";

            // Stays empty unless a bill state filter requires joining the entry tables.
            string joinSql = string.Empty;


            StringBuilder appendSql = new StringBuilder(2048);


            // The posting-date range is always applied with inclusive bounds, so every later
            // condition can start with AND.
            appendSql.Append(" a.PostingDate >= @PostingDateStart AND a.PostingDate <= @PostingDateEnd ");
            // The parameters below wrap the code and name in %, so these LIKE conditions match
            // substrings.
            appendSql.AppendIf(!par.UserCode.IsNullOrEmpty(), " AND a.UserCode Like @UserCode");
            appendSql.AppendIf(!par.FullName.IsNullOrEmpty(), " AND a.FullName Like @FullName");
            // The department condition is always appended, using whatever text PermissionFiltering
            // produces for column a.Did.
            appendSql.Append(" AND " + SqlFunExtension.PermissionFiltering(par.IdDepartment, "a.Did", BaseInfoType.Department));
            // ToIdList keeps only numeric parts, so "3, x,7" becomes "3,7". An input with no
            // numeric part becomes "0", which keeps the IN clause well-formed.
            appendSql.AppendIf(!par.IdClass.IsNullOrEmpty(), $" AND a.ClassId In ({ToIdList(par.IdClass)})");
            // Exactly one of these two lines applies: a single requested state, or the fixed state
            // set when the request is Null.
            appendSql.AppendIf(par.AssetState != AssetStateType.Null, $" AND a.AssetState = {(int)par.AssetState}");
            appendSql.AppendIf(par.AssetState == AssetStateType.Null, " AND a.AssetState In (1,2,3,5)");


            // BillState 0 lists only assets with no entry item. -1 uses left joins, so assets with
            // or without an entry bill appear. Any other value inner-joins and keeps only rows
            // whose bill has that state. c.BillState is selected only here because alias c exists
            // only when joined.
            if (par.BillState != 0)
            {
                selectSql += " ,c.BillState ";

                joinSql = $@" 
                        {(par.BillState == -1 ? " LEFT " : string.Empty)} JOIN dbo.Ac_Bill_Asset_Entry_Item b ON  a.Id = b.AsId 
                        {(par.BillState == -1 ? " LEFT " : string.Empty)} JOIN dbo.Ac_Bill_Asset_Entry_Index c ON  b.Mid = c.Id ";


                appendSql.AppendIf(par.BillState != -1, $" AND c.BillState = {par.BillState} ");

            }
            else
            {
                // Without the join, NOT EXISTS excludes any asset referenced by an entry item,
                // whatever that bill's state.
                appendSql.Append(" AND NOT EXISTS ( SELECT TOP 1 1 FROM dbo.Ac_Bill_Asset_Entry_Item b WHERE a.Id = b.AsId )");

            }

            var sql = $"SELECT {selectSql} FROM {"dbo"}.{"Ac_Bas_Asset_Index"} a {joinSql} WHERE {appendSql} ";


            // Both LIKE parameters are always supplied, even when their conditions were not
            // appended.
            var param = new { PostingDateStart = par.PostingDateStart.Format(), PostingDateEnd = par.PostingDateEnd.Format(), UserCode = $"%{par.UserCode}%", FullName = $"%{par.FullName}%" };

            var list = DbManger.Ado.SqlQuery<AssetInventoryListDto>(sql, param);

            // An empty result returns early and skips the four full-name lookups.
            if (!list.Any())
            {
                return list;
            }

            #region 显示全称

            // Each SetFullName call reads an id property and writes the matching full-name
            // property for the given base type.
            list.SetFullName(p => p.Did, p => p.DFullName, BasType.Dtype);

            list.SetFullName(p => p.ClassId, p => p.ClassFullName, BasType.AssetClass);

            list.SetFullName(p => p.ChangeTypeId, p => p.ChangeTypeFullName, BasType.AssetChangeType);

            list.SetFullName(p => p.StateId, p => p.StateFullName, BasType.AssetState);
            #endregion

            return list;

        }

        /// <summary>
        /// Trims each comma-separated part and keeps those that parse as long; the parsed value
        /// itself is discarded. A null input is treated as empty.
        /// </summary>
        private static string ToIdList(string ids)
        {
            long value;
            var list = (ids ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => long.TryParse(s, out value)).ToList();
            return list.Count == 0 ? "0" : string.Join(",", list);
        }


        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public ObjResult<bool> Delete(long[] ids)
        {
            //1 已经月结的固定资产更初始化不允许删除
            if (PeriodService.IsAccountOpening(2))
            {
                //已启用底稿
                var postingDate = CachePeriod.GetData(2).FbeginData;

                // When IsAccountOpening(2) is true, assets posted before the period's begin date
                // are found here and then removed from ids.
                var idsInit = DbManger.Queryable<Ac_Bas_Asset_Index_Db>().Where(p => ids.Contains(p.Id) && p.PostingDate < postingDate).Select(p => p.Id).ToArray();

                ids = ids.Except(idsInit).ToArray();
            }


            //2 已经记账的单据下的固定资产不允许删除 

            var idsVerified = DbManger.BizDb.Queryable<Ac_Bill_Asset_Entry_Index_Db, Ac_Bill_Asset_Entry_Item_Db>((bill, item) => bill.Id == item.Mid).Where((bill, item) => bill.BillState == 2 && ids.Contains(item.AsId)).Select((bill, item) => item.AsId).Distinct().ToArray();

            // Only assets on entry bills with BillState 2 are excluded here. Except also drops
            // duplicate ids, so ids are distinct from this point.
            ids = ids.Except(idsVerified).ToArray();


            //3 已计提过折旧的固定资产

            var idsDepreciation = DbManger.Queryable<Ac_Bill_Asset_Provision_Depreciation_Db>().Where(p => ids.Contains(p.AsId)).Select(p => p.AsId).ToArray();

            // Any depreciation provision row excludes the asset.
            ids = ids.Except(idsDepreciation).ToArray();

            //4 已经生成减少单的固定资产

            var idsDecrease = DbManger.Queryable<Ac_Bill_Asset_Decrease_Item_Db>().Where(p => ids.Contains(p.AsId)).Select(p => p.AsId).ToArray();

            // Any decrease item excludes the asset, whatever its bill's state.
            ids = ids.Except(idsDecrease).ToArray();

            //5 已经生成凭证的变更单的固定资产

            var idsChange = DbManger.BizDb.Queryable<Ac_Bill_Asset_Change_Db, Ac_Bill_Voucher_Relation_Db, Ac_Bill_Voucher_Index_Db>((bill, item, voucher) => bill.Id == item.BillNumberId && item.VoucherId == voucher.Id).Where((bill, item, voucher) => bill.ChangeType == 1 && ids.Contains(bill.AsId) && voucher.BillState == BillState.Book).Select(bill => bill.AsId).Distinct().ToArray();

            // Excludes assets on change bills with ChangeType 1 whose linked voucher is in Book
            // state.
            ids = ids.Except(idsChange).ToArray();

            //6 已经生成凭证的具有沉淀值的减值准备单的固定资产

            var idsImpairmentProvision = DbManger.BizDb.Queryable<Ac_Bill_Asset_Impairment_Provision_Db, Ac_Bill_Voucher_Relation_Db, Ac_Bill_Voucher_Index_Db>((bill, item, voucher) => bill.Id == item.BillNumberId && item.VoucherId == voucher.Id).Where((bill, item, voucher) => ids.Contains(bill.AsId) && voucher.BillState == BillState.Book).Select(bill => bill.AsId).Distinct().ToArray();

            // Excludes assets on any impairment provision bill whose linked voucher is in Book
            // state.
            ids = ids.Except(idsImpairmentProvision).ToArray();


            //删除
            if (ids.Length == 0)
            {
                // Returns true even when every requested id was filtered out, so the result does
                // not show which assets were kept.
                return new ObjResult<bool>(true);
            }

            // The batch deletes the assets, then handles each related bill type. For each type it
            // collects bill ids into #TempId, truncating it between steps, and gathers their
            // voucher ids into #VoucherId. Entry and decrease bills are removed only when
            // BillState is 1, while change and impairment bills are removed by asset id. The
            // voucher ids are read from the relation table before the final voucher deletes remove
            // those relation rows. On an error, CATCH rolls the transaction back.
            var sql = $@"
                DECLARE @TransactionName VARCHAR(50) = 'DeleteAsset';  
                BEGIN TRY  
                BEGIN TRAN @TransactionName 

                CREATE TABLE #TempId (id BIGINT)  
                CREATE TABLE #VoucherId (id BIGINT) 

                /*1 固定资产*/
                DELETE Ac_Bas_Asset_Index WHERE ID IN ({string.Join(",", ids)})

                /*2 批量入账单*/
                INSERT INTO #TempId SELECT a.Id FROM Ac_Bill_Asset_Entry_Index a JOIN Ac_Bill_Asset_Entry_Item b ON a.Id = b.Mid WHERE a.BillState = 1 AND b.AsId IN ({string.Join(",", ids)})
                DELETE Ac_Bill_Asset_Entry_Index WHERE ID IN (SELECT Id FROM #TempId);
                DELETE Ac_Bill_Asset_Entry_Account WHERE Mid IN (SELECT Id FROM #TempId);
                DELETE Ac_Bill_Asset_Entry_Item WHERE Mid IN (SELECT Id FROM #TempId);
                DELETE Ac_Bill_Asset_Entry_Relation WHERE BillId IN (SELECT Id FROM #TempId);
                INSERT INTO #VoucherId SELECT VoucherId FROM Ac_Bill_Voucher_Relation WHERE BillNumberId IN (SELECT Id FROM #TempId);
            
                /*3 计提折旧*/
                DELETE Ac_Bill_Asset_Provision_Depreciation WHERE AsId IN ({string.Join(",", ids)})

                /*4 资产减少单*/
                TRUNCATE TABLE #TempId
                INSERT INTO #TempId SELECT a.Id FROM Ac_Bill_Asset_Decrease_Index a JOIN Ac_Bill_Asset_Decrease_Item b ON a.Id = b.Mid WHERE a.BillState = 1 AND b.AsId IN ({string.Join(",", ids)})
                DELETE Ac_Bill_Asset_Decrease_Index WHERE ID IN (SELECT Id FROM #TempId);
                DELETE Ac_Bill_Asset_Decrease_Account WHERE Mid IN (SELECT Id FROM #TempId);
                DELETE Ac_Bill_Asset_Decrease_Item WHERE Mid IN (SELECT Id FROM #TempId);
                DELETE Ac_Bill_Asset_Decrease_Relation WHERE BillId IN (SELECT Id FROM #TempId);
                INSERT INTO #VoucherId SELECT VoucherId FROM Ac_Bill_Voucher_Relation WHERE BillNumberId IN (SELECT Id FROM #TempId);

                /*5 资产变更单*/
                TRUNCATE TABLE #TempId
                INSERT INTO #TempId SELECT Id FROM Ac_Bill_Asset_Change WHERE AsId IN ({string.Join(",", ids)})
                DELETE Ac_Bill_Asset_Change WHERE ID IN (SELECT Id FROM #TempId);
                INSERT INTO #VoucherId SELECT VoucherId FROM Ac_Bill_Voucher_Relation WHERE BillNumberId IN (SELECT Id FROM #TempId);

                /*6 减值准备单*/
                TRUNCATE TABLE #TempId
                INSERT INTO #TempId SELECT Id FROM  Ac_Bill_Asset_Impairment_Provision WHERE AsId IN ({string.Join(",", ids)})
                DELETE Ac_Bill_Asset_Impairment_Provision WHERE ID IN (SELECT Id FROM #TempId);
                INSERT INTO #VoucherId SELECT VoucherId FROM Ac_Bill_Voucher_Relation WHERE BillNumberId IN (SELECT Id FROM #TempId);

                /*删除凭证相关*/
                DELETE Ac_Bill_Voucher_Index WHERE Id IN (SELECT Id FROM #VoucherId);
                DELETE Ac_Bill_Voucher_Item WHERE Mid IN (SELECT Id FROM #VoucherId);
                DELETE Ac_Bill_Voucher_Relation WHERE VoucherId IN (SELECT Id FROM #VoucherId);

                DROP TABLE #TempId  
                DROP TABLE #VoucherId 

                COMMIT TRAN @TransactionName 
                END TRY  
                BEGIN CATCH  
                    ROLLBACK TRAN @TransactionName 
                END CATCH ";

            // The temporary tables exist only within this single batch execution.
            DbManger.Ado.ExecuteCommand(sql);

            // Returns true after the command runs, without checking how many rows were affected.
            return new ObjResult<bool>(true);
        }
    }
}
