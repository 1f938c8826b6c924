/*
 * Feeds a paged day report of bill detail rows from the stored procedure Gp_QueryBillIndexDay,
 * then rewrites the rows in memory before display. Query sends the filters with a page number and
 * size. GetResultDataTable formats or masks money columns, zeroes repeated preference amounts and,
 * when ShowSerial is 1, blanks repeated detail rows; it also records the total row count in
 * intBillCount. DoSum calls the same procedure with Flag 3 for one totals row and reports the
 * count left by the last Query, so Query must run first. AddSummaryItems maps that totals row into
 * summary cells.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Versions;
using System.Web;
using System.IO;
using JalviTec.ORM;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.BillCenter.BillIndexDayReport
{
    [Serializable]
    public class BillIndexDayReportDataProvider : SpDataProviderBase<BillIndexDayReportPageParam>
    {
        /// <summary>
        /// Total row count taken from the rowscount column of the last page that Query processed.
        /// DoSum hands it back as the item count, so it is 0 until Query has run on this instance.
        /// </summary>
        private int intBillCount;
        public BillIndexDayReportDataProvider(BillIndexDayReportPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false) { }

        protected override DataTable Query(int first, int count)
        {
            // Flag is written into the shared queryParams before each call: 2 when IsReporting is
            // set, otherwise 1. DoSum overwrites it with 3, so any Flag copied in by
            // SetQueryParams is replaced before it reaches the procedure.
            base.queryParams.Flag = IsReporting ? 2 : 1;
            var sqlDbParameters = new SqlDbParameters();
            sqlDbParameters.Add("@chvStartDate", queryParams.StartDate.AsEmptyIfNull());
            sqlDbParameters.Add("@chvEndDate", queryParams.EndDate.AsEmptyIfNull());
            sqlDbParameters.Add("@chvPTypeID", queryParams.PIDs.AsEmptyIfNull());
            sqlDbParameters.Add("@chvDealBTypeID", queryParams.BIDs.AsEmptyIfNull());
            sqlDbParameters.Add("@chvETypeID", queryParams.EIDs.AsEmptyIfNull());
            sqlDbParameters.Add("@chvKTypeID", queryParams.KIDs.AsEmptyIfNull());
            sqlDbParameters.Add("@chvSTypeId", queryParams.SIDs.AsEmptyIfNull());
            sqlDbParameters.Add("@chvOrderBy", queryParams.OrderBy.AsEmptyIfNull());
            sqlDbParameters.Add("@chvCheckeCode", queryParams.MakerCode.AsEmptyIfNull());
            sqlDbParameters.Add("@chvCheckeName", queryParams.MakerName.AsEmptyIfNull());
            sqlDbParameters.Add("@intOperatorID", queryParams.OperatorID);
            sqlDbParameters.Add("@chvDX", queryParams.Dx);
            sqlDbParameters.Add("@chrFlag", queryParams.Flag);
            sqlDbParameters.Add("@billtypes", queryParams.BillTypes.AsEmptyIfNull());
            sqlDbParameters.Add("@chvPtypecategoryid", queryParams.PCIDs.AsEmptyIfNull());
            sqlDbParameters.Add("@flag", queryParams.ShowSerial);
            // Turns the zero-based first row index into a one-based page number: first 0 and count
            // 20 gives ceiling(1/20) = 1, and first 20 gives ceiling(21/20) = 2. count must be
            // non-zero, since decimal division by zero throws.
            sqlDbParameters.Add("@intPageNo", Math.Ceiling((decimal)(first + 1) / count));
            sqlDbParameters.Add("@intPageSize", count);

            DataTable data;
            // The context is disposed as soon as the table is loaded; all later work runs on the
            // in-memory DataTable.
            using (var context = DbContextFactory.Create())
            {
                data = context.QueryDataTable("Gp_QueryBillIndexDay"
                    , sqlDbParameters
                    );
            }

            // The raw rows are post-processed in place, and the total row count is stored in the
            // field for DoSum.
            return GetResultDataTable(data, queryParams.ShowSerial, out intBillCount);
        }

        /// <summary>
        /// 得到结果DataTable
        /// </summary>
        /// <param name="dt">查询出来的结果集</param>
        /// <returns></returns>
        private DataTable GetResultDataTable(DataTable dt, int flag, out int intBillCount)
        {
            // Reset to 0 so an empty result gives a count of 0. Each row overwrites it with its
            // rowscount, so the last row's value wins.
            intBillCount = 0;
            // The cost-price permission is read once and governs both the price masking and the
            // cost masking below.
            bool isHasCostPriceLimit = LimitSetting.LIMIT_CHECKCOSTPRICE;
            string strBillType = "";
            int i = 0;
            int intFilter = -1;
            string strBillCode = "";
            string strBillCodeNew = "";
            string strbillnumberid1 = "0";
            string CustomdetailID1 = string.Empty;
            string qty11 = string.Empty;
            string CostPrice1 = string.Empty;
            // Unit-price columns are rounded to the Price digits and amount columns to the Total
            // digits.
            var digit = DigitConfigSetting.GetRountDigit(DigitType.Price);
            var digit1 = DigitConfigSetting.GetRountDigit(DigitType.Total);
            foreach (DataRow r in dt.Rows)
            {
                intBillCount = Convert.ToInt32(r["rowscount"]);
                // A DBNull or non-string billcode gives null here. Such rows count as having no
                // bill code and are only marked for removal.
                if (!string.IsNullOrEmpty(r["billcode"] as string))
                {
                    strBillType = r["billtype"].ToString();
                    // Without cost-price permission, the price, total, discount and tax columns
                    // become **** for the bill types matched by ListContains, for types 155 and
                    // 174 with positive qty, and for type 173 with negative qty. Every other bill
                    // type gets formatted numbers.
                    if (!isHasCostPriceLimit)
                    {
                        //没有报价权限时，由于报价是成本价转换的，所以需金额需要隐藏
                        if ("34,21,16,57,6,17,144,145,146,147,161,188,201,202,400,401".ListContains(strBillType)
                            || (strBillType == "155" && Convert.ToDecimal(r["qty"]) > 0)
                             || (strBillType == "173" && Convert.ToDecimal(r["qty"]) < 0)
                             || (strBillType == "174" && Convert.ToDecimal(r["qty"]) > 0)
                            )
                        {
                            r["price"] = "****";
                            r["total"] = "****";
                            r["discountprice"] = "****";
                            r["discounttotal"] = "****";
                            r["taxprice"] = "****";
                            r["taxtotal"] = "****";
                        }
                        else
                        {
                            r["price"] = r["price"].FormatNumberZeroNew(digit);
                            r["total"] = r["total"].FormatNumberZeroNew(digit1);
                            r["discountprice"] = r["discountprice"].FormatNumberZeroNew(digit);
                            r["discounttotal"] = r["discounttotal"].FormatNumberZeroNew(digit1);
                            r["taxprice"] = r["taxprice"].FormatNumberZeroNew(digit);
                            r["taxtotal"] = r["taxtotal"].FormatNumberZeroNew(digit1);
                        }
                    }
                    else
                    {
                        // With the permission, every bill type shows formatted amounts.
                        r["price"] = r["price"].FormatNumberZeroNew(digit);
                        r["total"] = r["total"].FormatNumberZeroNew(digit1);
                        r["discountprice"] = r["discountprice"].FormatNumberZeroNew(digit);
                        r["discounttotal"] = r["discounttotal"].FormatNumberZeroNew(digit1);
                        r["taxprice"] = r["taxprice"].FormatNumberZeroNew(digit);
                        r["taxtotal"] = r["taxtotal"].FormatNumberZeroNew(digit1);
                    }

                    // Cost columns are masked for every bill type whenever the permission is
                    // missing, unlike the type-dependent masking above.
                    if (!isHasCostPriceLimit)
                    {
                        //没有报价权限时
                        r["costprice"] = "****";
                        r["costtotal"] = "****";
                    }
                    else
                    {
                        r["costprice"] = r["costprice"].FormatNumberZeroNew(digit);
                        r["costtotal"] = r["costtotal"].FormatNumberZeroNew(digit1);
                    }

                    strBillCodeNew = r["billcode"].ToString();
                    // Only consecutive rows are compared. When a row has the same billcode as the
                    // previous row that had one, its preferencemoney becomes 0, so a run of rows
                    // from one bill shows the amount once.
                    if (strBillCode == strBillCodeNew)
                    {
                        r["preferencemoney"] = 0;
                    }
                    else if ("45,215,34,161,46".ListContains(strBillType) && Convert.ToDecimal(r["preferencemoney"]) != 0)
                    {
                        // For bill types 45, 215, 34, 161 and 46, a non-zero amount is shown
                        // negated before formatting, e.g. 12.5 becomes -12.5. A zero amount falls
                        // to the plain formatting branch.
                        r["preferencemoney"] = (-1 * Convert.ToDecimal(r["preferencemoney"])).FormatNumberZeroNew(digit1);
                    }
                    else
                    {
                        r["preferencemoney"] = Convert.ToDecimal(r["preferencemoney"]).FormatNumberZeroNew(digit1);
                    }

                    // strBillCode changes only in this branch, so rows without a bill code do not
                    // break a run of equal codes.
                    strBillCode = strBillCodeNew;
                    r["maoli"] = r["maoli"].FormatNumberZeroNew(digit1);
                }
                else
                {
                    // Only the index of the last row without a bill code is kept, and that one row
                    // is removed after the loop.
                    intFilter = i;
                }
                // When ShowSerial is 1, a row that repeats the previous row's billnumberid,
                // CustomdetailID and qty1 is treated as a continuation, and its bill and amount
                // columns are blanked. strBillType here is the last one seen in a row with a bill
                // code.
                if (flag == 1)
                {
                    if (strBillType == "57")
                    {
                        // For type 57 the costprice text must match as well, so rows that differ
                        // only in cost are not blanked.
                        if (strbillnumberid1.Equals(r["billnumberid"].ToString())
                             && CustomdetailID1.Equals(r["CustomdetailID"].ToString())
                             && qty11.Equals(r["qty1"].ToString())
                             && CostPrice1.Equals(r["costprice"].ToString()))
                        {
                            // After blanking, only the columns not listed here stay filled for the
                            // repeated row.
                            r["billdate"] = DBNull.Value;
                            r["billcode"] = string.Empty;
                            r["sname"] = string.Empty;
                            r["billtypes"] = DBNull.Value;
                            r["bname"] = string.Empty;
                            r["ename"] = string.Empty;
                            r["pname"] = string.Empty;
                            r["kname"] = string.Empty;
                            r["goodsnumber"] = DBNull.Value;
                            r["qty"] = DBNull.Value;
                            r["discountprice"] = DBNull.Value;
                            r["discounttotal"] = DBNull.Value;
                            r["discount"] = DBNull.Value;
                            r["price"] = DBNull.Value;
                            r["total"] = DBNull.Value;
                            r["tax"] = DBNull.Value;
                            r["taxprice"] = DBNull.Value;
                            r["taxtotal"] = DBNull.Value;
                            r["costprice"] = DBNull.Value;
                            r["costtotal"] = DBNull.Value;
                            r["preferencemoney"] = DBNull.Value;
                            r["maoli"] = DBNull.Value;
                            r["checke"] = string.Empty;
                            r["comment"] = string.Empty;
                            r["explain"] = string.Empty;
                        }
                    }
                    else
                    {
                        if (strbillnumberid1.Equals(r["billnumberid"].ToString())
                             && CustomdetailID1.Equals(r["CustomdetailID"].ToString())
                             && qty11.Equals(r["qty1"].ToString()))
                        {
                            r["billdate"] = DBNull.Value;
                            r["billcode"] = string.Empty;
                            r["sname"] = string.Empty;
                            r["billtypes"] = DBNull.Value;
                            r["bname"] = string.Empty;
                            r["ename"] = string.Empty;
                            r["pname"] = string.Empty;
                            r["kname"] = string.Empty;
                            r["goodsnumber"] = DBNull.Value;
                            r["qty"] = DBNull.Value;
                            r["discountprice"] = DBNull.Value;
                            r["discounttotal"] = DBNull.Value;
                            r["discount"] = DBNull.Value;
                            r["price"] = DBNull.Value;
                            r["total"] = DBNull.Value;
                            r["tax"] = DBNull.Value;
                            r["taxprice"] = DBNull.Value;
                            r["taxtotal"] = DBNull.Value;
                            r["costprice"] = DBNull.Value;
                            r["costtotal"] = DBNull.Value;
                            r["preferencemoney"] = DBNull.Value;
                            r["maoli"] = DBNull.Value;
                            r["checke"] = string.Empty;
                            r["comment"] = string.Empty;
                            r["explain"] = string.Empty;
                        }
                    }

                    // The comparison values are taken after this row's edits, so costprice is the
                    // formatted, masked or blanked text, and a blanked row leaves CostPrice1 as an
                    // empty string. The first row is compared against billnumberid "0" and empty
                    // strings.
                    strbillnumberid1 = r["billnumberid"].ToString();
                    CustomdetailID1 = r["CustomdetailID"].ToString();
                    qty11 = r["qty1"].ToString();
                    CostPrice1 = r["costprice"].ToString();
                }
                i = i + 1;
            }
            // Removal waits until after the foreach, since changing dt.Rows while enumerating it
            // throws InvalidOperationException.
            if (intFilter != -1)
            {
                dt.Rows.RemoveAt(intFilter);
            }
            return dt;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // qty is always shown unmasked; the money totals depend on the havecost value of the
            // totals row.
            items.Add("qty", sumData["sum_qty"]);
            if (sumData["havecost"].ToString() == "0")
            {
                items.Add("total", sumData["sum_total"]);
                items.Add("discounttotal", sumData["sum_discounttotal"]);
                items.Add("taxtotal", sumData["sum_taxtotal"]);
                items.Add("costtotal", sumData["sum_costtotal"]);
                items.Add("maoli", sumData["sum_maoli"]);
            }
            else
            {
                // Only havecost 1 brings in the cost-price permission: without it, all five money
                // totals show ****.
                if (sumData["havecost"].ToString() == "1")
                {
                    if (!LimitSetting.LIMIT_CHECKCOSTPRICE)
                    {
                        items.Add("total", "****");
                        items.Add("discounttotal", "****");
                        items.Add("taxtotal", "****");
                        items.Add("costtotal", "****");
                        items.Add("maoli", "****");
                    }
                    else
                    {
                        items.Add("total", sumData["sum_total"]);
                        items.Add("discounttotal", sumData["sum_discounttotal"]);
                        items.Add("taxtotal", sumData["sum_taxtotal"]);
                        items.Add("costtotal", sumData["sum_costtotal"]);
                        items.Add("maoli", sumData["sum_maoli"]);
                    }
                }
                else
                {
                    // Any havecost other than 0 or 1 shows the real totals, as with 0.
                    items.Add("total", sumData["sum_total"]);
                    items.Add("discounttotal", sumData["sum_discounttotal"]);
                    items.Add("taxtotal", sumData["sum_taxtotal"]);
                    items.Add("costtotal", sumData["sum_costtotal"]);
                    items.Add("maoli", sumData["sum_maoli"]);
                }
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // Flag 3, with page number and size 0, asks the procedure for the totals, and only its
            // first row is read here.
            base.queryParams.Flag = 3;
            var sqlDbParameters = new SqlDbParameters();
            sqlDbParameters.Add("@chvStartDate", queryParams.StartDate.AsEmptyIfNull());
            sqlDbParameters.Add("@chvEndDate", queryParams.EndDate.AsEmptyIfNull());
            sqlDbParameters.Add("@chvPTypeID", queryParams.PIDs.AsEmptyIfNull());
            sqlDbParameters.Add("@chvDealBTypeID", queryParams.BIDs.AsEmptyIfNull());
            sqlDbParameters.Add("@chvETypeID", queryParams.EIDs.AsEmptyIfNull());
            sqlDbParameters.Add("@chvKTypeID", queryParams.KIDs.AsEmptyIfNull());
            sqlDbParameters.Add("@chvSTypeId", queryParams.SIDs.AsEmptyIfNull());
            sqlDbParameters.Add("@chvOrderBy", queryParams.OrderBy.AsEmptyIfNull());
            sqlDbParameters.Add("@chvCheckeCode", queryParams.MakerCode.AsEmptyIfNull());
            sqlDbParameters.Add("@chvCheckeName", queryParams.MakerName.AsEmptyIfNull());
            sqlDbParameters.Add("@intOperatorID", queryParams.OperatorID);
            sqlDbParameters.Add("@chvDX", queryParams.Dx);
            sqlDbParameters.Add("@chrFlag", queryParams.Flag);
            sqlDbParameters.Add("@billtypes", queryParams.BillTypes.AsEmptyIfNull());
            sqlDbParameters.Add("@chvPtypecategoryid", queryParams.PCIDs.AsEmptyIfNull());
            sqlDbParameters.Add("@flag", queryParams.ShowSerial);
            sqlDbParameters.Add("@intPageNo", 0);
            sqlDbParameters.Add("@intPageSize", 0);

            IHashObject rs = new HashObject();
            using (var context = DbContextFactory.Create())
            {
                rs = context.SelectFirstRow("Gp_QueryBillIndexDay"
                    , sqlDbParameters
                    );
            }

            // The count is not read from the totals row; it is the value left in intBillCount by
            // the latest Query.
            itemCount = intBillCount;
            return rs;
        }

        public override void SetQueryParams(BillIndexDayReportPageParam argument)
        {
            // Each string filter is copied through AsEmptyIfNull, while Dx, Flag and ShowSerial
            // are copied as they are. OperatorID is not copied, so it keeps the value set when
            // queryParams was constructed.
            queryParams.StartDate = argument.StartDate.AsEmptyIfNull();
            queryParams.EndDate = argument.EndDate.AsEmptyIfNull();
            queryParams.PIDs = argument.PIDs.AsEmptyIfNull();
            queryParams.PCIDs = argument.PCIDs.AsEmptyIfNull();
            queryParams.BIDs = argument.BIDs.AsEmptyIfNull();
            queryParams.EIDs = argument.EIDs.AsEmptyIfNull();
            queryParams.KIDs = argument.KIDs.AsEmptyIfNull();
            queryParams.SIDs = argument.SIDs.AsEmptyIfNull();
            queryParams.OrderBy = argument.OrderBy.AsEmptyIfNull();
            queryParams.MakerCode = argument.MakerCode.AsEmptyIfNull();
            queryParams.MakerName = argument.MakerName.AsEmptyIfNull();
            queryParams.BillTypes = argument.BillTypes.AsEmptyIfNull();
            queryParams.Dx = argument.Dx;
            queryParams.Flag = argument.Flag;
            queryParams.ShowSerial = argument.ShowSerial;
        }
    }
}
