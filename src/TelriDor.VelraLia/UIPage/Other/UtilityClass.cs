/*
 * Holds helpers shared by the report pages: expanding department and employee selections into
 * comma-joined ID lists, building SQL filter fragments, reading the stored version, deriving check
 * codes and posting JSON to a web API. The ID helpers split their input with SplitIDList and pass
 * the pieces as a list parameter. They return comma strings, which callers such as
 * LocationDataTable.Query pass on. WebResResult is the JSON envelope that the page web methods
 * return.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.VelraLia.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;

namespace TelriDor.VelraLia.UIPage.Other
{
    public class UtilityClass
    {
        /// <summary>
        ///  根据类型名称ID获取对应的ID
        /// </summary>
        /// <param name="ZTDBName"></param>
        /// <param name="Table"></param>
        /// <param name="TypeID"></param>
        /// <returns></returns>
        public string GetIDs(string ZTDBName, string Table, string TypeID, string Field)
        {
            string SqlScript = string.Empty;
            string TypeIDs = string.Empty;
            string TypeIDsOld = string.Empty;
            string GetBizIDOld = string.Empty;
            using (var db = IocInstance.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                if (Table == "Bas_BType")
                {
                    SqlScript = @"  SELECT typeId
                                                FROM    dbo.Bas_BType
                                                WHERE   BID IN @BIDs;";
                }
                // TypeID is a comma list of BIDs. The typeId of each matching department is then
                // used as a prefix.
                DataTable lo_Table = db.QueryDataTable(SqlScript, new { BIDs = SplitIDList(TypeID) });
                if (lo_Table.Rows.Count > 0)
                {
                    for (int i = 0; i < lo_Table.Rows.Count; i++)
                    {
                        // Field is bracket-quoted with ] doubled, so it names a single column. FOR
                        // XML PATH joins that column over every department whose typeId starts
                        // with the prefix, and STUFF drops the leading comma. For example, BID 5
                        // with typeId 0002 and a child 00020001 with BID 8 gives "5,8" when Field
                        // is BID.
                        GetBizIDOld = @" SELECT  STUFF(( SELECT  ',' + CAST([" + Field.Replace("]", "]]") + @"] AS VARCHAR(100))
                                                                FROM    dbo.Bas_BType (NOLOCK)
                                                                WHERE   typeId LIKE @TypeIDPrefix
                                                              FOR
                                                                XML PATH('') ), 1, 1, '') AS ID;";
                        TypeIDsOld = db.ExecuteSingle<string>(String.Empty, GetBizIDOld, new { TypeIDPrefix = lo_Table.Rows[i]["typeId"] + "%" });
                        // Non-empty pieces are joined with commas, and the last comma is trimmed
                        // on return. No matches yield an empty string.
                        TypeIDs += string.IsNullOrEmpty(TypeIDsOld) ? "" : TypeIDsOld + ",";
                    }
                }
            }

            return TypeIDs.Trim().TrimEnd(',');
        }

        /// <summary>
        /// 根据员工获取他下面的部门
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public string GetTypeIDs(string ZTDBName, string ID)
        {
            try
            {
                if (!string.IsNullOrEmpty(ID))
                {
                    string SqlText = string.Empty;
                    using (TelriDor.DbConnection.IDbContext db = IocInstance.Resolve<IDbContextFactory>().CreateString(ZTDBName))
                    {
                        #region 过滤名下部门脚本
                        // Joins the Typeid of each listed employee into one comma string, so a
                        // type shared by several employees appears more than once.
                        SqlText = @"    SELECT	STUFF(( SELECT	',' + CAST(Typeid AS VARCHAR(100))
							                                FROM	dbo.Bas_Employee (NOLOCK)
							                                WHERE	EID IN @EIDs
							                                FOR
							                                XML	PATH('')
							                                ), 1, 1, '') AS ID; ";
                        var tableBTypeIDs = db.ExecuteSingle<string>("", SqlText, new { EIDs = SplitIDList(ID) });
                        return tableBTypeIDs.Trim().TrimEnd(',');
                        #endregion
                    }
                }
                else
                {
                    return "";
                }

            }
            catch (Exception)
            {
                // Any failure returns an empty string, the same result as no employees.
                return "";
            }
        }

        /// <summary>
        /// 将逗号分隔的ID拆分为列表
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        internal static List<string> SplitIDList(string ids)
        {
            var list = new List<string>();
            foreach (var id in (ids ?? "").Split(','))
            {
                // Each piece is stripped of spaces and single quotes, and empty pieces are
                // dropped. Input " 'a', b,,c" gives a, b and c, and null gives an empty list.
                var value = id.Trim().Trim('\'').Trim();
                if (!string.IsNullOrEmpty(value))
                {
                    list.Add(value);
                }
            }
            return list;
        }

        /// <summary>
        /// 根据查询条件获取对应的Sql
        /// </summary>
        /// <param name="isLike"></param>
        /// <param name="type"></param>
        /// <param name="columnName"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        public string GetWhereInfo(bool isLike, string type, string columnName, string str)
        {
            string sql = "";
            // Blank input gives an empty string, so callers can append the result without
            // checking.
            if (!string.IsNullOrWhiteSpace(str))
            {
                if (isLike)
                {
                    var infos = str.Split(',');

                    sql = type + " ( ";
                    foreach (var item in infos)
                    {
                        if (!string.IsNullOrWhiteSpace(item))
                        {
                            // Each value becomes a prefix LIKE with its quotes doubled, and the
                            // values are joined by OR. TrimEnd then strips the last OR. Type AND,
                            // column typeId and str "01,02" give AND ( typeId LIKE '01%' OR typeId
                            // LIKE '02%' ).
                            sql = sql + " " + columnName + " LIKE '" + item.Replace("'", "''") + "%' OR";
                        }
                    }
                     
                    sql = sql.TrimEnd('O', 'R') + ") ";
                }
                else
                {
                    // Exact matching quotes the whole list: str "a,b" with type AND gives AND col
                    // IN ('a','b').
                    sql = type + " " + columnName + " IN ('" + str.Replace("'", "''").Replace(",", "','") + "')";
                }
            }
            return sql;
        }

        /// <summary>
        /// 获取WLT的版本
        /// </summary>
        /// <returns>返回WLT版本</returns>
        public string GetWLTVersion()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var SqlQuery = string.Format(@" SELECT ISNULL(SubValue,'') SubValue  FROM Sys_SysData WHERE SubName='WLT_Version' ");
                DataTable lo_Table = db.QueryDataTable(SqlQuery);
                // V3.0.0 is returned when no WLT_Version row exists. ISNULL turns a null value
                // into empty text.
                string Version = "V3.0.0";
                if (lo_Table.Rows.Count > 0)
                {
                    Version = lo_Table.Rows[0]["SubValue"].ToString();
                }
                return Version;
            }
        }

        /// <summary>
        /// 获取加密狗信息
        /// </summary>
        /// <returns>返回当前工作的加密狗信息.</returns>
        public string GetDogNo(long companyID)
        {
            // Returns the DogNumber that S3DogInfo reports for the company, or an empty string
            // when none is set.
            var dogInfo = new S3DogInfo().GetS3GogInfo(companyID);
            string DogNo = "";
            if (!string.IsNullOrEmpty(dogInfo.DogNumber))
            {
                DogNo = dogInfo.DogNumber;
            }
            return DogNo;
        }

        /// <summary>
        /// 获取校验码
        /// </summary>
        /// <returns>配置的校验码.</returns>
        public string GetCodeNumber(long companyID)
        {
            string loalDogNo = GetDogNo(companyID);
            //如果当前没有插入加密狗
            if (string.IsNullOrEmpty(loalDogNo))
            {
                // With no device number, the check code is the DES.MD5Encrypt hash of the
                // CompanyGUID config value from the master database.
                string TableGUID = "";
                using (var db = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
                {
                    var SqlQuery = string.Format(@"
                        SELECT ISNULL(ConfigValue,'') ConfigValue FROM Wlt_Sys_SysConfig WHERE CoID='MainCompany' AND ConfigKey='CompanyGUID'
                    ");
                    TableGUID = db.ExecuteSingle<string>("", SqlQuery);
                }
                return VelraLia.Common.DES.MD5Encrypt(TableGUID);
            }
            else
            {
                // Otherwise the hash is taken over the fixed prefix plus the device number.
                return VelraLia.Common.DES.MD5Encrypt("WLTS3X3_" + loalDogNo);
            }
        }

        /// <summary>
        /// 登录界面获取校验条件
        /// </summary>
        /// <returns>配置的校验码.</returns>
        public string GetCodeNumberForRegister(long companyID)
        {
            string loalDogNo = GetDogNo(companyID);
            // Unlike GetCodeNumber, this has no fallback: an empty device number still yields the
            // hash of the prefix alone.
            return  VelraLia.Common.DES.MD5Encrypt("WLTS3X3_" + loalDogNo);
        }



        /// <summary>
        /// 发送Http请求到WLT WEBAPI获取结果值
        /// </summary>
        /// <param name="strURL"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public string HttpPost(string strURL, PostData data)
        {
            // Posts the JSON of data as the form field BelratorValue and returns the inner XML of
            // the response root. Any failure returns an empty string.
            try
            {
                //访问WLT WEBAPI
                global::System.Net.HttpWebRequest request;
                request = (global::System.Net.HttpWebRequest)WebRequest.Create(strURL);
                request.Method = "POST";
                //发送json格式到WLT WEBAPI
                string strValue = "BelratorValue=" + JsonConvert.SerializeObject(data);
                byte[] datas = global::System.Text.Encoding.UTF8.GetBytes(strValue);
                request.ContentLength = datas.Length;
                request.ContentType = "application/x-www-form-urlencoded";
                using (global::System.IO.Stream myRequestStream = request.GetRequestStream())
                {
                    myRequestStream.Write(datas, 0, datas.Length);
                    myRequestStream.Close();
                }
                //读取WLT请求的返回结果
                using (global::System.IO.StreamReader reader = new global::System.IO.StreamReader(request.GetResponse().GetResponseStream()))
                {
                    XmlTextReader Reader = new XmlTextReader(reader);
                    // With no resolver set, external resources referenced in the response are not
                    // fetched.
                    Reader.XmlResolver = null;
                    // MoveToContent skips the XML declaration, so ReadInnerXml returns the
                    // contents of the root element.
                    Reader.MoveToContent();
                    // The payload comes back escaped inside the root element. Only &lt; and &gt;
                    // are turned back into markup.
                    var xml = Reader.ReadInnerXml().Replace("&lt;", "<").Replace("&gt;", ">");
                    return xml;
                }
            }
            catch (Exception ex)
            {
                var ex1 = ex.Message;
                return "";
            }
        }

        /// <summary>
        /// 组装检查条件的实例类
        /// </summary>
        public class PostData
        {
            /// <summary>
            /// 请求方法名(用于获取URL)
            /// </summary>
            public string Method { get; set; }
            /// <summary>
            /// 当前时间，格式YYYY-MM-DD HH:SS:MM
            /// </summary>
            public string Date { get; set; }
            /// <summary>
            /// 参数值
            /// </summary>
            public string Token { get; set; }
            /// <summary>
            /// 组合查询条件
            /// </summary>
            public Dictionary<string, object> ReqData { get; set; }
        }

    }

    [Serializable]
    public class WebResResult
    {
        public WebResResult() : base()
        {
            // ErrorCode defaults to 1 and Data to an empty object, so a result that is never
            // filled in serializes as a failure.
            this.ErrorCode = 1;
            this.Data = new object();
            this.Error = "";
            this.Total = 0;
        }

        /// <summary>
        /// Each JsonProperty sets the lowercase key this property takes in the serialized JSON.
        /// </summary>
        [JsonProperty("errorcode")]
        public int ErrorCode { get; set; }

        [JsonProperty("data")]
        public object Data { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("total")]
        public int Total { get; set; }
    }
}
