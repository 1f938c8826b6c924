/*
 * Edits one employee's data-range rights across 19 category tabs. Initialize puts the employee and
 * several configuration switches on the page. It then builds one data provider per tab, Flag 0 to
 * 18, under the keys dataSource1 to dataSource19; each provider picks a stored procedure by its
 * Flag. The web methods remove or save a tab's settings through MultiLevelRangeSettingsHelper,
 * save several tabs in sequence, and change product-rights flags in Sys_PType_L. After each
 * product-rights change, IsAll and IsAddNew are worked out again across the whole table.
 */
using System;
using Galbenia.Common;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using System.Data;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using Galbenia.Web;
using TelriDor.DbConnection;
using TelriDor.Web.Logger;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    public class MultiLevelRangeSettings : ParamsPagerController<MultiLevelRangeSettingsPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["eid"] = pageParams.EId;
            Context["etypeid"] = pageParams.ETypeId;
            Context["fullname"] = pageParams.FullName;
            // Both values come from the Assets setting: when it is 1, ifassetsinit is true and the
            // grid width is 1120; otherwise it is false and the width is 1040.
            Context["ifassetsinit"] = UserConfigSetting.Assets == 1;
            Context["GridWith"] = UserConfigSetting.Assets == 1 ? 1120 : 1040;
            Context["isT9"] = VersionInfo.IsS9Version();
            // Reads the limits of the signed-in operator, not of the employee being edited.
            Context["UserMultiLimit"] = getUserMulitLimit();
            // Inverted, so true means finance is not enabled.
            Context["finance"] = !UserConfigSetting.Finance;//不启用财务
            Context["commoditydatapermissiontofinemanagement"] = UserConfigSetting.commoditydatapermissiontofinemanagement;//商品资料权限关联商品财务权限

            // The bound is inclusive, so 19 providers are built; key i+1 holds Flag i, so Flag 16,
            // the bank tab, lands in dataSource17.
            for (int i = 0; i <= 18; i++)
            {
                // Each tab needs its own parameter object so its Flag differs. Only EId is copied;
                // the other fields keep their defaults, apart from OperateId, which the
                // constructor sets.
                MultiLevelRangeSettingsPageParam pageParameter = new MultiLevelRangeSettingsPageParam();
                pageParameter.EId = pageParams.EId;
                pageParameter.Flag = i;
                Context[string.Format("dataSource{0}", i + 1)] = new MultiLevelRangeSettingsDataProvider(pageParameter);
            }

            Context["ptypeRange"] = GetPtypeRangeCheckBox(pageParams.EId);
            // True only when ProdcutClassify is "1" or "999".
            Context["ProdcutClassify"] = (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999");
        }
      


        /// <summary>
        /// Calls the checkbox procedure for the employee and returns only the first row, as a
        /// HashObject.
        /// </summary>
        [WebMethod]
        public HashObject GetPtypeRangeCheckBox(int eid)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@eid", eid);
                var role = dbContext.Select("GP_Ptype_UserRangeCheckBox_Query", parameters, null, null, CommandType.StoredProcedure);
                return role[0] as HashObject;
            }
        }

        /// <summary>
        /// Reads the first column of the first row of the assets setting. It returns false when
        /// that value is "1" and true otherwise, the opposite sense from the ifassetsinit value set
        /// in Initialize.
        /// </summary>
        private bool ifAssetsInit()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                string sql = @"SELECT SubValue FROM dbo.Sys_Userconfig WHERE SubName='assets'";
                var role = dbContext.ExecuteFirstRowSQL(sql);
                return role[0].ToString()=="1"?false:true;
            }
        }

        /// <summary>
        /// Returns the Manger* limit columns for the signed-in operator, or an empty HashObject
        /// when no row matches, so the page always gets an object.
        /// </summary>
        private IHashObject getUserMulitLimit()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var result = dbContext.SelectFirstRow(string.Format(@"  SELECT
                                            MangerETypeID, MangerPTypeID, MangerKTypeID	,
	                                        MangerSTypeID,MangerDTypeID,MangerClientBID,
	                                        MangerProviderBID,MangerATypeID,MangerRevenue,
	                                        MangerOwnerEquity,MangerExpense,MangerIncome,
	                                        MangerCpaital,MangerOtherCpaital,MangerLiabilities,
	                                        MangerPay,MangerBankID
	                                        FROM sys_loginuser
	                                        WHERE eid ={0}", SessionManager.EID));
                if (result == null)
                {
                    result = new HashObject();
                }
                return result;
            }
        }

        //清除
        [WebMethod]
        public int RemoveMultiLevelSettings(HashObject data)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The helper runs on this call's context, and its int result goes back to the
                // client unchanged.
                MultiLevelRangeSettingsHelper msh = new MultiLevelRangeSettingsHelper(dbContext);
                return msh.RemoveSettings(data);
            }
        }

        [WebMethod]
        public int SaveMultiLevelSettings(HashObject data)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                MultiLevelRangeSettingsHelper msh = new MultiLevelRangeSettingsHelper(dbContext);
                return msh.SaveSettings(data);
            }
        }

        /// <summary>
        /// Saves tabs 0 to tabCount-1 in turn on the same data object. After the first non-zero
        /// result it skips the remaining tabs, and tabs already saved are not undone. For example,
        /// with tabCount 3 and tab 1 returning 2, tab 2 is skipped and the result is false. With
        /// tabCount 0 the result is true.
        /// </summary>
        [WebMethod]
        public bool BatchSaveMultiLevelSettings(int tabCount, HashObject data)
        {
            bool bool_true = true;
            for (int i = 0; i < tabCount; i++)
            {
                if (bool_true)
                {
                    // data is changed in place, so afterwards its "type" holds the last tab that
                    // was attempted.
                    data["type"] = i;

                    if (SaveMultiLevelSettings(data) != 0)
                    {
                        bool_true = false;
                    }
                    else
                        bool_true = true;
                }
            }
            return bool_true;
        }

        /// <summary>
        /// 联动修改商品资料权限(子)栏目
        /// </summary>
        [WebMethod]
        public void SavePtypeColumnChange(HashObject data)
        {
            // Sets one column on the single row matching both eid and typeid; when datafield is
            // 'isall', the six detail flags on that row are set as well. The last three statements
            // have no EID filter and run over every row in the table.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@value", data.GetValue<int>("value", 0));
                // datafield is used twice: as the column name through QuoteColumnName, and as
                // @datafield for the 'isall' test. Both default to "isall".
                parameters.Add("@datafield", data.GetValue<string>("datafield", "isall"));
                parameters.Add("@eid", data.GetValue<int>("eid", 0));
                parameters.Add("@typeid", data.GetValue<string>("typeid", ""));
                // Order matters. IsAll is recomputed first and IsAddNew is forced last, so a row
                // with IsClassify 1 and IsAddNew 0 ends with IsAddNew 1 while IsAll stays 0.
                dbContext.Execute(@"  UPDATE dbo.Sys_PType_L SET " + QuoteColumnName(data.GetValue<string>("datafield", "isall")) + @" = @value WHERE EID = @eid AND typeid = @typeid
                                            IF(@datafield = 'isall')
                                            BEGIN
                                            UPDATE dbo.Sys_PType_L SET IsAddNew = @value, IsCanModify = @value, IsClassify = @value, IsStop = @value, IsDelete = @value,IsUse = @value WHERE EID = @eid AND typeid = @typeid
                                            END

                                            UPDATE dbo.Sys_PType_L SET IsAll = 1 WHERE IsAddNew = 1 AND IsCanModify = 1 AND IsClassify = 1 AND IsStop = 1 AND IsDelete = 1 AND IsUse = 1
                                            UPDATE dbo.Sys_PType_L SET IsAll = 0 WHERE IsAddNew = 0 OR  IsCanModify = 0 OR  IsClassify = 0 OR  IsStop = 0 OR  IsDelete = 0 OR  IsUse = 0
                                            UPDATE dbo.Sys_PType_L SET IsAddNew = 1 WHERE IsClassify = 1
                                         ", parameters);
            }
        }

        /// <summary>
        /// 商品资料权限联动修改
        /// </summary>
        /// <param name="data"></param>
        [WebMethod]
        public void SavePtypeRange(HashObject data)
        {
            // Same as the single-row version, but the first update and the 'isall' branch cover
            // every typeid row of the employee.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@value", data.GetValue<int>("value", 0));
                parameters.Add("@datafield", data.GetValue<string>("datafield", "isall"));
                parameters.Add("@eid", data.GetValue<int>("eid", 0));
                dbContext.Execute(@"UPDATE dbo.Sys_PType_L SET " + QuoteColumnName(data.GetValue<string>("datafield", "isall")) + @" = @value WHERE EID = @eid
                                        IF(@datafield = 'isall')
                                        BEGIN
                                        UPDATE dbo.Sys_PType_L SET IsAddNew = @value, IsCanModify = @value, IsClassify = @value, IsStop = @value, IsDelete = @value,IsUse = @value WHERE EID = @eid
                                        END

                                        UPDATE dbo.Sys_PType_L SET IsAll = 1 WHERE IsAddNew = 1 AND IsCanModify = 1 AND IsClassify = 1 AND IsStop = 1 AND IsDelete = 1 AND IsUse = 1
                                        UPDATE dbo.Sys_PType_L SET IsAll = 0 WHERE IsAddNew = 0 OR  IsCanModify = 0 OR  IsClassify = 0 OR  IsStop = 0 OR  IsDelete = 0 OR  IsUse = 0
                                        UPDATE dbo.Sys_PType_L SET IsAddNew = 1 WHERE IsClassify = 1
                                       ", parameters);
            }
        }

        /// <summary>
        /// Wraps the name in brackets and doubles any ']', so "Is]Use" becomes "[Is]]Use]" and null
        /// becomes "[]".
        /// </summary>
        private static string QuoteColumnName(string columnName)
        {
            return "[" + (columnName ?? string.Empty).Replace("]", "]]") + "]";
        }
    }

    [Serializable]
    public class MultiLevelRangeSettingsPageParam : PageBaseParams
    {
        public MultiLevelRangeSettingsPageParam()
        {
            OperateId = SessionManager.EID;
        }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperateId { get; set; }
        /// <summary>
        /// 雇员名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 雇员类别
        /// </summary>
        public string ETypeId { get; set; }
        /// <summary>
        /// 雇员ID
        /// </summary>
        public int EId { get; set; }

        public int Flag { get; set; }
    }

    /// <summary>
    /// 多级分类权限数据源提供者
    /// </summary>
    [Serializable]
    public class MultiLevelRangeSettingsDataProvider : MemoryDataProviderBase<MultiLevelRangeSettingsPageParam>
    {
        /// <summary>
        /// Set once in the constructor; Query reads only this, not queryParams.
        /// </summary>
        protected MultiLevelRangeSettingsPageParam Params { get; set; }

        public MultiLevelRangeSettingsDataProvider(MultiLevelRangeSettingsPageParam pageParams)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams, false)
        {
            this.Params = pageParams;
        }

        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@UserID", Params.EId);
            parameters.Add("@Type", Params.Flag);

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {

                DataTable retData = new DataTable();
                if (Params.Flag == 16)
                {
                    retData = dbContext.QueryDataTable("GP_BankRange_Query", parameters, null, null, CommandType.StoredProcedure);
                }
                else if (Params.Flag == 2)
                {
                    retData = dbContext.QueryDataTable("GP_Ptype_UserRange_Query", parameters, null, null, CommandType.StoredProcedure);
                }
                else
                {
                    retData = dbContext.QueryDataTable("GP_UserRange_Query", parameters, null, null, CommandType.StoredProcedure);
                }
                return retData;
            }
        }

        /// <summary>
        /// Stores the argument in queryParams, which Query does not read, so the rows returned
        /// still follow the constructor's Params.
        /// </summary>
        public override void SetQueryParams(MultiLevelRangeSettingsPageParam argument)
        {
            this.queryParams = argument;
        }
    }
}
