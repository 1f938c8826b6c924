/*
 * Stores per-user saved query schemes and selector history in Ac_Sys_Query_Scheme_Db, with every
 * read, write and delete tied to LoginUserInfo.UserID as Eid. Save updates an existing default
 * scheme of the same type instead of inserting another, and rejects duplicate names.
 * SelectorHistorySave updates the user's row for that type in place when one exists. GetList and
 * GetSelectorHistoryData are plain methods that ScriptContextExtend calls to fill page data; the
 * rest are web methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ac.Model.System.Report;
using Galbenia.Web.Ajax;
using SqlSugar;

namespace Ac.Web.Core.Service;

[WebService(EnableSession = true)]
public class SchemeService
{
    /// <summary>
    /// 保存
    /// </summary>
    /// <param name="par">实体对象</param>
    /// <returns></returns>
    [WebMethod]
    public ObjResult<long> Save(Ac_Sys_Query_Scheme_Dto par)
    {
        var model = par.Mapping<Ac_Sys_Query_Scheme_Db>();
        // Eid always comes from the session user, replacing any value mapped from the client DTO.
        model.Eid = LoginUserInfo.UserID;
        string defaultName = "默认方案";
        if (model.IsDefault)
        {
            // This expression is used both for the existence check and as the update filter, so
            // both act on the same rows.
            Expression<Func<Ac_Sys_Query_Scheme_Db, bool>> whereExp =
                p => p.Type == model.Type && p.Eid == model.Eid && p.IsDefault == true;

            var exists = DbManger.Queryable<Ac_Sys_Query_Scheme_Db>()
                .Any(whereExp);
            if (exists)
            {
                // An existing default of this type is overwritten with the new PlanData and the
                // fixed default name; the 1 returned is a flag, not the row Id.
                DbManger.Updateable<Ac_Sys_Query_Scheme_Db>(p => new Ac_Sys_Query_Scheme_Db { FullName = defaultName, PlanData = model.PlanData }, whereExp);
                return new ObjResult<long>(1);
            }
            else
            {
                // With no default yet, the new row takes the default name, which also makes it
                // skip the duplicate-name check below.
                model.FullName = defaultName;
                model.IsDefault = true;
            }
        }

        // The Id is assigned before the name check; if the name turns out to be a duplicate, it is
        // discarded.
        model.Id = IdTools.NextId();
        //保存方案描述不为默认时，判断是否存在相同名称
        if (model.FullName != defaultName)
        {
            var exists = DbManger.Queryable<Ac_Sys_Query_Scheme_Db>()
                .Any(p => p.Type == model.Type && p.Eid == model.Eid && p.FullName == model.FullName);
            if (exists)
            {
                // A return of -1 means a duplicate; names must be unique per user and type, except
                // the default name, which is never checked.
                return new ObjResult<long>(-1) { message = "查询方案名称重复，请更改！" };
            }
        }

        DbManger.Insertable<Ac_Sys_Query_Scheme_Db>(model);
        return new ObjResult<long>(model.Id);
    }

    /// <summary>
    /// 得到查询的数据
    /// </summary>
    /// <param name="id">方案ID</param>
    /// <returns></returns>
    [WebMethod]
    public ObjResult<string> GetSchemeData(long id)
    {
        var eid = LoginUserInfo.UserID;
        // SqlSugar's First gives null when no row belongs to this user with this id, so data comes
        // back null.
        var json = DbManger.Queryable<Ac_Sys_Query_Scheme_Db>().Where(p => p.Id == id && p.Eid == eid)
                .Select(p => p.PlanData)
                .First();
        return new ObjResult<string> { data = json };
    }

    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    [WebMethod]
    public ObjResult<bool> Delete(long id)
    {
        var eid = LoginUserInfo.UserID;
        // Deleteable removes by id alone, so ownership is checked here first; another user's id
        // returns false without deleting anything.
        var owned = DbManger.Queryable<Ac_Sys_Query_Scheme_Db>()
            .Any(p => p.Id == id && p.Eid == eid);
        if (!owned)
        {
            return new ObjResult<bool>(false);
        }
        return new ObjResult<bool>(DbManger.Deleteable<Ac_Sys_Query_Scheme_Db>(id) > 0);
    }

    #region 单据访问用代码

    /// <summary>
    /// 获取查询方案列表
    /// </summary>
    /// <param name="querySchemeType"></param>
    /// <returns></returns>
    public List<Ac_Sys_Query_Scheme_Dto> GetList(Ac.Model.Enum.Report.QuerySchemeType querySchemeType)
    {
        var dtoList = DbManger.Queryable<Ac_Sys_Query_Scheme_Db>()
                    .Where(p =>
                        p.Eid == LoginUserInfo.UserID &&
                        p.Type == querySchemeType)
                    .OrderBy(p =>
                        p.IsDefault, OrderByType.Desc)
                    .Select(p => new Ac_Sys_Query_Scheme_Dto
                    {
                        Id = p.Id,
                        FullName = p.FullName,
                        IsDefault = p.IsDefault,
                        Type = p.Type
                    })
                    .ToList();

        // A user with no schemes of this type gets one placeholder entry with Id -1 as a prompt to
        // choose.
        if (dtoList.Count == 0)
        {
            dtoList.Add(new Ac_Sys_Query_Scheme_Dto
            {
                Id = -1,
                FullName = "请选择查询方案",
                Type = querySchemeType
            });
        }
        return dtoList;
    }

    /// <summary>
    /// 采集器默认值
    /// </summary>
    /// <param name="querySchemeType"></param>
    /// <returns></returns>
    public Ac_Sys_Query_Scheme_Dto GetSelectorHistoryData(Ac.Model.Enum.Report.QuerySchemeType querySchemeType)
    {
        // Takes the first row for this user and type, with no ordering; if the result is null, a
        // blank DTO carrying only the type is returned.
        var model=DbManger.Queryable<Ac_Sys_Query_Scheme_Db>()
            .Where(p=>
            p.Eid==LoginUserInfo.UserID&&
            p.Type==querySchemeType).First().Mapping<Ac_Sys_Query_Scheme_Dto>();
        if (model == null)
        {
            model = new Ac_Sys_Query_Scheme_Dto();
            model.Type = querySchemeType;
        }
        return model;
    }

    /// <summary>
    /// 选择器保存历史数据
    /// </summary>
    /// <param name="par"></param>
    /// <returns></returns>
    [WebMethod]
    public ObjResult<bool> SelectorHistorySave(Ac_Sys_Query_Scheme_Dto par)
    {
        try
        {

        var model = par.Mapping<Ac_Sys_Query_Scheme_Db>();
        model.Eid = LoginUserInfo.UserID;

        // Each user has one history row per type: rows that match get only their PlanData
        // replaced, and otherwise a new row is inserted.
        Expression<Func<Ac_Sys_Query_Scheme_Db, bool>> whereExp =
            p => p.Type == model.Type && p.Eid == model.Eid;

        var exists = DbManger.Queryable<Ac_Sys_Query_Scheme_Db>()
            .Any(whereExp);
        if (exists)
        {
            DbManger.Updateable<Ac_Sys_Query_Scheme_Db>(p => new Ac_Sys_Query_Scheme_Db { PlanData = model.PlanData }, whereExp);
            return new ObjResult<bool>(true);
        }

        model.Id = IdTools.NextId();

        DbManger.Insertable<Ac_Sys_Query_Scheme_Db>(model);
        return new ObjResult<bool>(true);
    }
    catch (Exception ex)
    {
        // After the error is logged, control falls through to return true, the same result a
        // successful save gives.
        LogTools.Error(ex,$"选择器历史数据 保存");
    }
        return new
    ObjResult<bool>(true);
    }
    #endregion
}
