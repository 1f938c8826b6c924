/*
 * Manages per-operator login time windows stored in Sys_LoginUserTimeSet. UserLoginTimeBase is a
 * report page whose data comes from UserLoginTimeBaseDataProvider, and its Add method replaces the
 * settings of several operators in one batch. LogtinTimeSettingHelper reads settings with
 * formatted time spans, copies one operator's rows to others, writes default rows and replaces one
 * operator's row. Every write deletes an operator's existing rows before inserting, so each
 * operator keeps only the rows written last.
 */
using System.Collections.Generic;
using System.Linq;
using Galbenia;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    public class UserLoginTimeBase : ReportBaseController<UserLoginTimeBasePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["pageSize"] = UserInfoSetting.UserDeRowCount;
            Context["dataSource"] = new UserLoginTimeBaseDataProvider(base.pageParams);
        }

        /// <summary>
        /// Returns an empty ReportPageInfo, so no page settings are supplied here.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo();
        }

        [Galbenia.Web.Ajax.WebMethod]
        public void Add(List<HashObject> datas)
        {
            using (var context = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                string valueSql = string.Empty;

                string prefixChar = "";
                int i = 0;


                List<int> eids = new List<int>();

                SqlDbParameters dbParameters = new SqlDbParameters();

                foreach (var model in datas)
                {

                    eids.Add(int.Parse(model["eid"].ToString()));

                    dbParameters.Add("@startTime"+i, model["starttime"]);
                    dbParameters.Add("@endTime"+i, model["endtime"]);
                    dbParameters.Add("@mon"+i,model["mon"]);
                    dbParameters.Add("@tue"+i, model["tue"]);
                    dbParameters.Add("@wed"+i, model["wed"]);
                    dbParameters.Add("@thu"+i, model["thu"]);
                    dbParameters.Add("@fri"+i, model["fri"]);
                    dbParameters.Add("@sat"+i, model["sat"]);
                    dbParameters.Add("@sun"+i, model["sun"]);
                    dbParameters.Add("@startDate"+i, model["starttime"]);
                    dbParameters.Add("@endDate"+i, model["endtime"]);
                    dbParameters.Add("@EID"+i, model["eid"]);
                    dbParameters.Add("@etype"+i, model["etype"]);
                    valueSql += prefixChar + "(@EID"+ i + ", @startTime"+i+", @endTime"+i+", @mon"+i+", @tue"+i+", @wed"+i+", @thu"+i+", @fri"+i+", @sat"+i+", @sun"+i+", @startDate"+i+", @endDate"+i+", @etype"+i+")";
                    // The first tuple has no leading comma, and every later tuple gets one.
                    prefixChar = ",";
                    i++;
                }
                dbParameters.Add("@EIDs", string.Join(",", eids));

                // The DELETE and INSERT run as a single batch, so the listed operators lose their
                // old rows and receive exactly the new ones.
                string sql = @"DELETE FROM Sys_LoginUserTimeSet
               WHERE EID in (select a from dbo.f_split(@EIDs,',')); INSERT INTO Sys_LoginUserTimeSet ([EID], [StartTime], [EndTime], [Mon], [Tue], [Wed], [Thu], [Fri], [Sat], [Sun], [StartDate], [EndDate], [Etype]) 
                VALUES" + valueSql;
               
                context.Execute(sql, dbParameters);
            }                
        }

    }

    public class LogtinTimeSettingHelper
    {
        /// <summary>
        /// The parameter is compared with Bas_Employee.typeId. The RIGHT JOIN keeps an employee
        /// even without a time row, and in that case the time columns come back empty.
        /// </summary>
        public IHashObjectList GetLoginTimeSetting(int EID)
        {
            using (var context = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                SqlDbParameters dbParameters = new SqlDbParameters();
                dbParameters.Add("@EID", EID);
                IHashObjectList lst = context.Select(@" 
                SELECT b.usercode, b.fullname, a.* FROM dbo.Sys_LoginUserTimeSet a
                 RIGHT JOIN  dbo.Bas_Employee b on a.EID = b.EID WHERE b.typeId = @EID",dbParameters);

                for (int i = 0; i < lst.Count; i++)
                {
                    // Produces spans such as 08:00到18:00; with no time row the text is just 到.
                    lst[i]["allowTimeSpan"] = string.Format("{0}到{1}", lst[i]["starttime"] , lst[i]["endtime"] );

                    lst[i]["denyTimeSpan"] = string.Format("{0}到{1}", lst[i]["startdate"] , lst[i]["enddate"] );
                }

                return lst;
            }
        }

        /// <summary>
        /// What happens depends on whether the source operator has a row in Sys_LoginUserLimit. If
        /// it does, each destination's time rows are replaced with copies of the source's rows,
        /// without Etype. If it does not, each destination's rows are only deleted.
        /// </summary>
        public void CopyLoginTime(int srcEID, string[] destEIDArray)
        {
            using (var context = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                SqlDbParameters dbParameters = new SqlDbParameters();
                dbParameters.Add("@EID", srcEID);

                if (context.SelectFirstRow(@" SELECT * FROM dbo.Sys_LoginUserLimit WHERE EID = @EID", dbParameters) != null)
                {
                    for (var i = 0; i < destEIDArray.Length; i++)
                    {
                        dbParameters.Add("@src", srcEID);
                        dbParameters.Add("@dest", destEIDArray[i]);
                        context.Execute(@"DELETE FROM dbo.Sys_LoginUserTimeSet WHERE EID = @dest; 
                          INSERT INTO dbo.Sys_LoginUserTimeSet
                           ( EID ,
                             StartTime ,
                             EndTime ,
                             Mon ,
                             Tue ,
                             Wed ,
                             Thu ,
                             Fri ,
                             Sat ,
                             Sun ,
                             StartDate ,
                             EndDate 
                           )
                        SELECT @dest AS EID,StartTime,EndTime,Mon,Tue,Wed,Thu,Fri,Sat,Sun,StartDate,EndDate
                        FROM dbo.Sys_LoginUserTimeSet WHERE EID = @src
                        ", dbParameters);
                    }
                }
                else
                {
                    for (var i = 0; i < destEIDArray.Length; i++)
                    {
                        dbParameters.Add("@dest", destEIDArray[i]);
                        context.Execute(@"DELETE FROM Sys_LoginUserTimeSet WHERE EID = @dest", dbParameters);
                    }
                }
            }
        }
        /// <summary>
        /// 添加默认登录时间设置
        /// </summary>
        /// <param name="EIDs"></param>
        public void AddDefaultSetting(string EIDs)
        {
            using (var context = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                SqlDbParameters dbParameters = new SqlDbParameters();
                dbParameters.Add("@EIDs", EIDs);
                // The id string is split three times: to delete existing rows, to insert bare rows
                // holding only EID, and to fill those rows with 00:00 to 24:00 and every weekday
                // flag set to 0. For "5,9", operators 5 and 9 each end with one such row.
                string sql = @" DELETE FROM Sys_LoginUserTimeSet WHERE EID IN (SELECT * FROM dbo.f_split(@EIDs, ','))  INSERT INTO Sys_LoginUserTimeSet(EID) 		SELECT * FROM dbo.f_split(@EIDs,',')  UPDATE Sys_LoginUserTimeSet SET starttime='00:00',endtime='24:00',mon=0, Tue=0, Wed=0, Thu=0, Fri=0, Sat=0, Sun=0  WHERE EID IN (SELECT * FROM dbo.f_split(@EIDs,',') )";
                context.Execute(sql, dbParameters);
            }
        }

        public void SaveSettings(HashObject data)
        {

            using (var context = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                SqlDbParameters dbParameters = new SqlDbParameters();
                dbParameters.Add("@startTime", data["starttime"]);
                dbParameters.Add("@endTime", data["endtime"]);
                dbParameters.Add("@mon", data["mon"]);
                dbParameters.Add("@tue", data["tue"]);
                dbParameters.Add("@wed", data["wed"]);
                dbParameters.Add("@thu", data["thu"]);
                dbParameters.Add("@fri", data["fri"]);
                dbParameters.Add("@sat", data["sat"]);
                dbParameters.Add("@sun", data["sun"]);
                dbParameters.Add("@startDate", data["startdate"]);
                dbParameters.Add("@endDate", data["enddate"]);
                dbParameters.Add("@EID", data["eid"]);
                dbParameters.Add("@etype", data["etype"]);

                // The INSERT names no columns, so the thirteen values follow the table's own
                // column order, the same order as the column list used by Add: EID first and Etype
                // last.
                context.Execute(@"DELETE FROM Sys_LoginUserTimeSet
               WHERE EID = @EID; INSERT INTO Sys_LoginUserTimeSet
                VALUES(@EID, @startTime, @endTime, @mon, @tue, @wed, @thu, @fri, @sat, @sun, @startDate, @endDate, @etype)", dbParameters);
            }
        }
    }
}
