/*
 * Lists the business bills linked to one voucher, for the bill type code given in the request.
 * BillQuery stores the request in instance fields, resets the column list and parameter list, and
 * dispatches on the bill type to one Query method. Each Query method sets indexTable and appends
 * its table's columns, aliasing totals to NTotalMoney, then calls ExecuteQueryHeadSql. That method
 * runs the joined query and fills operator and maker names, after which some Query methods fill
 * supplier, department or resource names. The Query methods read fields that BillQuery prepares,
 * so they work only after BillQuery has set up a request.
 */
using System;
using SqlSugar;
using System.Collections.Generic;
using System.Text;
using Ac.Model.Accounting;
using Ac.Business.Core.Extension;
using Ac.Model.Bill;
using Ac.IBusiness.Accounting;
using Ac.Model.S3.Enum;
using System.Linq;

namespace Ac.Business.TypeS.Accounting
{
    /// <summary>
    /// 业务单据列表
    /// </summary>
    public class VoucherBusinessBillListService : IVoucherBusinessBillListService
    {
        /// <summary>
        /// Holds the table name that is spliced into the FROM clause. Each Query method sets it
        /// before ExecuteQueryHeadSql reads it.
        /// </summary>
        public string indexTable = string.Empty;
        /// <summary>
        /// BillQuery starts it with the common head columns, and the Query methods append to it.
        /// For that reason every appended column string begins with a comma.
        /// </summary>
        private StringBuilder sqlQueryFields;
        /// <summary>
        /// Created anew on each BillQuery call, and ExecuteQueryHeadSql adds the bill type and
        /// voucher id to it.
        /// </summary>
        private List<SugarParameter> sqlParameters;
        private VoucherBusinessBillDto queryParams;
        /// <summary>
        /// 单据类型
        /// </summary>
        private int billType;

        /// <summary>
        /// 根据凭证编号查询对应单据
        /// </summary>
        public List<VoucherBusinessBillListDto> BillQuery(VoucherBusinessBillDto par)
        {
            // Each call overwrites all the shared fields, so a previous request's columns and
            // parameters do not carry over.
            queryParams = par;
            billType = queryParams.BillType;
            sqlQueryFields = new StringBuilder(1000);
            sqlQueryFields.Append(" a.BillNumberId , a.BillDate, a.BillType , a.BillCode ,  a.EID ,  a.DID , a.Explain ,  a.Comment ");
            sqlParameters = new List<SugarParameter>();
            billType = par.BillType;
            // Codes are tested in order against fixed sets, and a code in none of them falls
            // through to an empty list without any query.
            if (billType == 57) { return QueryBillAdjustPriceIndex(); }
            else if (new int[] { 4, 66, 189, 190, 450, 115, 116, 129, 128 }.Contains(billType))
            { return QueryBillARAPIndex(); }
            else if (new int[] { 161, 34, 6 }.Contains(billType))
            { return QueryBillBuyIndex(); }
            else if (billType == 159) { return QueryBillCredenceIndex(); }
            else if (billType == 158) { return QueryBillFeeIndex(); }
            else if (new int[] { 36, 93, 77 }.Contains(billType))
            { return QueryBillFundIndex(); }
            else if (new int[] { 305, 215 }.Contains(billType))
            { return QueryBillRetailIndex(); }
            else if (new int[] { 11, 45, 160 }.Contains(billType))
            { return QueryBillSaleIndex(); }
            else if (new int[] { 703, 704, 705 }.Contains(billType))
            { return QueryBillSelfMadeIndex(); }
            else if (billType == 706) { return QueryBillSelfMadeShareFeeIndex(); }
            else if (new int[] { 712, 711 }.Contains(billType))
            { return QueryBillSelfMadeStockIndex(); }
            else if (billType == 205) { return QueryBillSharedFeeIndex(); }
            else if (new int[] { 17, 21, 23, 202, 201, 14, 9, 16 }.Contains(billType))
            {
                return QueryBillStockIndex();
            }
            else if (new int[] { 802, 803, 804, 805 }.Contains(billType))
            { return QueryBillSubcontractIndex(); }
            else if (new int[] { 806, 807 }.Contains(billType))
            { return QueryBillSubcontractShareFeeIndex(); }
            else if (new int[] { 810, 809 }.Contains(billType))
            { return QueryBillSubcontractStockIndex(); }
            else if (new int[] { 181, 312 }.Contains(billType))
            { return QueryBillVIPChargeIndex(); }
            else if (billType == 183) { return QueryBillVipPointExchangeIndex(); }
            return new List<VoucherBusinessBillListDto>();
        }

