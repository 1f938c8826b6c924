/*
 * Builds the text for continuous printing of a batch of bills. ConvertToXml reads header rows with
 * HeadDataList and detail rows with DetailDataList, then writes two blocks into one array literal:
 * the header layout first and the detail layout second. Each block pairs a column list from
 * GetHeaderFieldInfoList with rows written by PrintDetailFieldData, and the row keys must match
 * that list's dataField values. Both queries take the same comma-separated id string and bill
 * type. A detail row is printed only when its BillNumberId also appears among the header rows.
 * Formatdata is a separate helper that picks one digit out of an amount rounded to cents.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

namespace TelriDor.Web.CoreModules.UI.Tools.BacthPrint
{
    /// <summary>
    /// Holds no state; each query method opens and disposes its own database context.
    /// </summary>
    public class BacthPrintLicenceHelper
    {
        /// <summary>
        /// 转换为连续打印的Json
        /// </summary>
        /// <param name="billNumberIDs"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        public ResultInfoMsg ConvertToXml(string billNumberIDs, int BillType)
        {
            // Any exception from the queries or the text building is caught below, so callers get
            // a message back and must check Success rather than catch.
            ResultInfoMsg msg = new ResultInfoMsg();
            try
            {
                List<LicencenDto> LicencenList = HeadDataList(billNumberIDs, BillType);
                List<LicencenDto> LicencenDetailList = DetailDataList(billNumberIDs, BillType);

                List<GetColumnInfo> HeaderFieldInfo = new List<GetColumnInfo>();
                StringBuilder sb = new StringBuilder();

                //拼装Json
                sb.Append("[");

                #region   头部记录
                // The header block is written first and the detail block second, joined by the
                // comma appended between them.
                HeaderFieldInfo = GetHeaderFieldInfoList(1);
                PrintDetailFieldData(sb, HeaderFieldInfo, LicencenList, null, 1);

                #endregion

                sb.AppendLine(",");

                #region 详细记录
                HeaderFieldInfo = GetHeaderFieldInfoList(2);
                // The detail block takes both lists: header rows set the order and detail rows are
                // matched to them by BillNumberId.
                PrintDetailFieldData(sb, HeaderFieldInfo, LicencenList, LicencenDetailList, 2);

                #endregion


                sb.AppendLine("]");

                msg.Success = true;
                // Line breaks are changed only after every Remove has run, because those cuts
                // count on the exact Environment.NewLine that AppendLine wrote; \r is deleted and
                // \n becomes a space, giving a single line of text.
                msg.Result = sb.Replace("\r","").Replace("\n"," ").ToString();

                return msg;
            }
            catch (Exception ex)
            {
                // On failure Result holds a fixed user-facing message and Error holds the full
                // exception text.
                msg.Success = false;
                msg.Result = "数据绑定错误";
                msg.Error = ex.ToString();
                return msg;
            }
        }

        /// <summary>
        /// 获取头部数据
        /// </summary>
        /// <param name="billNumberIDs"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        public List<LicencenDto> HeadDataList(string billNumberIDs, int BillType)
        {
            using (var _dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The index table to read is looked up per bill type in sys_billname; if no row
                // matches, the interpolated table name is empty, the query fails and ConvertToXml
                // reports it as an error.
                var tableName = _dbContext.Query<string>("select IndexTable from sys_billname where billtype ='" + BillType + "'").FirstOrDefault();
                SqlDbParameters dbParams = new SqlDbParameters();
                // For these bill types both the Bfullname column and the Bas_BType join are left
                // out, so those rows carry no settlement-unit name. The two checks below must stay
                // in step, because the column refers to alias b.
                List<int> NoBFullNameBillTypeList = new List<int>() { 159, 158, 706, 57, 205 };
                dbParams.Add("@billNumberIDs", billNumberIDs);
                dbParams.Add("@BillType", BillType);
                string SQL = @"select BillNumberId,BillDate,BillCode,d.FullName dFullName";
                if (!NoBFullNameBillTypeList.Contains(BillType))
                {
                    SQL += ",b.FullName Bfullname ";
                }
                SQL += $@", e.FullName efullname, f.FullName CFullName from { tableName } a
                           left join Bas_Department d on a.DID = d.DID ";
                if (!NoBFullNameBillTypeList.Contains(BillType))
                {
                    SQL += " left join Bas_BType b on a.BID = b.BID ";
                }
                // F_split turns the comma-separated id string into rows, so "12,15" keeps only
                // bills 12 and 15, and only those of the given bill type.
                SQL += @" left join Bas_Employee e on a.EID = e.EID
                         left join Bas_Employee f on a.Maker = f.EID
                         INNER JOIN (SELECT a FROM F_split(@billNumberIDs, ',')) i ON a.BillNumberId = i.a
                         where billtype = @BillType";

                // The aliases in the select list are chosen to match LicencenDto property names.
                return _dbContext.Query<LicencenDto>(SQL, dbParams).ToList();
            }
        }
        /// <summary>
        /// 获取详细数据
        /// </summary>
        /// <param name="billNumberIDs"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        public List<LicencenDto> DetailDataList(string billNumberIDs, int BillType)
        {
            using (var _dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@billNumberIDs", billNumberIDs);
                dbParams.Add("@billType", BillType);
                // Detail rows come from the GP_PrintACCOUNTEX stored procedure, given the same id
                // string and bill type as the header query and run on the context's current
                // transaction.
                return _dbContext.Query<LicencenDto>("GP_PrintACCOUNTEX", dbParams, _dbContext.Transaction, commandType: CommandType.StoredProcedure).ToList();

            }
        }

        /// <summary>
        /// 获取表头信息
        /// </summary>
        /// <param name="type">1：表头数据，2：明细数据</param>
        /// <returns></returns>
        public List<GetColumnInfo> GetHeaderFieldInfoList(int type)
        {
            // Both layouts start with the billnumberid column.
            List<GetColumnInfo> headerFieldInfo = new List<GetColumnInfo>();
            //id字段
            headerFieldInfo.Add(new GetColumnInfo
            {
                Name = "billnumberid",
                dataField = "billnumberid"
            });
            // Type 1 gives the header layout; any other value, not only 2, gives the detail
            // layout. Each dataField must equal a key that PrintDetailFieldData writes for the
            // same type.
            if (type == 1)
            {

                headerFieldInfo.Add(new GetColumnInfo
                {
                    Name = "录单日期：",
                    dataField = "billdate",
                });
                headerFieldInfo.Add(new GetColumnInfo
                {
                    Name = "单据编号：",
                    dataField = "billcode"
                });
                headerFieldInfo.Add(new GetColumnInfo
                {
                    Name = "部门：",
                    dataField = "dfullname"
                });
                headerFieldInfo.Add(new GetColumnInfo
                {
                    Name = "经手人：",
                    dataField = "efullname"
                });
                headerFieldInfo.Add(new GetColumnInfo
                {
                    Name = "结算单位：",
                    dataField = "bfullname"
                });
                headerFieldInfo.Add(new GetColumnInfo
                {
                    Name = "填制：",
                    dataField = "cfullname"
                }); 
            }
            else
            {
                headerFieldInfo.Add(new GetColumnInfo
                {
                    Name = "摘要",
                    dataField = "comment",
                });
                headerFieldInfo.Add(new GetColumnInfo
                {
                    Name = "结算单位",
                    dataField = "bfullname"
                });
                headerFieldInfo.Add(new GetColumnInfo
                {
                    Name = "会计科目",
                    dataField = "afullname"
                });
                headerFieldInfo.Add(new GetColumnInfo
                {
                    Name = "借            方",
                    dataField = "j_total"
                });
                headerFieldInfo.Add(new GetColumnInfo
                {
                    Name = "贷            方",
                    dataField = "d_total"
                });
            }


            return headerFieldInfo;
        }

        /// <summary>
        /// 拼接明细数据详细数据
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="HeaderFieldInfo"></param>
        /// <param name="Data"></param>
        /// <param name="detailList"></param>
        /// <param name="type">类型：1-明细，2-详细</param>
        public void PrintDetailFieldData(StringBuilder sb, List<GetColumnInfo> HeaderFieldInfo, List<LicencenDto> Data, List<LicencenDto> detailList, int type)
        {
            sb.AppendLine("{detailFields:[");
            foreach (var item in HeaderFieldInfo)
            {
                // Keys are unquoted and captions are written without escaping, so the output is a
                // JavaScript object literal rather than strict JSON.
                sb.AppendLine("{name:\"" + item.Name.ToUpper() + "\",dataField:\"" + item.dataField + "\"},");
            }
            // AppendLine ends each entry with a comma and Environment.NewLine ("\r\n" on Windows,
            // "\n" elsewhere). Cutting the comma and the line break removes that trailing tail
            // after the last column.
            sb.Remove(sb.Length - 1 - Environment.NewLine.Length, 1 + Environment.NewLine.Length);
            // itemCount is written as the literal 2, not computed from the rows that follow.
            sb.AppendLine("],detailData:{itemCount: 2,itemList:[");

            // Type 1 writes one item per header row. Type 2 writes each bill's detail rows in
            // header order, so detail rows whose id is absent from Data are not written.
            // detailList is read only for type 2.
            if (type == 1)
            {
                foreach (var item in Data)
                {
                    sb.AppendLine("{ ");
                    sb.AppendLine("billnumberid:\"" + item.BillNumberId + "\",");
                    // BillDate is printed in the long date pattern of the current thread culture.
                    sb.AppendLine("billdate:\"" + item.BillDate.ToLongDateString().ToString()+ "\",");
                    // Text fields go through JavaScriptStringEncode so that embedded quotes and
                    // backslashes are escaped inside the double-quoted value.
                    sb.AppendLine("billcode:\"" + HttpUtility.JavaScriptStringEncode(item.BillCode) + "\",");
                    sb.AppendLine("dfullname:\"" + HttpUtility.JavaScriptStringEncode(item.DFullName) + "\",");
                    sb.AppendLine("efullname:\"" + HttpUtility.JavaScriptStringEncode(item.EFullName) + "\",");
                    sb.AppendLine("bfullname:\"" + HttpUtility.JavaScriptStringEncode(item.BFullName) + "\",");
                    sb.AppendLine("cfullname:\"" + HttpUtility.JavaScriptStringEncode(item.CFullName) + "\",");
                    // Removes the comma and line break left after the last field of the row, before
                    // the row is closed.
                    sb.Remove(sb.Length - 1 - Environment.NewLine.Length, 1 + Environment.NewLine.Length);
                    sb.AppendLine("},");
                }
            }
            else if (type == 2)
            {
                foreach (var item in Data)
                {
                    // The filter runs over the whole detail list once per header row.
                    foreach (var list in detailList.Where(s => s.BillNumberId == item.BillNumberId).ToList())
                    {
                        sb.AppendLine("{ ");
                        sb.AppendLine("billnumberid:\"" + list.BillNumberId + "\",");
                        sb.AppendLine("comment:\"" + HttpUtility.JavaScriptStringEncode(list.Comment) + "\",");
                        sb.AppendLine("bfullname:\"" + HttpUtility.JavaScriptStringEncode(list.BFullName) + "\",");
                        sb.AppendLine("afullname:\"" + HttpUtility.JavaScriptStringEncode(list.AFullName) + "\",");
                        // Amounts pass through double before DigitConfigExtension.ToTotal formats
                        // them, and they are written as quoted strings.
                        sb.AppendLine("j_total:\"" + DigitConfigExtension.ToTotal(Convert.ToDouble(list.J_Total)) + "\",");
                        sb.AppendLine("d_total:\"" + DigitConfigExtension.ToTotal(Convert.ToDouble(list.D_Total)) + "\",");
                        sb.Remove(sb.Length - 1 - Environment.NewLine.Length, 1 + Environment.NewLine.Length);
                        sb.AppendLine("},");
                    }

                }
            }
            // Cuts the comma and line break after the last item so the list closes; this relies on
            // at least one item having been written.
            sb.Remove(sb.Length - 1 - Environment.NewLine.Length, 1 + Environment.NewLine.Length);

            // Closes itemList, detailData and the block object opened at the top.
            sb.AppendLine("]}}");
        }

        /// <summary>
        /// 格式化数据
        /// </summary>
        /// <param name="total"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        public string Formatdata(decimal total, int i)
        {
            // Returns one digit of the amount, counted from the right after rounding to cents: i =
            // 1 is the hundredths digit, i = 2 the tenths and i = 3 the units. For 123.45 the
            // digits become "12345", so i = 1 gives "5" and i = 3 gives "3".
            total = Math.Round(total, 2, MidpointRounding.AwayFromZero);
            string v = total.ToString();
            if (!v.Contains("."))
            {
                // A whole number gets "00" so it still carries two cent digits: 7 becomes "700",
                // and i = 3 returns "7".
                v += "00";
            }
            v = v.Replace(".", "");
            int len = v.Length;

            // Asking past the leftmost digit gives an empty string, for example i = 6 on "12345".
            if (len < i)
            {
                return "";
            }
            else
            {
                return v.Substring(len - i, 1);
            }
        }

        /// <summary>
        /// Result carries the built text on success and a fixed message on failure; Error is set
        /// only on failure.
        /// </summary>
        public class ResultInfoMsg
        {
            public bool Success { get; set; }
            public string Result { get; set; }
            public string Error { get; set; }
        }

        /// <summary>
        /// Name is the printed caption, uppercased when written; dataField is the item key that the
        /// column reads.
        /// </summary>
        public class GetColumnInfo
        {
            public string Name { get; set; }
            public string dataField { get; set; }
        }
        /// <summary>
        /// One row shape for both queries: the header query fills the bill id, code, date and the
        /// department, staff and settlement names. The detail printing reads BillNumberId, Comment,
        /// BFullName, AFullName, J_Total and D_Total from the procedure rows.
        /// </summary>
        public class LicencenDto
        {

            public long BillNumberId { get; set; }
            public string BillCode { get; set; }
            public DateTime BillDate { get; set; }
            public string DFullName { get; set; }
            public string EFullName { get; set; }
            public string BFullName { get; set; }
            public string CFullName { get; set; }
            public string AFullName { get; set; }
            public string Comment { get; set; }
            public decimal J_Total { get; set; }
            public decimal D_Total { get; set; }
        }
    }

}
