/*
 * Loads the detail lines of a bill through Web_OtherBillDetails and then reworks the returned
 * table before the pager gets it. For non-admin sessions, price and amount cells are overwritten
 * with a mask string, depending on the bill type and two limit settings. When the bill type has a
 * serial detail table, serial numbers and two remark fields are then appended to each row. Query
 * writes the folded bill type back into queryParams, and SetQueryParams copies only the bill
 * number and bill type from its argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models.Serial;
using TelriDor.Web.Config;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class OtherBillDetailsPagerDataSourceProvider : MemoryDataProviderBase<OtherBillDetailsPageParam>
    {
        public OtherBillDetailsPagerDataSourceProvider(OtherBillDetailsPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {

        }

        protected override System.Data.DataTable Query()
        {
            var result = new DataTable();

            // Without a bill number the stored procedure is not called, and an empty table with no
            // columns is returned.
            if (string.IsNullOrWhiteSpace(this.queryParams.BillNumberId) == true)
            {
                return result;
            }

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", this.queryParams.BillNumberId);
            parameters.Add("@chvOperatorID", SessionManager.EID);
            parameters.Add("@sourceBillType", this.queryParams.BillType);
            parameters.Add("@isSumproduct", this.queryParams.IsSumproduct);
            using (var db = DbContextFactory.Create())
            {
                var ds = db.QueryDataTable("Web_OtherBillDetails", parameters);
                // These are the bill types whose discount and tax price columns are also masked.
                // It is checked against the unfolded BillType, unlike the two lists below.
                List<int> unitList = new List<int>() { 305, 215, 300, 11, 45, 301, 34, 6, 184, 185, 204 };
                if (!SessionManager.IsAdmin)
                {
                    List<int> salePriceList = new List<int>() { 301, 34, 6, 21, 201, 17, 202, 705, 804, 16, 57, 185, 204 };
                    List<int> priceList = new List<int>() { 300, 11, 45, 305, 215, 184 };
                    foreach (DataRow row in ds.Rows)
                    {
                        // Folding maps each split variant onto its parent type, so 7052, for
                        // example, is tested as 705 against both lists.
                        int maskType = FoldBillType(this.queryParams.BillType);
                        // A row is masked when the first flag is off and the folded type is in
                        // priceList, or when the second flag is off and it is in salePriceList.
                        // Because the mask text replaces the values, these columns must accept
                        // strings.
                        if ((!LimitSetting.LIMIT_CHECKSALEPRICE && priceList.Contains(maskType)) || (!LimitSetting.LIMIT_CHECKCOSTPRICE && salePriceList.Contains(maskType)))
                        {
                            row["nmprice"] = "****";
                            row["ntotal"] = "****";
                            if (unitList.Contains(this.queryParams.BillType))
                            {
                                row["nmdiscountprice"] = "****";
                                row["nmtaxprice"] = "****";
                                // Price query and price response bills keep their totals and tax
                                // amounts visible even when their prices are masked.
                                if (this.queryParams.BillType != (int)BillType.PRICERESPONSE_VCHTYPE && this.queryParams.BillType != (int)BillType.PRICEQUERY_VCHTYPE)
                                {
                                    row["ndiscounttotal"] = "****";
                                    row["ntaxmoney"] = "****";
                                    row["ntaxtotal"] = "****";
                                }
                            }
                        }
                    }
                }
                SerialProvider serialProvider = new SerialProvider();
                //传进来的单据类型
                int type = this.queryParams.BillType;
                // The folding below is written into queryParams itself, so the stored BillType
                // stays folded after Query. The local type keeps the original value for the serial
                // direction checks.
                if (this.queryParams.BillType == 1601 || this.queryParams.BillType == 1602)
                {
                    this.queryParams.BillType = 16;
                }
                if (this.queryParams.BillType == 7051 || this.queryParams.BillType == 7052)
                {
                    this.queryParams.BillType = 705;
                }
                if (this.queryParams.BillType == 8041 || this.queryParams.BillType == 8042)
                {
                    this.queryParams.BillType = 804;
                }
                BillType bt = this.queryParams.BillType.ToBillType();
                //序列号
                if (!string.IsNullOrWhiteSpace(BillTypeOfTable.GetSerialDetailTable(bt)))
                {
                    var serialDtoList = serialProvider.GetSerialColumns(new SerialProvider_InParams()
                    {
                        BillNumberId = this.queryParams.BillNumberId,
                        billtype = bt
                    });
                    ds.Columns.Add("serial", typeof(string));
                    ds.Columns.Add("remarks1", typeof(string));
                    ds.Columns.Add("remarks2", typeof(string));
                    foreach (DataRow dr in ds.Rows)
                    {
                        // orderid and billnumberid hold comma-separated id lists, so "12,13" gives
                        // [12, 13]. Empty parts are dropped, and a non-numeric part makes Parse
                        // throw.
                        List<int> orderIdlist = dr["orderid"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                        List<long> billnumberidIdlist = dr["billnumberid"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToList();
                        var billList = serialDtoList.Where(sItem => orderIdlist.Contains(sItem.BillDetailID) && billnumberidIdlist.Contains(sItem.BillNumberId)).ToList();

                        // Variants 1601, 7051 and 8041, and parent types paired with the matching
                        // detailtype literal, keep only serials with InOrOut 0. The next block
                        // keeps InOrOut 1 for the other variants and literals, and any other case
                        // keeps both directions.
                        if (type == 1601 || type == 7051 || type == 8041
                            || ((type == 804 || type == 705) && dr["detailtype"].ToString() == "产成品") || (type == 16 && dr["detailtype"].ToString() == "入库"))
                        {
                            billList = billList.Where(s => s.InOrOut == 0).ToList();
                        }
                        if (type == 1602 || type == 7052 || type == 8042
                            || ((type == 804 || type == 705) && dr["detailtype"].ToString() == "物料") || (type == 16 && dr["detailtype"].ToString() == "出库"))
                        {
                            billList = billList.Where(s => s.InOrOut == 1).ToList();
                        }

                        if (billList.Count > 0)
                        {
                            foreach (SerialDto sn in billList)
                            {
                                // Each value is followed by the я delimiter, the last one
                                // included, so serials A and B give "AяBя". The first +=
                                // concatenates onto DBNull, which converts to an empty string.
                                dr["serial"] += $"{sn.Serial}я";
                                dr["remarks1"] += $"{sn.Remarks1}я";
                                dr["remarks2"] += $"{sn.Remarks2}я";
                            }
                        }
                    }
                }
                return ds;
            }
        }

        /// <summary>
        /// Maps 1601/1602 to 16, 7051/7052 to 705 and 8041/8042 to 804, and passes every other
        /// value through unchanged.
        /// </summary>
        private static int FoldBillType(int billType)
        {
            if (billType == 1601 || billType == 1602) return 16;
            if (billType == 7051 || billType == 7052) return 705;
            if (billType == 8041 || billType == 8042) return 804;
            return billType;
        }

        /// <summary>
        /// IsSumproduct and any other fields keep the values given to the constructor.
        /// </summary>
        public override void SetQueryParams(OtherBillDetailsPageParam queryParams)
        {
            this.queryParams.BillNumberId = queryParams.BillNumberId;
            this.queryParams.BillType = queryParams.BillType;
        }
    }
}
