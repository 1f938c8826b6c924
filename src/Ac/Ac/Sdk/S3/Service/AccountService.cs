/*
 * Creates an accounting account as a sibling or a child of an existing source account and returns
 * the new id. Create runs a fixed sequence: parameter checks, loading the source account and
 * cached settings, the level check, building the new record, assigning its code and saving. It
 * stops at the first step that returns a message. The steps share state through instance fields
 * rather than arguments, so they only work in this order within one Create call. Saving inserts
 * the record, raises the parent's child counters and, for a first child, calls ClassifyUpdate.
 */
using System.Data;
using Ac.Sdk.S3.Model;
using Models;
using Tallenex.Sdk.S3.Model;
using Ac.Model.System;
using Ac.IBusiness.BasicSet.BaseInfo;
using Ac.Core.Cache;

namespace Ac.Sdk.S3.Service;

/// <summary>
/// 科目服务接口实现
/// </summary>
public class AccountService : IService.IAccountService
{
    /// <summary>
    /// 来源科目信息
    /// </summary>
    private Ac_Bas_Account_Db sourceAcccount;
    /// <summary>
    /// 新增科目信息
    /// </summary>
    private Ac_Bas_Account_Db newAccount;
    /// <summary>
    /// 系统配置
    /// </summary>
    private Ac_Sys_Finacial_Setting sysConfig;
    /// <summary>
    /// 传入参数
    /// </summary>
    private CreateAccountParams par;

    /// <inheritdoc/>
    public ApiResult<int> Create(CreateAccountParams createAccountParams)
    {
        // The parameters are kept in a field because every later step reads them from there.
        par = createAccountParams;
        string msg = null;
        //参数检验
        msg = ParamsCheck();
        if (!msg.IsNullOrWhiteSpace())
        {
            return ApiResult<int>.Error(msg);
        }
        //查询来源科目
        sourceAcccount = DbManger.GetFirst<Ac_Bas_Account_Db>(p => p.Sid == 2 && p.Id == createAccountParams.SourceAid);
        // Only accounts with Sid 2 are looked up, and an unknown SourceAid ends the call before
        // the settings are read.
        if (sourceAcccount == null)
        {
            return ApiResult<int>.Error("来源科目不存在");
        }
        // The cached settings supply the level limit and the per-level code lengths that
        // ClassificationCheck and SetUserCode use.
        sysConfig = CacheFinancialParameterSetting.Data;
        //分类检查
        msg = ClassificationCheck();
        if (!msg.IsNullOrWhiteSpace())
        {
            return ApiResult<int>.Error(msg);
        }
        //字段处理
        msg = FieldProcessing();
        if (!msg.IsNullOrWhiteSpace())
        {
            return ApiResult<int>.Error(msg);
        }
        //科目编码设置
        msg = SetUserCode();
        // FieldProcessing has to run first, because it creates newAccount and SetUserCode writes
        // the code into it.
        if (!msg.IsNullOrWhiteSpace())
        {
            return ApiResult<int>.Error(msg);
        }
        msg = DbSave();
        if (!msg.IsNullOrWhiteSpace())
        {
            return ApiResult<int>.Error(msg);
        }
        // On success the result carries the identity that DbSave stored after the insert.
        return new ApiResult<int>(newAccount.Id);
    }

    /// <summary>
    /// 科目新增参数检验
    /// </summary>
    /// <returns></returns>
    private string ParamsCheck()
    {
        if (par == null)
        {
            return "参数createAccountParams为空";
        }
        if (par.SourceAid < 1)
        {
            return "SourceAid参数不能小于1";
        }
        // CreateMode 1 adds a sibling of the source account and 2 adds a child; the later steps
        // branch only on these two values.
        if (par.CreateMode < 1 || par.CreateMode > 2)
        {
            return "CreateMode参数范围为1~2";
        }
        if (par.FullName.IsNullOrWhiteSpace())
        {
            return "FullName参数为空";
        }
        if (par.FullName.Length > 200)
        {
            return "FullName参数长度最大为200";
        }
        // A null SimpleName or PinYinCode passes, because the null-conditional comparison yields
        // false; only their length is limited.
        if (par.SimpleName?.Length > 200)
        {
            return "SimpleName参数长度最大为200";
        }
        if (par.PinYinCode?.Length > 200)
        {
            return "PinYinCode参数长度最大为200";
        }
        return null;
    }

    /// <summary>
    /// 科目分类检验
    /// </summary>
    /// <returns></returns>
    private string ClassificationCheck()
    {
        //下级新增
        if (par.CreateMode == 2 && sourceAcccount.Leveal >= sysConfig.AccountLevel)
        {
            // For example, with AccountLevel 4 a level-4 source cannot take a child, while sibling
            // creation is not limited here.
            return $"系统科目次级为{sysConfig.AccountLevel}级，不能进行下级新增操作";
        }
        return null;
    }

