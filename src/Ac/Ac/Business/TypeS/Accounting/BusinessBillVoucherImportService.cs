/*
 * Lists bill headers page by page so they can be imported into accounting vouchers, and lists the
 * line items of the bills the user picks. GetBillHeadList resets the shared StringBuilder buffers,
 * the parameter list and the permission flags, then sends the bill type to one Query...Index
 * method. That method appends its column list and permission bits and calls ExecuteQueryHeadSql,
 * which adds the date, draft, voucher-link and permission clauses, runs the paged query and leaves
 * name resolution to the caller. GetBillDetailList resets the field and where buffers and routes
 * to a detail method, most of which build their SQL through ExecuteQueryDetailSql. Because all
 * query state lives in instance fields, calls on one instance must not overlap.
 */
using Ac.Business.Core.Extension;
using Ac.IBusiness.Accounting;
using Ac.Model.Accounting;
using Ac.Model.Enum.Voucher;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.S3.Enum;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ac.Business.TypeS.Accounting
{
    /// <summary>
    /// 单据夹带业务接口实现
    /// </summary>
    public class BusinessBillVoucherImportService : IBusinessBillVoucherImportService
    {
        /// <summary>
        /// 查询列
        /// </summary>
        StringBuilder sqlQueryFields;
        /// <summary>
        /// 关联join
        /// </summary>
        StringBuilder sqlJoin;
        /// <summary>
        /// 查询条件
        /// </summary>
        StringBuilder sqlWhere;
        /// <summary>
        /// 自定义查询条件
        /// </summary>
        string sqlWhereCustom;
        /// <summary>
        /// 查询参数
        /// </summary>
        List<SugarParameter> sqlParameters;
        /// <summary>
        /// 查询参数
        /// </summary>
        BusinessBillVoucherImportQueryParams queryParams;
        /// <summary>
        /// 单据类型
        /// </summary>
        int billType;
        /// <summary>
        /// 单据Id
        /// </summary>
        long[] billNumberIds;

        /// <summary>
        /// 功能权限
        /// </summary>
        PermissionType _IndexPermissionType;

        /// <summary>
        /// 获取单据表头信息列表
        /// </summary>
        /// <returns></returns>
        public PageInfoDto<BusinessBillVoucherImportHeadDto> GetBillHeadList(BusinessBillVoucherImportQueryParams par)
        {           
            // Every buffer is recreated here so that text appended by an earlier call on this
            // instance never reaches this query. The Query...Index methods, SqlGeneralProcessing
            // and PermissionProcessing only append, and they assume these buffers already exist.
            // Calling those public methods directly, without this reset, throws
            // NullReferenceException on a fresh instance.
            sqlQueryFields = new StringBuilder();
            sqlJoin = new StringBuilder();
            sqlWhere = new StringBuilder();
            sqlParameters = new List<SugarParameter>();
            // A null custom condition means ExecuteQueryHeadSql appends nothing extra. Only the
            // ARAP path, for four types, and the credence path set it.
            sqlWhereCustom = null;
            queryParams = par;
            //权限
            _IndexPermissionType = default(PermissionType);
            // The permission flags were just reset to zero. Stock, fee, credence, cost-sharing,
            // workshop and outsourcing headers keep that value or build on it with |=. billType is
            // kept in a field because the dispatched methods branch on it without taking
            // parameters. Zero or negative values match no branch and reach the empty page at the
            // end.
            billType = par.BillType;
            //零售
            if ( new int[] { 305, 215 }.Contains(billType))
            {
                // The type sets tested below must stay aligned with the keys of tableIndexDic.
                // ExecuteQueryHeadSql indexes that dictionary by bill type, and a missing key
                // would throw KeyNotFoundException.
                return this.QueryBillRetailIndex();
            }
            //销售
            if ( new int[] { 11, 45, 160 }.Contains(billType))
            {
                return this.QueryBillSaleIndex();
            }
            //采购
            if ( new int[] { 161, 34, 6 }.Contains(billType))
            {
                return this.QueryBillBuyIndex();
            }
            //库存
            if ( new int[] { 9, 14, 21, 23, 202, 201, 17, 16 }.Contains(billType))
            {
                return this.QueryBillStockIndex();
            }
            //往来付款、收款、付支票、收支票
            if ( new int[] { 66, 4, 129, 128, 115, 116, 190, 189 ,450 }.Contains(billType))
            {
                return this.QueryBillARAPIndex();
            }
            //调价
            if (billType == 57)
            {
                return this.QueryBillAdjustPriceIndex();
            }
            //收款、付款、其他费用
            if ( new int[] { 36, 93, 77}.Contains(billType))
            {
                return this.QueryBillFundIndex();
            }
            //费用发生
            if (billType == 158)
            {
                return this.QueryBillFeeIndex();
            }
            //储值卡开卡、充值
            if ( new int[] { 181, 312}.Contains(billType))
            {
                return this.QueryBillVIPChargeIndex();
            }
            //现金计提
            if (billType == 183)
            {
                // Type 183 here, and types 703 to 705 below, return null rather than an empty
                // page. Callers must therefore check for null as well as for an empty Data list.
                return null;
            }
            //帐户调拨
            if( new int[] { 703, 704, 705 }.Contains(billType))
            {
                return null;
            }
            //委托加工过照费
            if( new int[] { 806 }.Contains(billType))
            {
                return this.QueryBillSubcontractShareFeeIndex();
            }
            //委托加工出库、退货、委托加工入库
            if( new int[] { 802, 803, 804, 805}.Contains(billType))
            {
                return this.QueryBillSubcontractIndex();
            }
            //传票
            if (billType == 159)
            {
                return this.QueryBillCredenceIndex();
            }
            //费用分摊
            if( new int[] { 205, 706, 807 }.Contains(billType))
            {
                return this.QueryBillFyFtIndex();
            }
            //车间领用
            if( billType == 712)
            {
                return this.QueryBillWorkshopByIndex();
            }
            //委外领用
            if( billType == 810)
            {
                return this.QueryBillWwByIndex();
            }
            // A type not listed above returns an empty PageInfoDto with default paging values, and
            // no query runs.
            return new PageInfoDto<BusinessBillVoucherImportHeadDto>();
        }

        #region 获表头数据

        /// <summary>
        /// 获取销售表头查询数据
        /// </summary>
        /// <returns></returns>
        public PageInfoDto<BusinessBillVoucherImportHeadDto> QueryBillSaleIndex()
        {
            // Column list for sale-type headers. ExecuteQueryHeadSql later appends the voucher
            // columns after it with a leading comma, so this text must not end in a comma.
            // DealBID, BID, KOutID and KInID are selected so that the name resolution below has
            // ids to work from.
            sqlQueryFields.Append(
                 @"
            a.BillNumberId , a.BillDate, a.BillType , a.BillCode , a.CID ,  a.EID ,  a.DID , a.Explain ,  a.Comment ,
            a.TotalQty, a.NDiscountMoney, a.NTaxMoney, a.NTotalMoney,
            a.DealBID, a.BID, a.KOutID ,a.KInID ");
            // PermissionProcessing turns these bits into joins: 2 filters on the dealer, 4 on the
            // settlement type, 128 on the outgoing warehouse and 256 on the incoming warehouse.
            // For type 11 the value becomes 2|4|128. The query then joins the dealer, settlement,
            // employee, department and outgoing-warehouse functions.
            this._IndexPermissionType = PermissionType.PermissionType2 | PermissionType.PermissionType4;
            if (billType == 11)  //销售出库
            {
                this._IndexPermissionType |= PermissionType.PermissionType128;
            }
            else if (billType == (int)Ac.Model.Enum.Bill.BillType.销售退货单)  //退货
            {
                this._IndexPermissionType |= PermissionType.PermissionType256;
            }
            else if (billType == 160)  //以货易货
            {
                // Type 160 sets both warehouse bits, so a bill must pass both the
                // outgoing-warehouse filter and the incoming-warehouse filter.
                this._IndexPermissionType |= PermissionType.PermissionType128 | PermissionType.PermissionType256;
            }
            ;
            var result = this.ExecuteQueryHeadSql();
            // Names are looked up only when the page has rows, so an empty page skips every
            // SetFullName call.
            if (result.Data.Any())
            {
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Dep); //部门
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Dealer);  //往来对象
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Btype);  //结算类型
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Emp); //员工

                // The warehouse names resolved here follow the warehouse bits set above: KOutID
                // for type 11, KInID for the sales-return enum value, and both for type 160.
                if (billType == 11)  //销售出库
                {
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.Wh);  //仓库
                }
                else if (billType == (int)Ac.Model.Enum.Bill.BillType.销售退货单)
                {
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.InWh);  //仓库
                }
                else if (billType == 160)
                {
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.InWh);  //仓库
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.Wh);  //仓库
                }
            }
            return result;
        }
        /// <summary>
        /// 获取零售表头查询数据
        /// </summary>
        /// <returns></returns>
        public PageInfoDto<BusinessBillVoucherImportHeadDto> QueryBillRetailIndex()
        {
            sqlQueryFields.Append(
                @"
            a.BillNumberId , a.BillDate, a.BillType , a.BillCode , a.CID ,  a.EID ,  a.DID , a.Explain ,  a.Comment ,
            a.TotalQty, a.NDiscountMoney, a.NTaxMoney, a.NTotalMoney,
            a.DealBID, a.BID, a.KOutID ,a.KInID ");
            // Uses the same column list and base bits as the sales path. Type 305 adds the
            // outgoing-warehouse bit and 215 the incoming one, matching the single warehouse name
            // resolved after the query.
            this._IndexPermissionType = PermissionType.PermissionType2 | PermissionType.PermissionType4;
            if (billType == 305)  //销售出库
            {
                this._IndexPermissionType |= PermissionType.PermissionType128;
            }
            else if (billType == 215)  //退货
            {
                this._IndexPermissionType |= PermissionType.PermissionType256;
            };
            var result = this.ExecuteQueryHeadSql();
            if (result.Data.Any())
            {
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Dep); //部门
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Dealer);  //往来对象
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Btype);  //结算类型
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Emp); //员工
                if (billType == 305)  //销售出库
                {
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.Wh);  //仓库
                }
                else if (billType == 215)
                {
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.InWh);  //仓库
                }
            }
            return result;
        }
        /// <summary>
        /// 获取采购表头查询数据
        /// </summary>
        /// <returns></returns>
        public PageInfoDto<BusinessBillVoucherImportHeadDto> QueryBillBuyIndex()
        {
            sqlQueryFields.Append(
                @"
            a.BillNumberId , a.BillDate, a.BillType , a.BillCode , a.CID ,  a.EID ,  a.DID , a.Explain ,  a.Comment ,
            a.TotalQty, a.NDiscountMoney, a.NTaxMoney, a.NTotalMoney,
            a.DealBID, a.BID, a.KOutID ,a.KInID ");
            // The direction is reversed from sales. The purchase-return enum value adds the
            // outgoing-warehouse bit, 34 adds the incoming one and 161 adds both. The warehouse
            // names resolved below use the same split.
            this._IndexPermissionType = PermissionType.PermissionType2 | PermissionType.PermissionType4;
            if (billType == (int)Ac.Model.Enum.Bill.BillType.采购退货单)  //采购退货
            {
                this._IndexPermissionType |= PermissionType.PermissionType128;
            }
            else if (billType == 34)  //采购入库
            {
                this._IndexPermissionType |= PermissionType.PermissionType256;
            }
            else if (billType == 161)  //以货易货
            {
                this._IndexPermissionType |= PermissionType.PermissionType128 | PermissionType.PermissionType256;
            }
            var result = this.ExecuteQueryHeadSql();
            if (result.Data.Any())
            {
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Dep); //部门
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Dealer);  //往来对象
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Btype);  //结算类型
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Emp); //员工
                if (billType == (int)Ac.Model.Enum.Bill.BillType.采购退货单)  //采购退货
                {
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.Wh);  //仓库
                }
                else if (billType == 34)
                {
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.InWh);  //仓库
                }
                else if (billType == 161)
                {
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.InWh);  //仓库
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.Wh);  //仓库
                }
            }
            return result;
        }
        /// <summary>
        /// 获取库存表头查询数据
        /// </summary>
        /// <returns></returns>
        public PageInfoDto<BusinessBillVoucherImportHeadDto> QueryBillStockIndex()
        {
            // Stock headers select no CID. TotalMoney is aliased NTotal so that it fills the same
            // DTO property the other paths use for their totals.
            sqlQueryFields.Append(
                @"
            a.BillNumberId , a.BillDate, a.BillType , a.BillCode ,  a.EID ,  a.DID , a.Explain ,  a.Comment ,
            a.TotalQty , a.TotalMoney AS NTotal,
            a.DealBID, a.BID, a.KOutID ,a.KInID ");
            // For type 201 only, the business category name comes from a correlated subquery on
            // Sys_OtherInOutType, keyed by the bill's OtherInOutType.
            if (billType == 201)
            {
                sqlQueryFields.Append(" ,(SELECT FullName FROM dbo.Sys_OtherInOutType WHERE ID =   a.OtherInOutType) AS BusinessCategory ");  //业务类别
            }
            // These |= operations start from the zero flags set in GetBillHeadList. For type 9,
            // the outgoing warehouse is the only optional filter; the employee and department
            // joins are added for every type. Type 202 is the only stock type that also filters on
            // dealer and settlement type (2|4|128).
            if (billType == 9)  //盘点亏损
            {
                this._IndexPermissionType |= PermissionType.PermissionType128;
            }
            else if (billType == 14)  //盘点盈余
            {
                this._IndexPermissionType |= PermissionType.PermissionType256;
            }
            else if (billType == 21)  //采购调拨
            {
                this._IndexPermissionType |= PermissionType.PermissionType256 | PermissionType.PermissionType128;
            }
            else if (billType == 23)  //销售调拨
            {
                this._IndexPermissionType |= PermissionType.PermissionType256;
            }
            else if (billType == 202)  //其他出库
            {
                this._IndexPermissionType |= PermissionType.PermissionType2 | PermissionType.PermissionType4 | PermissionType.PermissionType128;
            }
            else if (billType == 201)  //其他入库
            {
                this._IndexPermissionType |= PermissionType.PermissionType256;
            }
            else if (billType == 17)  //成品组装
            {
                this._IndexPermissionType |= PermissionType.PermissionType256 | PermissionType.PermissionType128;
            }
            else if (billType == 16)  //配件组装
            {
                this._IndexPermissionType |= PermissionType.PermissionType256 | PermissionType.PermissionType128;
            }
            ;
            var result = this.ExecuteQueryHeadSql();
            if (result.Data.Any())
            {
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Dep); //部门
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Emp); //员工
                // Warehouse names follow the warehouse bits above: type 9 uses KOutID, 14 and 23
                // use KInID, and 21, 17 and 16 use both.
                if (billType == 9)  //盘点亏损
                {
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.Wh);  //仓库
                }
                else if (new int[] { 14, 23 }.Contains(billType))
                {
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.InWh);  //仓库
                }
                else if (new int[] { 21, 17, 16 }.Contains(billType))
                {
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.InWh);  //仓库
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.Wh);  //仓库
                }
                else if (new int[] { 202, 201 }.Contains(billType))
                {
                    // Only 202 and 201 carry a dealer and settlement type on this path. They
                    // resolve those names plus the one warehouse that matches their direction:
                    // outgoing for 202, incoming for 201.
                    if (billType == 202)  //其他出库
                    {
                        this.HandleBaseInfoFullName(result, BillBaseInfoType.Wh);  //仓库
                    }
                    else
                    {
                        this.HandleBaseInfoFullName(result, BillBaseInfoType.InWh);  //仓库
                    }
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.Dealer);  //往来对象
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.Btype);  //结算类型
                }
            }
            return result;
        }
        /// <summary>
        /// 获取往来表头查询数据
        /// </summary>
        /// <returns></returns>
        public PageInfoDto<BusinessBillVoucherImportHeadDto> QueryBillARAPIndex()
        {
            // Money comes from NTotalMoney aliased NTotal. No quantity or warehouse columns are
            // selected, and no warehouse bits are set on this path.
            sqlQueryFields.Append(
                @"
            a.BillNumberId , a.BillDate, a.BillType , a.BillCode ,  a.CID , a.EID ,  a.DID , a.Explain ,  a.Comment ,
            a.NTotalMoney AS NTotal,
            a.DealBID, a.BID ");
            if (billType == 450)  //往来核销
            {
                // For write-off bills the same money is also returned as ChargeoffTotal.
                // chargeoffbid and bid are aliased to OutBids and InBids so that both sides can be
                // named after the query.
                sqlQueryFields.Append(" , a.NTotalMoney AS ChargeoffTotal ,a.ChargeoffType ,a.chargeoffbid as OutBids ,a.bid as InBids");
            }
            // For these four types the custom condition drops rows whose isassetinit is 1.
            // ExecuteQueryHeadSql appends it right after the general where clause, so it must
            // begin with AND.
            if (new int[] { 66, 4, 128, 116 }.Contains(billType))
            {
                this.sqlWhereCustom = " AND isassetinit != 1 ";
            };
            // Types 129, 128, 115 and 116 set no bits here, so only the employee and department
            // joins limit them. Type 450 uses 1024 and 2048, which filter a.chargeoffbid by
            // @outbids and a.BID by @inbids.
            if (new int[] { 66, 4, 190, 189 }.Contains(billType))
            {
                this._IndexPermissionType = PermissionType.PermissionType2 | PermissionType.PermissionType4;
            }
            else if (billType == 450)
            {
                this._IndexPermissionType = PermissionType.PermissionType2048 | PermissionType.PermissionType1024;
            };
            var result = this.ExecuteQueryHeadSql();
            if (result.Data.Any())
            {
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Dep); //部门
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Emp); //员工
                // Types 66, 4, 190 and 189 resolve dealer and settlement names through the shared
                // handler.
                if (new int[] { 66, 4, 190, 189 }.Contains(billType))
                {
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.Dealer);  //往来对象
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.Btype);  //结算类型
                }
                else if (billType == 450)
                {
                    // Write-off bills are not resolved through a single dealer column. InBids and
                    // OutBids are resolved separately as Btype names into BInFullName and
                    // BOutFullName.
                    result.Data.SetFullName(s => s.InBids, s => s.BInFullName, BasType.Btype);
                    result.Data.SetFullName(s => s.OutBids, s => s.BOutFullName, BasType.Btype);
                }
            }
            return result;
        }
        /// <summary>
        /// 获取调价表头查询数据
        /// </summary>
        /// <returns></returns>
        public PageInfoDto<BusinessBillVoucherImportHeadDto> QueryBillAdjustPriceIndex()
        {
            // The adjustment bill has one warehouse column, KID, aliased Kid to match the DTO
            // property resolved below.
            sqlQueryFields.Append(
               @"
            a.BillNumberId , a.BillDate, a.BillType , a.BillCode ,  a.EID ,  a.DID , a.Explain ,  a.Comment ,
            a.TotalQty ,  a.NTotalMoney AS NTotal,
            a.KID as Kid ");
            // Only bit 512 is set. It joins the warehouse permission function on a.KID with
            // @KtypeidPrice, and no dealer or settlement filter applies.
            this._IndexPermissionType = PermissionType.PermissionType512;
            var result = this.ExecuteQueryHeadSql();
            if (result.Data.Any())
            {
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Dep); //部门
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Emp); //员工
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Kid);  //仓库
            }
            return result;
        }
        /// <summary>
        /// 获取收付款表头查询数据
        /// </summary>
        /// <returns></returns>
        public PageInfoDto<BusinessBillVoucherImportHeadDto> QueryBillFundIndex()
        {
            // Fund headers carry only a total and the dealer and settlement ids.
            sqlQueryFields.Append(
                @"
            a.BillNumberId , a.BillDate, a.BillType , a.BillCode , a.CID ,  a.EID ,  a.DID , a.Explain ,  a.Comment ,
            a.NTotalMoney AS NTotal,
            a.DealBID, a.BID ");
            // Only 36 and 93 filter by dealer and settlement type. Type 77 keeps the zero flags,
            // so only employee and department joins apply, and it resolves no dealer or settlement
            // names below.
            if (billType == 36 || billType == 93)
            {
                this._IndexPermissionType = PermissionType.PermissionType2 | PermissionType.PermissionType4;
            }
            var result = this.ExecuteQueryHeadSql();
            if (result.Data.Any())
            {
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Dep); //部门
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Emp); //员工
                if (billType == 36 || billType == 93)
                {
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.Dealer);  //往来对象
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.Btype);  //结算类型
                }
            }
            return result;
        }
        /// <summary>
        /// 获取费用表头查询数据
        /// </summary>
        /// <returns></returns>
        public PageInfoDto<BusinessBillVoucherImportHeadDto> QueryBillFeeIndex()
        {
            // Fee bills set no permission bits. The query is limited only by the employee and
            // department joins that PermissionProcessing always adds.
            sqlQueryFields.Append(
                @"
            a.BillNumberId , a.BillDate, a.BillType , a.BillCode , a.CID , a.EID ,  a.DID , a.Explain ,  a.Comment ,
            a.NTotalMoney AS NTotal ");
            var result = this.ExecuteQueryHeadSql();
            if(result.Data.Any())
            {
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Dep); //部门
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Emp); //员工
            }
            return result;
        }
        /// <summary>
        /// 获取储值卡开卡表头查询数据
        /// </summary>
        /// <returns></returns>
        public PageInfoDto<BusinessBillVoucherImportHeadDto> QueryBillVIPChargeIndex()
        {
            // TotalMoney becomes NTotal, and BID is the only base id selected. It matches the
            // single settlement-type bit 4 set next.
            sqlQueryFields.Append(
                @"
            a.BillNumberId , a.BillDate, a.BillType , a.BillCode , a.EID ,  a.DID , a.Explain ,  a.Comment ,
            a.TotalMoney AS NTotal ,
            a.BID ");
            this._IndexPermissionType = PermissionType.PermissionType4;
            var result = this.ExecuteQueryHeadSql();
            if (result.Data.Any())
            {
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Dep); //部门
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Emp); //员工
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Btype);  //结算类型
            }
            return result;
        }
        /// <summary>
        /// 获取委托加工表头查询数据
        /// </summary>
        /// <returns></returns>
        public PageInfoDto<BusinessBillVoucherImportHeadDto> QueryBillSubcontractIndex()
        {
            // The processing cost NProcessingCosts is returned as the bill total NTotal, while
            // NTaxMoney and NTotalMoney keep their own names.
            sqlQueryFields.Append(
                 @"
            a.BillNumberId , a.BillDate, a.BillType , a.BillCode , a.CID , a.EID ,  a.DID , a.Explain ,  a.Comment ,
		    a.TotalQty ,a.NProcessingCosts AS NTotal , a.NTaxMoney , a.NTotalMoney ,  
		    a.DealBID, a.BID, a.KOutID ,a.KInID ,a.OtherInOutType ");
            // Bits 8 and 16 add their own dealer and settlement joins under the aliases rb3 and
            // rb4. Only 805 and 804 add a warehouse bit, and the own-warehouse names resolved
            // below follow the same split.
            this._IndexPermissionType = PermissionType.PermissionType8 | PermissionType.PermissionType16;
            if (billType == 805)  //委托加工出库
            {
                this._IndexPermissionType |= PermissionType.PermissionType128;
            }
            else if (billType == 804)  //委托加工入库
            {
                this._IndexPermissionType |= PermissionType.PermissionType256;
            }
            var result = this.ExecuteQueryHeadSql();
            if (result.Data.Any())
            {
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Dep); //部门
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Emp); //员工
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Subcontracting); //委托加工商
                this.HandleBaseInfoFullName(result, BillBaseInfoType.SubcontractingWh); //委托加工商仓库
                if (billType == 805)
                {
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.Wh); //本企业仓库
                }
                else if (billType == 804)
                {
                    this.HandleBaseInfoFullName(result, BillBaseInfoType.InWh); //本企业仓库
                }
                this.HandleBaseInfoFullName(result, BillBaseInfoType.BusinessType); //业务类别
            }
            return result;
        }
        /// <summary>
        /// 获取委托加工过照费表头查询数据
        /// </summary>
        /// <returns></returns>
        public PageInfoDto<BusinessBillVoucherImportHeadDto> QueryBillSubcontractShareFeeIndex()
        {
            // Share-fee headers select a total and the dealer and settlement ids, and they use the
            // same bits 8 and 16 as the other subcontract bills.
            sqlQueryFields.Append(
                 @"
            a.BillNumberId , a.BillDate, a.BillType , a.BillCode , a.CID , a.EID ,  a.DID , a.Explain ,  a.Comment ,
		    a.NTotalMoney AS NTotal,
		    a.DealBID, a.BID ");
            this._IndexPermissionType = PermissionType.PermissionType8 | PermissionType.PermissionType16;
            var result = this.ExecuteQueryHeadSql();
            if (result.Data.Any())
            {
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Dep); //部门
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Emp); //员工
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Subcontracting); //委托加工商
                this.HandleBaseInfoFullName(result, BillBaseInfoType.SubcontractingWh); //委托加工商仓库
            }
            return result;
        }
        /// <summary>
        /// 获取传票表头查询数据
        /// </summary>
        /// <returns></returns>
        public PageInfoDto<BusinessBillVoucherImportHeadDto> QueryBillCredenceIndex()
        {
            // No money columns are selected for credence headers. The amounts are read later as
            // debit and credit totals by QueryBillDetailsCredence.
            sqlQueryFields.Append(
                @"   a.BillNumberId , a.BillDate, a.BillType , a.BillCode , a.CID , a.EID ,  a.DID , a.Explain ,  a.Comment  ");
            if (billType == 159)
            {
                // Restricts the list to rows with IfMonth = 0. The text begins with AND because it
                // follows the general where clause.
                this.sqlWhereCustom = " AND a.IfMonth = 0 ";
            };
            var result = this.ExecuteQueryHeadSql();
            if (result.Data.Any())
            {
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Dep); //部门
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Emp); //员工
            }
            return result;
        }
        /// <summary>
        /// 获取费用分摊表头查询数据
        /// </summary>
        /// <returns></returns>
        public PageInfoDto<BusinessBillVoucherImportHeadDto> QueryBillFyFtIndex()
        {
            // Types 205, 706 and 807 share this header query. tableIndexDic points each one at its
            // own index table, and no permission bits are set, so only employee and department
            // joins apply.
            sqlQueryFields.Append(
                @"   a.BillNumberId , a.BillDate, a.BillType , a.BillCode , a.EID ,  a.DID , a.Explain ,  a.Comment ,
            a.TotalMoney AS NTotal ");
            var result = this.ExecuteQueryHeadSql();
            if (result.Data.Any())
            {
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Dep); //部门
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Emp); //员工
            }
            return result;
        }
        /// <summary>
        /// 获取车间领用表头查询数据
        /// </summary>
        /// <returns></returns>
        public PageInfoDto<BusinessBillVoucherImportHeadDto> QueryBillWorkshopByIndex()
        {
            // InWorkshopFullName comes directly from the joined Bas_Workshop row, and
            // BusinessCategory comes from a subquery on Sys_BusinessType keyed by otherinouttype.
            // Neither needs a lookup after the query.
            sqlQueryFields.Append(
@"  a.BillNumberId , a.BillDate, a.BillType , a.BillCode ,  a.EID ,  a.DID , a.Explain ,  a.Comment ,
a.TotalQty , a.TotalMoney AS NTotal ,bw.FullName  AS InWorkshopFullName
,(SELECT FullName FROM dbo.Sys_BusinessType WHERE ID =   a.otherinouttype) AS BusinessCategory  ");
            // This inner join is placed in sqlJoin before the voucher and permission joins are
            // appended. Bills whose WInID has no Bas_Workshop row drop out of the result.
            this.sqlJoin.Append(" JOIN Bas_Workshop bw  ON a.WInID = bw.WID ");
            var result = this.ExecuteQueryHeadSql();
            if (result.Data.Any())
            {
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Dep); //部门
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Emp); //员工
            }
            return result;
        }
        /// <summary>
        /// 获取委外领用表头查询数据
        /// </summary>
        /// <returns></returns>
        public PageInfoDto<BusinessBillVoucherImportHeadDto> QueryBillWwByIndex()
        {
            // DealBID is aliased BSubcontractingId so that it can be resolved as a Btype name into
            // BSubcontractingFullName after the query.
            sqlQueryFields.Append(
@"  a.BillNumberId , a.BillDate, a.BillType , a.BillCode ,  a.EID ,  a.DID , a.Explain ,  a.Comment ,
a.TotalQty , a.TotalMoney AS NTotal , a.DealBID as BSubcontractingId
,(SELECT FullName FROM dbo.Sys_BusinessType WHERE ID =   a.otherinouttype) AS BusinessCategory  ");
            var result = this.ExecuteQueryHeadSql();
            if (result.Data.Any())
            {
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Dep); //部门
                this.HandleBaseInfoFullName(result, BillBaseInfoType.Emp); //员工

                result.Data.SetFullName(s => s.BSubcontractingId, s => s.BSubcontractingFullName, BasType.Btype);
            }
            return result;
        }
        #endregion 表头数据

        #region 获单据明细

        /// <summary>
        /// 获取销售、零售、以货换货、采购、采购退货单据明细列表
        /// </summary>
        /// <returns></returns>
        public List<BusinessBillVoucherImportDetailsDto> QueryBillDetails1()
        {
            // Quantity and prices come from the M-prefixed columns, aliased to the common DTO
            // names. ExecuteQueryDetailSql picks the line table from tableDetailDic, so retail,
            // sale, return, exchange and buy types each read their own table.
            sqlQueryFields.Append(
                @"
            BillNumberId, pid,NTotal, Discount,Tax, NTaxMoney, NTaxTotal ,IsGift,
            MQty AS qty ,NMPrice , NMDiscountPrice AS NDiscountPrice ,NDiscountTotal AS NDiscountTotal ,NMTaxPrice AS NTaxPrice ");
            // Only the exchange types 160 and 161 add the InOrOut column to the select list.
            if (billType == 160 || billType == 161)
            {
                sqlQueryFields.Append(" , InOrOut ");
            }
            var result = this.ExecuteQueryDetailSql();
            // Product names are filled by pid through SetFullName with BasType.Items. Unlike the
            // header paths, this call runs without first checking for rows.
            result.SetFullName(s => s.Pid, s => s.PFullName, BasType.Items);
            return result;
        }
        /// <summary>
        /// 获取费用发生、收款、付款、其他费用单据明细列表
        /// </summary>
        /// <returns></returns>
        public List<BusinessBillVoucherImportDetailsDto> QueryBillDetails2()
        {
            // AID is aliased OtherId, so one column serves the three name targets chosen below by
            // bill type.
            sqlQueryFields.Append(
                @"BillNumberID ,AID AS OtherId , NTotal ");
            var result = this.ExecuteQueryDetailSql();
            // For 77 the id resolves into InAccountName, and for 93 into IncomeName. For 36 and
            // 158, which take the default branch, it resolves into CostName. All three are Atype
            // names.
            switch (billType)
            {
                case 77:
                    result.SetFullName(s => s.OtherId, s => s.InAccountName, BasType.Atype);
                    break;
                case 93:
                    result.SetFullName(s => s.OtherId, s => s.IncomeName, BasType.Atype);
                    break;
                default:
                    result.SetFullName(s => s.OtherId, s => s.CostName, BasType.Atype);
                    break;
            }
            return result;
        }
        /// <summary>
        /// 储值卡开卡、充值单据明细列表
        /// </summary>
        /// <returns></returns>
        public List<BusinessBillVoucherImportDetailsDto> QueryBillDetailsVip()
        {
            // The card name comes from a correlated subquery on Bas_VipCard by VIPID, so no name
            // lookup runs after the query.
            sqlQueryFields.Append(
                @"
            BillNumberId, ChargeMoney AS RechargeTotal,
	        (SELECT Name FROM dbo.Bas_VipCard WHERE ID =  VIPID) AS VipName  ");
            return this.ExecuteQueryDetailSql();
        }
        /// <summary>
        /// 委托加工出库单据明细列表
        /// </summary>
        /// <returns></returns>
        public List<BusinessBillVoucherImportDetailsDto> QueryBillDetailsSubcontract()
        {
            // Type 806 reads account lines, with AID as OtherId. Types 804 and 805 read product
            // lines, with the amounts renamed to the Process... aliases and Qty returned as
            // AcceptanceQty. The same test after the query picks the matching name lookup.
            if (billType == 806)
            {
                sqlQueryFields.Append(" BillNumberId, AID AS OtherId  ,NTotal  ");
            }
            else
            {
                sqlQueryFields.Append(
                @"
                BillNumberId, pid,NTotal AS ProcessTotal, Tax, NTaxMoney AS ProcessTaxMoney, NTaxTotal AS ProcessNTaxTotal ,
                Qty AS AcceptanceQty ,NPrice AS ProcessPrice , NTaxPrice AS ProcessTaxPrice ");
            }
            var result = this.ExecuteQueryDetailSql();
            if (billType == 806)
            {
                result.SetFullName(s => s.OtherId, s => s.ItemName, BasType.Atype);
            }
            else
            {
                result.SetFullName(s => s.Pid, s => s.PFullName, BasType.Items);
            }
            return result;
        }
        /// <summary>
        /// 应收款开发票、收付款往来顶款结算(付款、收款、预付、预收)单据明细列表
        /// </summary>
        /// <returns></returns>
        public List<BusinessBillVoucherImportDetailsDto> QueryBillDetailsCommunication()
        {
            // Invoice types 116, 115, 128 and 129 use BID as OtherId and resolve it to BtypeName.
            // Types 4, 66, 189 and 190 use AID and resolve it to AccountName. The sets are tested
            // before and after the query, so both places must list the same types.
            if (new int[] { 116, 115, 128, 129 }.Contains(billType))
            {
                sqlQueryFields.Append(" BillNumberID , BID AS OtherId , NTotal  ");
            }
            else if (new int[] { 4, 66, 189, 190 }.Contains(billType))
            {
                sqlQueryFields.Append(" BillNumberID , AID AS OtherId , NTotal  ");
            }
            var result = this.ExecuteQueryDetailSql();
            if (new int[] { 116, 115, 128, 129 }.Contains(billType))
            {
                result.SetFullName(s => s.OtherId, s => s.BtypeName, BasType.Btype);
            }
            else if (new int[] { 4, 66, 189, 190 }.Contains(billType))
            {
                result.SetFullName(s => s.OtherId, s => s.AccountName, BasType.Atype);
            }
            return result;
        }
        /// <summary>
        /// 库存单据明细列表
        /// </summary>
        /// <returns></returns>
        public List<BusinessBillVoucherImportDetailsDto> QueryBillDetailsStock()
        {
            // Only 14 and 201 reach this method. Type 201 also returns its unit price as
            // InStockPrice.
            sqlQueryFields.Append(" BillNumberID , PID, Qty as Qty, Total AS NTotal  ");
            if (billType == 201)
            {
                sqlQueryFields.Append(" ,Price AS InStockPrice  ");
            }
            var result = this.ExecuteQueryDetailSql();
            result.SetFullName(s => s.Pid, s => s.PFullName, BasType.Items);
            return result;
        }
        /// <summary>
        /// 调价单单据明细列表
        /// </summary>
        /// <returns></returns>
        public List<BusinessBillVoucherImportDetailsDto> QueryBillDetailsAdPriceBill()
        {
            // ChangeTotal, the adjustment amount per line, is returned as NTotal so that it shares
            // the DTO total property.
            sqlQueryFields.Append("  BillNumberID, PID,Qty,ChangeTotal AS NTotal   ");
            var result = this.ExecuteQueryDetailSql();
            result.SetFullName(s => s.Pid, s => s.PFullName, BasType.Items);
            return result;
        }
        /// <summary>
        /// 传票单单据明细列表
        /// </summary>
        /// <returns></returns>
        public List<BusinessBillVoucherImportDetailsDto> QueryBillDetailsCredence()
        {
            // aid and bid become ItemId and HsId and are resolved as Atype and Btype names. The
            // debit and credit totals come back as Jtotal and Dtotal.
            sqlQueryFields.Append("  BillNumberID,aid AS ItemId,bid as HsId,J_Total AS Jtotal, D_Total AS Dtotal   ");
            var result = this.ExecuteQueryDetailSql();
            result.SetFullName(s => s.ItemId, s => s.ItemName, BasType.Atype);
            result.SetFullName(s => s.HsId, s => s.HsName, BasType.Btype);
            return result;
        }
        /// <summary>
        /// 转库费用分摊列表
        /// </summary>
        /// <returns></returns>
        public List<BusinessBillVoucherImportDetailsDto> QueryBillInStockFt()
        {
            // Unlike the other detail methods, the three cost-sharing methods put a whole SELECT
            // statement into sqlQueryFields and run it directly, bypassing ExecuteQueryDetailSql
            // and tableDetailDic. Date and code come from Bill_FeeIndex when the source bill type
            // is 158, and from Bill_FundIndex otherwise.
            sqlQueryFields.Append(
@"  SELECT a.BillNumberId ,a.Total AS FtTotal,
CASE WHEN a.FromBillType = 158 THEN b.BillDate ELSE  c.BillDate END BillDate ,
CASE WHEN a.FromBillType = 158 THEN b.BillCode ELSE  c.BillCode END BillCode  
FROM Bill_SharedFeeBill a 
LEFT JOIN Bill_FeeIndex b ON a.FromBillNumberID = b.BillNumberId AND a.FromBillType = b.BillType
LEFT JOIN Bill_FundIndex c ON a.FromBillNumberID = c.BillNumberId AND a.FromBillType = c.BillType   ");
            // The ids are joined into an IN list. For example, ids {5, 9} with type 205 give
            // "WHERE a.BillNumberId IN (5,9) AND a.BillType = 205". An empty array never reaches
            // this point, because GetBillDetailList returns early.
            sqlQueryFields.Append(
$@" WHERE a.BillNumberId IN ({string.Join(",",(this.billNumberIds))}) "+ $@" AND a.BillType =  {this.billType}  ");
            return DbManger.Ado.SqlQuery<BusinessBillVoucherImportDetailsDto>(this.sqlQueryFields.ToString());
        }
        /// <summary>
        /// 转账费用分摊列表
        /// </summary>
        /// <returns></returns>
        public List<BusinessBillVoucherImportDetailsDto> QueryBillCreateFt()
        {
            // Item and expense-type names come from left joins, so lines whose AID or FeeType has
            // no match still appear, with null names.
            sqlQueryFields.Append(
@"  SELECT a.BillNumberId ,a.NTotal ,b.FullName AS ItemName ,c.FullName AS FyTypeName
FROM Bill_SelfMadeFeeBill a 
LEFT JOIN Ac_Items b ON a.AID = b.AId
LEFT JOIN Sys_ExpensesType c ON a.FeeType = c.ID  ");
            sqlQueryFields.Append(
$@" WHERE a.BillNumberId IN ({string.Join(",", (this.billNumberIds))}) " + $@" AND a.BillType =  {this.billType}  ");
            return DbManger.Ado.SqlQuery<BusinessBillVoucherImportDetailsDto>(this.sqlQueryFields.ToString());
        }
        /// <summary>
        /// 委外费用分摊列表
        /// </summary>
        /// <returns></returns>
        public List<BusinessBillVoucherImportDetailsDto> QueryBillOutsourcingFt()
        {
            // The source bill code and the processor id JgId are taken from the share-fee index
            // through a left join on the source bill number and type.
            sqlQueryFields.Append(
@"  
SELECT a.BillNumberId ,a.Total AS FpTotal,b.DealBID AS JgId  ,b.BillCode,c.FullName AS ItemName ,d.FullName AS FyTypeName
FROM Bill_SubcontractFeeBill a 
LEFT JOIN Bill_SubcontractShareFeeIndex b ON a.FromBillNumberID = b.BillNumberId AND a.FromBillType = b.BillType
LEFT JOIN Ac_Items c ON a.AID = c.AId
LEFT JOIN Sys_ExpensesType d ON a.FeeType = d.Type");
            sqlQueryFields.Append(
$@" WHERE a.BillNumberId IN ({string.Join(",", (this.billNumberIds))}) " + $@" AND a.BillType =  {this.billType}  ");
            var result = DbManger.Ado.SqlQuery<BusinessBillVoucherImportDetailsDto>(this.sqlQueryFields.ToString());
            // JgId is resolved to JgFullName as a Btype name after the query.
            result.SetFullName(s => s.JgId, s => s.JgFullName, BasType.Btype);
            return result;
        }
        /// <summary>
        /// 车间领用单据明细列表
        /// </summary>
        /// <returns></returns>
        public List<BusinessBillVoucherImportDetailsDto> QueryBillDetailsWorkshopBy()
        {
            // Workshop lines return the unit price as CostPrice and the line total as NTotal, and
            // product names are filled by PID.
            sqlQueryFields.Append("  BillNumberID, PID, Qty, Price AS CostPrice,Total AS NTotal  ");
            var result = this.ExecuteQueryDetailSql();
            result.SetFullName(s => s.Pid, s => s.PFullName, BasType.Items);
            return result;
        }
        /// <summary>
        /// 委外出库单据明细列表
        /// </summary>
        /// <returns></returns>
        public List<BusinessBillVoucherImportDetailsDto> QueryBillDetailsWwBy()
        {
            // Outsourcing lines use the same columns and aliases as workshop lines, read from
            // their own table.
            sqlQueryFields.Append("  BillNumberID, PID, Qty, Price AS CostPrice,Total AS Ntotal ");
            var result = this.ExecuteQueryDetailSql();
            result.SetFullName(s => s.Pid, s => s.PFullName, BasType.Items);
            return result;
        }
        #endregion 单据明细

        #region 封装方法
        /// <summary>
        /// 执行表头sql查询
        /// </summary>
        /// <returns></returns>
        private PageInfoDto<BusinessBillVoucherImportHeadDto> ExecuteQueryHeadSql()
        {
            // All parameters are added for every bill type, even when that type's SQL uses only
            // some of them. Null string filters become empty strings, so each named parameter
            // always has a value. sqlParameters was recreated in GetBillHeadList, so the names are
            // not duplicated.
            var emptyString = string.Empty;
            //拼接参数
            this.sqlParameters.Add(new SugarParameter("@dtypeid", this.queryParams.Dids ?? emptyString));
            this.sqlParameters.Add(new SugarParameter("@etypeid", this.queryParams.Eids ?? emptyString));
            this.sqlParameters.Add(new SugarParameter("@dealbid", this.queryParams.Bids ?? emptyString));
            this.sqlParameters.Add(new SugarParameter("@btypeid", this.queryParams.BsettlementIds ?? emptyString));
            this.sqlParameters.Add(new SugarParameter("@outbids", queryParams.OutBids ?? emptyString));
            this.sqlParameters.Add(new SugarParameter("@inbids", queryParams.InBids ?? emptyString));
            this.sqlParameters.Add(new SugarParameter("@ktypeidIn", this.queryParams.KinIds ?? emptyString));
            this.sqlParameters.Add(new SugarParameter("@ktypeidOut", this.queryParams.KoutIds ?? emptyString));
            this.sqlParameters.Add(new SugarParameter("@KtypeidPrice", this.queryParams.KpriceIds ?? emptyString));
            // The bill type, dates and Cid are passed as they are. @Cid appears in the SQL only
            // when Cid is positive.
            this.sqlParameters.Add(new SugarParameter("@pBillType", this.queryParams.BillType));
            // The current user id goes in as a string and is passed to every permission function
            // join.
            this.sqlParameters.Add(new SugarParameter("@userId", LoginUserInfo.UserID.ToString()));
            this.sqlParameters.Add(new SugarParameter("@BillDateStart", this.queryParams.BillDateStart));
            this.sqlParameters.Add(new SugarParameter("@BillDateEnd", this.queryParams.BillDateEnd));
            this.sqlParameters.Add(new SugarParameter("@Cid", this.queryParams.Cid));
            this.sqlParameters.Add(new SugarParameter("@strComment", this.queryParams.Comment ?? emptyString));
            this.sqlParameters.Add(new SugarParameter("@strExplain", this.queryParams.Explain ?? emptyString));
            //处理返回值
            var queryResult = new PageInfoDto<BusinessBillVoucherImportHeadDto>();
            // Receives the total row count from ToPageList through its ref argument.
            int totalNumber = 0;
            {
                //通用查询条件
                this.SqlGeneralProcessing();
                // The custom condition goes after the general conditions. The two types that set
                // it both begin it with AND.
                if (this.sqlWhereCustom != null)
                {
                    sqlWhere.Append(sqlWhereCustom);
                }
                //权限
                this.PermissionProcessing(this._IndexPermissionType);
                //是否已有单据夹带信息
                if (queryParams.IsImportVoucher == 1
                    && new int[] { 305, 215, 11, 45, 160, 34, 6, 161 }.Contains(queryParams.BillType))
                {
                    // When only bills without vouchers are wanted, retail, sale and buy bills
                    // whose NTotalMoney, NPreferenceMoney and NTotalInMoney are all 0 are also
                    // excluded. A sale bill with all three at 0 is left out; one with only
                    // NPreferenceMoney = 10 is listed.
                    sqlWhere.Append(" AND (a.NTotalMoney<>0 OR a.NPreferenceMoney<>0 OR a.NTotalInMoney<>0)");
                }
            }
            // The table is chosen from tableIndexDic and aliased a, which every column, join and
            // condition fragment refers to. The joins sit between the table and WHERE.
            var sql =
                $@"SELECT {this.sqlQueryFields} FROM  dbo.{tableIndexDic[queryParams.BillType]} a {sqlJoin} WHERE {sqlWhere} ";
            //执行sql
            queryResult.Data = DbManger.SqlQueryable<BusinessBillVoucherImportHeadDto>(sql)
                .AddParameters(this.sqlParameters)
                .OrderBy("BillDate DESC, BillNumberId DESC")
                .ToPageList(queryParams.PageIndex, queryParams.PageSize, ref totalNumber);
            // RowCount is the total before paging, and the page index and size are returned
            // exactly as requested.
            queryResult.RowCount = totalNumber;
            queryResult.PageIndex = queryParams.PageIndex;
            queryResult.PageSize = queryParams.PageSize;
            return queryResult;
        }
        /// <summary>
        /// 执行明细sql查询
        /// </summary>
        /// <returns></returns>
        private List<BusinessBillVoucherImportDetailsDto> ExecuteQueryDetailSql()
        {
            // tableDetailDic supplies the line table, and a type with no entry throws
            // KeyNotFoundException. sqlWhere was reset in GetBillDetailList and no detail method
            // writes to it, so it adds nothing. sqlJoin is not used.
            var sql =
                $@"SELECT {this.sqlQueryFields} FROM  dbo.{tableDetailDic[billType]} WHERE BillNumberId IN ({string.Join(",", (this.billNumberIds))}) "
                + $@" AND BillType =  {this.billType} " + " " + this.sqlWhere;
            return DbManger.Ado.SqlQuery<BusinessBillVoucherImportDetailsDto>(sql);
        }

        /// <summary>
        /// sql通用条件处理
        /// </summary>
        public void SqlGeneralProcessing()
        {
            // Base conditions: the bill date lies inclusively between the two dates, the bill type
            // matches exactly, and both Draft and RedWord are 0.
            sqlWhere.Append(" a.BillDate >= @BillDateStart AND a.BillDate <= @BillDateEnd AND a.BillType = @pBillType " +
                            " AND a.Draft = 0 AND a.RedWord = 0 ");

            // Cid filters only when it is positive; zero or a negative value means no dealer
            // filter.
            if (queryParams.Cid > 0)  //按往来对象条件
            {
                sqlWhere.Append("  AND a.CID = @Cid ");
            }
            if (!string.IsNullOrEmpty(queryParams.Explain))  //摘要条件条件
            {
                // The LIKE pattern is assembled in SQL around the parameter, so the text is
                // matched as a substring anywhere in Explain.
                sqlWhere.Append(" AND a.Explain LIKE  '%'+@strExplain+'%' ");
            }
            if (!string.IsNullOrEmpty(queryParams.Comment))  //备注摘要条件条件
            {
                sqlWhere.Append(" AND a.Comment LIKE '%'+@strComment+'%' ");
            }
            // IsImportVoucher 1 keeps only bills with no relation row, using NOT EXISTS. With 0,
            // LEFT JOINs list every bill, with IsImportVoucher computed as 1 or 0. Any other value
            // uses inner joins and lists only bills that already have a voucher. Relation and
            // voucher rows count only with SourceType = 1.
            if (queryParams.IsImportVoucher != 1)  //是否已有单据夹带信息
            {
                var input = queryParams.IsImportVoucher == 0 ? "LEFT " : string.Empty;  //等于 1、0 已有 1 INNER JOIN 0 LEFT JOIN
                // Starts with a comma because it follows the type's column list. The c columns
                // rely on the joins to b and c added next.
                sqlQueryFields.Append(
                @" ,
            c.id AS VoucherId , c.VoucherNo, c.Type AS VoucherType,CASE WHEN ISNULL(c.id,0) = 0 THEN 0 ELSE 1 END AS IsImportVoucher ");
                // The string is already interpolated and contains no format items, so AppendFormat
                // simply appends it. With input empty, the JOINs are inner joins.
                this.sqlJoin.AppendFormat(
                    $@"
            {input}"+"JOIN dbo.Ac_Bill_Voucher_Relation b ON  b.BillType = @pBillType AND  b.BillNumberId = a.BillNumberId AND b.SourceType = 1"+$@"
            {input}"+"JOIN dbo.Ac_Bill_Voucher_Index c ON c.Id = b.VoucherId AND c.SourceType = 1");
            }
            else   //关联查询查询不存在的
            {
                sqlWhere.Append(
                @"
            AND NOT EXISTS(SELECT TOP 1 1 FROM dbo.Ac_Bill_Voucher_Relation ar WHERE ar.BillType = @pBillType AND ar.BillNumberId = a.BillNumberId AND ar.SourceType = 1)");
            }
        }
        /// <summary>
        /// 表头基础资料名称处理
        /// </summary>
        /// <param name="result"></param>
        /// <param name="basType"></param>
        public void HandleBaseInfoFullName(PageInfoDto<BusinessBillVoucherImportHeadDto> result, BillBaseInfoType basType)
        {
            // Each case copies names for one id column into its matching name column through
            // SetFullName. A BillBaseInfoType value with no case here leaves the result unchanged.
            switch (basType)
            {
                case BillBaseInfoType.Dealer:
                    //往来对象 
                    result.Data.SetFullName(s => s.DealBID, s => s.DealFullName, BasType.Btype);
                    break;
                case BillBaseInfoType.Btype:
                    result.Data.SetFullName(s => s.BID, s => s.BFullName, BasType.Btype);
                    break;
                case BillBaseInfoType.Emp:
                    result.Data.SetFullName(s => s.EID, s => s.EFullName, BasType.Etype);
                    break;
                case BillBaseInfoType.Wh:
                    result.Data.SetFullName(s => s.KOutID, s => s.KOutFullName, BasType.Ktype);
                    break;
                case BillBaseInfoType.InWh:
                    result.Data.SetFullName(s => s.KInID, s => s.KInFullName, BasType.Ktype);
                    break;
                case BillBaseInfoType.Kid:
                    result.Data.SetFullName(s => s.Kid, s => s.KFullName, BasType.Ktype);
                    break;
                case BillBaseInfoType.Dep:
                    result.Data.SetFullName(s => s.DID, s => s.DFullName, BasType.Dtype);
                    break;
                case BillBaseInfoType.BusinessType:  //业务类别
                    result.Data.SetFullName(s => s.BusinessId, s => s.BusinessCategory, BasType.BusinessCategory);
                    break;
            }
        }
        private Dictionary<int, string> tableIndexDic = new Dictionary<int, string> {
                { 305, "Bill_RetailIndex" },     //零售出库
                { 215, "Bill_RetailIndex" },     //零售退货
                { 11, "Bill_SaleIndex" },     //销售出库 
                { 160, "Bill_SaleIndex" },     //以货易货
                { 45, "Bill_SaleIndex" },     //销售退货
                { 161, "Bill_BuyIndex" },     //以货易货 
                { 34, "Bill_BuyIndex" },     //采购入库
                { 6, "Bill_BuyIndex" },     //采购退货 
                { 66, "Bill_ARAPIndex" },  //付款 
                { 450, "Bill_ARAPIndex" },  //往来核销
                { 4, "Bill_ARAPIndex" },     //收款 
                { 129, "Bill_ARAPIndex" },     //应付款开发票
                { 128, "Bill_ARAPIndex" },     //应收款开发票
                { 115, "Bill_ARAPIndex" },     //应付款开发票 
                { 116, "Bill_ARAPIndex" },     //应收款开发票
                { 190, "Bill_ARAPIndex" },     //预付款发票 
                { 189, "Bill_ARAPIndex" },     //预收款发票
                { 36, "Bill_FundIndex" },     //其他费用 
                { 93, "Bill_FundIndex" },     //收款
                { 158, "Bill_FeeIndex" },     //费用发生
                { 181, "Bill_VIPChargeIndex" },  //储值卡充值
                { 312, "Bill_VIPChargeIndex" },  //储值卡开卡
                { 806, "Bill_SubcontractShareFeeIndex" },     //委托加工过照费
                { 805, "Bill_SubcontractIndex" },     //委托加工出库
                { 804, "Bill_SubcontractIndex" },    //委托加工入库
                { 802, "Bill_SubcontractIndex" },    //委托加工出库
                { 803, "Bill_SubcontractIndex" },    //委托加工退货
                { 205, "Bill_SharedFeeIndex                     " },   //费用分摊
                { 201, "Bill_StockIndex                         " },   //其他入库
                { 14, "Bill_StockIndex                         " },   //盘点盈余
                { 9, "Bill_StockIndex" },   //盘点亏损
                { 21, "Bill_StockIndex" },   //采购调拨
                { 23, "Bill_StockIndex" },   //销售调拨
                { 202, "Bill_StockIndex" },   //其他出库
                { 17, "Bill_StockIndex" },   //成品组装
                { 16, "Bill_StockIndex" },   //配件组装
                { 57, "Bill_AdjustPriceIndex                   " },   //调价单
                { 159, "Bill_CredenceIndex                      " },   //传票
                { 706, "Bill_SelfMadeShareFeeIndex              " },   //转账单费用分摊
                { 712, "Bill_SelfMadeStockIndex                 " },   //车间领用
                { 807, "Bill_SubcontractShareFeeIndex           " },   //委外费用分摊
                { 810, "Bill_SubcontractStockIndex              " },   //委外领用
                { 77, "Bill_FundIndex              " },    //转账单
            };
        /// <summary>
        /// Maps bill types to the line tables read by ExecuteQueryDetailSql. Types such as 802, 803
        /// and the stock types 9, 16, 17, 21, 23 and 202 have no entry. Tables shared by several
        /// types, such as Bill_AddebtBill, are kept apart by the BillType filter in the detail SQL.
        /// </summary>
        private Dictionary<int, string> tableDetailDic = new Dictionary<int, string> {
                { 305, "Bill_RetailBill" },    //零售出库
                { 215, "Bill_RetailBackBill" },    //零售退货
                { 11, "Bill_SaleBill" },     //销售出库
                { 160, "Bill_SaleGoodsExchangeBill" },    //以货易货
                { 45, "Bill_SaleBackBill" },    //销售退货
                { 161, "Bill_BuyGoodsExchangeBill" },    //以货易货
                { 34, "Bill_BuyBill" },    //采购入库
                { 6, "Bill_BuyBackBill" },    //采购退货
                { 66, "Bill_PayBill" },   //付款
                { 450, "Bill_ChargeOffBill" },   //往来核销
                { 4, "Bill_GatheringBill" },   //收款
                { 129, "Bill_AddebtBill" },    //应付账款开发票
                { 128, "Bill_AddebtBill" },    //应收账款开发票
                { 115, "Bill_AddebtBill" },    //应付账款开发票
                { 116, "Bill_AddebtBill" },    //应收账款开发票
                { 190, "Bill_PreBill" },   //预付款发票
                { 189, "Bill_PreBill" },   //预收款发票
                { 36, "Bill_MoneyBill" },   //其他费用
                { 93, "Bill_MoneyBill" },   //收款
                { 158, "Bill_MoneyBill" },   //费用发生
                { 181, "Bill_VipChargeBill" },   //储值卡开卡
                { 312, "Bill_VipChargeBill" },   //储值卡充值
                { 806, "Bill_Subcontract_ProcessingFeeBill" },     //委托加工过照费
                { 805, "Bill_SubcontractBackBill_Product" },    //委托加工出库
                { 804, "Bill_SubcontractReceiveBill_Product" },    //委托加工入库
                { 205, "Bill_SharedFeeBill                      " },    //费用分摊
                { 201, "Bill_OtherInOutBill                     " },    //其他入库
                { 14, "Bill_OverFlowBill                       " },    //盘点盈余
                { 57, "Bill_AdPriceBill                        " },    //调价单
                { 159, "Bill_AccountCredence                    " },    //传票
                { 706, "Bill_SelfMadeFeeBill                    " },    //转账单费用分摊
                { 712, "Bill_SelfMadeOverFlowBill               " },    //车间领用
                { 807, "Bill_SubcontractFeeBill                 " },    //委外费用分摊
                { 810, "Bill_SubcontractOverFlowBill            " },    //委外领用
                { 77, "Bill_MoveMoneyBill              " },    //转账单
            };
        /// <summary>
        /// 获取单据明细列表
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <param name="billNumberId">单据id</param>
        /// <returns></returns>
        public List<BusinessBillVoucherImportDetailsDto> GetBillDetailList(int billType, long[] billNumberId)
        {
            // Both fields are stored before validation because the detail methods read them rather
            // than take parameters.
            this.billType = billType;
            billNumberIds = billNumberId;
            // A null array throws NullReferenceException here. A zero or negative type, or an
            // empty array, returns an empty list without querying.
            if (billType <= 0 || billNumberId.Length == 0)
            {
                return new List<BusinessBillVoucherImportDetailsDto>();
            }
            // Only these two buffers are reset. sqlJoin and sqlParameters keep whatever the last
            // header query left in them, but no detail path reads them.
            sqlQueryFields = new StringBuilder();
            sqlWhere = new StringBuilder();
            //1.销售单据
            {
                //销售、零售、以货换货、采购、采购退货、退货单据明细列表
                if (new int[] { 305, 215, 11, 45, 160, 161, 34, 6 }.Contains(billType))
                {
                    return this.QueryBillDetails1();
                }
                //费用发生、收款、付款、其他费用单据明细列表
                else if (new int[] { 36, 93, 158, 77 }.Contains(billType))
                {
                    return this.QueryBillDetails2();
                }
                //调价单单据明细列表
                else if (billType == 57)
                {
                    return this.QueryBillDetailsAdPriceBill();
                }
                //储值卡开卡、充值单据明细列表
                else if (new int[] { 181, 312 }.Contains(billType))
                {
                    return this.QueryBillDetailsVip();
                }
                //委托加工出库单据明细列表
                else if (new int[] { 804, 805, 806 }.Contains(billType))
                {
                    return this.QueryBillDetailsSubcontract();
                }
                //应收款开发票、收付款往来顶款结算(付款、收款、预付、预收)单据明细列表
                else if (new int[] { 66, 4, 129, 128, 115, 116, 190, 189 }.Contains(billType))
                {
                    return this.QueryBillDetailsCommunication();
                }
                //其他入库、盘点盈余单据明细列表
                else if (new int[] { 14, 201 }.Contains(billType))
                {
                    return this.QueryBillDetailsStock();
                }
                //传票单单据明细列表
                else if (billType == 159)
                {
                    return this.QueryBillDetailsCredence();
                }
                //转库费用分摊列表
                else if (billType == 205)
                {
                    return this.QueryBillInStockFt();
                }
                //转账费用分摊列表
                else if (billType == 706)
                {
                    return this.QueryBillCreateFt();
                }
                //委外费用分摊列表
                else if (billType == 807)
                {
                    return this.QueryBillOutsourcingFt();
                }
                //车间领用单据明细列表
                else if (billType == 712)
                {
                    return this.QueryBillDetailsWorkshopBy();
                }
                //委外领用单据明细列表
                else if (billType == 810)
                {
                    return this.QueryBillDetailsWwBy();
                }
            }

            // Types that no branch matches, including 450 and the stock types 9, 16, 17, 21, 23
            // and 202, return null rather than an empty list.
            return null;
        }
        #endregion 封装方法

        #region 权限控制通用方法
        /// <summary>
        /// 权限处理
        /// </summary>
        /// <param name="type"></param>
        public void PermissionProcessing(PermissionType type)
        {
            // Each set bit adds an inner join against dbo.F_BaseGetAllManagerBaseTypeId, called
            // with the user's filter parameter, a numeric kind and @userId. A row is kept only
            // when its id column appears in that function's result. Distinct aliases from rb to
            // rk2 let several joins coexist.
            if ((type & PermissionType.PermissionType2) == PermissionType.PermissionType2)  //往来单位
            {
                this.sqlJoin.Append(
                    @"
            JOIN dbo.F_BaseGetAllManagerBaseTypeId(@dealbid,2,@userId) rb ON rb.ID = a.DealBID");
            }
            if ((type & PermissionType.PermissionType4) == PermissionType.PermissionType4)  //结算类型
            {
                this.sqlJoin.Append(
                    @"
            JOIN dbo.F_BaseGetAllManagerBaseTypeId(@btypeid,2,@userId) rb1 ON rb1.ID = a.BID");
            }
            // Bits 8 and 16 add the same dealer and settlement joins as 2 and 4, under the aliases
            // rb3 and rb4. If both pairs were set, both joins would be present.
            if ((type & PermissionType.PermissionType8) == PermissionType.PermissionType8)
            {

                this.sqlJoin.Append(
                    @"
            JOIN dbo.F_BaseGetAllManagerBaseTypeId(@dealbid,2,@userId) rb3 ON rb3.ID = a.DealBID");
            }
            if ((type & PermissionType.PermissionType16) == PermissionType.PermissionType16)  //结算类型
            {

                this.sqlJoin.Append(
                    @"
            JOIN dbo.F_BaseGetAllManagerBaseTypeId(@btypeid,2,@userId) rb4 ON rb4.ID = a.BID");
            }
            // Employee (kind 3) and department (kind 9) joins are added for every call regardless
            // of the flags. Even a zero flag value still limits rows by EID and DID.
            this.sqlJoin.Append(
                //部门
                @"
            JOIN dbo.F_BaseGetAllManagerBaseTypeId(@etypeid,3,@userId) re ON re.ID = a.EID
            JOIN dbo.F_BaseGetAllManagerBaseTypeId(@dtypeid,9,@userId) rd ON rd.ID = a.DID");
            // Both warehouse bits, and the price-warehouse bit 512, call the function with kind 4
            // but filter different columns: KOutID, KInID and KID.
            if ((type & PermissionType.PermissionType128) == PermissionType.PermissionType128)  //调出仓库
            {
                this.sqlJoin.Append(
                    @"
                       JOIN dbo.F_BaseGetAllManagerBaseTypeId(@ktypeidOut,4,@userId) rk ON rk.ID = a.KOutID ");
            }
            if ((type & PermissionType.PermissionType256) == PermissionType.PermissionType256)  //调入仓库
            {
                this.sqlJoin.Append(
                    @"
                       JOIN dbo.F_BaseGetAllManagerBaseTypeId(@ktypeidIn,4,@userId) rk1 ON rk1.ID = a.KInID ");
            }
            if ((type & PermissionType.PermissionType512) == PermissionType.PermissionType512)  //调价仓库
            {
                this.sqlJoin.Append(
                    @"
                       JOIN dbo.F_BaseGetAllManagerBaseTypeId(@KtypeidPrice,4,@userId) rk2 ON rk2.ID = a.KID ");
            }
            // The write-off bits filter the two sides of a write-off separately: 1024 checks
            // a.chargeoffbid against @outbids, and 2048 checks a.BID against @inbids, both with
            // kind 2.
            if ((type & PermissionType.PermissionType1024) == PermissionType.PermissionType1024)  //往来核销调出
            {
                this.sqlJoin.Append(
                    @"
            JOIN dbo.F_BaseGetAllManagerBaseTypeId(@outbids,2,@userId) rb5 ON rb5.ID = a.chargeoffbid");
            }
            if ((type & PermissionType.PermissionType2048) == PermissionType.PermissionType2048)  //往来核销调入
            {
                this.sqlJoin.Append(
                    @"
            JOIN dbo.F_BaseGetAllManagerBaseTypeId(@inbids,2,@userId) rb6 ON rb6.ID = a.BID");
            }
        }
        #endregion 封装方法
    }
}
