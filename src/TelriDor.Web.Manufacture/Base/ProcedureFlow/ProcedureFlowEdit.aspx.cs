/*
 * Backs the procedure flow edit page. Initialize builds the first record shown, either a blank one
 * or a loaded one adjusted by page type, and puts it in Context with the next user code, a title
 * and permission flags. The web methods let the client load, save and delete records, step to the
 * previous or next record and start a new record. They also fetch a procedure's linked work group,
 * equipment and workshop names. All data work goes through the service resolved in the
 * constructor, except getOtherInfo, which queries the database directly.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Domain.Base.ProcedureFlow;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Base.ProcedureFlow
{
    public class ProcedureFlowEdit : BillBaseController<ProcedureFlowParams>
    {
        public ProcedureFlowEdit()
        {
            _appService = Resolve<IProcedureFlowService>();
        }

        /// <summary>
        /// 工序
        /// </summary>
        public IProcedureFlowService _appService { get; set; }

        public override void Initialize()
        {
            // Type 1 starts a blank record holding only the maker name and an unaudited state;
            // every other type loads the stored record for procedureflowid with that type.
            var data = pageParams.Type != 1
                        ? _appService.GetProcedureFlowData(pageParams.procedureflowid, pageParams.Type)
                        : new HashObject
                        {
                            {"makername", SessionManager.UserName},
                            {"ifaudit", 0},
                        };

            data["updatename"] = SessionManager.UserName;
            if(pageParams.Type == 2)
            {
                // Type 2 keeps the loaded content but clears the audit, reviser, auditor and
                // deleted fields, so the record is shown as unaudited.
                data["ifaudit"] = 0;
                data["reviser"] = 0;
                data["revisername"] = "";
                data["auditorname"] = "";
                data["deleted"] = 0;
            }
            Context["maxusercode"] = _appService.GetMaxUsercode();
            // Types 3 and 5 get a title suffix; every other type gets an empty title.
            if(pageParams.Type == 3 || pageParams.Type == 5)
            {
                Context["title"] = "--修改";
            }
            else
            {
                Context["title"] = "";
            }
            Context["data"] = data;
            Context["isExport"] = LimitSetting.LIMIT_PROCEDUREFLOW_BASE_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_PROCEDUREFLOW_BASE_PRINT;
            // Without the salary permission the price is replaced by a mask string; with it the
            // value is blank.
            Context["salaryprice"] = LimitSetting.LIMIT_CHECKPROCEDURESALARY ? "" : "****";
            Context["ifprice"] = LimitSetting.LIMIT_CHECKPROCEDURESALARY;
            // Runs after Context has been filled.
            base.Initialize();
        }


        [WebMethod]
        public HashObject GetNewBillData(HashObject param)
        {
            // param is not read; unlike the Type 1 record in Initialize, this record also carries
            // the maker's EID.
            var data = new HashObject
            {
                { "maker", SessionManager.EID},
                { "makername", SessionManager.UserName},
                { "ifaudit", 0},
            };
            return data;
        }

        //获取关联信息
        [WebMethod]
        public IHashObject getOtherInfo(int procedureid)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                var param = new SqlDbParameters();
                param.Add("@procedureid", procedureid);
                // The left joins keep the procedure row when its work group, equipment or workshop
                // is missing, and that name is then null.
                var data = context.SelectFirstRow( @"select p.*,eq.FullName as eqfullname,wg.FullName as workgroupfullname,w.FullName as wfullname from Bas_Procedure p left join Bas_WorkGroup wg 
on p.WorkGroupID=wg.WorkGroupID left join Bas_Equipment eq on p.EquipmentID=eq.EquipmentID left join Bas_Workshop w on p.WID=w.WID where p.ProcedureID=@procedureid", param);
                return data;
            }
        }

        [WebMethod]
        public IHashObjectList GetLastOrNextBillInfo(HashObject param, ProcedureFlowNextParams pageparams)
        {
            return _appService.GetLastOrNextBillInfo(param, pageparams);
        }

        [WebMethod]
        public IHashObject Load(int procedureflowid)
        {
            // Always loads with type 0, whatever type the page was opened with.
            return _appService.GetProcedureFlowData(procedureflowid, 0);
        }

        [WebMethod]
        public HashObject Delete(string id)
        {
            return _appService.Delete(id);
        }

        [WebMethod]
        public string Save(HashObject obj)
        {
            return _appService.Save(obj);
        }


    }
}
