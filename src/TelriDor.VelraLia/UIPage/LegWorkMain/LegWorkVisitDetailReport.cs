/*
 * Backs the field visit detail report page. Initialize first runs the version check in InitS3DB,
 * then decides print and export rights for the user, and puts a LocationDataTable and a default
 * date range into Context. LocationDataTable is the paging data provider: SetQueryParams stores
 * the page parameters, and Query fetches one page of rows through a stored procedure. Query also
 * refills the shared sumData totals and sets the item count. AddSummaryItems and DoSum read those
 * totals back, so they hold real values only after Query has run.
 */
using TelriDor.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.UI;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.VelraLia.UIPage.Other;
using System;
using System.Data;

namespace TelriDor.VelraLia.UIPage.LegWorkMain
{
    /// <summary>
    /// 外勤巡店拜访明细报表.
    /// </summary>
    public class LegWorkVisitDetailReport : ReportBaseController<LocationDataPageParam>
    {

        public override void Initialize()
        {
            base.Initialize();
            // InitS3DB compares the marker values stored in Sys_SysData and starts
            // InitWLTS3DB.InitS3DBStart when they differ, before any report query runs.
            InitS3DB initS3DB = new InitS3DB();
            initS3DB.InitS3DBWeb();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Only UserTypeID is bound here, as @UserTypeID, and both permission queries below
                // use it.
                object queryParams = new
                {
                    UserTypeID = UserInfoSetting.UserTypeID
                };

                //判断是否是管理员
                if (UserInfoSetting.IsAdmin)
                {
                    // Administrators get both rights without any database lookup.
                    Context["AllowPrint"] = true;
                    Context["AllowExport"] = true;
                }
                else
                {
                    // A right is granted when at least one employee of the user's type has a
                    // Sys_LoginUserLimit row with the given LimitID: a COUNT(*) above 0 becomes
                    // true, and 0 becomes false. Print and export are checked with separate
                    // LimitID values.
                    Context["AllowPrint"] = db.ExecuteSingle<int>(0, string.Format(@"SELECT COUNT(*) 
                                                                                FROM Sys_LoginUserLimit WHERE LimitID='50030' AND EID IN (
	                                                                                SELECT EID FROM dbo.Bas_Employee WHERE Typeid=@UserTypeID
                                                                                ) "), queryParams) > 0 ? true : false;

                    Context["AllowExport"] = db.ExecuteSingle<int>(0, string.Format(@"SELECT COUNT(*) 
                                                                                FROM Sys_LoginUserLimit WHERE LimitID='50031' AND EID IN (
	                                                                                SELECT EID FROM dbo.Bas_Employee WHERE Typeid=@UserTypeID
                                                                                ) "), queryParams) > 0 ? true : false;
                }
            }
            //加载报表数据
            Context["locationdatalist"] = new LocationDataTable(pageParams);
            // The date range defaults to the first day of the month through the current date, both
            // as given by UserConfigSetting.
            Context["datebegin"] = UserConfigSetting.MothFirstDay;
            Context["dateend"] = UserConfigSetting.NowDate;

        }

        public override TelriDor.Web.Core.Pages.ReportPageInfo GetPageInfo()
        {
            // PageID is taken from IdentityID, so both report the same page identifier.
            return new TelriDor.Web.Core.Pages.ReportPageInfo { PageID = IdentityID() };
        }

        public override string IdentityID()
        {
            return "LIMIT_WLT_VISIT_REPORT";
        }

      
    }



    /// <summary>
    /// 页面参数.
    /// </summary>
    [Serializable]
    public class LocationDataPageParam : PageBaseParams
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public string starttime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string endtime { get; set; }
        /// <summary>
        /// 设置汇报人转递员工ID
        /// </summary>
        public string EID { get; set; } = "";
        /// <summary>
        /// 设置汇报人员所属部门
        /// </summary>
        public string BID { get; set; } = "";
        /// <summary>
        /// 页数
        /// </summary>
        public int page { get; set; } = 1;
        /// <summary>
        /// 每一页的条数
        /// </summary>
        public int pagesize { get; set; } = 50;

    }

    /// <summary>
    /// 数据集.
    /// </summary>
    [Serializable]
    public class LocationDataTable : TelriDor.Web.Core.DataProviderQuery.SpDataProviderBase<LocationDataPageParam>
    {
        /// <summary>
        /// Uses the session connection string and the given parameters. SetQueryParams stores the
        /// parameters that Query reads.
        /// </summary>
        public LocationDataTable(LocationDataPageParam pageParams)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams, false)
        {

        }

        public override void SetQueryParams(LocationDataPageParam pageParams)
        {

            // Query reads starttime, endtime, EID and BID from this stored object, so it must be
            // set before a page is requested.
            queryParams = pageParams;
        }


        /// <summary>
        /// first is the zero-based offset of the page and count is its size. The stored procedure
        /// returns three tables: the totals, the page rows and the overall row count.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            DataTable resDataTable = new DataTable();
            var connStr = SessionManager.DataBase;
            Other.UtilityClass UtilityClass = new Other.UtilityClass();
           
            try
            {
                // A zero count is raised to 1 so that rowEnd never falls before rowBegin. For
                // example, first 0 gives rows 1 to 1 rather than 1 to 0.
                if (count == 0)
                {
                    count = 1;
                }
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // An EID of "12,15" is passed as "12','15". TypeID holds the department types
                    // of those employees, from GetTypeIDs. BID and BTypeID hold the BID or typeid
                    // of each chosen department and of every department whose typeId starts with
                    // its typeId. An empty EID or BID leaves the matching values empty. rowBegin
                    // and rowEnd are one-based and inclusive: first 100 with count 50 gives rows
                    // 101 to 150.
                    var queryParams = new
                    {
                        UserTypeID = UserInfoSetting.UserTypeID,
                        starttime = this.queryParams.starttime,
                        endtime = this.queryParams.endtime,
                        //获取部门所属的可查看员工
                        EID = string.IsNullOrEmpty(this.queryParams.EID) ? "" : this.queryParams.EID.Replace(",", "','"),
                        //获取部门所属的可查看员工所能关联的部门
                        TypeID = string.IsNullOrEmpty(this.queryParams.EID) ? "" : UtilityClass.GetTypeIDs(ConnectionUtils.GetConnectionString(SessionManager.DataBase), this.queryParams.EID),
                        //获取所有部门的ID  BNAME(名称)  typeId(编号)
                        BID = string.IsNullOrEmpty(this.queryParams.BID) ? "" : UtilityClass.GetIDs(ConnectionUtils.GetConnectionString(SessionManager.DataBase), "Bas_BType", this.queryParams.BID,"BID") ,
                        //组合typeID条件，实现获取每一个部门的下级部门
                        BTypeID = string.IsNullOrEmpty(this.queryParams.BID) ? "" : UtilityClass.GetIDs(ConnectionUtils.GetConnectionString(SessionManager.DataBase), "Bas_BType", this.queryParams.BID, "typeid"),
                        rowBegin = first + 1,
                        rowEnd = first + count,
                    };

                    var lo_Table = db.ExecuteProcedureEx("Wlt_Web_GetLegWorkVisitDetailReport"
                         , queryParams, null, null, CommandType.StoredProcedure, true
                        );

                    // Totals are cleared first, so an empty result does not keep the sums from the
                    // previous query.
                    this.sumData.Clear();
                    if (lo_Table.Length > 0)
                    {
                        // Table 1 holds the requested page of rows, and table 2 holds the total
                        // row count.
                        resDataTable = lo_Table[1];
                        if (lo_Table[2].Rows.Count > 0)
                        {
                            //设置总数
                            this.SetItemCount(Convert.ToInt32(lo_Table[2].Rows[0][0]));
                        }


                        //设置合计值
                        this.sumData.Add("staytime", (int)lo_Table[0].Rows[0][0]);
                        this.sumData.Add("imagecount", (int)lo_Table[0].Rows[0][1]);
                    }
                    return resDataTable;
                }
            }
            catch (Exception ex)
            {
                // Any failure surfaces as a new Exception that carries only the original message.
                throw new Exception(ex.Message);
            }

        }


