/*
 * Serves the page that edits column rules for one operator, or the required-field rules when EID
 * is zero or negative. Initialize fills the module tree from a stored procedure. The client then
 * calls GetDetailPartList to learn which grids of a page have configurable columns,
 * GetDetailPartColumnList to load each column's switches and current values, and Save to replace
 * that page's stored rows for the sent detail parts in one transaction. Both read methods apply
 * the same column filters to the ColumnConfigHelper config. ConvertValue turns each attribute
 * string into ColumnAttributeValue flags.
 */
using Galbenia.Language;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations.Dto;
using TelriDor.Web.Config.ControlsEx;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Languages.ColumnConfig;
using TelriDor.Web.Languages.Dto;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;
namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations;

public class LimitBillColumnConfig : ParamsPagerController<LimitBillColumnPageParam>
{
    public override void Initialize()
    {
        base.Initialize();
        Context["EID"] = pageParams.EID;
        // EID zero or negative switches the page to required-field mode: a different title, and
        // IsShowRequire set so the require switch is shown.
        Context["title"] = pageParams.EID <= 0 ? "单据基础资料必填设置" : "单据列控制设置";
        Context["text"] = $"设置操作员【{pageParams.EFullName}】单据列控制";
        // The tree is built from the procedure's pagename, pageid and parentid columns.
        Context["ModuleList"] = new DbTreeDataSource(GetModuleList(), "pagename", "pageid", "parentid", "");
        Context["IsShowRequire"] = pageParams.EID <= 0;
    }
    
    #region 数据查询

    /// <summary>
    /// Runs Web_QueryLimitModule with the page's EID and returns its rows unchanged; the context is
    /// disposed when the method returns.
    /// </summary>
    private DataTable GetModuleList()
    {
        using var dbcontext = IocInstance.Resolve<IDbContextFactory>().Create();
        var param = new SqlDbParameters();
        param.Add("@EID", pageParams.EID);

        var dt = dbcontext.QueryDataTable("Web_QueryLimitModule", param, commandType: CommandType.StoredProcedure);
        return dt;
    }
    #endregion

    #region 页面WebMethod

    /// <summary>
    /// 获取单据不同DetailPart的字段列表
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [Galbenia.Web.Ajax.WebMethod]
    public DataTable GetDetailPartList(LimitBillColumnConfigDetailPartInput input)
    {
        using var dbcontext = IocInstance.Resolve<IDbContextFactory>().Create();

        // Despite its name, this array only lists the five output columns; each row carries the
        // page identity plus one grid's caption, id and DetailPart.
        var excludeColumn = new string[] { "PageID", "ColumnPage", "TableCaption", "GridConfigID", "DetailPart" };
        var dataTable = new DataTable();
        foreach (var columnName in excludeColumn)
        {
            dataTable.Columns.Add(columnName);
        }
        // Each entry in Tables is one grid of the page, and each grid can add at most one row.
        var tableConfigs = ColumnConfigHelper.GetConfig(input.PageID, input.ColumnPage);
        foreach (var table in tableConfigs.Tables)
        {
            foreach (var column in table.Columns)
            {
                // Columns whose IsConfigShow includes the False flag never appear in the
                // configuration lists.
                if (ConvertValue(column.IsConfigShow, ColumnAttributeValue.False))
                {
                    continue;
                }
                // Required-field mode keeps only columns whose IsRequire includes AllowSet.
                if (input.EID <= 0 && !ConvertValue(column.IsRequire, ColumnAttributeValue.AllowSet))
                {
                    continue;
                }
                // Per-operator mode keeps a column if either its visibility or its editability
                // includes AllowSet.
                if (input.EID > 0 && !ConvertValue(column.IsVisible, ColumnAttributeValue.AllowSet) && !ConvertValue(column.IsModify, ColumnAttributeValue.AllowSet))
                {
                    continue;
                }
                // A ConfigurationKey gates the column on a user setting. With a ConfigurationValue
                // list, the setting's string must be one of its comma-separated entries: list
                // "A,B" keeps the column when the setting is "B" and drops it when it is "C".
                // Without a list, the setting is read as a bool and must be true.
                if (!string.IsNullOrWhiteSpace(column.ConfigurationKey))
                {
                    if (!string.IsNullOrWhiteSpace(column.ConfigurationValue))
                    {
                        if (!column.ConfigurationValue.Split(',').Contains(TelriDor.Web.Config.UserConfigSetting.Setting.GetValue<string>(column.ConfigurationKey)))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (!TelriDor.Web.Config.UserConfigSetting.Setting.GetValue<bool>(column.ConfigurationKey))
                        {
                            continue;
                        }
                    }
                }
                // Columns with a LimitKey are skipped without ending the scan. The first surviving
                // column without one adds the grid's row, and break moves on to the next grid, so
                // a grid with no such column is left out.
                if (string.IsNullOrWhiteSpace(column.LimitKey))
                {
                    var row = dataTable.NewRow();
                    row["PageID"] = input.PageID;
                    row["ColumnPage"] = input.ColumnPage;
                    row["TableCaption"] = table.Caption;
                    row["GridConfigID"] = table.GridConfigID;
                    row["DetailPart"] = table.DetailPart;
                    dataTable.Rows.Add(row);
                    break;
                }
            }
        }
        // Rows follow the order of the config's Tables.
        return dataTable;
    }



