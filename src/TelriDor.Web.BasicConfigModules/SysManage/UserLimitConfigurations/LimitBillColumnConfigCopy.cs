/*
 * Copies one operator's column-control rows onto other operators. Initialize prepares the operator
 * list through LimitFunctionCopyDataProvider. It also masks operator codes and names with "****"
 * when the matching LimitSetting flags are off. Save runs a delete-then-insert batch for each
 * target operator inside one transaction, replacing all of that target's Sys_LimitColumnUser rows
 * with copies of the source's, and clears each target's limit cache.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations.Dto;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Config.ControlsEx;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using System;
using System.Linq;
namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations;

public class LimitBillColumnConfigCopy : ParamsPagerController<LimitFunctionCopyPageParam>
{
    public override void Initialize()
    {
        base.Initialize();
        Context["EID"] = pageParams.EID;
        Context["text"] = $"将操作员【{pageParams.FullName.FormatEFullName()}】的单据列控制复制到所选中的操作员上";
        Context["OperatorDataSource"] = new LimitFunctionCopyDataProvider(pageParams);
        Context["EtypeCodeReplaceText"] = LimitSetting.LIMITCOLUMN_ETYPE_CODE_VIEV ? "" : "****";
        Context["EtypeNameReplaceText"] = LimitSetting.LIMITCOLUMN_ETYPE_NAME_VIEV ? "" : "****";
    }

    #region 数据更改
    /// <summary>
    /// 保存数据
    /// </summary>
    /// <param name="input"></param>
    [Galbenia.Web.Ajax.WebMethod]
    public ResultInfo Save(LimitBillColumnConfigCopyInput input)
    {
        var result = new ResultInfo();
        // An empty selection returns an error before any database work.
        if (input.Details.Count < 1)
        {
            result.Error("请勾选操作员后重试！");
            return result;
        }
        var controlsLimitConfiguration = IocInstance.Resolve<ControlsLimitConfiguration>();
        using var dbcontext = IocInstance.Resolve<IDbContextFactory>().Create();
        var param = new SqlDbParameters();
        try
        {
            // One transaction covers every target, so a failure on any target also undoes the
            // copies already made for earlier targets.
            var trans = dbcontext.BeginTransaction();          
            foreach (var eid in input.Details)
            {
                 
                // Unlike LimitBillColumnConfig.Save, the delete is not limited to a page or detail
                // part: all of the target's rows go, and ShowOrder is copied from the source. If
                // the source has no rows, the target ends with none.
                dbcontext.Execute(@"DELETE Sys_LimitColumnUser WHERE EID=@CopyEID;INSERT INTO dbo.Sys_LimitColumnUser
                                     (PageID
                                     , DetailPart
                                     , GridConfigID
                                     , ColumnDataField
                                     , ColumnName
                                     , EID
                                     , IsVisible
                                     , IsModify
                                     , IsRequire
                                     , ShowOrder)
                                     select   PageID
                                              , DetailPart
                                              , GridConfigID
                                              , ColumnDataField
                                              , ColumnName
                                              , @CopyEID
                                              , IsVisible
                                              , IsModify
                                              , IsRequire
                                              , ShowOrder
                                     from Sys_LimitColumnUser where EID = @EID", new { CopyEID = eid, input.EID} , dbcontext.Transaction);
                controlsLimitConfiguration.ClearUserLimitControlCache(eid);
            }
            if (dbcontext.HasBeginTransaction())
            {
                dbcontext.Commit();
            }
            result.Success("复制权限成功！");
        }
        catch (Exception ex)
        {
            // Errors are logged, the user gets a generic message, and an open transaction is
            // rolled back.
            LogWrite.Exception(ex);
            result.Error("复制权限失败，请稍后重试！");
            if (dbcontext.HasBeginTransaction())
            {
                dbcontext.Rollback();
            }
        }
        return result;
    }

    #endregion
}