    /// <summary>
    /// 科目编码设置
    /// </summary>
    /// <returns></returns>
    private string SetUserCode()
    {
        //同级新增
        if (par.CreateMode == 1 || sourceAcccount.SonNum > 0)
        {
            // Reads the highest existing code under the new account's parent. That parent is the
            // source's ParId for a sibling, or the source's TypeId for a child of an account that
            // already has children.
            newAccount.UserCode = DbManger.Ado.GetString(@"select MAX(UserCode) from ac_bas_account where Sid = 2 and ParId = @vchParId", new { vchParId = par.CreateMode == 1 ? sourceAcccount.ParId : sourceAcccount.TypeId });
            newAccount.UserCode = newAccount.UserCode.EndAddOne();
        }
        int lenght = 0;
        //下级新增（第一级新增）
        if (par.CreateMode == 2 && sourceAcccount.SonNum == 0)
        {
            // A first child takes the source code plus a 1 left-padded to the next level's
            // NumberLength setting, e.g. source 1001 with length 2 gives 100101.
            lenght = sysConfig.GetPropertyValue<Ac_Sys_Finacial_Setting, int>($"NumberLength{sourceAcccount.Leveal + (par.CreateMode == 1 ? 0 : 1)}");
            newAccount.UserCode = sourceAcccount.UserCode + "1".PadLeft(lenght, '0');
            return null;
        }
        //同级新增 一级科目
        if (par.CreateMode == 1 && sourceAcccount.Leveal == 1)
        {
            // Top-level codes are compared as numbers, so any code above 9999 is rejected.
            if (int.Parse(newAccount.UserCode) > 9999)
            {
                return "科目编号超出范围9999";
            }
            return null;
        }

        lenght = sysConfig.GetPropertyValue<Ac_Sys_Finacial_Setting, int>($"NumberLength{sourceAcccount.Leveal + (par.CreateMode == 1 ? 0 : 1)}");
        // Parses the trailing segment of the new code, and a value of 0, e.g. suffix 00 in 100100,
        // means the level is full. For a sibling the segment starts lenght characters before the
        // end of the source code; for a child it starts right after the source code.
        if (int.Parse(newAccount.UserCode.Substring(sourceAcccount.UserCode.Length - (par.CreateMode == 1 ? lenght : 0))) == 0)
        {
            return "科目子节点数量已满";
        }
        return null;
    }

    /// <summary>
    /// 字段处理
    /// </summary>
    /// <returns></returns>
    private string FieldProcessing()
    {
        // newAccount is built from the source account through Mapping, and the lines below reset
        // its Id, tree position, counters, names and flags.
        newAccount = sourceAcccount.Mapping<Ac_Bas_Account_Db>();
        // Id is zeroed because the insert ignores it and DbSave fills it from the returned
        // identity.
        newAccount.Id = 0;
        newAccount.TypeId = DbSqlFun.CreateAccountTypeId(newAccount.AcType, par.CreateMode == 1 ? sourceAcccount.ParId : sourceAcccount.TypeId);
        if (newAccount.TypeId.IsNullOrEmpty())
        {
            return "创建科目TypeId失败";
        }
        // A child sits one level below the source and takes the source's TypeId as its ParId; a
        // sibling keeps the source's level and ParId.
        if (par.CreateMode == 2)
        {
            newAccount.Leveal += 1;
            newAccount.ParId = sourceAcccount.TypeId;
        }
        newAccount.SonCount = 0;
        newAccount.SonNum = 0;
        newAccount.FullName = par.FullName;
        newAccount.Name = par.SimpleName ?? string.Empty;
        // A blank PinYinCode is derived from FullName.
        newAccount.PyCode = par.PinYinCode.IsNullOrWhiteSpace() ? DbSqlFun.GetPyCode(par.FullName) : par.PinYinCode;
        newAccount.IsSys = false;
        newAccount.CreateDate = DateTime.Now;
        return null;
    }

    /// <summary>
    /// 数据入库
    /// </summary>
    /// <returns></returns>
    private string DbSave()
    {
        try
        {
            // The insert, the counter update and the reclassification share one transaction, so an
            // exception in any of them rolls back all three.
            DbManger.BizDb.Ado.BeginTran();
            newAccount.Id = DbManger.BizDb.Insertable<Ac_Bas_Account_Db>(newAccount)
                .IgnoreColumns(p => new { p.Id, p.ModifyDate })//忽略主键、修改日期
                .IgnoreColumns(true, false)//忽略空值列
                .ExecuteReturnIdentity();
            if (newAccount.Id > 0)
            {
                System.Linq.Expressions.Expression<Func<Ac_Bas_Account_Db, bool>> tyWhere;
                if (par.CreateMode == 1)
                {
                    // For a sibling the parent is the row whose TypeId equals the source's ParId;
                    // for a child it is the source row itself.
                    tyWhere = p => p.TypeId == sourceAcccount.ParId;
                }
                else
                {
                    tyWhere = p => p.Id == sourceAcccount.Id;
                }
                // SonCount and SonNum of that parent are each raised by one.
                DbManger.Updateable<Ac_Bas_Account_Db>(p => new Ac_Bas_Account_Db { SonCount = p.SonCount + 1, SonNum = p.SonNum + 1 }, tyWhere);
                //拆分科目
                if (par.CreateMode == 2 && sourceAcccount.SonNum == 0)
                {
                    // The source was a leaf before this insert, so ClassifyUpdate receives the
                    // source id and the new id.
                    IocManager.Resolve<IAccountService>().ClassifyUpdate(sourceAcccount.Id, newAccount.Id);
                }
            }
            DbManger.BizDb.Ado.CommitTran();
        }
        catch (Exception ex)
        {
            DbManger.BizDb.Ado.RollbackTran();
            // The exception message is added to the returned error text and not rethrown.
            return "新增失败," + ex.Message;
        }
        return null;
    }

}