        /// <summary>
        /// 合计
        /// </summary>
        /// <param name="items"></param>
        /// <param name="sumData"></param>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // sumData is empty when Query returned no tables or has not run, and both totals then
            // show as 0.
            if (sumData.Count > 0)
            {
                items.Add("staytime", sumData["staytime"]);
                items.Add("imagecount", sumData["imagecount"]);
            }

            else
            {
                items.Add("staytime", 0);
                items.Add("imagecount", 0);

            }

        }


        protected override IHashObject DoSum(out int itemCount)
        {
            // The item count is read from rowCount under intRowCount and defaults to 0. The totals
            // are whatever the last Query stored.
            itemCount = this.rowCount.GetValue<int>("intRowCount", 0);
            return this.sumData;
        }




        /// <summary>
        /// 根据类型名称ID获取对应的ID
        /// </summary>
        /// <param name="ZTDBName"></param>
        /// <param name="Table"></param>
        /// <param name="TypeID"></param>
        /// <returns></returns>
        public string GetIDs(string ZTDBName, string Table, string TypeID)
        {
            string SqlScript = string.Empty;
            string TypeIDs = string.Empty;
            string TypeIDsOld = string.Empty;
            string GetBizIDOld = string.Empty;
            using (var db = IocInstance.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                if (Table == "Bas_BType")
                {
                    SqlScript = @"  SELECT typeId
                                                FROM    dbo.Bas_BType
                                                WHERE   BID IN @BIDs;";
                }
            
                // TypeID is a comma list of BIDs. SplitIDList splits it, and the pieces are passed
                // as a list for @BIDs.
                DataTable lo_Table = db.QueryDataTable(SqlScript, new { BIDs = Other.UtilityClass.SplitIDList(TypeID) });
                if (lo_Table.Rows.Count > 0)
                {

                    for (int i = 0; i < lo_Table.Rows.Count; i++)
                    {
                        // Each typeId is matched as a prefix, so a department and every type under
                        // it are included. FOR XML PATH joins their BIDs, and STUFF removes the
                        // leading comma.
                        GetBizIDOld = @" SELECT  STUFF(( SELECT  ',' + CAST(BID AS VARCHAR(100))
                                                                FROM    dbo.Bas_BType (NOLOCK)
                                                                WHERE   typeId LIKE @TypeIDPrefix
                                                              FOR
                                                                XML PATH('') ), 1, 1, '') AS ID;";
                        TypeIDsOld = db.ExecuteSingle<string>(String.Empty, GetBizIDOld, new { TypeIDPrefix = lo_Table.Rows[i]["typeId"] + "%" });
                        // Empty results are skipped. Each non-empty piece ends with a comma that
                        // the final TrimEnd removes, so pieces "3,7" and "9" give "3,7,9".
                        // Overlapping selections are not de-duplicated.
                        TypeIDs += string.IsNullOrEmpty(TypeIDsOld) ? "" : TypeIDsOld + ",";
                    }
                }
            }
                
            return TypeIDs.Trim().TrimEnd(',');
        }



    }
}
