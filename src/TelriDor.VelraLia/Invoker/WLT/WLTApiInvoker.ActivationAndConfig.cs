/*
 * Serves JSON-driven API calls that read account activation and company settings from a master
 * database and from per-account databases. Each public method deserializes the shared Param into
 * its own input model, queries through contexts from the resolved IDbContextFactory, and wraps the
 * outcome in an ExecuteResult. Any exception becomes an Error result whose message carries the
 * exception text. GetCompanyID is the shared step: it works out SaaS mode and a company ID, which
 * GetTTERPSConfig returns as key/value pairs and GetWltS3GodNumber uses for its lookup.
 */
using ICSharpCode.SharpZipLib.Zip;
using System.Collections.Generic;
using System;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Transactions;
using System.Linq;
using System.Data;
using TelriDor.VelraLia.Dto.Input.BaseInfo;
using TelriDor.VelraLia.Dto.Input.System;
using TelriDor.DbConnection;

namespace TelriDor.VelraLia.Invoker.WLT
{
    public partial class WLTApiInvoker : BasicInvoker
    {
        #region 数据访问器

        public ExecuteResult GetActived()
        {
            // Defaults to "0", so a DBName with no row still returns Success with Actived "0"
            // rather than an error.
            string Actived = "0";
            string description = "";
            Dictionary<string, object> resultData = new Dictionary<string, object>();
            try
            {
                // Param holds the request JSON; a missing or malformed body throws here and is
                // returned by the catch block as an Error result.
                GetActivedModel Param1 = JsonConvert.DeserializeObject<GetActivedModel>(Param.ToString());
                DataTable dt1 = new DataTable();
                string sql = @"SELECT Actived FROM FMD_AccountList WHERE DBName=@DBName";
                using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateFxMaster())
                {

                    dt1 = dbContext.QueryDataTable(sql, new { DBName = Param1.DBName });
                }
                // If several rows share the DBName, only the first is used.
                if (dt1.Rows.Count > 0)
                {
                    Actived = dt1.Rows[0]["Actived"].ToString();
                }

                resultData.Add("Actived", Actived);
                return new ExecuteResult(ApiCode.Success, description, resultData);
            }
            catch (Exception ex)
            {
                // resultData is still empty here, because it is filled only after the query
                // succeeds.
                return new ExecuteResult(ApiCode.Error, "获取数据异常" + ex.Message, resultData);
            }
        }

        #endregion

        public ExecuteResult GetTTERPSConfig()
        {
            Dictionary<string, object> resultData = new Dictionary<string, object>();
            try
            {
                List<TTERPSConfigData> configlist = new List<TTERPSConfigData>();
                GetTTERPSConfigModel Param1 = JsonConvert.DeserializeObject<GetTTERPSConfigModel>(Param.ToString());
                string CompanyID = string.Empty;
                bool IsSaas = false;
                // Every branch of GetCompanyID that returns normally overwrites both values, so
                // these initial values never reach the output.
                GetCompanyID(ref IsSaas, ref CompanyID, Param1.ZTDBName);

                // The result is two pairs: for example IsSaas "1" with CompanyID "42" in SaaS
                // mode, or IsSaas "0" with CompanyID "0" otherwise. A SaaS account with no
                // matching company gives an empty CompanyID.
                TTERPSConfigData configdata = new TTERPSConfigData();
                configdata.ConfigKey = "IsSaas";
                configdata.ConfigValue = IsSaas ? "1" : "0";
                configlist.Add(configdata);

                configdata = new TTERPSConfigData();
                configdata.ConfigKey = "CompanyID";
                configdata.ConfigValue = CompanyID;
                configlist.Add(configdata);

                resultData["TTERPSConfigData"] = configlist;
                return new ExecuteResult(ApiCode.Success, "成功！", resultData);
            }
            catch (Exception ex)
            {
                return new ExecuteResult(ApiCode.Error, "获取数据异常" + ex.Message, resultData);
            }
        }

