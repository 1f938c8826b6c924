/*
 * Supplies data for printing barcode labels for several goods at once, and serves goods pictures.
 * PtypeImage streams a stored picture, or an embedded placeholder, to the response.
 * MultiBarcodePrintDataProvider turns bill lines into comma-separated Pid, Uid and Qty lists and
 * calls a stored procedure. It then adds a zero-padded price string and copies each line's details
 * onto the result row at the same position. That pairing only works if the procedure returns rows
 * in PtypeList order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Controllers;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace TelriDor.Web.ReportModules.Common.BarcodeManagement.MultiBarcodePrint
{
    /// <summary>
    /// 货品图片输出地址
    /// </summary>
    public class PtypeImage : BinaryContent
    {
        /// <summary>
        /// The query string's style picks the source, and only "ptype" is looked up; pid is the
        /// goods id, and the optional _id narrows to one picture. Any other style, or a row with an
        /// empty type, falls through to the placeholder.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            string style = Request.QueryString["style"];
            string pid = Request.QueryString["pid"];
            string id = Request.QueryString["_id"];

            HttpResponse resp = new HttpResponse(Response);
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                DataRow row = null;
                if (style == "ptype")
                {
                    string sql = "select top 1 pic,type from Bas_PType_Picture where Pid=@pid";
                    SqlDbParameters plist = new SqlDbParameters();
                    plist.Add("@pid", pid);
                    // Without _id, TOP 1 has no ORDER BY, so the database decides which of the
                    // goods' pictures is returned.
                    if (id != null)
                    {
                        sql = sql + " and _ID=@id";
                        plist.Add("@id", id);
                    }
                    row = db.ExecuteFirstRowSQL(sql, plist);
                }
                if (row != null && row["type"] != null && row["type"].ToString() != "")
                {
                    byte[] data = (byte[])row[0];
                    // GIF pictures are re-encoded as PNG through System.Drawing. PNG, compared
                    // case-insensitively, is written unchanged with its content type set. Any
                    // other type is written as raw bytes with no content type set.
                    if (row["type"] != null && row["type"].ToString() == "image/gif")
                    {
                        MemoryStream ms = new MemoryStream(data);
                        Image img = Image.FromStream(ms);
                        img.Save(resp.OutputStream, ImageFormat.Png);

                    }
                    else if (row["type"] != null && string.Compare(row["type"].ToString(), "image/PNG", true) == 0)
                    {
                        resp.OutputStream.Write(data, 0, data.Length);
                        resp.ContentType = "image/PNG";
                    }
                    else
                    {
                        resp.OutputStream.Write(data, 0, data.Length);
                    }
                }
                else
                {
                    byte[] buffer;
                    // Fallback: the placeholder picture is read from this assembly's embedded
                    // resources.
                    using (Stream stream = Assembly.GetAssembly(typeof(PtypeImage)).GetManifestResourceStream("GalbeniaServer.images.notfound.png"))
                    {
                        int len = (int)stream.Length;
                        buffer = new byte[len];
                        stream.Read(buffer, 0, len);
                    }
                    resp.OutputStream.Write(buffer, 0, buffer.Length);
                }
            }
            End();
        }
    }
    [Serializable]
    public class MultiBarcodePrintDataProvider : MemoryDataProviderBase<MultiBarcodePrintPageParam>
    {
        public MultiBarcodePrintDataProvider(MultiBarcodePrintPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {

        }

        protected override DataTable Query()
        {
            // A supplied line list replaces any PIDs, UIDs and Qtys already set, and the three
            // lists stay aligned by index. Example: lines (Pid 5, Uid 0, Qty 2) and (Pid 7, Uid 3,
            // Qty 1) give PIDs "5,7", UIDs "0,3" and Qtys "2,1"; Trim drops the trailing comma.
            if (queryParams.PtypeList != null && queryParams.PtypeList.Count > 0)
            {
                queryParams.PIDs = "";
                queryParams.UIDs = "";
                queryParams.Qtys = "";
                foreach (BuyBillPtype temp in queryParams.PtypeList)
                {
                    queryParams.PIDs += temp.Pid + ",";
                    queryParams.UIDs += temp.Uid + ",";
                    queryParams.Qtys += temp.Qty + ",";
                }
                queryParams.PIDs = queryParams.PIDs.Trim(',');
                queryParams.Qtys = queryParams.Qtys.Trim(',');
                queryParams.UIDs = queryParams.UIDs.Trim(',');
            }
            using (IDbContext db = DbContextFactory.Create())
            {
                SqlDbParameters plist = new SqlDbParameters();
                plist.Add("@OperatorId", SessionManager.EID);
                plist.Add("@PIDs", queryParams.PIDs.AsEmptyIfNull());
                // The store id comes from the user settings, not from queryParams.SID. UIDs and
                // Qtys stay null when no line list was given.
                plist.Add("@SID", Config.UserInfoSetting.SID);
                plist.Add("@UIDs", queryParams.UIDs);
                plist.Add("@Price", queryParams.Price);
                plist.Add("@Qtys", queryParams.Qtys);
                plist.Add("@IsAccurate", 0);
                DataTable dt = db.QueryDataTable("Web_QueryMultiBarCode", plist, null, null, CommandType.StoredProcedure);
                // digitprice is added and filled for every row, whether or not a line list exists.
                dt = _doDealDigitPrice(dt);

                DoAddDataTableColumn(dt);
                // Rows and lines are paired by index and pairing stops at the shorter of the two.
                // Without a line list, the added bill columns stay DBNull.
                if (dt != null && dt.Rows.Count > 0 && queryParams.PtypeList != null)
                {
                    for (int i = 0; i < dt.Rows.Count && i < queryParams.PtypeList.Count; i++)
                    {
                        var row = dt.Rows[i];
                        var item = queryParams.PtypeList[i];
                        row["billdate"] = queryParams.Billdate;
                        DoDealPtypeItem(row, item);
                    }
                }
                return dt;
            }
        }


        /// <summary>
        /// These columns must exist before DoDealPtypeItem and the billdate write run, because
        /// DataRow's indexer throws for an unknown column name.
        /// </summary>
        private void DoAddDataTableColumn(DataTable dt)
        {
            dt.Columns.Add("producedate", typeof(string));//单据中的商品生产日期
            dt.Columns.Add("validdate", typeof(string));//单据中的商品保质期
            dt.Columns.Add("itemid", typeof(int));//商品序号
            dt.Columns.Add("itemname", typeof(string));//单据中的商品名称
            dt.Columns.Add("goodsnumber", typeof(string));//单据中的商品货号  
            dt.Columns.Add("kid", typeof(int));//调入仓库编号
            dt.Columns.Add("kfullname", typeof(string));//调入仓库全称
            dt.Columns.Add("cargoid", typeof(int));//调入货位编号
            dt.Columns.Add("cargofullname", typeof(string));//调入货位名称
            dt.Columns.Add("billdate", typeof(string));//业务日期
            dt.Columns.Add("billcode", typeof(string));//单据编号
            dt.Columns.Add("dealbid", typeof(int));//往来单位编号
            dt.Columns.Add("dealbfullname", typeof(string));//往来单位名称
            dt.Columns.Add("bid", typeof(int));//往来单位编号
            dt.Columns.Add("bfullname", typeof(string));//往来单位名称
            dt.Columns.Add("eid", typeof(int));//操作员编号
            dt.Columns.Add("efullname", typeof(string));//操作员名称
            dt.Columns.Add("did", typeof(int));//部门编号
            dt.Columns.Add("dfullname", typeof(string));//部门名称
        }


        /// <summary>
        /// Copies one bill line onto its paired row; int fields are written even when they are
        /// zero.
        /// </summary>
        private void DoDealPtypeItem(DataRow row, BuyBillPtype item)
        {
            row["producedate"] = item.Producedate;
            row["validdate"] = item.Validdate;
            row["itemname"] = item.Itemname;
            row["itemid"] = item.Itemid;
            row["goodsnumber"] = item.goodsnumber;
            row["kid"] = item.Kid;
            row["kfullname"] = item.Kfullname;
            row["cargoid"] = item.Cargoid;
            row["cargofullname"] = item.Cargofullname;
            row["billcode"] = item.BillCode;
            row["dealbid"] = item.DealBid;
            row["dealbfullname"] = item.DealBFullName;
            row["bid"] = item.Bid;
            row["bfullname"] = item.Bfullname;
            row["eid"] = item.Eid;
            row["efullname"] = item.Efullname;
            row["did"] = item.Did;
            row["dfullname"] = item.Dfullname;
        }


        /// <summary>
        /// 对价格进行取整，去四舍五入
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private DataTable _doDealDigitPrice(DataTable dt)
        {
            // Builds a fixed-width digit string per row: round the price to precision decimals,
            // multiply by 10^precision to drop the decimal point, then left-pad with zeros to
            // digit characters. With digit 4 and precision 2, price 1.5 gives 150, which has 3
            // characters, so the result is "0150". Price 25 gives 2500 and is used as is; results
            // longer than digit are not cut.
            dt.Columns.Add("digitprice", typeof(string));

            int digit = queryParams.Digit;
            int precision = queryParams.Precision;
            foreach (DataRow row in dt.Rows)
            {
                string digitprice = "0";
                // The pad source is ten zeros, so digit must be 0 to 10 or Substring throws.
                string digitDefault = "0000000000".Substring(0, digit);
                // An empty price counts as 0 and yields only zeros. Math.Round uses its default
                // round-half-to-even rule here.
                double currentPrice = Math.Round(
                    double.Parse(row["price"].ToString() == "" ? "0" : row["price"].ToString()), precision) * Math.Pow(10, precision);
                int priceLenth = currentPrice.ToString().Length;
                if (priceLenth < digit)
                {
                    digitDefault = digitDefault.Substring(0, digitDefault.Length - priceLenth) + currentPrice;
                    digitprice = digitDefault;
                }
                else
                {
                    digitprice = currentPrice.ToString();
                }
                row["digitprice"] = digitprice;
            }
            return dt;

        }

        /// <summary>
        /// Only SID, PIDs (null becomes empty) and Price are copied. Digit, Precision, PtypeList,
        /// UIDs, Qtys and Billdate keep their values on queryParams.
        /// </summary>
        public override void SetQueryParams(MultiBarcodePrintPageParam argument)
        {
            queryParams.SID = argument.SID;
            queryParams.PIDs = argument.PIDs.AsEmptyIfNull();
            queryParams.Price = argument.Price;
        }
    }
    /// <summary>
    /// 附加单据商品参数
    /// </summary>
    [Serializable]
    public class MultiBarcodePrintPageParam : PageBaseParams
    {
        /// <summary>
        /// OperatorId is taken from the session when the object is created, although Query reads
        /// SessionManager.EID directly.
        /// </summary>
        public MultiBarcodePrintPageParam()
        {
            OperatorId = SessionManager.EID;
        }

        public int OperatorId { get; set; }
        public int showBarCode { get; set; }
        public bool FromBill { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string PIDs { get; set; }
        /// <summary>
        /// 商品属性编码
        /// </summary>
        public string UIDs { get; set; }
        /// <summary>
        /// 价格类型
        /// </summary>
        public int Price { get; set; }
        /// <summary>
        /// 价格类型对应的数量
        /// </summary>
        public string Qtys { get; set; }
        /// <summary>
        /// 价格位数
        /// </summary>
        public int Digit { get; set; }

        /// <summary>
        /// 精度
        /// </summary>
        public int Precision { get; set; }
        /// <summary>
        /// 商品列表
        /// </summary>
        public List<BuyBillPtype> PtypeList { get; set; }
        /// <summary>
        /// 业务日期
        /// </summary>
        public string Billdate { get; set; }

    }

    /// <summary>
    /// One bill line to print. Pid, Uid and Qty feed the comma lists sent to the stored procedure,
    /// and the other fields are copied onto the paired result row.
    /// </summary>
    [Serializable]
    public class BuyBillPtype
    {
        public int Pid { get; set; }

        public int Uid { get; set; }

        public decimal Qty { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string Producedate { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        public string Validdate { get; set; }
        /// <summary>
        /// 货号
        /// </summary>
        public string goodsnumber { get; set; }

        public string Kfullname { get; set; }

        public string Cargofullname { get; set; }

        public int Kid { get; set; }

        public int Cargoid { get; set; }
        public int Itemid { get; set; }
        public string Itemname { get; set; }

        public string BillCode { get; set; }

        public int DealBid { get; set; }
        public string DealBFullName { get; set; }

        public int Bid { get; set; }
        public string Bfullname { get; set; }

        public int Eid { get; set; }
        public string Efullname { get; set; }

        public int Did { get; set; }
        public string Dfullname { get; set; }

    }

}
