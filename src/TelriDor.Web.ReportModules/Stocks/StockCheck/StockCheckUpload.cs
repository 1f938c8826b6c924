/*
 * Takes a stock-check text file in two steps. LoadFile checks the upload's name, .txt extension
 * and size, then returns its whole text unparsed. SaveData checks text made of
 * warehouse~barcode~quantity lines, joins the accepted lines with '|' and passes them to the
 * Gp_StockCheckMachineFile procedure under the session EID. The procedure's reply becomes a
 * BillOutput that holds either an error message or the returned rows.
 */
using System;
using System.Text;
using System.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using System.IO;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common.Dtos;
using Galbenia.Web.Validation.Validators;

namespace TelriDor.Web.ReportModules.Stocks.StockCheck
{
    public class StockCheckUpload : Page
    {
        /// <summary>
        /// Within this class the name FileInfo means this upload wrapper, not System.IO.FileInfo.
        /// </summary>
        public class FileInfo
        {
            [NotEmpty]
            public HttpPostedFile File1 { get; set; }
        }

        private static string[] cExts = { ".txt" };

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Rejects an empty upload and one larger than MaxResponseFileMB, read as a decimal number
        /// of megabytes; a setting of "2" allows up to 2,097,152 bytes and rejects anything above.
        /// </summary>
        private void FileSizeError(int size)
        {
            if (size == 0)
                throw new Exception("上传的文件不存在或没有内容");

            string maxResponseMB = AppConfig.Current.MaxResponseFileMB;

            if (size > 1024 * 1024 * Convert.ToDecimal(maxResponseMB))
            {
                throw new Exception(string.Format("上传文件大小不能超过{0}M字节！", maxResponseMB));
            }
        }

        /// <summary>
        /// The extension test lowercases the name first, so "DATA.TXT" passes; no line is parsed
        /// here, that is left to SaveData.
        /// </summary>
        [WebMethod]
        public string LoadFile(FileInfo fileInfo)
        {
            string strOut = String.Empty;

            HttpPostedFile mPostedFile = fileInfo.File1;

            if (string.IsNullOrEmpty(mPostedFile.FileName))
                throw new Exception("请选择需要上传的文件！");

            if (!mPostedFile.FileName.ToLower().EndsWith(".txt"))
                throw new Exception("文件类型不正确，必须是txt类型！");


            int fileSize = mPostedFile.ContentLength;

            FileSizeError(fileSize);

            // Without a byte order mark the bytes are decoded with Encoding.Default, the server's
            // default code page.
            using (StreamReader myStreamReader = new StreamReader(mPostedFile.InputStream, Encoding.Default))
            {
                strOut = myStreamReader.ReadToEnd();
            }

            return strOut;
        }
        /// <summary>
        /// Checks every line before touching the database, so one bad line aborts the whole upload
        /// with an exception naming its position.
        /// </summary>
        [WebMethod]
        public BillOutput SaveData(string data)
        {
            BillOutput bOut = new BillOutput();
            string retStr = "";
            string errStr = "";
            string strSql = "";
            string[] arrLine;
            int intI = 1;
            DataRow drInside = null;
            // The 1000-line limit counts raw segments from splitting on '\n', so blank lines count
            // too; "A\nB\n" is already three segments.
            string[] arrStr = data.Split('\n');
            if (arrStr.Length > 1000)
            {
                throw new Exception("此文件行数超过1000行了！\n\n请调整盘点机生成文件！减少行数！");
            }
            foreach (string strPre in arrStr)
            {
                // Trimming '\r' as well as spaces lets Windows line endings pass; empty lines are
                // skipped without advancing intI, so reported line numbers count non-blank lines
                // only.
                strSql = strPre.Trim(' ', '\r');
                if (strSql == "")
                    continue;

                arrLine = strSql.Split('~');
                if (arrLine.Length > 3)//只有三段
                {
                    throw new Exception("第 " + intI + " 行的数据格式有问题，请调整盘点机生成文件！\n\n" + "每行数据格式为 仓库~条码~数量！");
                }
                if (drInside == null)//仓库不存在
                {
                    throw new Exception("第 " + intI + " 行的仓库编号 " + arrLine[0] + " 无效，请调整盘点机生成文件！\n\n" + "每行数据格式为 仓库~条码~数量！");
                }
                if (drInside == null)//条码不存在
                {
                    throw new Exception("第 " + intI + " 行的商品条码 " + arrLine[1] + " 无效，请调整盘点机生成文件！\n\n" + "每行数据格式为 仓库~条码~数量！");
                }
                if (arrLine.Length < 3)
                {
                    throw new Exception("第 " + intI + " 行的盘点数量格式不正确，请调整盘点机生成文件！\n\n" + "每行数据格式为 仓库~条码~数量！");
                }
                decimal tem;

                if (!decimal.TryParse(arrLine[2], out tem))
                {
                    throw new Exception("第 " + intI + " 行的盘点数量格式不正确，请调整盘点机生成文件！\n\n" + "每行数据格式为 仓库~条码~数量！");
                }
                // Rejects quantities with more than four decimals by comparing the value with its
                // four-decimal rounding: "1.23456" formats to "1.2346" and fails, while "1.5000"
                // formats to "1.5", which is equal as a decimal and passes.
                if (Convert.ToDecimal(arrLine[2]) != Convert.ToDecimal(FormatNumberZeroQty(arrLine[2], 4)))
                {
                    throw new Exception("第 " + intI + " 行数据数量有问题！\n\n请检查是否是小数位数过多！系统只允许数量小数位数为4位！\n\n" + "每行数据格式为 仓库~条码~数量！");
                }

                if (Convert.ToDecimal(arrLine[2]) > 99999999999999m)
                {
                    throw new Exception("第 " + intI + " 行的盘点数量过大，，请调整盘点机生成文件！\n\n" + "每行数据格式为 仓库~条码~数量！");
                }
                // Two accepted lines A and B build "|A|B"; Right below strips the leading '|'.
                retStr = retStr + "|" + strSql;
                intI++;

            }

            retStr = Right(retStr, retStr.Length - 1);

            SqlDbParameters spp = new SqlDbParameters()
            {
                { "@OperateId", SessionManager.EID} ,
                { "@FileStr", retStr},
                { "@NotExit", "",DbType.String,ParameterDirection.Output},
                { "@TooMuch", "",DbType.String,ParameterDirection.Output},
                { "@ReturnBillCode","",DbType.String,ParameterDirection.Output}
            };
            int intR = -1;
            DataTable dtExistCode;
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Any failure from the query or from reading the outputs is replaced by one
                // generic exception, so the original error detail does not reach the caller.
                try
                {
                    dtExistCode = context.QueryDataTable("Gp_StockCheckMachineFile", spp);

                    string noExist = spp.Get<string>("NotExit");

                    string strFenH = spp.Get<string>("TooMuch");

                    string errorWarehouse = spp.Get<string>("ReturnBillCode");
                    intR = spp.Get<int>("intReturnValue");
                }
                catch
                {
                    throw new Exception("处理出错！");
                }
            }

