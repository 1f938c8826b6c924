/*
 * Loads, validates and saves a bill auditing plan for the edit page. Initialize fills the view
 * context from GetEditData and GetReasonInfo. Which of the context keys are filled depends on
 * pageParams.InOrOut: with it off the plan has one step list, and with it on the steps are split
 * into an out list and an in list. Save is the web entry point. It sets the session SID, runs
 * Validation unless skipvalidation is set, then flattens the steps and reasons into two
 * DataTables. It writes them in one call to Gp_SaveAuditingConfig inside a transaction. Both
 * Validation and the saved OnlyModifyStop flag rely on ValidateAuditStepChange to compare the
 * submitted plan against modifyolddata.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System;
using TelriDor.Web.Models;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.BillAuditConfig
{
    /// <summary>
    /// Requires a logged-in user; pageParams, typed as BillAuditConfigEditPageParams, comes from
    /// the ParamsPagerController base, and every public method here reads its AuditingId, BillType
    /// and InOrOut.
    /// </summary>
    [NeedLogin]
    public class BillAuditConfigEdit : ParamsPagerController<BillAuditConfigEditPageParams>
    {
        /// <summary>控制器入口方法。</summary>
        public override void Initialize()
        {
            // The base initializer runs first so that pageParams and Context are ready before the
            // data methods use them.
            base.Initialize();
            Context["billname"] = pageParams.BillName;

            // GetEditData opens and disposes its own database context, and so does each
            // GetReasonInfo call, so a split plan opens three connections here.
            Context["auditinginfo"] = GetEditData();
            // In single-list mode only reasoninfo is filled, from the in-side steps (InOrOut=0);
            // in split mode it stays empty and the out and in keys are filled instead, so the view
            // always receives all three keys.
            Context["reasoninfo"] = pageParams.InOrOut ? new HashObjectList() : GetReasonInfo(false);
            Context["outreasoninfo"] = pageParams.InOrOut ? GetReasonInfo(true) : new HashObjectList();
            Context["inreasoninfo"] = pageParams.InOrOut ? GetReasonInfo(false) : new HashObjectList();
        }

        /// <summary>获取界面编辑数据</summary>
        public IHashObject GetEditData()
        {
            // Disposed at the end of the block; the DataTables and row stored into auditInfo are
            // returned after disposal.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //1. 主表
                var param = new SqlDbParameters();
                param.Add("@auditingid", pageParams.AuditingId);
                // Each "stuff((SELECT ',' + x ... FOR XML PATH('')), 1, 1, '')" builds a comma
                // list and drops its leading comma, e.g. EIDs 3 and 7 give ",3,7" and then "3,7".
                // When IsApplyDepart is nonzero, DID is the literal '1' and the name is '所有部门',
                // which is the same convention Validation tests with DID == "1". Only persons with
                // IsSupreme = 1 feed the plan-level EID here; step persons are read with IsSupreme
                // = 0 below.
                IHashObject auditInfo = db.SelectFirstRow(@"SELECT A.AuditingID,A.AuditingName,CASE WHEN IsApplyDepart=0 THEN 
                                    (SELECT stuff((SELECT ',' + CAST(B.DID AS VARCHAR) FROM Sys_AuditingDepartment B WHERE A.AuditingID = B.AuditingID FOR XML PATH('')), 1, 1, '')) ELSE '1' END AS DID,CASE WHEN IsApplyDepart=0 THEN 
                                    (SELECT stuff((SELECT ',' + FullName FROM Bas_Department WHERE DID IN(SELECT B.DID FROM Sys_AuditingDepartment B WHERE A.AuditingID = B.AuditingID) FOR XML PATH('')), 1, 1, '')) ELSE '所有部门' END AS DFullName,
                                    (SELECT stuff((SELECT ',' + CAST(B.EID AS VARCHAR) FROM Sys_Auditing_Person B WHERE A.AuditingID = B.AuditingID AND B.IsSupreme = 1 FOR XML PATH('')), 1, 1, '')) AS EID
                                    ,(SELECT stuff((SELECT ',' + FullName FROM Bas_Employee WHERE EID IN(SELECT B.EID FROM Sys_Auditing_Person B WHERE A.AuditingID = B.AuditingID AND B.IsSupreme = 1) FOR XML PATH('')), 1, 1, '')) AS EFullName
                                    ,A.AuditingType,A.isstop
                                    ,A.Accepter
                                    ,(SELECT stuff((SELECT ',' + FullName FROM Bas_Employee WHERE EID IN(SELECT A FROM DBO.F_SPLIT(A.Accepter,',')) FOR XML PATH('')), 1, 1, '')) AS AccepterName
                                    ,A.InOrOut
                                    FROM Sys_Auditing A WHERE AuditingID =@auditingid", param);
                // No row means a new plan or an unknown id; the caller still needs a hash to fill,
                // so defaults are created and the step lists below are added to it.
                if (auditInfo == null)
                {
                    auditInfo = new HashObject();
                    // Only when PublicManDtyM equals "00000" does a new plan default to the
                    // all-departments value "1"; otherwise department fields start empty for the
                    // user to pick.
                    if (UserInfoSetting.PublicManDtyM == "00000")
                    {
                        auditInfo["did"] = "1";
                        auditInfo["dfullname"] = "所有部门";
                    }
                    else
                    {
                        auditInfo["did"] = "";
                        auditInfo["dfullname"] = "";
                    }
                }
                //2.查询各审批步骤
                param = new SqlDbParameters();
                param.Add("@auditingid", pageParams.AuditingId);
                var model = new ReplaceBillAuditingReason();
                if (!pageParams.InOrOut)
                {
                    // Single-list mode reads every non-deleted step regardless of its InOrOut
                    // value, ordered by level. The reasonset column is the constant '...', and
                    // StepLevelName is the level plus '级审核', e.g. level 2 gives "2级审核".
                    DataTable auditDetails = db.QueryDataTable(@"SELECT A.AuditingID,A.AuditingStepID,A.Auditinglevel,CAST(A.Auditinglevel AS VARCHAR) + '级审核' AS StepLevelName,A.AuditingStepName,
                                    (SELECT stuff((SELECT ',' + CAST(B.EID AS VARCHAR) FROM Sys_Auditing_Person B WHERE A.AuditingID = B.AuditingID AND A.AuditingStepID = B.AuditingStepID AND B.IsSupreme = 0 FOR XML PATH('')), 1, 1, '')) AS EID
                                    ,(SELECT stuff((SELECT ',' + FullName FROM Bas_Employee WHERE EID IN(SELECT B.EID FROM Sys_Auditing_Person B WHERE A.AuditingID = B.AuditingID AND A.AuditingStepID = B.AuditingStepID AND B.IsSupreme = 0) FOR XML PATH('')), 1, 1, '')) AS EFullName
                                    ,A.PassType,'...' AS reasonset,dbo.F_GetAuditingReason(A.AuditingStepID) AS reasontext
                                    ,A.InOrOut
                                    FROM Sys_AuditingStep A WHERE AuditingID =@auditingid AND A.IsDel=0 ORDER BY A.AuditingLevel", param);
                    // The rows are passed through ModifyDatatableReasonTitle with the bill type as
                    // an int, and the table it returns replaces the query result.
                    auditDetails = model.ModifyDatatableReasonTitle(auditDetails, (int)pageParams.BillType);
                    auditInfo["auditingdetails"] = auditDetails;
                }
                else
                {
                    // Out steps are those with InOrOut = 1 and keep their stored levels.
                    DataTable outAuditDetails = db.QueryDataTable(@"SELECT A.AuditingID,A.AuditingStepID,A.Auditinglevel,CAST(A.Auditinglevel AS VARCHAR) + '级审核' AS StepLevelName,A.AuditingStepName,
                                    (SELECT stuff((SELECT ',' + CAST(B.EID AS VARCHAR) FROM Sys_Auditing_Person B WHERE A.AuditingID = B.AuditingID AND A.AuditingStepID = B.AuditingStepID AND B.IsSupreme = 0 FOR XML PATH('')), 1, 1, '')) AS EID
                                    ,(SELECT stuff((SELECT ',' + FullName FROM Bas_Employee WHERE EID IN(SELECT B.EID FROM Sys_Auditing_Person B WHERE A.AuditingID = B.AuditingID AND A.AuditingStepID = B.AuditingStepID AND B.IsSupreme = 0) FOR XML PATH('')), 1, 1, '')) AS EFullName
                                    ,A.PassType,'...' AS reasonset,dbo.F_GetAuditingReason(A.AuditingStepID) AS reasontext
                                    ,A.InOrOut
                                    FROM Sys_AuditingStep A WHERE AuditingID =@auditingid AND A.IsDel=0 AND A.InOrOut=1 ORDER BY A.AuditingLevel", param);
                    outAuditDetails = model.ModifyDatatableReasonTitle(outAuditDetails, (int)pageParams.BillType);
                    auditInfo["outauditingdetails"] = outAuditDetails;

                    // Stays 0 if no row comes back, in which case in-step levels are shown
                    // unchanged.
                    int outLevel = 0;
                    param = new SqlDbParameters();
                    param.Add("@auditingid", pageParams.AuditingId);
                    var outLevelInfo = db.SelectFirstRow(@"SELECT MAX(Auditinglevel) AS OUTLEVEL FROM Sys_AuditingStep A WHERE AuditingID =@auditingid AND A.IsDel=0 AND A.InOrOut=1", param);
                    if (outLevelInfo != null)
                    {
                        outLevel = outLevelInfo.GetValue<int>("outlevel");
                    }

                    // In steps are stored after the out steps, so their levels are shifted down by
                    // the highest out level for display. For example, out levels 1 and 2 with in
                    // levels 3 and 4 give outLevel 2, so the in steps show as 1 and 2 with names
                    // "1级审核" and "2级审核". outLevel is an int, so only a number is concatenated into
                    // the SQL.
                    DataTable inAuditDetails = db.QueryDataTable(@"SELECT A.AuditingID,A.AuditingStepID,(A.Auditinglevel-" + outLevel + @") AS Auditinglevel,CAST((A.Auditinglevel-" + outLevel + @") AS VARCHAR) + '级审核' AS StepLevelName,A.AuditingStepName,
                                    (SELECT stuff((SELECT ',' + CAST(B.EID AS VARCHAR) FROM Sys_Auditing_Person B WHERE A.AuditingID = B.AuditingID AND A.AuditingStepID = B.AuditingStepID AND B.IsSupreme = 0 FOR XML PATH('')), 1, 1, '')) AS EID
                                    ,(SELECT stuff((SELECT ',' + FullName FROM Bas_Employee WHERE EID IN(SELECT B.EID FROM Sys_Auditing_Person B WHERE A.AuditingID = B.AuditingID AND A.AuditingStepID = B.AuditingStepID AND B.IsSupreme = 0) FOR XML PATH('')), 1, 1, '')) AS EFullName
                                    ,A.PassType,'...' AS reasonset,dbo.F_GetAuditingReason(A.AuditingStepID) AS reasontext
                                    ,A.InOrOut
                                    FROM Sys_AuditingStep A WHERE AuditingID =@auditingid AND A.IsDel=0 AND A.InOrOut=0 ORDER BY A.AuditingLevel", param);
                    inAuditDetails = model.ModifyDatatableReasonTitle(inAuditDetails, (int)pageParams.BillType);
                    auditInfo["inauditingdetails"] = inAuditDetails;
                }

                return auditInfo;
            }
        }

        /// <summary>获取审核原因配置</summary>
        public IHashObjectList GetReasonInfo(bool inorout)
        {
            // A plan without a positive id has no saved reasons, so no query runs and an empty
            // list is returned.
            if (pageParams.AuditingId > 0)
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var param = new SqlDbParameters();
                    param.Add("@auditingid", pageParams.AuditingId);
                    param.Add("@billtype", pageParams.BillType);

                    // false selects reasons of in-side steps (C.InOrOut=0) and true selects
                    // out-side steps (C.InOrOut=1); apart from that filter, the two queries are
                    // the same.
                    if (inorout == false)
                    {
                        // Each reason is split back into the fields Save writes. reasonvalue comes
                        // from ReasonValue1 for dropdown and from ReasonValue3 for
                        // regionAnddropdown. MinValue and MaxValue come from ReasonValue1 and
                        // ReasonValue2. ReasonIDs 50 through 58 get their text from
                        // F_GetModifyAuditingReason. For a dropdown, B.ReasonValue is a comma list
                        // of "key=text" pairs, and the text part of the pair whose key is
                        // ReasonValue1 is taken: "1=A,2=B" with value "2" yields "B". For the
                        // billdiy_ud26 to billdiy_ud30 values, AuditContent holds comma-separated
                        // ids that are turned into names from the matching table; any other value
                        // is returned as stored. ReasonKey and ReasonType are lowercased.
                        return db.Select(@"SELECT A.AuditingStepID,A.ReasonID,LOWER(B.ReasonKey) as reasonkey,B.ReasonTitle,LOWER(B.ReasonType) as reasontype
                            ,CASE WHEN B.ReasonType = 'dropdown' THEN A.ReasonValue1 when  B.ReasonType = 'regionAnddropdown' then  A.ReasonValue3 ELSE NULL END AS reasonvalue
                            ,CASE WHEN A.ReasonID >=50 AND A.ReasonID <=58 then dbo.F_GetModifyAuditingReason(@billtype,A.ReasonID,A.ReasonValue1,A.ReasonValue3)
                             WHEN B.ReasonType = 'dropdown' THEN (SELECT S1.a FROM f_splitAN((SELECT S.a FROM f_split(B.ReasonValue,',') S WHERE S.a LIKE A.ReasonValue1+'=%'),'=')S1 WHERE S1.ID=2) 
                              ELSE '' END AS reasonvaluetext
                            ,CASE WHEN B.ReasonType = 'region' or B.ReasonType = 'regionAnddropdown' THEN A.ReasonValue2 ELSE NULL END AS MaxValue
                            ,CASE WHEN B.ReasonType = 'region' or B.ReasonType = 'regionAnddropdown' THEN A.ReasonValue1 ELSE NULL END AS MinValue 
                            ,A.AuditContent ,A.MatchingType 
                            ,case when A.ReasonValue1 ='billdiy_ud26' then (SELECT stuff((SELECT ',' + FullName FROM Bas_Employee WHERE EID IN(SELECT S.a FROM f_split(A.AuditContent,',')S) FOR XML PATH('')), 1, 1, '')) 
                            when A.ReasonValue1 ='billdiy_ud27' then (SELECT stuff((SELECT ',' + FullName FROM Bas_ptype WHERE PID IN(SELECT S.a FROM f_split(A.AuditContent,',')S) FOR XML PATH('')), 1, 1, '')) 
                            when A.ReasonValue1 ='billdiy_ud28' then (SELECT stuff((SELECT ',' + FullName FROM Bas_btype WHERE BID IN(SELECT S.a FROM f_split(A.AuditContent,',')S) FOR XML PATH('')), 1, 1, '')) 
                            when A.ReasonValue1 ='billdiy_ud29' then (SELECT stuff((SELECT ',' + FullName FROM Bas_Department WHERE DID IN(SELECT S.a FROM f_split(A.AuditContent,',')S) FOR XML PATH('')), 1, 1, '')) 
                            when A.ReasonValue1 ='billdiy_ud30' then (SELECT stuff((SELECT ',' + FullName FROM Bas_stock WHERE KID IN(SELECT S.a FROM f_split(A.AuditContent,',')S) FOR XML PATH('')), 1, 1, '')) 
                            else A.AuditContent end AS AuditContentname 
                            FROM Sys_AuditingStepReason A INNER JOIN Sys_AuditingReason B ON A.ReasonID = B.ReasonID INNER JOIN Sys_AuditingStep C 
                            ON A.AuditingStepID=C.AuditingStepID AND A.AuditingID=C.AuditingID AND C.InOrOut=0 WHERE A.AuditingID = @auditingid", param);
                    }
                    else
                    {
                        return db.Select(@"SELECT A.AuditingStepID,A.ReasonID,LOWER(B.ReasonKey) as reasonkey,B.ReasonTitle,LOWER(B.ReasonType) as reasontype
                            ,CASE WHEN B.ReasonType = 'dropdown' THEN A.ReasonValue1 when  B.ReasonType = 'regionAnddropdown' then  A.ReasonValue3 ELSE NULL END AS reasonvalue
                            ,CASE WHEN A.ReasonID >=50 AND A.ReasonID <=58 then dbo.F_GetModifyAuditingReason(@billtype,A.ReasonID,A.ReasonValue1,A.ReasonValue3)
                             WHEN B.ReasonType = 'dropdown' THEN (SELECT S1.a FROM f_splitAN((SELECT S.a FROM f_split(B.ReasonValue,',') S WHERE S.a LIKE A.ReasonValue1+'=%'),'=')S1 WHERE S1.ID=2) 
                              ELSE '' END AS reasonvaluetext
                            ,CASE WHEN B.ReasonType = 'region' or B.ReasonType = 'regionAnddropdown' THEN A.ReasonValue2 ELSE NULL END AS MaxValue
                            ,CASE WHEN B.ReasonType = 'region' or B.ReasonType = 'regionAnddropdown' THEN A.ReasonValue1 ELSE NULL END AS MinValue 
                            ,A.AuditContent  ,A.MatchingType 
                            ,case when A.ReasonValue1 ='billdiy_ud26' then (SELECT stuff((SELECT ',' + FullName FROM Bas_Employee WHERE EID IN(SELECT S.a FROM f_split(A.AuditContent,',')S) FOR XML PATH('')), 1, 1, '')) 
                            when A.ReasonValue1 ='billdiy_ud27' then (SELECT stuff((SELECT ',' + FullName FROM Bas_ptype WHERE PID IN(SELECT S.a FROM f_split(A.AuditContent,',')S) FOR XML PATH('')), 1, 1, '')) 
                            when A.ReasonValue1 ='billdiy_ud28' then (SELECT stuff((SELECT ',' + FullName FROM Bas_btype WHERE BID IN(SELECT S.a FROM f_split(A.AuditContent,',')S) FOR XML PATH('')), 1, 1, '')) 
                            when A.ReasonValue1 ='billdiy_ud29' then (SELECT stuff((SELECT ',' + FullName FROM Bas_Department WHERE DID IN(SELECT S.a FROM f_split(A.AuditContent,',')S) FOR XML PATH('')), 1, 1, '')) 
                            when A.ReasonValue1 ='billdiy_ud30' then (SELECT stuff((SELECT ',' + FullName FROM Bas_stock WHERE KID IN(SELECT S.a FROM f_split(A.AuditContent,',')S) FOR XML PATH('')), 1, 1, '')) 
                            else A.AuditContent end AS AuditContentname 
                            FROM Sys_AuditingStepReason A INNER JOIN Sys_AuditingReason B ON A.ReasonID = B.ReasonID INNER JOIN Sys_AuditingStep C 
                            ON A.AuditingStepID=C.AuditingStepID AND A.AuditingID=C.AuditingID AND C.InOrOut=1 WHERE A.AuditingID = @auditingid", param);
                    }
                }
            }
            else
            {
                return new HashObjectList();
            }
        }

        /// <summary>编辑保存</summary>
        [WebMethod]
        public ResultOutput Save(AuditingEntityInput input, AuditingEntityInput modifyolddata, bool skipvalidation)
        {
            // SID is taken from the session and overwrites what the client sent, before Validation
            // runs, because Validation's scoping queries use input.SID.
            input.SID = UserInfoSetting.SID;//sid
            var result = new ResultOutput();

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //1.数据校验
                if (skipvalidation == false)
                {
                    // Validation uses the same database context but runs before any transaction is
                    // begun. Its result can be ERROR or CONFIRM, and either one is returned to the
                    // caller with nothing saved. A call with skipvalidation true bypasses every
                    // check, including name and department uniqueness.
                    var checkInfo = Validation(input, modifyolddata, db);
                    if (checkInfo.Code != "SUCCESS")
                    {
                        result.Code = checkInfo.Code;
                        result.Msg = checkInfo.Msg;
                        return result;
                    }
                }

                //2.组织dt
                DataTable detailsDt = new DataTable();
                // Columns are added untyped, so each cell takes whatever value is assigned; the
                // column sets are what is passed as @AuditingDetails and @AuditingReasons below.
                foreach (var col in new string[] { "AuditingID", "AuditingStepID", "AuditingLevel", "AuditingStepName", "PassType", "EID", "InOrOut" })
                {
                    detailsDt.Columns.Add(col);
                }
                DataTable reasonsDt = new DataTable();
                foreach (var col in new string[] { "AuditingID", "AuditingStepID", "ReasonID", "ReasonValue1", "ReasonValue2", "ReasonValue3", "ReasonValue4", "ReasonValue5", "AuditContent", "MatchingType", "ShowOrder", "InOrOut" })
                {
                    reasonsDt.Columns.Add(col);
                }

                List<AuditingStepEntityInput> totalDetails = new List<AuditingStepEntityInput>();
                // In single-list mode the steps keep the InOrOut they arrived with. In split mode
                // the flag is forced from the list each step came from, and out steps are queued
                // before in steps.
                if (input.InOrOut == false)
                {
                    totalDetails.AddRange(input.AuditingDetails);
                }
                else
                {
                    input.OutAuditingDetails.ForEach(i =>
                    {
                        i.InOrOut = true;
                    });
                    input.InAuditingDetails.ForEach(i =>
                    {
                        i.InOrOut = false;
                    });

                    totalDetails.AddRange(input.OutAuditingDetails);
                    totalDetails.AddRange(input.InAuditingDetails);
                }

                foreach (var step in totalDetails)
                {
                    // One details row per step; AuditingID is the plan's id, which is 0 or less
                    // for a plan being created.
                    var dtRow = detailsDt.NewRow();
                    dtRow["AuditingID"] = input.AuditingID;
                    dtRow["AuditingStepID"] = step.AuditingStepID;
                    dtRow["AuditingLevel"] = step.AuditingLevel;
                    dtRow["AuditingStepName"] = step.AuditingStepName;
                    dtRow["PassType"] = step.PassType;
                    dtRow["EID"] = step.EID;
                    dtRow["InOrOut"] = step.InOrOut;
                    detailsDt.Rows.Add(dtRow);

                    // ShowOrder restarts at 1 for each step and counts its reasons in the order
                    // they were submitted.
                    var reasonShowOrder = 1;
                    foreach (var reason in step.ReasonData)
                    {
                        var reasonDtRow = reasonsDt.NewRow();
                        reasonDtRow["AuditingID"] = input.AuditingID;
                        reasonDtRow["AuditingStepID"] = step.AuditingLevel;
                        reasonDtRow["ReasonID"] = reason.ReasonID;
                        // All five value slots start as DBNull so that only the slots used by the
                        // reason's type carry data.
                        reasonDtRow["ReasonValue1"] = DBNull.Value;
                        reasonDtRow["ReasonValue2"] = DBNull.Value;
                        reasonDtRow["ReasonValue3"] = DBNull.Value;
                        reasonDtRow["ReasonValue4"] = DBNull.Value;
                        reasonDtRow["ReasonValue5"] = DBNull.Value;
                        reasonDtRow["AuditContent"] = reason.AuditContent;
                        reasonDtRow["MatchingType"] = reason.MatchingType;
                        reasonDtRow["ShowOrder"] = reasonShowOrder++;
                        reasonDtRow["InOrOut"] = step.InOrOut;
                        // The slots mirror what GetReasonInfo reads back. bool stores true in
                        // ReasonValue1, dropdown stores the selected value in ReasonValue1, and
                        // region stores the minimum in ReasonValue1 and the maximum in
                        // ReasonValue2. A null minimum or maximum leaves its slot DBNull.
                        if (reason.ReasonType == "bool")
                        {
                            reasonDtRow["ReasonValue1"] = true;
                        }
                        else if (reason.ReasonType == "dropdown")
                        {
                            reasonDtRow["ReasonValue1"] = reason.ReasonValue;
                        }
                        else if (reason.ReasonType == "region")
                        {
                            if (reason.MinValue.HasValue)
                            {
                                reasonDtRow["ReasonValue1"] = reason.MinValue.ToString();
                            }
                            if (reason.MaxValue.HasValue)
                            {
                                reasonDtRow["ReasonValue2"] = reason.MaxValue.ToString();
                            }
                        }
                        // Compared in lowercase, matching the LOWER(B.ReasonType) that
                        // GetReasonInfo returns. This check is separate from the chain above, but
                        // none of those branches match this value, so only this block runs for it.
                        // The selected value goes to ReasonValue3 and the range goes to
                        // ReasonValue1 and ReasonValue2.
                        if (reason.ReasonType == "regionanddropdown")
                        {
                            reasonDtRow["ReasonValue3"] = reason.ReasonValue;
                            if (reason.MinValue.HasValue)
                            {
                                reasonDtRow["ReasonValue1"] = reason.MinValue.ToString();
                            }
                            if (reason.MaxValue.HasValue)
                            {
                                reasonDtRow["ReasonValue2"] = reason.MaxValue.ToString();
                            }
                        }

                        reasonsDt.Rows.Add(reasonDtRow);
                    }
                }

                //3.执行保存
                if (detailsDt.Rows.Count > 0 && reasonsDt.Rows.Count > 0)
                {
                    try
                    {
                        // A transaction is started only if the context does not already have one,
                        // and the commit below runs whenever one is open.
                        if (db.HasBeginTransaction() == false)
                        {
                            db.BeginTransaction();
                        }

                        var param = new SqlDbParameters();
                        param.Add("@OperatorID", SessionManager.EID);
                        param.Add("@AuditingID", input.AuditingID);
                        param.Add("@BillType", input.BillType);
                        param.Add("@AuditingType", input.AuditingType);
                        param.Add("@IsStop", input.IsStop);
                        param.Add("@AuditingLevel", input.AuditingLevel);
                        param.Add("@IsApplyDepart", input.IsApplyDepart);
                        param.Add("@AuditingName", input.AuditingName);
                        param.Add("@SID", input.SID);
                        param.Add("@DID", input.DID);
                        param.Add("@EID", input.EID);
                        param.Add("@NeedChangeBillStatus", input.NeedChangeBillStatus);
                        // Accepter is sent as an empty string instead of null.
                        param.Add("@Accepter", input.Accepter.AsEmptyIfNull());
                        param.Add("@InOrOut", input.InOrOut);
                        // True only when IsStop changed while DID, AuditingType and all steps
                        // stayed the same. This is the same test Validation uses to pick its
                        // stop-only branch.
                        param.Add("@OnlyModifyStop", modifyolddata.IsStop != input.IsStop && input.DID == modifyolddata.DID && input.AuditingType == modifyolddata.AuditingType
                            && !ValidateAuditStepChange(input, modifyolddata));
                        // The two DataTables are passed as table-valued parameters, so the stored
                        // procedure receives every step and reason in one call.
                        param.Add("@AuditingDetails", detailsDt);
                        param.Add("@AuditingReasons", reasonsDt);
                        db.Execute("Gp_SaveAuditingConfig", param, db.Transaction, commandType: CommandType.StoredProcedure);
                        if (db.HasBeginTransaction())
                        {
                            db.Commit();
                        }

                        result.Code = "SUCCESS";
                        // The message says 修改 when AuditingID is positive and 创建 otherwise.
                        result.Msg = string.Format("审核设置{0}成功！", input.AuditingID > 0 ? "修改" : "创建");
                    }
                    catch (Exception ex)
                    {
                        // On any failure the open transaction is rolled back, the exception is
                        // logged and a generic ERROR message is returned; the exception is not
                        // rethrown.
                        if (db.HasBeginTransaction())
                        {
                            db.Rollback();
                        }

                        this.Logger.Error(ex);
                        result.Code = "ERROR";
                        result.Msg = string.Format("审核设置{0}失败，请确认后重试！", input.AuditingID > 0 ? "修改" : "创建");
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Checks run in this order and stop at the first hit: name uniqueness, then department
        /// overlap among enabled plans, then a count of bills whose status the change would alter.
        /// A default ResultInfo is returned when none of them fire, and Save checks its Code
        /// against "SUCCESS".
        /// </summary>
        private ResultInfo Validation(AuditingEntityInput input, AuditingEntityInput modifyolddata, IDbContext db)
        {
            var result = new ResultInfo();
            var strSql = new System.Text.StringBuilder();

            //1.方案名称不能重复
            strSql.Append("SELECT TOP 1 1 FROM Sys_Auditing WHERE SID=" + input.SID + " AND BillType=" + Convert.ToInt32(input.BillType) + " AND IsHistory=0 AND AuditingName=@AuditingName");
            if (input.AuditingID > 0)
            {
                strSql.Append(" AND AuditingID <> " + input.AuditingID);
            }
            JalviTec.ORM.SqlParameters nameParam = new JalviTec.ORM.SqlParameters();
            nameParam.Add("@AuditingName", input.AuditingName);
            if (db.SelectFirstRow(strSql.ToString(), nameParam) != null)
            {
                result.Code = "ERROR";
                result.Msg = string.Format("{0}单据类型，审核方案名称必须唯一，该审核方案名称已存在，请确认后重试！", input.BillName);
                return result;
            }

            //2.应用部门唯一
            if (input.DID == "1")
            {
                if (input.IsStop == 0)
                {
                    strSql.Clear();
                    // With all departments chosen, any other enabled plan of this SID and bill
                    // type conflicts if it has department rows or applies to all departments
                    // itself.
                    strSql.Append("SELECT TOP 1 auditingname FROM Sys_Auditing WHERE IsStop=0 AND SID=" + input.SID + " AND BillType=" + Convert.ToInt32(input.BillType) + " AND IsHistory=0 AND (AuditingID in (SELECT AuditingID FROM Sys_AuditingDepartment) OR IsApplyDepart=1)");
                    if (input.AuditingID > 0)
                    {
                        strSql.Clear();
                        // When editing, this query replaces the one above so that the plan being
                        // edited is excluded from both the outer list and the department subquery.
                        strSql.Append("SELECT TOP 1 auditingname FROM Sys_Auditing WHERE IsStop=0 AND IsHistory=0 AND SID=" + input.SID + " AND BillType=" + Convert.ToInt32(input.BillType) + " AND AuditingID <> " + input.AuditingID + " AND (AuditingID in (SELECT AuditingID FROM Sys_AuditingDepartment WHERE AuditingID <> " + input.AuditingID + ") OR IsApplyDepart=1)");
                    }
                    var checkInfo = db.SelectFirstRow(strSql.ToString());
                    if (checkInfo != null)
                    {
                        result.Code = "ERROR";
                        result.Msg = string.Format("审核方案适用部门必须唯一且只有一个方案为启用，该适用部门和方案【{0}】冲突，请确认后重试！", checkInfo.GetValue<string>("auditingname", string.Empty));
                        return result;
                    }
                }
            }
            else
            {
                strSql.Clear();
                // DID may be a comma list. SelectFirstRow keeps only the first department row
                // returned, so only one typeid is compared below, and an unmatched list gives an
                // empty typeid.
                strSql.Append("SELECT typeid FROM Bas_Department WHERE DID IN (SELECT A FROM DBO.F_SPLIT(@DID,','))");
                var deptParam = new SqlDbParameters();
                deptParam.Add("@DID", input.DID);
                var typeid = db.SelectFirstRow(strSql.ToString(), deptParam)?.GetValue<string>("typeid", string.Empty) ?? string.Empty;
                if (input.IsStop == 0)
                {
                    strSql.Clear();
                    // Departments overlap when one typeid is a prefix of the other, e.g. "0001"
                    // and "00010002" in either direction. With an empty typeid, B.typeid LIKE '%'
                    // matches every non-null typeid, so any enabled plan that has departments
                    // conflicts. Plans with IsApplyDepart=1 always conflict.
                    strSql.Append("SELECT TOP 1 AuditingName FROM Sys_Auditing WHERE IsStop=0 AND IsHistory=0 AND SID=" + input.SID + " AND BillType=" + Convert.ToInt32(input.BillType) + " AND (AuditingID in (SELECT A.AuditingID FROM Sys_AuditingDepartment A INNER JOIN Bas_Department B ON A.DID = B.DID AND (@typeid LIKE B.typeid + '%' OR B.typeid LIKE @typeid + '%') WHERE A.AuditingID IN (SELECT AuditingID FROM Sys_Auditing WHERE IsStop = 0 AND IsHistory = 0 AND SID = " + input.SID + " AND BillType = " + Convert.ToInt32(input.BillType) + ")) OR IsApplyDepart=1)");
                    if (input.AuditingID > 0)
                    {
                        strSql.Clear();
                        // Same as the query above with this plan excluded, both from the outer
                        // list and from the department subquery.
                        strSql.Append("SELECT TOP 1 AuditingName FROM Sys_Auditing WHERE IsStop=0 AND IsHistory=0 AND SID=" + input.SID + " AND BillType=" + Convert.ToInt32(input.BillType) + " AND AuditingID <> " + input.AuditingID + " AND (AuditingID in (SELECT A.AuditingID FROM Sys_AuditingDepartment A INNER JOIN Bas_Department B ON A.DID = B.DID AND (@typeid LIKE B.typeid + '%' OR B.typeid LIKE @typeid + '%') WHERE A.AuditingID IN (SELECT AuditingID FROM Sys_Auditing WHERE IsStop = 0 AND IsHistory = 0 AND SID = " + input.SID + " AND BillType = " + Convert.ToInt32(input.BillType) + " AND AuditingID <> " + input.AuditingID + ")) OR IsApplyDepart=1)");
                    }
                    var typeParam = new SqlDbParameters();
                    typeParam.Add("@typeid", typeid);
                    var checkInfo = db.SelectFirstRow(strSql.ToString(), typeParam);
                    if (checkInfo != null)
                    {
                        result.Code = "ERROR";
                        result.Msg = string.Format("审核方案适用部门必须唯一且只有一个方案为启用，该适用部门和方案【{0}】冲突，请确认后重试！", checkInfo.GetValue<string>("auditingname", string.Empty));
                        return result;
                    }
                }
            }

            //3.如果【是否启用】发生了变化
            if (input.AuditingID > 0)
            {
                // Stop-only branch: only IsStop differs. Web_QueryAuditBillList returns rows with
                // ifaudit and countnum. Going from 0 to 1 sums countnum over ifaudit 0, 2 and 3,
                // and going from 1 to 0 sums it over ifaudit 4. For example, rows (0,3), (2,5) and
                // (4,1) give 8 when stopping and 1 when enabling.
                if (modifyolddata.IsStop != input.IsStop && input.DID == modifyolddata.DID && input.AuditingType == modifyolddata.AuditingType && !ValidateAuditStepChange(input, modifyolddata))
                {
                    var param = new SqlDbParameters();
                    param.Add("@AuditingID", input.AuditingID);
                    param.Add("@BillType", Convert.ToInt32(input.BillType));
                    var reasonConfig = db.Select("Web_QueryAuditBillList", param, commandType: CommandType.StoredProcedure);
                    if (reasonConfig != null && reasonConfig.Count() > 0)
                    {
                        int totalcnt = 0;
                        foreach (var item in reasonConfig)
                        {
                            if (modifyolddata.IsStop == 0 && input.IsStop == 1)
                            {
                                if (item.GetValue<int>("ifaudit") == 0 && item.GetValue<int>("countnum") > 0)
                                {
                                    totalcnt += item.GetValue<int>("countnum");
                                }
                                if (item.GetValue<int>("ifaudit") == 2 && item.GetValue<int>("countnum") > 0)
                                {
                                    totalcnt += item.GetValue<int>("countnum");
                                }
                                if (item.GetValue<int>("ifaudit") == 3 && item.GetValue<int>("countnum") > 0)
                                {
                                    totalcnt += item.GetValue<int>("countnum");
                                }
                            }
                            else if (modifyolddata.IsStop == 1 && input.IsStop == 0)
                            {
                                if (item.GetValue<int>("ifaudit") == 4 && item.GetValue<int>("countnum") > 0)
                                {
                                    totalcnt += item.GetValue<int>("countnum");
                                }
                            }
                        }

                        if (totalcnt > 0)
                        {
                            // CONFIRM stops Save before anything is written and reports the count.
                            // Save only writes once it is called again with skipvalidation true.
                            result.Code = "CONFIRM";
                            result.Msg = string.Format("审核方案【{0}】，修改后将会改变{1}张相关单据的状态，请确认？", input.AuditingName, totalcnt.ToString());
                            return result;
                        }
                    }
                }
                else if (input.DID != modifyolddata.DID || input.AuditingType != modifyolddata.AuditingType || modifyolddata.IsStop != input.IsStop || ValidateAuditStepChange(input, modifyolddata))
                {
                    var param = new SqlDbParameters();
                    param.Add("@AuditingID", input.AuditingID);
                    param.Add("@BillType", Convert.ToInt32(input.BillType));
                    var reasonConfig = db.Select("Web_QueryAuditBillList", param, commandType: CommandType.StoredProcedure);
                    if (reasonConfig != null && reasonConfig.Count() > 0)
                    {
                        int totalcnt = 0;
                        foreach (var item in reasonConfig)
                        {
                            if (item.GetValue<int>("ifaudit") == 2 && item.GetValue<int>("countnum") > 0)
                            {
                                totalcnt += item.GetValue<int>("countnum");
                            }
                            if (item.GetValue<int>("ifaudit") == 3 && item.GetValue<int>("countnum") > 0)
                            {
                                totalcnt += item.GetValue<int>("countnum");
                            }
                            if (item.GetValue<int>("ifaudit") == 4 && item.GetValue<int>("countnum") > 0)
                            {
                                totalcnt += item.GetValue<int>("countnum");
                            }
                        }

                        if (totalcnt > 0)
                        {
                            result.Code = "CONFIRM";
                            result.Msg = string.Format("审核方案【{0}】，修改后将会改变{1}张相关单据的状态，请确认？", input.AuditingName, totalcnt.ToString());
                            return result;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>比较审核步骤是否修改</summary>
        private bool ValidateAuditStepChange(AuditingEntityInput input, AuditingEntityInput modifyolddata)
        {
            // A switch between single-list and split mode always counts as a step change.
            if (input.InOrOut != modifyolddata.InOrOut)
            {
                return true;
            }
            // When both sides are in single-list mode, only AuditingDetails are compared.
            // Otherwise the out lists are compared first, and the in lists are compared only if
            // the out lists match.
            if (input.InOrOut == false && modifyolddata.InOrOut == false)
            {
                return ValidateAuditStepChange(input.AuditingDetails, modifyolddata.AuditingDetails);
            }
            else
            {
                bool result = false;
                if (ValidateAuditStepChange(input.OutAuditingDetails, modifyolddata.OutAuditingDetails))
                {
                    result = true;
                }
                if (result == false && ValidateAuditStepChange(input.InAuditingDetails, modifyolddata.InAuditingDetails))
                {
                    result = true;
                }
                return result;
            }
        }

        private bool ValidateAuditStepChange(List<AuditingStepEntityInput> input, List<AuditingStepEntityInput> modifyolddata)
        {
            // Only steps with a positive AuditingStepID are matched one to one below. Other steps
            // affect the result only through the two count checks.
            var inputStep = input.Where(i => i.AuditingStepID > 0).ToList();
            var modifyoldStep = modifyolddata.Where(i => i.AuditingStepID > 0).ToList();
            // A different total number of steps, or a different number of saved steps, is reported
            // as a change without looking at their contents.
            if (input.Count() != modifyolddata.Count())
            {
                return true;
            }
            if (inputStep.Count() != modifyoldStep.Count())
            {
                return true;
            }

            foreach (var step in inputStep)
            {
                // The old step is matched on AuditingID, AuditingStepID and InOrOut together.
                // SingleOrDefault throws if more than one old step matches.
                var modifyoldStepInfo = modifyoldStep.Where(i => i.AuditingID == step.AuditingID && i.AuditingStepID == step.AuditingStepID && i.InOrOut == step.InOrOut).SingleOrDefault();
                var modifyoldAuditinglevels = modifyoldStepInfo.ReasonData.OrderBy(i => i.ReasonID).Select(i => i.ReasonID);
                var inputAuditinglevels = step.ReasonData.OrderBy(i => i.ReasonID).Select(i => i.ReasonID);
                // Except works on sets, so duplicate ReasonIDs are ignored. Checking both
                // directions catches reasons that were added as well as ones that were removed.
                if (inputAuditinglevels.Except(modifyoldAuditinglevels).Count() > 0 || modifyoldAuditinglevels.Except(inputAuditinglevels).Count() > 0)
                {
                    return true;
                }
                else
                {
                    foreach (var reason in step.ReasonData)
                    {
                        // Values are compared only when exactly one old reason has this id.
                        // ReasonType is lowercased here, so the comparison ignores case; a region
                        // reason changes if its minimum or maximum changes, and a dropdown reason
                        // changes if its selected value changes.
                        var reasonOldInfo = modifyoldStepInfo.ReasonData.Where(i => i.ReasonID == reason.ReasonID);
                        if (reasonOldInfo != null && reasonOldInfo.Count() == 1)
                        {
                            var reasonOld = reasonOldInfo.FirstOrDefault();
                            if (reason.ReasonType.ToLower() == "region" && (reason.MinValue != reasonOld.MinValue || reason.MaxValue != reasonOld.MaxValue))
                            {
                                return true;
                            }
                            if (reason.ReasonType.ToLower() == "dropdown" && reason.ReasonValue != reasonOld.ReasonValue)
                            {
                                return true;
                            }
                        }
                    }

                    // Switching PassType from 0 to 1 counts as a change if either EID list has
                    // more than one entry, i.e. contains a comma.
                    if (modifyoldStepInfo.PassType == 0 && step.PassType == 1)
                    {
                        if (modifyoldStepInfo.EID.Contains(',') || step.EID.Contains(','))//旧：或签；新：添加了员工（有逗号）
                        {
                            return true;
                        }
                    }
                    // Switching from 1 to 0 counts as a change only if the old EID list has more
                    // than one entry.
                    if (modifyoldStepInfo.PassType == 1 && step.PassType == 0)
                    {
                        if (modifyoldStepInfo.EID.Split(',').Count() > 1)//旧：添加了员工，新：或签
                        {
                            return true;
                        }
                    }
                    // For PassType 1 the employee sets are compared in both directions with
                    // Except, so order and duplicates do not matter: "3,7" and "7,3" count as
                    // equal.
                    if (step.PassType == 1)//员工变化了
                    {
                        if (modifyoldStepInfo.EID.Split(',').Except(step.EID.Split(',')).Count() > 0 || step.EID.Split(',').Except(modifyoldStepInfo.EID.Split(',')).Count() > 0)
                        {
                            return true;
                        }
                    }
                }
            }

            // No difference was found in counts, reason sets, reason values, pass type or
            // employees.
            return false;
        }

        /// <summary>Logger</summary>
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();
    }
}