    /// <summary>
    /// 获取Detail的字段列表
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [Galbenia.Web.Ajax.WebMethod]
    public List<LimitBillColumnConfigDetailPartOutPut> GetDetailPartColumnList(LimitBillColumnConfigDetailPartInput input)
    {
        var columnXmlConfig = ColumnConfigHelper.GetConfig(input.PageID, input.ColumnPage);
        // Only the first grid whose DetailPart matches is used.
        var columnXmlConfigTable = columnXmlConfig.Tables.FirstOrDefault(a => a.DetailPart == input.DetailPart);

        var list = new List<LimitBillColumnConfigDetailPartOutPut>();
        // With no matching grid, an empty list returns before any database access.
        if (columnXmlConfigTable == null)
        {
            return list;
        }
        using var dbcontext = IocInstance.Resolve<IDbContextFactory>().Create();
        // Loads this operator's saved rows for the grid; the lookup below uses only their
        // ColumnDataField and their IsVisible, IsModify and IsRequire values.
        var sql = $"SELECT * from Sys_LimitColumnUser where PageID=@PageID and DetailPart=@DetailPart and EID=@EID";
        var param = new SqlDbParameters();
        param.Add("@PageID", input.PageID);
        param.Add("@DetailPart", input.DetailPart); 
        param.Add("@EID", input.EID);
        var limitColumnUser = dbcontext.Query<LimitBillColumnConfigDetailPartOutPut>(sql, param).ToList();

        foreach (var item in columnXmlConfigTable.Columns)
        {
            // Same filters as GetDetailPartList, applied column by column.
            if (ConvertValue(item.IsConfigShow, ColumnAttributeValue.False))
            {
                continue;
            }
            if (input.EID <= 0 && !ConvertValue(item.IsRequire, ColumnAttributeValue.AllowSet))
            {
                continue;
            }
            if (input.EID > 0 && !ConvertValue(item.IsVisible, ColumnAttributeValue.AllowSet) && !ConvertValue(item.IsModify, ColumnAttributeValue.AllowSet))
            {
                continue;
            }
            // Saved settings are matched by DataField; if several rows share it, the first one
            // wins.
            var findLimitColumnUser = limitColumnUser.FirstOrDefault(a => a.ColumnDataField == item.DataField);
            //判断控制
            if (!string.IsNullOrWhiteSpace(item.ConfigurationKey))
            {
                if (!string.IsNullOrWhiteSpace(item.ConfigurationValue))
                {
                    if (!item.ConfigurationValue.Split(',').Contains(TelriDor.Web.Config.UserConfigSetting.Setting.GetValue<string>(item.ConfigurationKey)))
                    {
                        continue;
                    }
                }
                else
                {
                    if (!TelriDor.Web.Config.UserConfigSetting.Setting.GetValue<bool>(item.ConfigurationKey))
                    {
                        continue;
                    }
                }
            }
            // Only columns without a LimitKey are returned.
            if (string.IsNullOrWhiteSpace(item.LimitKey))
            {
                // Each IsX flag tells whether the switch may be changed (AllowSet). Each IsX_Val
                // is the saved value or, with no saved row, whether the attribute includes True.
                // An empty column GridConfigID falls back to the grid's, and a LangID sends the
                // caption through AppLanguage.GetText with the caption as second argument.
                list.Add(new LimitBillColumnConfigDetailPartOutPut()
                {
                    PageID = input.PageID,
                    DetailPart = input.DetailPart,
                    GridConfigID = string.IsNullOrWhiteSpace(item.GridConfigID) ? columnXmlConfigTable.GridConfigID : item.GridConfigID,
                    ColumnDataField = item.DataField,
                    ColumnName = string.IsNullOrWhiteSpace(item.LangID) ? item.Caption : AppLanguage.GetText(item.LangID, item.Caption),
                    IsVisible = ConvertValue(item.IsVisible, ColumnAttributeValue.AllowSet),
                    IsVisible_Val = findLimitColumnUser == null ? ConvertValue(item.IsVisible, ColumnAttributeValue.True) : findLimitColumnUser.IsVisible,
                    IsModify = ConvertValue(item.IsModify, ColumnAttributeValue.AllowSet),
                    IsModify_Val = findLimitColumnUser == null ? ConvertValue(item.IsModify, ColumnAttributeValue.True) : findLimitColumnUser.IsModify,
                    IsRequire = ConvertValue(item.IsRequire, ColumnAttributeValue.AllowSet),
                    IsRequire_Val = findLimitColumnUser == null ? ConvertValue(item.IsRequire, ColumnAttributeValue.True) : findLimitColumnUser.IsRequire
                });
            }
        }

        return list;
    }
    #endregion

