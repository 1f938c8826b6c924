/*
 * Drives a department picker page. On load it restores the parent id from the operator's last
 * saved department, unless a filter was typed, and hands the page parameters to a paging data
 * provider. Web methods let the client read the grid column layout, look up the highest code under
 * a parent, run the add/copy limit check, and save or reload the last choice.
 * SaveLastSelectDtypeinfo and GetLastSelectDtypeInfo pair through GP_SaveLastSelectDtype and
 * Sys_RecordLastSelectDType, both keyed by the session's operator id.
 */
using System;
using System.Data;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Newtonsoft.Json;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class DTypeSelector : ParamsPagerController<DTypeSelectorPageParam>
    {

        public override void Initialize()
        {
            base.Initialize();

            // The last choice is restored only when no filter text was given, so a filtered search
            // keeps the ParId the caller passed.
            if (string.IsNullOrEmpty(this.pageParams.Filter))
            {
                IHashObject selectDTypeInfo = this.GetLastSelectDtypeInfo();
                if (selectDTypeInfo != null)
                {
                    // This runs before ParId is pushed to the client and before the data provider
                    // is built from pageParams, so both see the restored parent; moving it below
                    // those lines would leave the first page on the old parent.
                    this.pageParams.ParId = selectDTypeInfo.GetValue<string>("parid");
                }
            }

            this.AddClientContext("parid", this.pageParams.ParId);
            // The provider receives the whole pageParams object, which carries both Filter and the
            // possibly restored ParId.
            this.Context["PagerDataSource"] = new DTypeSelectorDataProvider(this.pageParams);
            this.Context["PagerNumericButtonCount"] = 5;
            this.Context.Add("CanAddDType", LimitSetting.LIMIT_DEPARTMENT_BASE_ADD);
        }

        /// <summary>
        /// 获取查询返回列的配置
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetGridColumnConfig()
        {
            DataTable table = new DataTable();
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameter = new SqlDbParameters();
                parameter.Add("@OperatorID", SessionManager.EID);
                parameter.Add("@IsReport", 0);
                parameter.Add("@BaseInfoType", (int)BaseInfoTypeEnum.Department);
                // The layout depends on the operator, and IsReport 0 with the department base-info
                // type selects this picker's columns.
                table = context.QueryDataTable("Web_SearchSelectorConfig", parameter, null, null, CommandType.StoredProcedure);
            }
            // Json.NET writes a DataTable as an array of row objects keyed by column name, which
            // the client reads as the column config.
            return JsonConvert.SerializeObject(table);
        }

        /// <summary>
        /// 新增的时候，参考最大的编号
        /// </summary>
        /// <param name="partypeId"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // TOP 1 with descending order returns the greatest UserCode among departments under
            // the given parent, as a reference when adding a new one.
            string strSql = "select top 1 UserCode from Bas_Department where ParId=@partypeId order by UserCode desc";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@partypeId", partypeId);
            string code = "";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                code = context.ExecuteScalar<string>(strSql, parameters);
            }

            // With no department under that parent the scalar is null, which becomes an empty
            // string so the client always receives a string.
            if (code != null)
            {
                return code;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 检查是否超过申报上限
        /// --0：新增 1：修改 ;2:复制
        /// </summary>
        /// <param name="parid"></param>
        [WebMethod]
        public void CheckLimitAddCopyCategory(string parid, string typeName, int type)
        {
            // No value is read back, so the outcome reaches the client only through the call
            // itself, for example as an error raised inside Web_CheckLimitAddCopyCategory.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@parid", parid);
                parameters.Add("@baseType", typeName);
                parameters.Add("@Type", type);
                parameters.Add("@OperatorID", SessionManager.EID);
                context.ExecuteNonQueryProcedure("Web_CheckLimitAddCopyCategory", parameters);
            }
        }

        [WebMethod]
        [NeedSyncProxy]
        public void SaveLastSelectDtypeinfo(IHashObject dtypeInfo, int selectedIndex)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dbParameters = new SqlDbParameters();
                // Values come from lowercase keys in the client hash, the operator id comes from
                // the session, and @SelectedIndex is filled from the "autoid" entry.
                dbParameters.Add("@DID", dtypeInfo.GetValue<string>("did"));
                dbParameters.Add("@parid", dtypeInfo.GetValue<string>("parid"));
                dbParameters.Add("@usercode", dtypeInfo.GetValue<string>("usercode"));
                dbParameters.Add("@fullname", dtypeInfo.GetValue<string>("fullname"));
                dbParameters.Add("@operatorid", SessionManager.EID);
                dbParameters.Add("@SelectedIndex", dtypeInfo.GetValue<int>("autoid"));
                context.ExecuteNonQueryProcedure("GP_SaveLastSelectDtype", dbParameters);
            }
        }

        [WebMethod]
        [NeedSyncProxy]
        public IHashObject GetLastSelectDtypeInfo()
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                IHashObject selectDTypeInfo = new HashObject();
                SqlDbParameters dbPar = new SqlDbParameters();
                dbPar.Add("@operatorid", SessionManager.EID);

                //得到角色不管业务编号
                string sql = "SELECT MangerDTypeID FROM dbo.Sys_Loginuser WHERE EID = @operatorid";
                // The operator's MangerDTypeID decides below whether the remembered department
                // must also appear in F_DType_All.
                DataRow drMangerID = context.ExecuteFirstRowSQL(sql, dbPar);
                dbPar.Add("@operatorid", SessionManager.EID);

                sql = @"  SELECT TOP 1
                                            RD.DID ,
                                            D.ParId ,
                                            D.UserCode ,
                                            D.FullName ,
                                            RD.OperatorId ,
                                            RD.SelectedIndex
                                    FROM     dbo.Sys_RecordLastSelectDType RD
                                            INNER JOIN dbo.Bas_Department D ON RD.DID = D.DID";
                // Any MangerDTypeID other than "00000" adds the join, so the remembered department
                // counts only if F_DType_All returns it for this operator; with "00000" no such
                // restriction applies.
                if (drMangerID["mangerdtypeid"].ToString() != "00000")
                {
                    sql += "   INNER JOIN dbo.F_DType_All(@operatorid) FD ON FD.DID = D.DID ";
                }

                // Deleted departments are excluded, so a remembered department that is now deleted
                // yields no row.
                sql += " WHERE RD.OperatorId = @operatorid AND D.deleted = 0; ";
                DataRow dr = context.ExecuteFirstRowSQL(sql, dbPar);

                // Without a row the returned hash is empty rather than null.
                if (dr != null)
                {
                    selectDTypeInfo["did"] = dr["did"];
                    selectDTypeInfo["parid"] = dr["parid"];
                    selectDTypeInfo["usercode"] = dr["usercode"];
                    selectDTypeInfo["fullname"] = dr["fullname"];
                    selectDTypeInfo["operatorid"] = dr["operatorid"];
                    selectDTypeInfo["selectedindex"] = dr["selectedindex"];
                }


                // The saved parent is kept only if at least one department still lists it as
                // ParId; for example, a saved parid with no department rows left under it gets
                // nothing from the TOP 1 probe and is replaced by "00000".
                if (selectDTypeInfo.ContainsKey("parid") && !string.IsNullOrEmpty(selectDTypeInfo.GetValue<string>("parid", "")))
                {
                    sql = "SELECT TOP 1 1 FROM Bas_Department WHERE parid=@parid";
                    SqlDbParameters parIdParameters = new SqlDbParameters();
                    parIdParameters.Add("@parid", selectDTypeInfo.GetValue<string>("parid", ""));
                    object flag = context.ExecuteFirstRowSQL(sql, parIdParameters);
                    if (flag == null || flag == DBNull.Value || string.IsNullOrEmpty(flag.ToString()))
                    {
                        selectDTypeInfo["parid"] = "00000";
                    }
                }

                return selectDTypeInfo;
            }
        }

    }
}
