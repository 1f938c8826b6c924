/*
 * Page controller for entering several serial numbers for one product. Initialize copies the page
 * arguments into the client context, and when a product id is given it replaces the serial length
 * with the product's stored SerialCount. The web methods check one serial against stored initial
 * serials, batch-check serials through a stored procedure, and convert an uploaded Excel file into
 * a table with serial, remarks1 and remarks2 columns via SerialImport.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Script;
using System.Data;
using System.Collections.Generic;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Ajax;
using Galbenia.Web.Entity;
using System.Web;
using System.IO;
using TelriDor.Web.CommonModules.Serial;
using System.Data;
using System.Security.Cryptography;
using TelriDor.Web.CommonModules.Selectors;
using JalviTec.ORM;
using TelriDor.Web.Config;

namespace TelriDor.Web.CommonModules.Serial
{
    public class SerialMultInput : TelriDor.Web.Core.Pages.ParamsPagerController<SerialMultInputPageArgument>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["IsOut"] = pageParams.IsOut;
            Context["IfSerial"] = pageParams.IfSerial;
            Context["SerialLength"] = pageParams.SerialLength;
            // PID 0 keeps the passed length. Any other PID uses the database value, which is 0
            // when the product is missing.
            if (pageParams.PID != 0)
            {
                Context["SerialLength"] = GetSerialCount();
            }
            // Uses the passed SerialLength, not the looked-up one, since pageParams is unchanged.
            // A value of 0 with mngSerial on still shows the length here, whereas SerialQuickInput
            // requires a value above 0.
            Context["showlength"] = pageParams.SerialLength > -1 && UserConfigSetting.mngSerial ? true : false;
        }


        /// <summary>
        /// 获取商品序号长度
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public int GetSerialCount()
        {
            int PID = pageParams.PID;
            int SerialCount = 0;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new TelriDor.DbConnection.SqlDbParameters();
                param.Add("@PID", PID);
                var sql = "Select SerialCount From Bas_PType WHERE  pid=@PID";
                var dt = db.QueryDataTable(sql, param);
                // A missing product gives 0. A NULL SerialCount also gives
                // 0.
                SerialCount = (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["SerialCount"] != DBNull.Value) ? Convert.ToInt32(dt.Rows[0]["SerialCount"]) : 0;
            }
            return SerialCount;
        }





        /// <summary>
        /// 检查当前输入的序列号是否存在
        /// </summary>
        /// <param name="curserial"></param>
        /// <returns></returns>
        [WebMethod]
        public string CheckSerial(string curserial, string delserials)
        {
            string msg = "";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                // A null serial is sent as an empty string.
                param.Add("@curserial", curserial ?? string.Empty);
                string delserialArray = "";
                // delserials must not be null. An empty string splits into one empty element.
                string[] lsttemp = delserials.Split('я');



                // Each excluded serial gets its own parameter, so no value is pasted into the SQL
                // text. For example, "A1яB2" gives @del0='A1', @del1='B2' and the list
                // "@del0,@del1".
                for (int i = 0; i < lsttemp.Length; i++)
                {
                    delserialArray += "@del" + i + ",";
                    param.Add("@del" + i, lsttemp[i]);
                }
                // Split always yields at least one element, so the list always ends in one comma
                // to trim.
                delserialArray = delserialArray.Substring(0, delserialArray.Length - 1);

                string sql = "SELECT Serial FROM Main_InitPtypeSerial WHERE Serial=@curserial";
                // The NOT IN filter is added only when delserials was non-empty, and serials
                // listed there never count as matches.
                if (!(lsttemp.Length == 1 && lsttemp[0] == ""))
                {
                    sql += string.Format(" and serial not in({0})", delserialArray);
                }
                // A non-empty result is the matching stored serial, meaning the entered serial
                // already exists.
                msg = db.QueryFirstOrDefault<string>(sql, param);
            }
            return msg;
        }

        /// <summary>
        /// 批量检查序号是否在系统中存在
        /// </summary>
        /// <param name="Serial">本次录入序号加上已参与本次单据交易的序号，以逗号隔开</param>
        /// <returns></returns>
        [WebMethod]
        public string BatchCheckSerial(string Serial)
        {
            string msg = "";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                // Per the summary, this holds the serials entered now plus those already in the
                // bill, separated by commas.
                param.Add("@Serial", Serial, System.Data.DbType.String);
                param.Add("@intReturn", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                param.Add("@strMsg", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);
                // The output parameters are read only after the stored procedure runs inside the
                // context's transaction.
                db.Execute("Web_BatchCheckSerial", param, db.Transaction, commandType: CommandType.StoredProcedure);
                var intReturn = param.Get<int>("@intReturn");
                // The procedure's message is what the caller receives.
                msg = param.Get<string>("@strMsg");
            }
            return msg;
        }

        /// <summary>
        /// 文件内容转换成DataTable
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetFileContent(FileInfo fileInfo)
        {
            // 首先初始化下转换配置
            if (Path.GetExtension(fileInfo.File.FileName).ToLower() != ".xlsx" && Path.GetExtension(fileInfo.File.FileName).ToLower() != ".xls")
            {
                throw new NotSupportedException("请选择Excel类型文件！");
            }
            // The checks run in order: Excel extension, non-empty content, then size. The limit is
            // 10 × 1024 × 1024 = 10485760 bytes, and a file of exactly that size passes.
            if (fileInfo.File.ContentLength == 0)
            {
                throw new NotSupportedException("上传的文件不存在或没有内容！");
            }
            else if (fileInfo.File.ContentLength > 10 * 1024 * 1024) //限制 10M
            {
                throw new ArgumentOutOfRangeException("大小不能超过10M字节！");
            }
            // The sheet header must carry exactly these three captions, since SerialImport checks
            // the header against this list.
            SerialConfig config = new SerialConfig();
            config.TableColumn = new List<Column>();
            config.TableColumn.Add(new Column("serial", "序列号", "System.String", 50, true));
            config.TableColumn.Add(new Column("remarks1", "备注1", "System.String", 100, true));
            config.TableColumn.Add(new Column("remarks2", "备注2", "System.String", 100, true));


            SerialImport excelImport = new SerialImport(config);

            // Uses the defaults: one title row and the first sheet.
            return excelImport.ExcelToDataTable(fileInfo.File);
        }


        /// <summary>
        /// Nested inside this class, this name hides System.IO.FileInfo for the class's own
        /// members.
        /// </summary>
        public class FileInfo
        {
            public HttpPostedFile File { get; set; }
        }


        /// <summary>
        /// Carries the same three string fields as the table columns built in GetFileContent.
        /// </summary>
        public class SerialInfo
        {
            public string serial { get; set; }
            public string remarks1 { get; set; }
            public string remarks2 { get; set; }
        }

    }


}