        /// <summary>
        /// 销售调价单列表
        /// </summary>
        public List<VoucherBusinessBillListDto> QueryBillAdjustPriceIndex()
        {
            indexTable = "Bill_AdjustPriceIndex";
            sqlQueryFields.Append(" ,a.NTotalMoney");
            return ExecuteQueryHeadSql();
        }

        /// <summary>
        /// 应收应付单列表
        /// </summary>
        public List<VoucherBusinessBillListDto> QueryBillARAPIndex()
        {
            indexTable = "Bill_ARAPIndex";
            // BID is selected so that HandleBaseInfoFullName can fill BFullName from the 供应商 base
            // data.
            sqlQueryFields.Append(",  a.NTotalMoney,  a.BID");
            List<VoucherBusinessBillListDto> result = ExecuteQueryHeadSql();
            HandleBaseInfoFullName(result, BillBaseInfoType.供应商);
            return result;
        }

        /// <summary>
        /// 入库单列表
        /// </summary>
        public List<VoucherBusinessBillListDto> QueryBillBuyIndex()
        {
            indexTable = "Bill_BuyIndex";
            sqlQueryFields.Append(", a.TotalQty,  a.NTotalMoney,  a.BID ");
            List<VoucherBusinessBillListDto> result = ExecuteQueryHeadSql();
            HandleBaseInfoFullName(result, BillBaseInfoType.供应商);
            return result;
        }


        /// <summary>
        /// 凭证列表
        /// </summary>
        public List<VoucherBusinessBillListDto> QueryBillCredenceIndex()
        {
            indexTable = "Bill_CredenceIndex";
            sqlQueryFields.Append(" ,a.NTotalMoney");
            return ExecuteQueryHeadSql();
        }

        /// <summary>
        /// 往来记账列表
        /// </summary>
        public List<VoucherBusinessBillListDto> QueryBillFeeIndex()
        {
            indexTable = "Bill_FeeIndex";
            sqlQueryFields.Append(" ,a.NTotalMoney");
            return ExecuteQueryHeadSql();
        }

        /// <summary>
        /// 资金列表
        /// </summary>
        public List<VoucherBusinessBillListDto> QueryBillFundIndex()
        {
            indexTable = "Bill_FundIndex";
            sqlQueryFields.Append(" ,a.NTotalMoney");
            if (billType == 77)
            {
                // For type 77, NTotalMoney is selected a second time as OutTotal, and NTotalInMoney
                // is selected as InTotal.
                sqlQueryFields.Append(" ,a.NTotalInMoney as InTotal, a.NTotalMoney as OutTotal, a.NTotalFee ");
            }
            List<VoucherBusinessBillListDto> result = ExecuteQueryHeadSql();
            HandleBaseInfoFullName(result, BillBaseInfoType.供应商);
            return result;
        }

        /// <summary>
        /// 零售单列表
        /// </summary>
        public List<VoucherBusinessBillListDto> QueryBillRetailIndex()
        {
            indexTable = "Bill_RetailIndex";
            sqlQueryFields.Append(", a.TotalQty,  a.NTotalMoney,  a.BID ");
            List<VoucherBusinessBillListDto> result = ExecuteQueryHeadSql();
            HandleBaseInfoFullName(result, BillBaseInfoType.供应商);
            return result;
        }

        /// <summary>
        /// 销售单列表
        /// </summary>
        public List<VoucherBusinessBillListDto> QueryBillSaleIndex()
        {
            indexTable = "Bill_SaleIndex";
            sqlQueryFields.Append(", a.TotalQty,  a.NTotalMoney,  a.BID ");
            List<VoucherBusinessBillListDto> result = ExecuteQueryHeadSql();
            HandleBaseInfoFullName(result, BillBaseInfoType.供应商);
            return result;
        }

        /// <summary>
        /// 自制出库单列表
        /// </summary>
        public List<VoucherBusinessBillListDto> QueryBillSelfMadeIndex()
        {
            indexTable = "Bill_SelfMadeIndex";
            // TotalMoney, woutid and otherinouttype are aliased to the DTO names NTotalMoney,
            // WorkshopId and BusinessId, so the name lookups below can find them.
            sqlQueryFields.Append(", a.TotalQty,  a.TotalMoney AS NTotalMoney,  a.woutid AS WorkshopId , a.otherinouttype AS BusinessId ");
            List<VoucherBusinessBillListDto> result = ExecuteQueryHeadSql();
            // Workshop names are looked up only for 703 and 704, while BusinessCategory is filled
            // for all three self-made codes.
            if (new int[] { 703, 704 }.Contains(billType))
            {
                HandleBaseInfoFullName(result, BillBaseInfoType.部门);
            }
            HandleBaseInfoFullName(result, BillBaseInfoType.资源);
            return result;
        }

