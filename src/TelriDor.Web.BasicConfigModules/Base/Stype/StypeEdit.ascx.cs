/*
 * Server side of the branch edit form. Initialize first loads the branch through GetSTypeEntry,
 * which may resolve TypeId from sid, returns defaults for a new branch and throws for a deleted
 * one. The row's SID and the page Id then drive the lookups for verify targets, open-account state
 * and references from other branches, all stored in Context with the custom controls and the
 * isokenabled flag. Web methods reload dropdown data, custom values and pinyin codes, and the
 * Exists checks and CanModifyVerifyType test codes and verify changes. Each query opens and
 * disposes its own database context.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stype;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.BasicConfigModules.Base.Stype.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.Stype.Services;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Ajax;
using System;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.Stype
{
    /// <summary>
    /// 分支机构编辑UI
    /// </summary>
    [NeedLogin()]
    public class StypeEdit : StypePage<StypeEditPageAction, StypeEditPageParams>
    {
        /// <inheritdoc/>
        public override void Initialize()
        {
            base.Initialize();

            //获取分支机构信息
            var entry = GetSTypeEntry();

            // SID is taken from the loaded row, while the verify-list and reference checks below
            // use pageParams.Id.
            var SID = entry.GetValue<string>("SID");
            Context["Verifies"] = GetVerifies(pageParams.Id);

            Context["UsedAcSystem"] = UserConfigSetting.isuseacsystem;
            Context["HasOpenAccount"] = HasOpenAccount(SID);
            Context["IsRefrencedByUsedVerifyTypeId"] = 
                IsRefrencedByUsedVerifyTypeId(pageParams.Id);
            Context["Stype"] = entry;
            //自定义字段
            Context["customControls"] = CustomDesignHelper.GetCustomControls("8");

            // Example: Type View with Ifdelete 0 gives false here, even though GetSTypeEntry set
            // true. Any other type with Ifdelete 0 gives true.
            if (pageParams.Type == StypeState.View || pageParams.Ifdelete == 1)
                Context["isokenabled"] = false;
            else
                Context["isokenabled"] = true;
        }

        /// <summary>
        /// Gives GetCodeValue and GetCustomValueDto access to ISTypeService. It is a separate field
        /// from the Dependencies field declared in StypePage.
        /// </summary>
        protected IDependencyProvider Dependecies = BasicConfigModuleDependencyProvider.Default;

        /// <summary>
        /// 编辑分支机构时，是否被已经使用的科目指定为核算对象。
        /// </summary>
        /// <param name="id">修改分支机构的 ID,当为新增分支机构时，该值等于 0</param>
        /// <returns></returns>
        public bool IsRefrencedByUsedVerifyTypeId(int id)
        {
            // A new branch (id 0 or below) returns false without querying.
            if (id <= 0) return false;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@SID", id);
                // Looks for any other branch whose VerifyID points at this SID. SID<>@SID leaves
                // out the branch's own row, so a branch that names itself as its verify target
                // does not count.
                var rowValue = dbContext.SelectFirstRow(
                    @"
                    IF EXISTS(SELECT TOP 1 1  FROM dbo.bas_SType WHERE SID<>@SID AND VerifyID=@SID )
                    BEGIN
                        SELECT 1 As refrenced
                    END
                    ELSE
                    BEGIN
                        SELECT 0  As refrenced
                    END",
                    param);
                // Both a missing row and a refrenced value of 0 give false.
                if (rowValue != null)
                    if (rowValue.GetValue<int>("refrenced") == 1)
                        return true;
            }
            return false;
        }

        /// <summary>
        /// 获取核算对象下拉框数据
        /// </summary>
        /// <param name="id">当前分支机构的 ID,该值可能会为 0，即新增分支机构时为 0</param>
        /// <returns></returns>
        [WebMethod]
        public IHashObjectList GetVerifies(int id)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var paras = new SqlDbParameters();
                paras.Add("@SID", id);
                // Lists verify-target candidates: rows with sonnum 0, isselfverify 1 and deleted
                // 0, excluding the branch with the given SID, ordered by TypeId. With id 0 only a
                // row whose SID is 0 would be excluded.
                return dbContext.Select(
                        "SELECT [sid],FullName as verifyfullname FROM [BAS_STYPE] WHERE sonnum=0 and isselfverify = 1 and deleted=0 AND [SID]<>@SID ORDER BY TypeId",
                        paras);
            }
        }

        /// <summary>
        /// 查看当前分支机构（客户机构）是否已经有账户上送系统。
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public bool HasOpenAccount(string sid)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var paras = new SqlDbParameters();
                paras.Add("@SID", sid);
                // Reads the user setting named stypeinicanmodify for this SID, and only a value of
                // exactly "1" counts. ISNULL turns a null stored SID into an empty string, so an
                // empty sid matches those rows. No row gives false.
                var rowValue = dbContext.SelectFirstRow(
                        @"SELECT top 1 U.Value FROM Sys_SType_Config C,sys_SType_UserConfig U WHERE C.ConfigNo = U.ConfigNo AND C.ConfigName = 'stypeinicanmodify' AND ISNULL(U.SID,'') =@SID ",
                        paras);
                if (rowValue != null)
                    if (rowValue.GetValue<string>("value", string.Empty) == "1")
                        return true;
                return false;
            }
        }

        [WebMethod]
        public string GetPinyinCode(string v)
        {
            return Galbenia.Common.StringUtils.GetPinyinCode(v,false);
        }

        /// <summary>
        /// 判断分支机构已经被业务引用后，是否 可以 修改分支机构的核算对象和分支机构合计代码。
        /// </summary>
        /// <param name="SID"></param>
        /// <returns>
        /// False：当前分支机构已经由子分支机构，不能修改；
        /// True：当前分支机构没有业务引用，可以修改；
        /// </returns>
        public bool CanModifyVerifyType(string SID)
        {
            // An empty SID has nothing to check against, so modification is allowed.
            if (SID.IsNullOrEmpty()) return true;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var paras = new SqlDbParameters();
                paras.Add("@TypeId", SID);
                // The procedure's return value is the result, and 0 means the change is allowed.
                // Only then, and when innerstypesaleralation is 1, Gp_StypeIfTotal also runs. Its
                // return value is discarded and does not affect what is returned.
                int result = dbContext.ExecuteReturnValueProcedure("[Gp_StypeIsUsed]", paras);
                if (result == 0 && UserConfigSetting.innerstypesaleralation == 1)
                {
                    paras.Add("TypeId", SID);
                    dbContext.ExecuteReturnValueProcedure("Gp_StypeIfTotal", paras);
                }
                return result == 0;
            }
        }

        /// <summary>
        /// 获取分支机构信息；
        /// 如果分支机构信息完全为空，则返回默认的分支机构信息。
        /// </summary>
        /// <returns></returns>
        public IHashObject GetSTypeEntry()
        {
            // Ifdelete 1 makes the form read-only; Initialize sets isokenabled again
            // afterwards from Type and Ifdelete.
            if (pageParams.Ifdelete == 1)
                Context["isokenabled"] = false;
            else
                Context["isokenabled"] = true;
            // When no TypeId is given it is looked up from sid; GetStypeid returns null for an
            // unknown sid, and TypeId then stays empty.
            if (string.IsNullOrEmpty(pageParams.TypeId))
            {
                if (!string.IsNullOrEmpty(pageParams.sid.ToString()))
                {
                    var stypeRow = GetStypeid(pageParams.sid);
                    if (stypeRow != null)
                        pageParams.TypeId=stypeRow["typeid"].ToString();
                }
            }
            // A negative Id means a new branch. Defaults are returned without a database read:
            // UserCode and ParentTypeId from the page, sonnum 0, id -1, an empty typeid and
            // isselfverify 1.
            if (pageParams.Id < 0)
                return new HashObject(
                    new string[] { "usercode", "sonnum", "id", "typeid", "parid" ,"isselfverify"}, 
                    new object[] { pageParams.UserCode, 0, -1, string.Empty, this.pageParams.ParentTypeId,1 });
            string sql = string.Empty;
            // The inside-branch query filters on @SID, the other query on @StypeID.
            if(pageParams.Type==StypeState.InsideStype)//权限内部的分支机构
            { sql = @"select a.sid as id,a.*,
                         bfullname1=(select top 1 fullname from bas_btype where a.ClientBID=bid),
                         bfullname2=(select top 1 fullname from bas_btype where a.ProviderBID=bid) from bas_stype a  where a.SID=@SID"; }
            else
            { sql = @"select a.sid as id,a.*,
                        bfullname1 = (select top 1 fullname from bas_btype where a.ClientBID = bid),
                        bfullname2 = (select top 1 fullname from bas_btype where a.ProviderBID = bid),
                       '' AS afullname,
                        '' AS afullname2,
                        '' AS afullname3,
                        '' AS afullname4
                        from bas_stype a   where a.TypeId=@StypeID "; }
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var paras = new SqlDbParameters();
                paras.Add("@Eid", SessionManager.EID);
                paras.Add("@StypeID", pageParams.TypeId);
                paras.Add("@SID", pageParams.Id);
                
                // A missing row throws, so callers never receive null for an existing branch. The
                // names bfullname1 and bfullname2 come from bas_btype subqueries and are null when
                // no unit matches ClientBID or ProviderBID.
                var entity = dbContext.SelectFirstRow(
                    sql,
                    paras);
                //判断分支机构是否已经被删除。
                if (entity == null)
                    throw new Exception("该分支机构已删除!");
                // In view mode the branch's own fields stay. The afid1-4, btypeid1-2 and verifyid
                // links become -1, their names become empty, and typeid is cleared.
                if (pageParams.Type == StypeState.View)
                {
                    entity["afid1"] = -1;
                    entity["afid2"] = -1;
                    entity["afid3"] = -1;
                    entity["afid4"] = -1;
                    entity["btypeid1"] = -1;
                    entity["btypeid2"] = -1;
                    entity["bfullname1"] = "";
                    entity["bfullname2"] = "";
                    entity["verifyid"] = -1;
                    entity["calcfullname"] = "";
                    entity["typeid"] = "";        
                }
                // comment always comes from the page parameters and replaces any value read from
                // the row.
                entity["comment"] = pageParams.comment;
                return entity;
            }
        }

        /// <summary>
        /// 获取分支机构类型下拉框数据
        /// </summary>
        /// <param name="codeTypeID"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetCodeValue(int codeTypeID)
        {
            // The service wrapper is disposed after the call, and the service itself is reached
            // through its Object property.
            using (var serv = Dependecies.GetService<ISTypeService>())
            {
                return serv.Object.GetCodeValue(codeTypeID);
            }
        }


        /// <summary>
        /// 记录自定义信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetCustomValueDto(int id)
        {
            using (var serv = Dependecies.GetService<ISTypeService>())
            {
                return serv.Object.GetCustomValueDto(id);
            }
        }

        /// <summary>
        /// 检查编码是否已经被使用。
        /// </summary>
        /// <param name="dto">界面数据</param>
        /// <returns></returns>
        public string ExistsUserCode(Base.Stype.Dtos.StypeModifyDto dto)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // A null TypeId is sent as an empty string, and the string
                // BaseUtils.ExistsUserCode returns is passed back unchanged.
                return BaseUtils.ExistsUserCode(
                    dbContext,
                    BaseTypeOfDeleteBaseInfo.Stype,
                    dto.TypeId == null ? "" : dto.TypeId.ToString(),
                    dto.UserCode);
            }
        }

        /// <summary>
        /// 检查名称是否已经被使用。
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public string ExistsFullName(Base.Stype.Dtos.StypeModifyDto dto)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Same pattern as ExistsUserCode, but checks FullName.
                return BaseUtils.ExistsFullName(
                    dbContext,
                    BaseTypeOfDeleteBaseInfo.Stype,
                    dto.TypeId == null ? "" : dto.TypeId.ToString(),
                    dto.FullName);
            }
        }


        /// <summary>
        /// Turns a numeric sid into the row holding its typeid for GetSTypeEntry. The context is
        /// disposed before the row is returned.
        /// </summary>
        public IHashObject GetStypeid(int sid)
        {
            IHashObject hashObject = null;
            using(var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var paras = new SqlDbParameters();
                paras.Add("@sid",sid);
                hashObject = dbContext.SelectFirstRow("select typeid from bas_stype where SID = @sid",paras);
            }
            return hashObject;
        }
    }
}