    #region 数据提交

    /// <summary>
    /// 保存
    /// </summary>
    /// <param name="input"></param>
    [Galbenia.Web.Ajax.WebMethod]
    public ResultInfo Save(LimitBillColumnConfigInput input)
    {

        var result = new ResultInfo();

        //转换成Sys_LimitColumnUser类对象
        var detailParts = input.Details.Select(a => a.DetailPart).Distinct(); //现有DetailPart集合，用于删除操作
        // Deferred LINQ, enumerated by the insert below; ShowOrder is not set, so inserted rows
        // carry 0.
        var limitFunctions = input.Details.Select(a => new Sys_LimitColumnUser
        {
            EID = input.EID,
            PageID = a.PageID,
            DetailPart = a.DetailPart,
            GridConfigID = a.GridConfigID.AsEmptyTrimIfNull(),
            ColumnDataField = a.ColumnDataField,
            ColumnName = a.ColumnName,
            IsVisible = a.IsVisible,
            IsModify = a.IsModify,
            IsRequire = a.IsRequire,
        });

        using var dbcontext = IocInstance.Resolve<IDbContextFactory>().Create();
        try
        {
            dbcontext.BeginTransaction();
            // Deletes the operator's rows only for the first detail's PageID and the DetailParts
            // being saved, so other pages and grids keep their settings; all details are expected
            // to share one page.
            dbcontext.Deleteable<Sys_LimitColumnUser>(dbcontext.Transaction).Where(a => a.EID == input.EID && a.PageID == input.Details.FirstOrDefault().PageID && detailParts.Contains(a.DetailPart)).Execute();
            // The insert shares the delete's transaction, so a failed insert also rolls back the
            // delete.
            dbcontext.InsertableRange(limitFunctions, dbcontext.Transaction).Execute();
            dbcontext.Commit();
            //清除缓存
            IocInstance.Resolve<ControlsLimitConfiguration>().ClearUserLimitControlCache(input.EID);
            result.Success("保存成功！");
        }
        catch (Exception)
        {
            // Any failure in the delete or insert rolls back and returns a generic error message;
            // the exception is not logged here.
            dbcontext.Rollback();
            result.Error("保存失败，请稍后重试！");
        }

        return result;
    }

    /// <summary>
    /// 刷新缓存
    /// </summary>
    [Galbenia.Web.Ajax.WebMethod]
    public void Refresh()
    {
        // Calls ColumnConfigHelper.ClearConfig; it leaves the Sys_LimitColumnUser rows and the
        // per-operator limit cache alone.
        ColumnConfigHelper.ClearConfig();
    }
    #endregion

    #region 私有方法

    /// <summary>
    /// Parses the attribute string by enum name, and HasFlag is true only when every bit of flag is
    /// set, e.g. "AllowSet" tested with AllowSet gives true. A null or unknown name makes
    /// Enum.Parse throw, which ends the calling WebMethod.
    /// </summary>
    private bool ConvertValue(string value, ColumnAttributeValue flag)
    {
        var attribute = (ColumnAttributeValue)Enum.Parse(typeof(ColumnAttributeValue), value);
        return attribute.HasFlag(flag);
    }
    #endregion
}
