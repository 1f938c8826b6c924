/*
 * Backs the product column selector page. Initialize reads the page parameters, user configuration
 * and permission settings, then fills Context with flags, price masks, custom column labels and a
 * data provider built from pageParams. The WebMethods answer later client calls for column config,
 * category paths, child products, permission ranges, query type and the last selected product.
 * Every database call resolves a fresh context from IocInstance and disposes it before returning,
 * so no connection is shared between calls. Initialize may replace pageParams.ParId before
 * anything reads it, so the client context and the data provider start from the same category.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.BasicConfigModules.Application;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Columns
{
    public partial class PTypeColumnSelector : ReportBaseController<PTypeColumnSelectorPageParam>
    {
        private BillType billType;

        public override void Initialize()
        {
            base.Initialize();
            billType = pageParams.BillType;

            // 通过配置文件的方式控制是否启用记录上次选中的商品功能
            if (string.IsNullOrEmpty(pageParams.Filter) && UserConfigSetting.RecordLastSelectPtypeNew)
            {
                // This runs only when the page opens without a filter and the config switch is on.
                // The saved pick then replaces pageParams.ParId, and it must do so before the
                // client context and the data provider are built below, because both read ParId.
                // An empty parid, including the empty hash returned when nothing was saved, leaves
                // the passed ParId in place.
                IHashObject dataRow = GetLastSelectPtypeInfo((int)pageParams.BillType, pageParams.InOrOut);
                if (dataRow != null && !string.IsNullOrEmpty(dataRow.GetValue<string>("parid", "")))
                {
                    pageParams.ParId = dataRow.GetValue<string>("parid", "");
                }
            }
          
            AddClientContext("parid", pageParams.ParId);

            Context["billtype"] = (int)(pageParams.BillType);
            Context["DataSource"] = new PTypeColumnSelectorDataProvider(pageParams);
            Context["sysCount"] = 5;
            Context["ifmult"] = pageParams.IfMult;
            Context["insuranceVis"] = false;
            Context["AddPtypeVisible"] = LimitSetting.LIMIT_PTYPE_BASE_ADD;
            Context["MangerPTypeID"]=ReturnUserRange();
            Context["remembercheck"] = UserConfigSetting.PtypeRememberCheckDefault;
            Context["costing"] = UserConfigSetting.Costing == 4;//采购品种是否显示成本价
            Context["IsIni"] = pageParams.isIni == 1;
            // Initial mode (isIni == 1) turns all three zero-stock switches off. Otherwise the
            // workshop and subcontract switches also need ProdcutClassify to be "1" or "999".
            // Example: isIni 0, ShowWorkshopZero true and ProdcutClassify "2" give false.
            Context["showzero"] = pageParams.isIni == 1 ? false : pageParams.ShowZero;
            Context["showworkshopzero"] = pageParams.isIni == 1 ? false : pageParams.ShowWorkshopZero
                && (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999");//1：是否启用生产（仓库管理）、999：专用设置启用厂内三列
            Context["showsubcontractzero"] = pageParams.isIni == 1 ? false : pageParams.ShowSubcontractZero
                && (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999");//1：是否启用生产（仓库管理）、999：专用设置启用厂内三列
            // Each price mask is an empty string when the user holds the matching view permission
            // and "****" when not, so the value itself carries the permission outcome.
            Context["ReplaceRecentSalePrice"] = LimitSetting.LIMIT_CHECKREC_SALE_PRICE ? "" : "****";
            Context["ReplaceRecentBuyPrice"] = LimitSetting.LIMIT_CHECKRECPRICE ? "" : "****";
            Context["ReplaceRecentCostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";

            // buySaleBillTypes is exactly the union of buyBillTypes and saleBillTypes below. A
            // type added to one of those lists must also go here, or IsBuyOrSale and
            // IsBtypeSelected will disagree with IsBuy and ReplaceBPrice.
            int[] buySaleBillTypes = new int[] { 300, 305, 215, 11, 45, 160, 301, 34, 6,161 };
            Context["IsBuyOrSale"] = buySaleBillTypes.Contains((int)pageParams.BillType);
            var buyBillTypes = new int[] { 301, 34, 6 ,161};
            var saleBillTypes = new int[] { 300, 11, 45, 160, 215 , 305};
            //是否选了供应商
            Context["IsBuy"] = buyBillTypes.Contains((int)pageParams.BillType) && pageParams.DealBId > 0;
            // ReplaceBPrice is masked unless both checks pass: buy types need
            // LIMIT_CHECKCOSTPRICE, sale types need LIMIT_CHECKSALEPRICE, and any other type
            // passes both. Example: type 301 without cost permission gives isTransferPrice false
            // and "****"; type 300 with sale permission gives "".
            var isTransferPrice = buyBillTypes.Contains((int)pageParams.BillType) ? LimitSetting.LIMIT_CHECKCOSTPRICE : true;//根据购销单的不同来确定价格的权限，购：进价管理权限，销：售价
            Context["ReplaceBPrice"] = (saleBillTypes.Contains((int)pageParams.BillType) ? LimitSetting.LIMIT_CHECKSALEPRICE : true) && isTransferPrice
                ? "" : "****";
            // True only for a type in buySaleBillTypes with a positive DealBId, so unlike IsBuy it
            // also covers the sale types.
            Context["IsBtypeSelected"] = pageParams.DealBId > 0
                && buySaleBillTypes.Contains((int)pageParams.BillType);

            #region 查询方式

            //查询方式
            int billquerytype = GetQueryType();
            // Holds the value GetQueryType reads for this user; SaveQueryType is the WebMethod
            // that replaces it.
            Context["billquerytype"] = billquerytype;

            #endregion 

            #region 自定义字段

            //自定义单头
            IHashObjectList balUDgrid = GetCustomControls();
            // The loop walks ten slots for the custom header fields ud11 to ud20, and j counts
            // down the rows GetCustomControls returned, so only the first min(count, 10) slots
            // read a row. A used row writes its displayname under the column name itself. An
            // unused row (blanked by the SQL CASE) or a missing one writes the placeholder under
            // "UD" + (i + 10) and clears the flag; for example, slot 4 writes "UD14" and sets
            // isShowUD4 to false.
            var num = 0;
            int j = balUDgrid.Count;
            for (int i = 1; i <= 10; i++)
            {
                if (j > 0)
                {
                    object udFieldName = balUDgrid[i - 1].GetValue<string>("userdefinecolumnname");
                    if (udFieldName.ToString() != "")
                    {
                        Context[udFieldName.ToString()] = balUDgrid[i - 1].GetValue<string>("displayname").ToString();
                        Context["isShowUD" + i] = true;
                    }
                    else
                    {
                        num = i + 10;
                        Context["UD" + num] = "文本未启用";
                        Context["isShowUD" + i] = false;
                    }
                }
                else
                {
                    num = i + 10;
                    Context["UD" + num] = "文本未启用";
                    Context["isShowUD" + i] = false;
                }
                j -= 1;
            }

            #endregion
        }

        /// <summary>
        /// 重写ReportBaseController的GetPageInfo方法
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            // Returns a new ReportPageInfo with only its constructor defaults; no page info values
            // are set here.
            ReportPageInfo reportPageInfo = new ReportPageInfo();

            return reportPageInfo;
        }


        /// <summary>
        /// 获取自定义列
        /// </summary>
        public static IHashObjectList GetCustomControls()
        {
            // Joins Sys_Column_UserDefine with the ten names ud11 to ud20 split from a comma list,
            // for ConfigModuleID '1' only, ordered by name. A column whose IsUsed is not 1 comes
            // back with an empty userdefinecolumnname, which Initialize treats as unused.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameter = new SqlDbParameters();
                return context.Select(@"SELECT  z.displayname,case when z.IsUsed=1 then  z.userdefinecolumnname else '' end as userdefinecolumnname FROM Sys_Column_UserDefine  z                     
                                     inner join   dbo.f_split('ud11,ud12,ud13,ud14,ud15,ud16,ud17,ud18,ud19,ud20',',')b on z.userdefinecolumnname=b.a  WHERE z.ConfigModuleID = '1'  order by z.userdefinecolumnname ", parameter);
            }
        }
        /// <summary>
        /// 获取商品管理范围
        /// </summary>
        public string ReturnUserRange()
        {
            // Reads the current user's MangerPTypeID from Sys_Loginuser, with "00000" as the
            // GetValue default. GetLastSelectPtypeInfo compares the same column against "00000" to
            // decide whether to restrict products to the user's range.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameter = new SqlDbParameters();
                parameter.Add("@eid", SessionManager.EID);
                return context
                    .SelectFirstRow(@"SELECT MangerPTypeID FROM dbo.Sys_Loginuser WHERE EID = @eid ", parameter)
                    .GetValue<string>("mangerptypeid", "00000");
            }
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // The id is the prefix, then the text of BillType.ToString(), then a fixed "_0"
            // suffix, so each bill type gets its own column selector configuration.
            var configId = "LIMIT_PTYPE_COLUMN_SELECTOR" + pageParams.BillType.ToString();
            return string.Format("{0}_0", configId);
        }

        [WebMethod]
        public string GetGridColumnConfig(int billtype)
        {
            // Runs Web_SearchSelectorConfig for the current user as a non-report column request
            // for base info type 1. It returns the resulting DataTable serialized by Json.NET,
            // which writes it as an array of row objects.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameter = new SqlDbParameters();

                parameter.Add("@OperatorID", SessionManager.EID);
                parameter.Add("@IsReport", 0);
                parameter.Add("@BaseInfoType", 1);
                parameter.Add("@BillType", billtype);
                parameter.Add("@isgetcolunm", 1);

                var dt = context.QueryDataTable("Web_SearchSelectorConfig", parameter, commandType: CommandType.StoredProcedure);
                return Newtonsoft.Json.JsonConvert.SerializeObject(dt);
            }
        }

        /// <summary>
        /// 获取类别下最大的商品编号
        /// </summary>
        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // Sorting UserCode descending and taking the top row picks the highest code among
            // products whose ParId equals partypeId. When the scalar comes back null, as with no
            // such product, the method returns an empty string.
            var sql = "select top 1 UserCode from Bas_PType where ParId=@partypeId order by UserCode desc";
            var parameter = new SqlDbParameters();
            parameter.Add("@partypeId", partypeId);
            var userCode = "";
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                userCode = context.ExecuteScalar<string>(sql, parameter);
            }

            return userCode != null ? userCode : "";
        }
        /// <summary>
        /// 获取选中的商品类别管理范围
        /// </summary>
        [WebMethod]
        public UserRangeDto GetUserRange(string typeid)
        {
            // Returns the permission flags of the first matching Sys_PType_L row; the GetValue
            // default true applies to any flag the row does not supply.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameter = new SqlDbParameters();

                parameter.Add("@typeid", typeid);
                parameter.Add("@eid", SessionManager.EID);

                // Both the exact and the ancestor branch are bounded by EID and Flag, so only the
                // user's own rows qualify. The ancestor test treats a shorter typeid that
                // prefixes @typeid as a parent.
                var sql = @"
                                       SELECT typeid,
                                               flag,
                                               IsAll,
                                               IsAddNew,
                                               IsCanModify,
                                               IsClassify,
                                               IsStop,
                                               IsDelete FROM dbo.Sys_PType_L WHERE EID = @EID AND  Flag = 1 AND ((typeid = @typeid  )
	                                    OR (typeid LIKE LEFT(@typeid,5)+'%' AND LEN(typeid)<LEN(@typeid) AND LEFT(@typeid,LEN(typeid))=typeid))";
                var userInfo = context.SelectFirstRow(sql, parameter);
                var result = new UserRangeDto
                {
                    IsAddNew = userInfo.GetValue<bool>("isaddnew", true),
                    IsCanModify = userInfo.GetValue<bool>("iscanmodify", true),
                    IsDelete = userInfo.GetValue<bool>("isdelete", true),
                    IsAll = userInfo.GetValue<bool>("isall", true),
                    IsClassify = userInfo.GetValue<bool>("isclassify", true),
                    IsStop = userInfo.GetValue<bool>("isstop", true)
                };

                return result;
            }
        }

        /// <summary>
        /// 获取选中的商品类别的全路径
        /// </summary>
        [WebMethod]
        public string GetPath(string typeid)
        {
            // Builds the path from prefixes of typeid taken five characters at a time, looking up
            // each prefix's fullname in bas_ptype. Example: "0000100002" gives the prefixes
            // "00001" and "0000100002", so the result is "＼全部商品＼" plus the first fullname, "＼" and
            // the second fullname. An empty typeid skips the loop and returns only the root label.
            // A length that is not a multiple of five makes the last Substring throw
            // ArgumentOutOfRangeException.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameter = new SqlDbParameters();

                var path = "";

                var typeid1 = "";

                var temp = 5;



                while (typeid.Length > typeid1.Length)
                {
                    typeid1 = typeid.Substring(0, temp);

                    temp = temp + 5;

                    parameter.Add("@typeid", typeid1);

                    path = path + "＼" + context.SelectFirstRow("select fullname from bas_ptype where typeid=@typeid", parameter)["fullname"];

                }
                return "＼" + "全部商品" + path;
            }
        }
        /// <summary>
        /// 采购查询方式：采购点查询方式,销售查询方式
        /// </summary>
        [WebMethod]
        public int GetQueryType()
        {
            // Reads billquerytype from the current user's bas_querytype row with basetype 1, the
            // same row SaveQueryType rewrites.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameter = new SqlDbParameters();
                parameter.Add("@eid", SessionManager.EID);
                parameter.Add("@basetype", 1);
                var sql = @"select billquerytype from bas_querytype where eid = @eid and basetype = @basetype";
                var dataRow = context.ExecuteScalar<int>(sql, parameter);
                return dataRow;
            }
        }

        [WebMethod]
        public string GetChildPtype(int billtype,string typeid,int isshowzero)
        {
            // Asks Web_SearchPType for every child of the category (ShowAllChild 1) with no filter
            // text, using "00000" when typeid is null or empty. Page 1 with a page size of 99999
            // returns the whole list in one page.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameter = new SqlDbParameters();
                parameter.Add("@OperatorID", SessionManager.EID);
                parameter.Add("@BillType", billtype);
                parameter.Add("@SID", 0);
                parameter.Add("@Parid", typeid.IsNullOrEmpty() ? "00000" : typeid);
                parameter.Add("@ShowAllChild", 1);
                parameter.Add("@Filter", "");
                parameter.Add("@isShowZero", isshowzero);
                parameter.Add("@IsReport", 0);
                parameter.Add("@intPageNo", 1);
                parameter.Add("@intPageSize", 99999);
                parameter.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
                var dt = context.QueryDataTable("Web_SearchPType", parameter, commandType: CommandType.StoredProcedure);

                return Newtonsoft.Json.JsonConvert.SerializeObject(dt);
            }
        }
        /// <summary>
        /// 检验权限：新增同级分类和新增下级分类
        /// </summary>
        [WebMethod]
        public void CheckLimitAddCopyCategory(string parid, string typeName, int type)
        {
            // Passes the parent category, base type name, add mode and current user to
            // Web_CheckLimitAddCopyCategory. The method returns nothing, so a refusal can reach
            // the client only as an error raised during the procedure call.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters spParameters = new SqlDbParameters();
                spParameters.Add("@parid", parid);
                spParameters.Add("@baseType", typeName);
                spParameters.Add("@Type", type);
                spParameters.Add("@OperatorID", SessionManager.EID);
                context.ExecuteNonQueryProcedure("Web_CheckLimitAddCopyCategory", spParameters);

            }
        }

        [WebMethod, NeedSyncProxy]
        public void SaveLastSelectPtypeinfo(IHashObject ptypeInfo, int selectedIndex)
        {
            // Sends the chosen product's fields from the client hash to GP_SaveLastSelectPtype
            // together with the current user. billtype is passed as the raw hash value, and
            // isservice defaults to "1" when the hash lacks it.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters spParameters = new SqlDbParameters();

                spParameters.Add("@PID", ptypeInfo.GetValue<string>("pid"));
                spParameters.Add("@parid", ptypeInfo.GetValue<string>("parid"));
                spParameters.Add("@usercode", ptypeInfo.GetValue<string>("usercode"));
                spParameters.Add("@fullname", ptypeInfo.GetValue<string>("fullname"));
                spParameters.Add("@operatorid", SessionManager.EID);
                spParameters.Add("@intBillType", ptypeInfo["billtype"]);
                spParameters.Add("@isservice", ptypeInfo.GetValue<string>("isservice", "1"));

                context.ExecuteNonQueryProcedure("GP_SaveLastSelectPtype", spParameters);
            }
        }
        /// <summary>
        /// 保存采购查询方式：采购点查询方式,销售查询方式
        /// </summary>
        [WebMethod]
        public void SaveQueryType(int QueryType)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Deleting and then inserting in one batch leaves the user with a single basetype
                // 1 row, with the chosen value written to both BILLQUERYTYPE and REPORTQUERYTYPE.
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@QueryType", QueryType);
                parameters.Add("@EID", SessionManager.EID);
                context.Execute(@"
                    DELETE FROM BAS_QUERYTYPE WHERE EID = @EID AND BASETYPE = 1
                    INSERT INTO bas_querytype(EID,BILLQUERYTYPE,REPORTQUERYTYPE,BASETYPE) SELECT @EID,@QueryType,@QueryType,1", parameters);
            }
        }
        [WebMethod, NeedSyncProxy]
        public IHashObject GetLastSelectPtypeInfo(int billtype, int InOrOut)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                var result = new HashObject();
                var parameter = new SqlDbParameters();
                parameter.Add("@operatorid", SessionManager.EID);
          
                // The user's MangerPTypeID decides the query shape: any value other than "00000"
                // adds a join to F_PType_All for this user, which limits the last pick to products
                // that function returns.
                string mangerPTypeIDSql = @"SELECT MangerPTypeID FROM dbo.Sys_Loginuser WHERE EID = @operatorid";
                var mangerPTypeIDRow = context.ExecuteFirstRowSQL(mangerPTypeIDSql, parameter);
                parameter.Add("@operatorid", SessionManager.EID);


                var querySql = @"SELECT TOP 1
                                            rp.PID ,
                                            p.ParId ,
                                            p.UserCode ,
                                            p.FullName ,
                                            rp.EID ,
                                            rp.SelectedIndex
                                    FROM    Sys_RecordLastSelectPType rp
                                            INNER JOIN dbo.Bas_PType p ON p.PID = rp.PID";
                //是否启用管理范围
                if (mangerPTypeIDRow["mangerptypeid"].ToString() != "00000")
                {
                    querySql += @"   INNER JOIN dbo.F_PType_All(@operatorid) pa ON rp.PID = pa.PID ";
                }
                querySql += @" WHERE rp.EID = @operatorid AND deleted = 0 ";
                // Types 34 and 301 exclude products with StopBuy set, and 161 does so only when
                // InOrOut is 2. All other types add no StopBuy filter.
                switch (billtype)
                {
                    case 34:
                    case 301:
                        querySql += " AND StopBuy = 0"; break;
                    case 161:
                        if (InOrOut == 2) { querySql += " AND StopBuy = 0"; };
                        break;
                }

                var dataRow = context.ExecuteFirstRowSQL(querySql, parameter);

                // With no saved choice, the result is an empty hash, and Initialize keeps the
                // passed ParId because it ignores an empty parid.
                if (dataRow != null)
                {
                    result["pid"] = dataRow["pid"];
                    result["parid"] = dataRow["parid"];
                    result["usercode"] = dataRow["usercode"];
                    result["fullname"] = dataRow["fullname"];
                    result["operatorid"] = dataRow["eid"];
                    result["selectedindex"] = dataRow["selectedindex"];
                }

                // When no bas_ptype row has the saved parid as its parid, the value is replaced by
                // "00000", so Initialize then opens "00000" instead.
                if (result.ContainsKey("parid") && !String.IsNullOrEmpty(result.GetValue<string>("parid", "")))
                {
                    querySql = "SELECT TOP 1 1 FROM bas_ptype WHERE parid=@parid";
                    var childParameter = new SqlDbParameters();
                    childParameter.Add("@parid", result.GetValue<string>("parid", ""));
                    object hasChildRow = context.ExecuteFirstRowSQL(querySql, childParameter);
                    if (hasChildRow == null || hasChildRow == DBNull.Value || String.IsNullOrEmpty(hasChildRow.ToString()))
                    {
                        result["parid"] = "00000";
                    }
                }

                return result;
            }
        }
        [WebMethod]
        public int RecentDaysChange(int days = 30)
        {
            // Writes days into every sys_userconfig row whose configname is 'recentdays', with no
            // EID condition, and returns what Execute reports. days defaults to 30 when the client
            // omits it.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameter = new SqlDbParameters();
                parameter.Add("@days", days);
                string sql = @"update sys_userconfig set value = @days WHERE configname = 'recentdays'";
                return context.Execute(sql, parameter);
            }
        }
    }
}
