/*
 * Provides reading, saving, stopping, deleting and auditing of procedure flows: a header row in
 * Bas_ProcedureFlow with its linked products, its ordered detail rows, their attachments and their
 * user-defined field rows. Every method opens its own context from the factory inside a using
 * block and closes it before returning, so no connection or transaction outlives one call. Most
 * methods store that context in the shared IDbContext property, so overlapping calls on one
 * instance would each overwrite it. The write methods follow one convention: an empty string or a
 * positive count means success, while a message or zero means the work was rolled back.
 */
using TelriDor.DbConnection;
using System;
using System.Data;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.ProcedureFlow
{
    /// <summary>
    /// Registered as transient, so each resolution gets a fresh instance and a fresh IDbContext
    /// slot; callers identify flows by ProcedureFlowID and pass id lists as comma-separated
    /// strings.
    /// </summary>
    public class ProcedureFlowService : IProcedureFlowService, ITransientDependency
    {
        /// <summary>
        /// Factory behind every method's context; set only in the constructor.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Reassigned by the using statement at the start of most methods and disposed when that
        /// block ends, so it is only valid inside the method that assigned it.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        public ProcedureFlowService(IDbContextFactory dbContextFactory)
        {
            DbContextFacotry = dbContextFactory;
        }

        /// <summary>
        /// 下一个或者上一个数据
        /// </summary>
        /// <param name="param">procedureflowid:流程编号，flag:0取上一个1取下一个</param>
        /// <param name="pageparams">查询条件</param>
        /// <returns></returns>
        public IHashObjectList GetLastOrNextBillInfo(HashObject param, ProcedureFlowNextParams pageparams)
        {
            // The using block disposes the context after the stored procedure result has been
            // returned.
            using (IDbContext = DbContextFacotry.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@ProcedureFlowID", param.GetValue<int>("procedureflowid"));
                // When the caller leaves out flag, the default of 1 is passed.
                parameters.Add("@flag", param.GetValue<int>("flag", 1));
                // The filter fields are passed through unchanged, so the stored procedure can
                // apply the same filters as the list page when it steps to the neighbouring flow.
                parameters.Add("@usercode", pageparams.usercode);
                parameters.Add("@fullname", pageparams.fullname);
                parameters.Add("@ptypeids", pageparams.ptypeids);
                parameters.Add("@maker", pageparams.maker);
                parameters.Add("@comment", pageparams.comment);
                parameters.Add("@ifaudit", pageparams.ifaudit);
                parameters.Add("@proceduretype", pageparams.proceduretype);
                parameters.Add("@sortstr", pageparams.sortstr);
                parameters.Add("@Deleted",pageparams.Deleted);
                return IDbContext.Select("GP_GetLastOrNextFlowInfo", parameters, null, null, CommandType.StoredProcedure);
            }
        }


        /// <summary>
        /// 工序流程单管理--根据工序流程编号查询
        /// </summary>
        /// <param name="procedureflowid"></param>
        /// <returns></returns>
        public IHashObject GetProcedureFlowData(int procedureflowid, int type = 0)
        {
            // Returns null when the flow has no matching header row; otherwise it returns the
            // header with its detail rows under "detail".
            using (IDbContext = DbContextFacotry.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@procedureflowid", procedureflowid);
                // The header query inner-joins only the first product link of the flow (ROW_NUMBER
                // over link id, r=1) to read Standard and type, so a flow with no product link
                // returns no row at all. The pid, pusercode and pfullname columns gather every
                // linked product into comma lists with FOR XML PATH, and STUFF drops the leading
                // comma: products 3 and 8 give pid "3,8". draft is always 1.
                IHashObject data = IDbContext.SelectFirstRow("select pf.UserCode,1 as draft,pf.deleted,pf.Comment,pf.Explain,pf.FullName,pf.ProcedureType,pf.Maker,pf.Reviser,p.Standard,p.type,pf.procedureflowid,pf.ifaudit,audite.fullname as auditorname,rev.fullname as revisername,e.fullname as makername,STUFF((select ',' + cast(p.PID as nvarchar) from Bas_PType p \r\ninner join Bas_ProcedureFlow_Product pp on p.PID=pp.PID where pp.ProcedureFlowID=pf.ProcedureFlowID for xml path('')),1,1,'') as pid,STUFF((select ',' + p.UserCode from Bas_PType p \r\ninner join Bas_ProcedureFlow_Product pp on p.PID=pp.PID where pp.ProcedureFlowID=pf.ProcedureFlowID for xml path('')),1,1,'') as pusercode,\r\nSTUFF((select ',' + p.FullName from Bas_PType p inner join Bas_ProcedureFlow_Product pp on p.PID=pp.PID where pp.ProcedureFlowID=pf.ProcedureFlowID for xml path('')),1,1,'') as pfullname \r\nfrom Bas_ProcedureFlow pf inner join (select *,ROW_NUMBER() over(partition by ProcedureFlowID order by id)r from Bas_ProcedureFlow_Product)ppr on pf.ProcedureFlowID=ppr.ProcedureFlowID and ppr.r=1 \r\ninner join Bas_PType p on ppr.PID=p.PID left join bas_employee e on pf.maker=e.eid left join bas_employee audite on audite.eid=pf.Auditor left join bas_employee rev on pf.Reviser=rev.eid where pf.ProcedureFlowID=@ProcedureFlowID", parameters);
                // Detail rows are read only when a header exists, and they reuse the same
                // @procedureflowid parameter.
                if (data != null)
                {
                    string sql = "";
                    // The default query builds procedurefilestr as HTML that shows the first
                    // attached file name with an upload button. It also returns fileids and
                    // filenames as comma lists of every attachment on the row, together with all
                    // 25 user-defined columns renamed billdiy_ud1 to billdiy_ud25.
                    if (type != 2)
                    {
                        sql = "select pd.*, case when isnull(pd.AllowOverMove,0)=0 then '' else '√'end allowovermovestr,p.UserCode,p.FullName,p.Deleted prdeleted,nextp.FullName as nextfullname,nextp.UserCode as nextusercode,wg.FullName as workgroupfullname,\r\nw.FullName as wfullname,eq.FullName as eqfullname,e.FullName as efullname,(select isnull( (select top 1 '<font style=''color: blue;''>'+ filename +'</font>&nbsp&nbsp<button class=''Button dselect '' name=''uploadfl'' disabled=''true''>上传</button>' from Bas_AttachFiles where BaseId=pd.Id and BaseType=4),'<button class=''Button dselect''  name=''uploadfl'' disabled=''true''>上传</button>')) procedurefilestr\r\n       , (SELECT STUFF( (SELECT ',' + convert(nvarchar(max),id) FROM Bas_AttachFiles WHERE BaseId=pd.Id and BaseType=4 FOR xml path('') ),1,1,'' )) fileids\r\n\t   ,(SELECT STUFF( (SELECT ',' + convert(nvarchar(max),FileName) FROM Bas_AttachFiles WHERE BaseId=pd.Id and BaseType=4 FOR xml path('') ),1,1,'' )) filenames\r\n,pfu.UD1 as billdiy_ud1,pfu.UD2 as billdiy_ud2,pfu.UD3 as billdiy_ud3,pfu.UD4 as billdiy_ud4,pfu.UD5 as billdiy_ud5,pfu.UD6 as billdiy_ud6,pfu.UD7 as billdiy_ud7,pfu.UD8 as billdiy_ud8,pfu.UD9 as billdiy_ud9,pfu.UD10 as billdiy_ud10,pfu.UD11 as billdiy_ud11,pfu.UD12 as billdiy_ud12,pfu.UD13 as billdiy_ud13,pfu.UD14 as billdiy_ud14,\r\npfu.UD15 as billdiy_ud15,pfu.UD16 as billdiy_ud16,pfu.UD17 as billdiy_ud17,pfu.UD18 as billdiy_ud18,pfu.UD19 as billdiy_ud19,pfu.UD20 as billdiy_ud20,pfu.UD21 as billdiy_ud21,pfu.UD22 as billdiy_ud22,pfu.UD23 as billdiy_ud23,pfu.UD24 as billdiy_ud24,pfu.UD25 as billdiy_ud25 from Bas_ProcedureFlow_Detail pd inner join Bas_Procedure p on pd.ProcedureID=p.ProcedureID left join Bas_WorkGroup wg on pd.WorkGroupID=wg.WorkGroupID \r\nleft join Bas_Workshop w on pd.WID=w.WID left join Bas_Equipment eq on pd.EquipmentID=eq.EquipmentID left join Bas_Procedure nextp on pd.NextProcedureID=nextp.ProcedureID left join Bas_Employee e on pd.EID=e.EID \r\nleft join Bas_ProcedureFlow_UserDefine pfu on pd.id=pfu.pfdetailid\r\nwhere pd.ProcedureFlowID=@procedureflowid order by pd.ShowOrder";
                    }
                    else
                    {
                        // Type 2 selects a fixed column list instead of pd.*, always returns a
                        // bare upload button without the file name, and returns filenames as an
                        // empty string. fileids is still filled, so attachment ids stay available.
                        sql = "select pd.ProcedureFlowID,pd.WID,pd.EID,pd.WorkGroupID,pd.Salary,pd.SalaryHor,pd.EquipmentID,pd.ShowOrder,pd.Remarks,pd.AllowOverMove,pd.ProcedureID,pd.NextProcedureID,pd.PricingType, case when isnull(pd.AllowOverMove,0)=0 then '' else '√'end allowovermovestr,p.UserCode,p.FullName,p.Deleted prdeleted,nextp.FullName as nextfullname,nextp.UserCode as nextusercode,wg.FullName as workgroupfullname,\r\nw.FullName as wfullname,eq.FullName as eqfullname,e.FullName as efullname,'<button class=''Button dselect''  name=''uploadfl'' disabled=''true''>上传</button>' as procedurefilestr\r\n       , (SELECT STUFF( (SELECT ',' + convert(nvarchar(max),id) FROM Bas_AttachFiles WHERE BaseId=pd.Id and BaseType=4 FOR xml path('') ),1,1,'' )) fileids\r\n\t   ,'' as filenames,pfu.UD1 as billdiy_ud1,pfu.UD2 as billdiy_ud2,pfu.UD3 as billdiy_ud3,pfu.UD4 as billdiy_ud4,pfu.UD5 as billdiy_ud5,pfu.UD6 as billdiy_ud6,pfu.UD7 as billdiy_ud7,pfu.UD8 as billdiy_ud8,pfu.UD9 as billdiy_ud9,pfu.UD10 as billdiy_ud10,pfu.UD11 as billdiy_ud11,pfu.UD12 as billdiy_ud12,pfu.UD13 as billdiy_ud13,pfu.UD14 as billdiy_ud14,\r\npfu.UD15 as billdiy_ud15,pfu.UD16 as billdiy_ud16,pfu.UD17 as billdiy_ud17,pfu.UD18 as billdiy_ud18,pfu.UD19 as billdiy_ud19,pfu.UD20 as billdiy_ud20,pfu.UD21 as billdiy_ud21,pfu.UD22 as billdiy_ud22,pfu.UD23 as billdiy_ud23,pfu.UD24 as billdiy_ud24,pfu.UD25 as billdiy_ud25 from Bas_ProcedureFlow_Detail pd inner join Bas_Procedure p on pd.ProcedureID=p.ProcedureID left join Bas_WorkGroup wg on pd.WorkGroupID=wg.WorkGroupID \r\nleft join Bas_Workshop w on pd.WID=w.WID left join Bas_Equipment eq on pd.EquipmentID=eq.EquipmentID left join Bas_Procedure nextp on pd.NextProcedureID=nextp.ProcedureID left join Bas_Employee e on pd.EID=e.EID \r\nleft join Bas_ProcedureFlow_UserDefine pfu on pd.id=pfu.pfdetailid where pd.ProcedureFlowID=@procedureflowid order by pd.ShowOrder";
                    }
                    // Rows come back in ShowOrder order, and Save writes that order as 1, 2, 3 in
                    // the order the rows are posted.
                    IHashObjectList list = IDbContext.Select(sql, parameters);
                    foreach (IHashObject item in list)
                    {
                        // Both queries emit the upload button with disabled='true'. When the limit
                        // setting is on, that exact text is removed from each row so the button
                        // becomes active; otherwise it stays disabled.
                        if (LimitSetting.LIMIT_ANNEX_UPLOAD)
                        {
                            item["procedurefilestr"] = item["procedurefilestr"].ToString().Replace("disabled='true'", "");
                        }
                    }
                    // The detail list is attached to the header object, so callers get one object
                    // holding both levels.
                    data["detail"] = list;
                }
                return data;
            }
        }

        /// <summary>
        /// 获取自动生成的工序流程号最大值
        /// </summary>
        /// <returns></returns>
        public string GetMaxUsercode()
        {
            // A context is opened only for this single read.
            using (IDbContext = DbContextFacotry.Create())
            {

                // The query always yields one row because it is an aggregate. The value is read
                // with an empty-string fallback, so a caller that derives the next code gets text,
                // not a number.
                string maxcode = IDbContext.SelectFirstRow("select max(UserCode) usercode from Bas_ProcedureFlow", null).GetValue("usercode", "");
                return maxcode;
            }
        }

        /// <summary>
        /// 保存工序流程
        /// </summary>
        /// <returns></returns>
        public string Save(IHashObject data)
        {
            // All of Save runs on one context. The duplicate-code check runs before the
            // transaction begins, and everything after that is committed or rolled back as one
            // unit.
            using (IDbContext = DbContextFacotry.Create())
            {
                int ifaudit = data.GetValue<int>("ifaudit", 0);
                // An id of 0 means a new flow, and any positive id means an update of that flow;
                // this choice decides the branch taken further down.
                int procedureflowid = data.GetValue<int>("procedureflowid", 0);
                string sql = "";
                SqlDbParameters parameters = new SqlDbParameters();
                // @ProcedureFlowID is added here only for an existing flow. For a new flow it is
                // added after the insert, once the identity is known.
                if (procedureflowid > 0)
                {
                    parameters.Add("@ProcedureFlowID", procedureflowid);
                }
                //审核状态=0未审核
                if (data.GetValue<int>("auditstatus", 0) == 1 && procedureflowid != 0)
                {
                    parameters.Add("@reviser", SessionManager.EID);
                    parameters.Add("@LastUpdateTime", DateTime.Now);
                    sql = "update Bas_ProcedureFlow set IfAudit=0,Auditor=0,reviser=@reviser,LastUpdateTime=@LastUpdateTime,AuditTime=null where ProcedureFlowID=@ProcedureFlowID";
                    IDbContext.Execute(sql, parameters);
                    return "";
                }
                // Checks for another flow with the same user code. For a new flow the id is 0, so
                // every existing row with that code counts as a duplicate.
                sql = "select * from Bas_ProcedureFlow where usercode=@usercode and ProcedureFlowID!=@ProcedureFlowID";
                if (IDbContext.SelectFirstRow(sql, new { usercode = data.GetValue<string>("usercode"), ProcedureFlowID = procedureflowid }) != null)
                {
                    // The duplicate message is returned, not thrown, so nothing has been written
                    // yet and there is nothing to roll back.
                    return "工序流程编号不能重复！";
                }

                // From here on, every failed check throws. The catch at the end rolls back and
                // returns the exception message, so each message thrown below reaches the caller
                // as text.
                IDbContext.BeginTransaction();
                try
                {
                    parameters.Add("@pids", data.GetValue<string>("pid"));
                    parameters.Add("@usercode", data.GetValue<string>("usercode"));
                    parameters.Add("@fullname", data.GetValue<string>("fullname"));
                    parameters.Add("@comment", data.GetValue<string>("comment", ""));
                    parameters.Add("@explain", data.GetValue<string>("explain", ""));
                    parameters.Add("@proceduretype", data.GetValue<int>("proceduretype", 0));
                    parameters.Add("@ifaudit", ifaudit);
                    // The auditor and audit time are filled only when the flow is saved as
                    // audited: ifaudit 1 records the current employee and time, and anything else
                    // stores auditor 0 and a null time.
                    parameters.Add("@audit", ifaudit == 1 ? SessionManager.EID : 0);
                    parameters.Add("@AuditTime", ifaudit == 1 ? DateTime.Now.ToString() : null);

                    if (procedureflowid > 0)
                    {
                        parameters.Add("@reviser", SessionManager.EID);
                        parameters.Add("@LastUpdateTime", DateTime.Now);
                        sql = @"update Bas_ProcedureFlow set ProcedureType=@proceduretype,FullName=@fullname,UserCode=@usercode,Comment=@comment,
Explain=@explain,IfAudit=@ifaudit,reviser=@reviser,Auditor=@audit,LastUpdateTime=@LastUpdateTime,AuditTime=@AuditTime where ProcedureFlowID=@ProcedureFlowID";
                        // The header update shares one parameter set with later statements, so
                        // every name added above must stay in that set.
                        IDbContext.Execute(sql, parameters, IDbContext.Transaction);
                        //先删除工序的产品型号，关联工序
                        sql = "delete Bas_ProcedureFlow_Product where ProcedureFlowID=@ProcedureFlowID";
                        IDbContext.Execute(sql, parameters, IDbContext.Transaction);

                        sql = "delete Bas_ProcedureFlow_UserDefine where ProcedureFlowid=@ProcedureFlowID";
                        IDbContext.Execute(sql, parameters, IDbContext.Transaction);
                    }
                    else
                    {
                        // A new flow records its maker and creation time instead of reviser
                        // fields.
                        parameters.Add("@maker", SessionManager.EID);
                        parameters.Add("@CreateTime", DateTime.Now);
                        // An output parameter carries the new identity back from the batch.
                        parameters.Add("@id", 0, DbType.Int32, ParameterDirection.Output, 100);
                        // The insert and the identity capture run in one batch, so @@IDENTITY is
                        // read right after the insert.
                        sql = @"insert into Bas_ProcedureFlow(UserCode,FullName,explain,comment,proceduretype,Maker,CreateTime,ifaudit,Auditor,AuditTime,sid)
select @usercode,@fullname,@explain,@comment,@proceduretype,@maker,@createtime,@ifaudit,@audit,@AuditTime,2;select @id=@@IDENTITY;";
                        IDbContext.Execute(sql, parameters, IDbContext.Transaction);
                        // The new id is kept in the local variable for the detail rows and also
                        // added as @ProcedureFlowID for the product insert at the end.
                        procedureflowid = parameters.Get<int>("@id");
                        parameters.Add("@ProcedureFlowID", parameters.Get<int>("@id"));
                    }
                    object[] detail = data.GetValue<object[]>("detail");
                    // ShowOrder is renumbered from 1 in the order the rows were posted, so a gap
                    // or an old value sent by the client is discarded.
                    int showorder = 1;
                    string proids = "";
                    // This tests the incoming procedureflowid, not the local variable, so it is
                    // true only when an existing flow is updated.
                    if (data.GetValue<int>("procedureflowid",0)>0)
                    {
                        foreach (HashObject c in detail)
                        {
                            // Builds the list of detail ids to keep. A new row posts id 0, so rows
                            // 5, new and 7 give "5,0,7," before the trailing comma is trimmed.
                            proids += c.GetValue<int>("id", 0) + ",";
                        }
                        // Deletes the detail rows of this flow that are missing from the posted
                        // list. It then deletes attachment and attachment-log rows of BaseType 4
                        // whose non-zero BaseId no longer matches any detail row, which also
                        // covers files of the removed rows.
                        sql = @"delete Bas_ProcedureFlow_Detail where ID not in (select a from f_split(@proids,',')) and ProcedureFlowID=@ProcedureFlowID;
                            delete Bas_AttachFiles  WHERE BaseId !=0 and BaseId NOT  IN(SELECT b.id FROM dbo.Bas_ProcedureFlow_Detail b ) and BaseType=4;
                            delete Bas_AttachFiles_Log  WHERE BaseId !=0 and BaseId NOT  IN(SELECT b.id FROM dbo.Bas_ProcedureFlow_Detail b ) and BaseType=4;";
                        // Drops the last comma of the id list, so this branch needs at least one
                        // detail row.
                        parameters.Add("@proids", proids.Substring(0, proids.Length - 1));
                        IDbContext.Execute(sql, parameters, IDbContext.Transaction);
                    }
                    // A 1-based row counter used only in the error messages, so the user can find
                    // the row that failed.
                    int rows = 1;
                    foreach (HashObject c in detail)
                    {
                        // Each check reuses the shared parameter set and overwrites its own key on
                        // each row.
                        parameters.Add("@ProcedureID", c.GetValue<int>("procedureid", 0));
                        // The procedure must still exist. Only a deleted value of exactly 1 blocks
                        // it, while the workgroup, workshop, employee and equipment checks below
                        // block any non-zero value.
                        IHashObject resutl = IDbContext.SelectFirstRow("select deleted from bas_procedure where procedureid=@ProcedureID", parameters, IDbContext.Transaction);
                        if (resutl == null)
                        {
                            throw new System.Exception("第" + rows + "行工序已被删除，请确认后再操作！");
                        }
                        if (resutl.GetValue<int>("deleted") == 1)
                        {
                            throw new System.Exception("第" + rows + "行工序已被停用，请确认后再操作！");
                        }
                        // The optional references are checked only when the row sets them. An id
                        // of 0 means none and is saved as 0.
                        if (c.GetValue<int>("workgroupid", 0) != 0)
                        {
                            parameters.Add("@workgroupid", c.GetValue<int>("workgroupid", 0));
                            resutl = IDbContext.SelectFirstRow("select deleted from bas_workgroup where workgroupid=@workgroupid", parameters, IDbContext.Transaction);
                            if (resutl == null)
                            {
                                throw new System.Exception("第" + rows + "行工作组已被删除，请确认后再操作！");
                            }
                            if (resutl.GetValue<int>("deleted") != 0)
                            {
                                throw new System.Exception("第" + rows + "行工作组已被停用，请确认后再操作！");
                            }
                        }
                        if (c.GetValue<int>("wid", 0) != 0)
                        {
                            parameters.Add("@wid", c.GetValue<int>("wid", 0));
                            resutl = IDbContext.SelectFirstRow("select deleted from bas_workshop where wid=@wid", parameters, IDbContext.Transaction);
                            if (resutl == null)
                            {
                                throw new System.Exception("第" + rows + "行车间已被删除，请确认后再操作！");
                            }
                            if (resutl.GetValue<int>("deleted") != 0)
                            {
                                throw new System.Exception("第" + rows + "行车间已被停用，请确认后再操作！");
                            }
                        }
                        if (c.GetValue<int>("eid", 0) != 0)
                        {
                            parameters.Add("@eid", c.GetValue<int>("eid", 0));
                            resutl = IDbContext.SelectFirstRow("select deleted from bas_employee where eid=@eid", parameters, IDbContext.Transaction);
                            if (resutl == null)
                            {
                                throw new System.Exception("第" + rows + "行操作工已被删除，请确认后再操作！");
                            }
                            if (resutl.GetValue<int>("deleted") != 0)
                            {
                                throw new System.Exception("第" + rows + "行操作工已被停用，请确认后再操作！");
                            }
                        }
                        if (c.GetValue<int>("equipmentid", 0) != 0)
                        {
                            parameters.Add("@EquipmentID", c.GetValue<int>("equipmentid", 0));
                            resutl = IDbContext.SelectFirstRow("select deleted from bas_equipment where EquipmentID=@EquipmentID", parameters, IDbContext.Transaction);
                            if (resutl == null)
                            {
                                throw new System.Exception("第" + rows + "行设备已被删除，请确认后再操作！");
                            }
                            if (resutl.GetValue<int>("deleted") != 0)
                            {
                                throw new System.Exception("第" + rows + "行设备已被停用，请确认后再操作！");
                            }
                        }
                        // Each row gets a new parameter set, so values from the previous row
                        // cannot leak into its write.
                        SqlDbParameters pa1 = new SqlDbParameters();
                        pa1.Add("@procedureflowid", procedureflowid);
                        pa1.Add("@ProcedureID", c.GetValue<int>("procedureid", 0));
                        pa1.Add("@nextprocedureid", c.GetValue<int>("nextprocedureid", 0));
                        pa1.Add("@workgroupid", c.GetValue<int>("workgroupid", 0));
                        pa1.Add("@wid", c.GetValue<int>("wid", 0));
                        pa1.Add("@salary", c.GetValue<decimal?>("salary"));
                        pa1.Add("@salaryhor", c.GetValue<decimal?>("salaryhor"));
                        pa1.Add("@pricingtype", c.GetValue<int>("pricingtype"));
                        pa1.Add("@eid", c.GetValue<int>("eid", 0));
                        pa1.Add("@AllowOverMove", c.GetValue<int>("allowovermove", 0));
                        pa1.Add("@EquipmentID", c.GetValue<int>("equipmentid", 0));
                        pa1.Add("@remarks", c.GetValue<string>("remarks", ""));
                        pa1.Add("@showorder", showorder);
                        pa1.Add("@oldid", c.GetValue<int>("id",0));
                        // On return, @id holds the new identity for an inserted row and 0 for an
                        // updated row; the attachment linking and the user-defined insert below
                        // depend on this.
                        pa1.Add("@id", 0, DbType.Int32, ParameterDirection.Output);
                        showorder++;

                        // Updates the row if its posted id already belongs to this flow; otherwise
                        // it inserts a new row. A null salary or hourly salary is stored as 0. An
                        // id from another flow, or id 0, always leads to an insert.
                        sql = @"if exists(select * from  Bas_ProcedureFlow_Detail where id=@oldid and ProcedureFlowID=@ProcedureFlowID)begin
	update Bas_ProcedureFlow_Detail set ProcedureID=@ProcedureID,nextprocedureid=@nextprocedureid,workgroupid=@workgroupid,wid=@wid,salary=isnull(@salary,0),EID=@eid,AllowOverMove=@AllowOverMove,EquipmentID=@EquipmentID,Remarks=@remarks,
ShowOrder=@showorder,SalaryHor=isnull(@salaryhor,0),PricingType=@pricingtype where id=@oldid;select @id=0; end
else
begin	
insert into Bas_ProcedureFlow_Detail(ProcedureFlowID,ProcedureID,NextProcedureID,WorkGroupID,WID,Salary,EID,AllowOverMove,EquipmentID,Remarks,ShowOrder,salaryhor,pricingtype)
select @procedureflowid,@ProcedureID,@nextprocedureid,@workgroupid,@wid,isnull(@salary,0),@eid,@AllowOverMove,@EquipmentID,@remarks,@showorder,isnull(@salaryhor,0),@pricingtype;select @id=@@IDENTITY;
end";
                        IDbContext.Execute(sql, pa1, IDbContext.Transaction);

                        //关联文件附件表
                        IDbContext.Execute("UPDATE Bas_AttachFiles SET baseid=@id WHERE baseguid=@fileguid and isnull(@id,0)!=0",
                            new { id = pa1.Get<int>("@id"), fileguid = c.GetValue<string>("fileguid", "") }, IDbContext.Transaction);
                        // The attachment log is relinked by the same guid with the same guard, so
                        // the file and its log point at the same detail row.
                        IDbContext.Execute("UPDATE Bas_AttachFiles_LOG SET baseid=@id WHERE fileguid=@fileguid and isnull(@id,0)!=0",
                            new { id = pa1.Get<int>("@id"), fileguid = c.GetValue<string>("fileguid", "") }, IDbContext.Transaction);

                        //插入工序流程自定义字段
                        sql = "insert into Bas_ProcedureFlow_UserDefine(PFDetailID,ProcedureFlowid,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25) select id,@ProcedureFlowID ";
                        SqlDbParameters pana = new SqlDbParameters();
                        pana.Add("@procedureflowid", procedureflowid);
                        pana.Add("@procedureid", c.GetValue<int>("procedureid", 0));
                        // Uses the new identity for an inserted row and the posted id for an
                        // updated row. Either way it names the detail row just written.
                        pana.Add("@detailid", pa1.Get<int>("@id") != 0 ? pa1.Get<int>("@id") : c.GetValue<int>("id", 0));
                        bool save = false;
                        // Fields 1 to 15 fall back to an empty string and fields 16 to 25 fall
                        // back to 0 in SQL, so each field's type decides which of the two isnull
                        // forms is used.
                        for (int i = 1; i <= 25; i++)
                        {
                            if (i <= 15)
                            {
                                sql += ",isnull(@ud" + i + ",'')";
                            }
                            else
                            {
                                sql += ",isnull(@ud" + i + ",0)";
                            }
                            string udvalue = c.GetValue<string>("billdiy_ud" + i, "");
                            pana.Add("@ud" + i, udvalue);
                            if (!save)
                            {
                                // A user-defined row is saved only if some field carries a value.
                                // For fields 1 to 15 that means any non-empty text; for 16 to 25
                                // it means non-empty and not "0". For example, ud3 "abc" saves the
                                // row, but all-empty fields with ud20 "0" skip it.
                                if ((!string.IsNullOrEmpty(udvalue) && i <= 15) || (i > 15 && (udvalue != "0") && !string.IsNullOrEmpty(udvalue)))
                                {
                                    save = true;
                                }
                            }
                        }
                        // A row is inserted only when some field has a value. Because an update
                        // deleted the flow's user-defined rows earlier, a detail row whose fields
                        // are now all empty ends up with none.
                        if (save)
                        {
                            sql += " from Bas_ProcedureFlow_Detail where id=@detailid and ProcedureFlowID=@procedureflowid";
                            IDbContext.Execute(sql, pana, IDbContext.Transaction);
                        }
                        rows++;
                    }

                    // Counts posted product ids that have no non-deleted Bas_PType row. This runs
                    // after the details are written, but a throw here still rolls back the whole
                    // save.
                    sql = "select count(*) from f_split(@pids,',')f  left join bas_ptype p  on p.pid=f.a and p.deleted=0 where isnull(p.pid,0)=0";
                    if (IDbContext.QueryFirstOrDefault<int>(sql, parameters, IDbContext.Transaction) > 0)
                    {
                        throw new System.Exception("所选中的产成品中有被停用或者删除的商品，请确认后保存！");
                    }
                    // Product links are inserted again from the id list, using the value and ID
                    // columns that f_split2 returns for each item.
                    sql = @"insert into Bas_ProcedureFlow_Product
select f.value,@ProcedureFlowID,f.ID from f_split2(@pids,',')f;";
                    IDbContext.Execute(sql, parameters, IDbContext.Transaction);
                    // Commit is reached only after every row has passed its checks.
                    IDbContext.Commit();
                }
                catch (System.Exception ex)
                {
                    // Every write since BeginTransaction is undone, including the header insert,
                    // so a failed new flow leaves no row behind.
                    IDbContext.Rollback();
                    return ex.Message;
                }
            }
            // An empty string tells the caller the save succeeded.
            return "";
        }


        /// <summary>
        /// 工序流程批量修改
        /// </summary>
        /// <returns></returns>
        public string BatchUpdate(IHashObject data)
        {
            // The salary change runs inside a transaction, so a failure in the stored procedure
            // leaves nothing half-applied.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@ids", data.GetValue<string>("ids", ""));
                    // A missing pricingtype is sent as -1, a missing salary type or calculation as
                    // 0, and a missing number as null. How these values are read is left to the
                    // stored procedure.
                    parameters.Add("@pricingtype", data.GetValue<int>("pricingtype", -1));
                    parameters.Add("@salarytype1", data.GetValue<int>("salarytype1", 0));
                    parameters.Add("@calculate1", data.GetValue<int>("calculate1", 0));
                    parameters.Add("@number1", data.GetValue<decimal?>("number1"));
                    parameters.Add("@salarytype2", data.GetValue<int>("salarytype2", 0));
                    parameters.Add("@calculate2", data.GetValue<int>("calculate2", 0));
                    parameters.Add("@number2", data.GetValue<decimal?>("number2"));
                    // The stored procedure gets the transaction explicitly, so its work is undone
                    // by the rollback below.
                    IDbContext.Execute("Gp_BatchProcedureSalary", parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    IDbContext.Commit();
                }
                catch (System.Exception ex)
                {
                    IDbContext.Rollback();
                    // The error message is returned in place of an exception, the same as Save.
                    return ex.Message;
                }
            }
            return "";
        }

        /// <summary>
        /// 停用/启动工序流程
        /// </summary>
        /// <param name="ids">工序流程ID</param>
        /// <param name="status">状态0=启用，1=停用</param>
        /// <returns></returns>
        public int StopProceFlow(string ids, int status)
        {
            // The parameters are built before the context opens because they need no connection.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@ids", ids);
            parameters.Add("@status", status);
            // Rows already in the requested state are skipped, so the count returned covers only
            // flows whose Deleted flag actually changed.
            string sql = "update pf set Deleted=@status from Bas_ProcedureFlow pf inner join f_split(@ids,',')f on pf.ProcedureFlowID=f.a and pf.Deleted!=@status";
            using (IDbContext = DbContextFacotry.Create())
            {
                return IDbContext.Execute(sql, parameters);
            }
        }

        /// <summary>
        /// 获得所有停用的数据
        /// </summary>
        /// <returns></returns>
        public IHashObjectList GetAllStopData()
        {
            // Uses a local context variable, so this method does not touch the shared IDbContext
            // property.
            using (IDbContext icontext = DbContextFacotry.Create())
            {
                // Returns every stopped flow with all its columns and no filter or order.
                string sql = "select * from Bas_ProcedureFlow where deleted=1 ";
                return icontext.Select(sql, null);
            }
        }

        /// <summary>
        /// 删除工序流程
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public HashObject Delete(string id)
        {
            // Sends a single id or a comma list to the batch delete and turns its count into a
            // result object.
            int result = BathDelete(id);
            // Success means the second delete batch reported more than zero affected rows. A zero
            // count from a rollback shows the failure message.
            return new HashObject
            {
                ["Result"] = result > 0,
                ["Message"] = result > 0 ? "" : "删除失败"
            };
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="ids">工序流程id</param>
        /// <returns></returns>
        public int BathDelete(string ids)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                // The deletes run inside one transaction, so a failure part way leaves every flow
                // in the list untouched.
                IDbContext.BeginTransaction();
                try
                {
                    SqlDbParameters parameters2 = new SqlDbParameters();
                    parameters2.Add("@ids", ids);
                    // Detail rows and product links are removed first, in their own batch, before
                    // the header rows.
                    string sql2 = "delete pd from Bas_ProcedureFlow_Detail pd inner join f_split(@ids,',')f on pd.procedureflowid=f.a;delete pd from Bas_ProcedureFlow_Product pd inner join f_split(@ids,',')f on pd.procedureflowid=f.a;";
                    IDbContext.Execute(sql2,parameters2,IDbContext.Transaction);

                    // The second batch deletes the headers and then removes BaseType 4 attachments
                    // and logs whose BaseId matches no remaining detail row. Because the first
                    // batch already deleted the details, this covers the files of the deleted
                    // flows; the user-defined rows are deleted last.
                    sql2 = @"delete pf from Bas_ProcedureFlow pf inner join f_split(@ids,',')f on pf.procedureflowid=f.a;
                            delete Bas_AttachFiles  WHERE BaseId NOT  IN(SELECT b.id FROM dbo.Bas_ProcedureFlow_Detail b ) and BaseType=4;
                            delete Bas_AttachFiles_Log  WHERE BaseId NOT  IN(SELECT b.id FROM dbo.Bas_ProcedureFlow_Detail b ) and BaseType=4
                            delete pf from Bas_ProcedureFlow_UserDefine  pf inner join f_split(@ids,',')f on pf.ProcedureFlowid=f.a";
                    // Only this batch's affected-row count is returned, so the rows deleted in the
                    // first batch are not counted.
                    int result= IDbContext.Execute(sql2, parameters2, IDbContext.Transaction);
                    IDbContext.Commit();
                    return result;
                }
                catch
                {
                    // Any error is reduced to 0 after rollback, so the caller only learns that the
                    // delete failed.
                    IDbContext.Rollback();
                    return 0;
                }
            }
        }

        /// <summary>
        /// 批量审批
        /// </summary>
        /// <param name="ids">主表ID字符串</param>
        /// <param name="status">状态1=审核0=反核</param>
        /// <returns></returns>
        public IHashObjectList BatchAudit(string ids, int status)
        {
            // Uses a local context like GetAllStopData and leaves the shared property alone.
            using (IDbContext icontext = DbContextFacotry.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@ids", ids);
                parameters.Add("@status", status);
                // The current employee is recorded as auditor only when approving; status 0 clears
                // the auditor.
                parameters.Add("@audit", SessionManager.EID);
                // The first statement returns the flows that will be skipped because they are
                // already in the requested state or are stopped, so the caller can report them.
                // The update then changes only the remaining flows: status 1 sets the auditor and
                // the current time, and status 0 clears both.
                string sql = @"select f.ID,deleted from Bas_ProcedureFlow  pf inner join f_split2(@ids,',')f on pf.procedureflowid=f.value where ifaudit=@status or deleted=1;update pf set ifaudit=@status, auditor=case @status when 1 then @audit else 0 end,AuditTime=case @status when 1 then getdate() else null end from Bas_ProcedureFlow  pf inner join f_split(@ids,',')f on pf.procedureflowid=f.a where ifaudit!=@status and deleted=0";
                // The rows returned are the skipped flows from the first statement, not the ones
                // that were updated.
                return icontext.Select(sql, parameters);
            }
        }
    }
}