        /// <summary>
        /// 自制费用分摊列表
        /// </summary>
        public List<VoucherBusinessBillListDto> QueryBillSelfMadeShareFeeIndex()
        {
            indexTable = "Bill_SelfMadeShareFeeIndex";       
            sqlQueryFields.Append(", a.TotalMoney AS NTotalMoney");
            return ExecuteQueryHeadSql();
        }

        /// <summary>
        /// 自制入库单列表
        /// </summary>
        public List<VoucherBusinessBillListDto> QueryBillSelfMadeStockIndex()
        {
            indexTable = "Bill_SelfMadeStockIndex";
            sqlQueryFields.Append(", a.TotalQty,  a.TotalMoney AS NTotalMoney, a.woutid AS WorkshopId , a.otherinouttype AS BusinessId");
            List<VoucherBusinessBillListDto> result = ExecuteQueryHeadSql();
            HandleBaseInfoFullName(result, BillBaseInfoType.部门);
            HandleBaseInfoFullName(result, BillBaseInfoType.资源);
            return result;
        }

        /// <summary>
        /// 费用分摊单列表
        /// </summary>
        public List<VoucherBusinessBillListDto> QueryBillSharedFeeIndex()
        {
            indexTable = "Bill_SharedFeeIndex";
            sqlQueryFields.Append(" ,a.TotalMoney AS NTotalMoney");
            return ExecuteQueryHeadSql();
        }

        /// <summary>
        /// 库存单据公用索引表
        /// </summary>
        public List<VoucherBusinessBillListDto> QueryBillStockIndex()
        {
            indexTable = "Bill_StockIndex";
            sqlQueryFields.Append(", a.TotalQty, a.TotalMoney as NTotalMoney");
            // BID and BusinessId are selected only for 202 and 201. The lookups after the query
            // are limited to the same two codes, so they run only when those columns exist.
            if (new int[] { 202, 201 }.Contains(billType))
            {
                sqlQueryFields.Append(",a.BID , a.otherinouttype AS BusinessId");
            }
            List<VoucherBusinessBillListDto> result = ExecuteQueryHeadSql();
            if (new int[] { 202, 201 }.Contains(billType))
            {
                HandleBaseInfoFullName(result, BillBaseInfoType.供应商);
                HandleBaseInfoFullName(result, BillBaseInfoType.资源);
            }
            return result;
        }

        /// <summary>
        /// 委外领料单列表
        /// </summary>
        public List<VoucherBusinessBillListDto> QueryBillSubcontractIndex()
        {
            indexTable = "Bill_SubcontractIndex";
            sqlQueryFields.Append(", a.TotalQty,  a.NTotalMoney, a.otherinouttype AS BusinessId");
            // For 802 and 803 the dealbid column fills BID, while 804 and 805 use the table's own
            // BID.
            if (new int[] { 802, 803 }.Contains(billType))
            {
                sqlQueryFields.Append(" ,a.dealbid as BID ");
            }
            else
            {
                sqlQueryFields.Append(" ,a.BID ");
            }
            List<VoucherBusinessBillListDto> result = ExecuteQueryHeadSql();
            HandleBaseInfoFullName(result, BillBaseInfoType.供应商);
            HandleBaseInfoFullName(result, BillBaseInfoType.资源);
            return result;
        }

        /// <summary>
        /// 委外费用分摊列表
        /// </summary>
        public List<VoucherBusinessBillListDto> QueryBillSubcontractShareFeeIndex()
        {
            indexTable = "Bill_SubcontractShareFeeIndex";
            sqlQueryFields.Append(",  a.NTotalMoney, a.BID");
            List<VoucherBusinessBillListDto> result = ExecuteQueryHeadSql();
            // BID is selected for both codes, but supplier names are looked up only for 806.
            if (billType == 806)
            {
                HandleBaseInfoFullName(result, BillBaseInfoType.供应商);
            }
            return result;
        }

        /// <summary>
        /// 委外入库单列表
        /// </summary>
        public List<VoucherBusinessBillListDto> QueryBillSubcontractStockIndex()
        {
            indexTable = "Bill_SubcontractStockIndex";
            // dealbid is the BID source for both 809 and 810.
            sqlQueryFields.Append(",  a.TotalMoney as NTotalMoney, a.dealbid as BID , a.otherinouttype AS BusinessId");
            List<VoucherBusinessBillListDto> result = ExecuteQueryHeadSql();
            HandleBaseInfoFullName(result, BillBaseInfoType.供应商);
            HandleBaseInfoFullName(result, BillBaseInfoType.资源);
            return result;
        }