        public ExecuteResult Test()
        {
            // Returns the raw request JSON as the result data, so a caller can see exactly what
            // Param holds.
            return new ExecuteResult(ApiCode.Success, "11111", this.Param.ToString());
        }

        /// <summary>
        /// Reads the company name from the database named by ZTDBname, then reads the IsSaas flag
        /// from the master database, where the SQL maps any ConfigValue above zero to '1'. With
        /// '1', the company is matched by exact FullName: a match gives its Id and IsSaas true, and
        /// no match gives an empty CompanyID with IsSaas still true. Any other flag, or a null
        /// value, gives CompanyID "0" and IsSaas false.
        /// </summary>
        public void GetCompanyID(ref bool IsSaas, ref string CompanyID, string ZTDBname)
        {
            string CompanyName = String.Empty;
            using (var ztdbContext = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBname))
            {
                CompanyName = ztdbContext.SelectFirstRow(@"select TypeValues from belrator_sysdata where typename = 'TTERPCompanyName'").GetValue<string>("typevalues");
            }
            using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                // Supplies @CompanyName for the FMD_Company query; it is built before the flag
                // check but used only in SaaS mode.
                var parameters = new
                {
                    CompanyName = CompanyName
                };
                string Value = dbContext.SelectFirstRow(@"SELECT CASE WHEN ConfigValue>0 THEN '1' ELSE '0' END AS ConfigValue FROM dbo.FMD_SysConfig WHERE ConfigKey='IsSaas'").GetValue<string>("configvalue");
                if (Value != null)
                {
                    // Trim allows for padding around the returned flag value.
                    if (Value.Trim() == "1")
                    {
                        DataTable dt = dbContext.QueryDataTable("SELECT Id as CompanyID FROM dbo.FMD_Company WHERE FullName = @CompanyName ", parameters);
                        if (dt.Rows.Count > 0)
                        {
                            CompanyID = dt.Rows[0][0].ToString();
                            IsSaas = true;
                        }
                        else
                        {
                            CompanyID = string.Empty;
                            IsSaas = true;
                        }
                    }
                    else
                    {
                        CompanyID = "0";
                        IsSaas = false;
                    }
                }
                else
                {
                    CompanyID = "0";
                    IsSaas = false;
                }

            }
        }

        /// <summary>
        /// 获取通用API接口锁编号
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetWltS3GodNumber()
        {
            GetWltS3GodNumberResData resData = new GetWltS3GodNumberResData();
            try
            {
                GetWltS3GodNumberModel Param1 = JsonConvert.DeserializeObject<GetWltS3GodNumberModel>(Param.ToString());
                string CompanyID = string.Empty;
                bool IsSaas = false;
                GetCompanyID(ref IsSaas, ref CompanyID, Param1.ZTDBName);
                // SaaS mode with no company match is rejected before any number lookup, while
                // non-SaaS mode continues with CompanyID "0".
                if (IsSaas && string.IsNullOrEmpty(CompanyID))
                {
                    return new ExecuteResult(ApiCode.Error, "公司名称不正确，请检查");
                }

                string dogno = "";
                using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateFxMaster())
                {
                    // Takes the first DogNumber for the company, or the string default null when
                    // no row matches.
                    dogno = dbContext.QueryFirstOrDefault<string>(@" SELECT  DogNumber AS dogno FROM FMD_RENSATRASysadmin where  CompanyID = @CompanyID ", new { CompanyID = CompanyID });
                }
                if (String.IsNullOrWhiteSpace(dogno))
                {
                    resData.dogno = "";
                }
                // A null result becomes an empty string, so dogno in the response is never null.
                resData.dogno = dogno ?? "";
                return new ExecuteResult(ApiCode.Success, "", resData);
            }
            catch (Exception ex)
            {
                // On failure the response still carries an empty dogno alongside the Error code.
                resData.dogno = "";
                return new ExecuteResult(ApiCode.Error, "获取数据异常" + ex.Message, resData);
            }

        }

    }
}
