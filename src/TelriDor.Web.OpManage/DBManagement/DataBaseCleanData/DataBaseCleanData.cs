/*
 * Page, marked IsLogin for AdminWeb, that schedules a database-clean job for chosen databases and
 * reads an existing plan back. addData turns a comma list of database names into one command text,
 * then adds a start time and fixed schedule values. It checks whether the plan already exists and
 * hands the record to the service to save. getCommand merges a plan's stored hour, minute and
 * second into its database rows for editing. All database access goes through
 * DataBaseCleanDataService.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection; 
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.Attributes;
using TelriDor.Web.OpManage.DBManagement.DataBaseCleanData.Dto;
using TelriDor.Web.OpManage.DBManagement.DataBaseCleanData.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static TelriDor.ResultInfoExtensions; 

namespace TelriDor.Web.OpManage.DBManagement.DataBaseCleanData
{
    [IsLogin(WebSysType.AdminWeb)]
    public class DataBaseCleanData : ParamsPagerController
    {
        public DataBaseCleanDataService databaseservice { get; }

        public DataBaseCleanData()
        {
            databaseservice = Resolve<DataBaseCleanDataService>();
        }
        public override void Initialize()
        {
            base.Initialize();

            // The default plan name carries today's date, e.g. JalviTec_ReorganizeInfo_2024-03-05.
            Context["PlanName"] = "JalviTec_ReorganizeInfo_"+DateTime.Now.ToString("yyyy-MM-dd");
        }
        /// <summary>
        /// 获取数据源
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<DataBaseCleanDataDto> getDataSource()
        {
            return databaseservice.getDataSource();
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo addData(HashObject c)
        {
            try
            {
                // In SaaS mode the feature is refused before any input is read.
                if (MasterConfigSettings.IsSaas)
                {
                    return new ResultInfo().ToError("Saas情况下不支持该功能！");
                }
               

                // Each name is bracket-quoted with any ] doubled, and gets its own USE, EXEC
                // GP_Sys_DataBaseClean and GO block. For dbname "A,B" the command holds two blocks
                // and DataBase becomes "A,B". The ffist flag makes the first name start that list
                // and each later name follow a comma.
                string[] dbnames = c["dbname"].ToString().Split(',');
                System.Text.StringBuilder sbCommand = new StringBuilder();
                Galbenia.Web.Script.IHashObject data = new Galbenia.Web.Script.HashObject();
                bool ffist = true;
                foreach (var item in dbnames)
                {
                    sbCommand.Append(" USE [");
                    sbCommand.Append(item.Replace("]", "]]"));
                    sbCommand.Append("]");
                    sbCommand.Append("    EXEC GP_Sys_DataBaseClean");
                    sbCommand.AppendLine("\n GO");
                    if (ffist)
                    {
                        data["DataBase"] = item;
                        ffist = false;
                    }
                    else
                    {
                        data["DataBase"] = data["DataBase"] + "," + item;
                    }
                }
                sbCommand.Append("");
                data["bflag"] = 0;
                data["PlanName"] = c["PlanName"];
                data["Command"] = sbCommand.ToString();
                // These schedule fields are the same for every plan; only StartDate and StartTime
                // vary.
                data["Freq_Type"] = 4;
                data["Freq_Interval"] = 1;
                data["Freq_SubDay_Type"] = 1;
                data["Freq_SubDay_Interval"] = 1;
                data["Freq_Relative_Interval"] = 8;
                data["Freq_Recurrence_Factor"] = 1;
                data["StartDate"] = DateTime.Now.ToString("yyyyMMdd");
                // Each part is left-padded to two digits, so H=7, M=5, S=0 gives StartTime
                // "070500". StartDate above is today's date as eight digits, year first.
                data["StartTime"] = c["H"].ToString().PadLeft(2,'0') + c["M"].ToString().PadLeft(2, '0') + c["S"].ToString().PadLeft(2, '0');
                data["OpeType"] = "DataBaseClean";
                // bflag is set to 0 above. A plan is refused as a duplicate only when the
                // existence check is true and bflag still reads 0 after that call; otherwise
                // AutoBackUpData saves it.
                if (databaseservice.AutoBackUpDataExists(data) && Convert.ToInt32(data["bflag"])==0)
                {
                    return new ResultInfo().ToError("整理计划已经存在！");
                }
                databaseservice.AutoBackUpData(data); 

                return new ResultInfo().ToSuccess();

            }
            catch (Exception ex)
            {
                // Any exception from reading the input or from the service comes back as an error
                // result carrying its message.
                return new ResultInfo().ToError(ex.Message);
            }
        }

        /// <summary>
        /// Reads the plan's schedule through the service and its database rows through DataBases.
        /// It then writes the schedule's Hour, Minute and Second as strings into the first row
        /// under H, M and S, the same keys addData reads.
        /// </summary>
        [WebMethod]
        public IHashObjectList getCommand(Galbenia.Web.Script.IHashObject data)
        { 
            IHashObject asi = databaseservice.getCommand(data); 
            IHashObjectList ihli= DataBases(data);
            ihli[0]["H"] = asi["Hour"].ToString();
            ihli[0]["M"] = asi["Minute"].ToString();
            ihli[0]["S"] = asi["Second"].ToString();
            return ihli;
        }

        /// <summary>
        /// 获取数据库
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private IHashObjectList DataBases(IHashObject data)
        {

            IHashObjectList CompanyIDRigit = null;
            // The service is queried only when data has entries and a non-empty plan_id.
            // Otherwise, or when the service returns null, an empty list is returned.
            if (data.Count > 0 && data.GetValue<string>("plan_id") != null && data.GetValue<string>("plan_id") != "")
            {
                CompanyIDRigit = databaseservice.getPlanDataBases(data);
            }
            return CompanyIDRigit ?? new HashObjectList();
        }
    }
}