        /// <summary>
        /// 会员储值/会员调整列表
        /// </summary>
        public List<VoucherBusinessBillListDto> QueryBillVIPChargeIndex()
        {
            indexTable = "Bill_VIPChargeIndex";
            sqlQueryFields.Append(",  a.TotalMoney AS NTotalMoney, a.BID");
            List<VoucherBusinessBillListDto> result = ExecuteQueryHeadSql();
            HandleBaseInfoFullName(result, BillBaseInfoType.供应商);
            return result;
        }

        /// <summary>
        /// 会员积分兑换列表
        /// </summary>
        public List<VoucherBusinessBillListDto> QueryBillVipPointExchangeIndex()
        {
            indexTable = "Bill_VipPointExchangeIndex";
            // This table's Total column is aliased to NTotalMoney so the DTO field is filled in
            // the same way as for the other tables.
            sqlQueryFields.Append(", a.TotalQty,  a.Total AS NTotalMoney, a.BID");
            List<VoucherBusinessBillListDto> result = ExecuteQueryHeadSql();
            HandleBaseInfoFullName(result, BillBaseInfoType.供应商);
            return result;
        }

        /// <summary>
        /// 执行查询SQL综合方法
        /// </summary>
        private List<VoucherBusinessBillListDto> ExecuteQueryHeadSql()
        {
            // Bill type and voucher id are bound as parameters. Only indexTable and the column
            // list are interpolated into the SQL text.
            sqlParameters.Add(new SugarParameter("@pBillType", queryParams.BillType));
            sqlParameters.Add(new SugarParameter("@pVoucherId", queryParams.VoucherId));
            // The inner join keeps only bills whose number matches a relation row for this
            // voucher, with the bill type tested on both tables. Rows map to
            // VoucherBusinessBillListDto by column name, ordered newest BillDate first, with
            // BillNumberId breaking ties.
            List<VoucherBusinessBillListDto> list = DbManger.SqlQueryable<VoucherBusinessBillListDto>($"SELECT {sqlQueryFields} FROM  dbo.{indexTable} a JOIN dbo.Ac_Bill_Voucher_Relation b ON " +
                $" a.BillType = @pBillType AND  b.BillType = @pBillType AND  b.BillNumberId = a.BillNumberId  AND b.VoucherId = @pVoucherId ").
              AddParameters(sqlParameters).
              OrderBy("BillDate DESC, BillNumberId DESC").
              ToList();
            // Operator and maker names are filled for every bill type here, before the calling
            // Query method adds its own lookups.
            HandleBaseInfoFullName(list, BillBaseInfoType.操作人);
            HandleBaseInfoFullName(list, BillBaseInfoType.制单人);
            return list;
        }

        /// <summary>
        /// 处理基础资料表的全名
        /// </summary>
        public void HandleBaseInfoFullName(List<VoucherBusinessBillListDto> list, BillBaseInfoType basType)
        {
            // Each case pairs an id property with the name property it fills and the base data
            // type used for the lookup. Any other value leaves the list unchanged.
            switch (basType)
            {
                case BillBaseInfoType.供应商:
                    BaseInfoDisplayService.SetFullName<VoucherBusinessBillListDto, int, string>(list, s => s.BID, s => s.BFullName, BasType.供应商);
                    break;
                case BillBaseInfoType.操作人:
                    BaseInfoDisplayService.SetFullName<VoucherBusinessBillListDto, int, string>(list, s => s.EID, s => s.EFullName, BasType.Etype);
                    break;
                case BillBaseInfoType.制单人:
                    BaseInfoDisplayService.SetFullName<VoucherBusinessBillListDto, int, string>(list, s => s.DID, s => s.DFullName, BasType.单据用户);
                    break;
                case BillBaseInfoType.部门:
                    // 部门 reads WorkshopId as a string key and looks it up in 仓管员 data.
                    BaseInfoDisplayService.SetFullName<VoucherBusinessBillListDto, string, string>(list, s => s.WorkshopId, s => s.WorkshopFullName, BasType.仓管员);
                    break;
                case BillBaseInfoType.资源:
                    // 资源 fills BusinessCategory from BusinessId using 分店 data.
                    BaseInfoDisplayService.SetFullName<VoucherBusinessBillListDto, int, string>(list, s => s.BusinessId, s => s.BusinessCategory, BasType.分店);
                    break;
                default:
                    break;
            }
        }
    }
}
