/*
 * Drives an employee picker page in the same shape as the department picker, against Bas_Employee,
 * Sys_RecordLastSelectEType and GP_SaveLastSelectEtype. On load it restores the parent id from the
 * operator's last saved employee unless a filter was typed or multi-select is on. It also sets the
 * header checkbox from the multi-select flag and hands the page parameters to a paging data
 * provider. Web methods return the grid column layout, the highest code under a parent, run the
 * add/copy limit check, and save or reload the last choice for the session's operator.
 */
using System;
using System.Data;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using JalviTec.ORM;


namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class ETypeSelector : ParamsPagerController<ETypeSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            // Multi-select also skips the restore, so a picker in IfMult mode keeps the ParId it
            // was opened with.
            if (string.IsNullOrEmpty(this.pageParams.Filter) && !this.pageParams.IfMult)
            {
                IHashObject selectETypeInfo = this.GetLastSelectEtypeInfo();
                if (selectETypeInfo != null)
                {
                    // Set before ParId goes to the client and before the provider is built from
                    // pageParams, so both use the restored parent.
                    this.pageParams.ParId = selectETypeInfo.GetValue<string>("parid");
                }
            }

            this.AddClientContext("parid", this.pageParams.ParId);
            // The header select-all checkbox appears only in multi-select mode.
            this.Context["ShowHeaderCheckBox"] = this.pageParams.IfMult;
            this.Context["PagerDataSource"] = new ETypeSelectorDataProvider(this.pageParams);
            this.Context["PagerNumericButtonCount"] = 5;
            this.Context.Add("CanAddEType", LimitSetting.LIMIT_EMPLOYEE_BASE_ADD);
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
                // The employee base-info type makes the procedure return this picker's column
                // layout for the current operator, with IsReport 0.
                parameter.Add("@BaseInfoType", (int)BaseInfoTypeEnum.EType);
                table = context.QueryDataTable("Web_SearchSelectorConfig", parameter, null, null, CommandType.StoredProcedure);
            }
            // Returned as JSON rows keyed by column name for the client grid.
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
            // Descending order with TOP 1 picks the greatest UserCode among employees under the
            // given parent, used as a reference when adding.
            string strSql = "select top 1 UserCode from Bas_Employee where ParId=@partypeId order by UserCode desc";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@partypeId", partypeId);
            string code = "";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                code = context.ExecuteScalar<string>(strSql, parameters);
            }

            // A null scalar, meaning no employee under that parent, becomes an empty string.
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
            // Same limit check as the department picker; nothing is returned, so any outcome
            // surfaces through the procedure call itself, such as an error it raises.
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
        public void SaveLastSelectEtypeinfo(IHashObject etypeInfo, int selectedIndex)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dbParameters = new SqlDbParameters();
                // Values come from lowercase keys in the client hash, the operator id is taken
                // from the session, and @SelectedIndex is filled from the "autoid" entry.
                dbParameters.Add("@EID", etypeInfo.GetValue<string>("eid"));
                dbParameters.Add("@parid", etypeInfo.GetValue<string>("parid"));
                dbParameters.Add("@usercode", etypeInfo.GetValue<string>("usercode"));
                dbParameters.Add("@fullname", etypeInfo.GetValue<string>("fullname"));
                dbParameters.Add("@operatorid", SessionManager.EID);
                dbParameters.Add("@SelectedIndex", etypeInfo.GetValue<int>("autoid"));
                context.ExecuteNonQueryProcedure("GP_SaveLastSelectEtype", dbParameters);
            }
        }

        [WebMethod]
        [NeedSyncProxy]
        public IHashObject GetLastSelectEtypeInfo()
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                IHashObject selectETypeInfo = new HashObject();
                SqlDbParameters dbPar = new SqlDbParameters();
                dbPar.Add("@operatorid", SessionManager.EID);

                //得到角色不管业务编号
                string sql = "SELECT MangerETypeID FROM dbo.Sys_Loginuser WHERE EID = @operatorid";
                // MangerETypeID decides below whether the remembered employee must also fall
                // within F_EType_All for this operator.
                DataRow drMangerID = context.ExecuteFirstRowSQL(sql, dbPar);

                //获取上次智能下拉人员信息
                sql = @"           SELECT TOP 1
                                                RE.EID ,
                                                E.ParId ,
                                                E.UserCode ,
                                                E.FullName ,
                                                RE.OperatorId ,
                                                RE.SelectedIndex
                                        FROM     dbo.Sys_RecordLastSelectEType RE
                                                INNER JOIN dbo.Bas_Employee E ON RE.EID = E.EID";
                // Unlike the department version, the value compared here is "00001", and the join
                // matches on TypeId rather than on the employee id.
                if (drMangerID["mangeretypeid"].ToString() != "00001")
                {
                    sql += "   INNER JOIN dbo.F_EType_All(@operatorid) FE ON FE.TypeId = E.typeId ";
                }

                // Deleted employees are skipped; in that case no row comes back and the hash stays
                // empty.
                sql += " WHERE RE.OperatorId = @operatorid AND E.deleted = 0; ";
                DataRow dr = context.ExecuteFirstRowSQL(sql, dbPar);

                if (dr != null)
                {
                    selectETypeInfo["eid"] = dr["eid"];
                    selectETypeInfo["parid"] = dr["parid"];
                    selectETypeInfo["usercode"] = dr["usercode"];
                    selectETypeInfo["fullname"] = dr["fullname"];
                    selectETypeInfo["operatorid"] = dr["operatorid"];
                    selectETypeInfo["selectedindex"] = dr["selectedindex"];
                }


                // If no Bas_Employee row has the saved parid as its ParId, the TOP 1 probe returns
                // nothing and parid falls back to "00000"; otherwise the saved parent stands.
                if (selectETypeInfo.ContainsKey("parid") && !string.IsNullOrEmpty(selectETypeInfo.GetValue<string>("parid", "")))
                {
                    sql = "SELECT TOP 1 1 FROM Bas_Employee WHERE parid=@parid";
                    SqlDbParameters parIdParameters = new SqlDbParameters();
                    parIdParameters.Add("@parid", selectETypeInfo.GetValue<string>("parid", ""));
                    object flag = context.ExecuteFirstRowSQL(sql, parIdParameters);
                    if (flag == null || flag == DBNull.Value || string.IsNullOrEmpty(flag.ToString()))
                    {
                        selectETypeInfo["parid"] = "00000";
                    }
                }

                return selectETypeInfo;
            }
        }
    }
}