            // A return value of -1 is reported as duplicate goods lines, 0 with no returned rows
            // as a data error, and anything else as success.
            if (intR == -1)
            {
                bOut.Result = false;
                bOut.Message = "有相同的两行商品，请调整后再导入！";
            }
            else if (intR == 0 && dtExistCode.Rows.Count == 0)
            {
                bOut.Result = false;
                bOut.Message = "数据异常，请重试";
            }
            else
            {
                // On success each returned row becomes one KUserCode~PEntryCode~PQty line in
                // Message.
                foreach (DataRow drP in dtExistCode.Rows)
                {
                    errStr = errStr + drP["KUserCode"] + "~" + drP["PEntryCode"] + "~" + drP["PQty"] + "\n";
                }
                bOut.Result = true;
                bOut.Message = errStr;
            }

            return bOut;
        }



        /// <summary>
        /// Path.GetExtension keeps the dot and the original case, and cExts holds only ".txt", so
        /// "a.txt" is accepted but "a.TXT" is rejected.
        /// </summary>
        private static void CheckFileExtension(string filename)
        {
            string ext = Path.GetExtension(filename);
            if (Array.IndexOf(cExts, ext) < 0)
            {
                throw new Exception("不支持的文件类型 " + ext);
            }
        }


        /// <summary>
        /// Returns the last len characters, clamped to the whole string: Right("abcdef", 2) gives
        /// "ef", Right("abc", 5) gives "abc".
        /// </summary>
        public static string Right(string str, int len)
        {
            return str.Substring(str.Length - len < 0 ? 0 : str.Length - len, len > str.Length ? str.Length : len);
        }
        /// <summary>
        /// 格式化数字(根据小数位数按四舍五入计算，less_qty为小数位数)
        /// </summary>
        /// <param name="number">原数</param>
        /// <param name="zero">保存小数</param>
        /// <returns></returns>
        public static string FormatNumberZeroQty(object number, int zero)
        {
            // Only 2 and 4 decimal places are honoured; any other value of zero falls back to 4.
            switch (zero)
            {
                case 2:
                    break;
                case 4:
                    break;
                default:
                    zero = 4;
                    break;
            }
            // The custom format rounds to the chosen places and drops trailing zeros, so 3.14159
            // with 4 gives "3.1416" and 2.50 with 2 gives "2.5".
            if (zero == 2)
            {
                return Convert.ToDecimal(number).ToString("##############0.##");
            }
            return Convert.ToDecimal(number).ToString("##############0.####");

        }





    }
}
