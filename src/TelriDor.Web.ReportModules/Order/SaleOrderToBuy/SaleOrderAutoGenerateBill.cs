/*
 * Loads and saves one operator's remembered settings for generating purchase bills from sale
 * orders, keyed by the session EID. On page load, GetRemberRule reads the saved row, or builds
 * defaults from the session, then adjusts it to the current stock and cargo-space settings. The
 * page context receives that rule together with those two flags. CheckLimitAndRemeber checks the
 * client's chosen employee, stock and cargo against the operator's permissions. Only when every
 * check passes and IsRember is set does it replace the saved row.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using System.Linq;

namespace TelriDor.Web.ReportModules.Order.SaleOrderToBuy {
    public class SaleOrderAutoGenerateBill : Page
    {
        public override void Initialize() {
            base.Initialize();
            Context["remberRule"] = GetRemberRule();
            Context["isvirtual"] = Web.Config.UserConfigSetting.isVirtualStock;
            Context["IfUseCargoSpace"] = Web.Config.UserConfigSetting.mngcargospace;
        }
        /// <summary>
        /// Returns an empty ResultOutput on success. On the first failed check it returns Code
        /// ERROR, a Msg, and ResultData naming the failing choice (eid, kid or cargoid). Checks run
        /// in the order employee, stock, cargo, and an ID of 0 means nothing was chosen, so that
        /// check is skipped.
        /// </summary>
        [WebMethod]
        public ResultOutput CheckLimitAndRemeber(RemberRule rule)
        {
            ResultOutput result = new ResultOutput();
            using (var dbc = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create()) {
                if (rule.EID != 0) { 
                    var checkEID = dbc.SelectFirstRow("SELECT TOP 1 1 FROM F_BaseGetManDetailEType(@OperationID) WHERE EID=@EID", new
                    {
                        OperationID = SessionManager.EID,
                        EID = rule.EID
                    });
                    if (checkEID == null)
                    {
                        result.Code = "ERROR";
                        result.ResultData = "eid";
                        result.Msg = "当前经手人不在权限范围内！请重新选择！";
                        return result;
                    }
                }
                if (rule.KID != 0)
                {
                    var checkKID = dbc.SelectFirstRow("SELECT TOP 1 1 FROM F_BaseGetManDetailKType(@OperationID) WHERE KID=@KID", new
                    {
                        OperationID = SessionManager.EID,
                        KID = rule.KID
                    });
                    if (checkKID == null)
                    {
                        result.Code = "ERROR";
                        result.ResultData = "kid";
                        result.Msg = "当前仓库不在权限范围内！请重新选择！";
                        return result;
                    }
                }
                if (rule.CargoID != 0)
                {
                    // The cargo passes when it is not deleted and belongs to any stock the
                    // operator may use; it is not compared with rule.KID.
                    var checkKID = dbc.SelectFirstRow("SELECT TOP 1 1 FROM Bas_CargoType a inner join F_BaseGetManDetailKType(@OperationID) b on a.KID = B.KID WHERE cargoid=@CargoID and a.deleted=0", new
                    {
                        OperationID = SessionManager.EID,
                        CargoID = rule.CargoID
                    });
                    if (checkKID == null)
                    {
                        result.Code = "ERROR";
                        result.ResultData = "cargoid";
                        result.Msg = "当前货位不属于该仓库或停用！请重新选择！";
                        return result;
                    }
                }

                if (rule.IsRember)
                {
                    // The client's OperationID is replaced with the session EID, so the row is
                    // always saved for the logged-in operator.
                    rule.OperationID = SessionManager.EID;
                    // Delete then insert in one batch leaves at most one saved row per operator
                    // from this path; when IsRember is false nothing is written and any earlier
                    // row stays.
                    var sql = "delete from Sys_Report_Remeber_SaleOrderToBuy where OperationID=@OperationID;";
                    sql += "insert into Sys_Report_Remeber_SaleOrderToBuy (OperationID,GenerateBillType,GenerateRule,EID,DID,KID,CargoID,PtypeToSupplier,IsRember) VALUES (@OperationID,@GenerateBillType,@GenerateRule,@EID,@DID,@KID,@CargoID,@PtypeToSupplier,@IsRember);";
                    dbc.Execute(sql, rule);
                }
            }
            return result;
        }

        private RemberRule GetRemberRule()
        {
            var result = new RemberRule();
            using (var _dbc = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // EID, KID and CargoID are read from the joined tables, not the saved row, so an
                // employee or stock that is deleted or has sonnum other than 0, or a deleted
                // cargo, comes back null; DID is not selected and is filled below.
                result = _dbc.QueryFirstOrDefault<RemberRule>(@"select a.id,a.OperationID,a.GenerateBillType,a.GenerateRule,a.IsRember,b.EID,c.KID,d.CargoID,a.PtypeToSupplier,b.fullname efullname,c.fullname kinfullname,d.fullname cargofullname from Sys_Report_Remeber_SaleOrderToBuy a
                                                              left join bas_employee b on a.eid = b.eid and b.deleted=0 and b.sonnum=0
                                                              left join Bas_Stock c on a.kid = c.kid and c.deleted=0 and c.sonnum=0
                                                              left join Bas_CargoType d on a.cargoid = d.cargoid and d.deleted=0 where a.OperationID=@OperationID", new
                {
                    OperationID = SessionManager.EID
                }
                );
            }
            if (result == null)
            {
                // With no saved row, an admin starts with no employee, and anyone else starts with
                // themselves and their own department.
                result = new RemberRule()
                {
                    EID = SessionManager.IsAdmin ? 0 : SessionManager.EID,
                    EFullName = SessionManager.IsAdmin ? "" : SessionManager.UserName,
                    DID = SessionManager.IsAdmin ? 0 : getDIDByEID(SessionManager.EID)
                };
            }
            else {
                // Without virtual stock, saved GenerateRule values 3 and 4 are reset to 0; for
                // example, a saved 4 is returned as 0.
                if (!Web.Config.UserConfigSetting.isVirtualStock) {
                    if (result.GenerateRule == 3 || result.GenerateRule == 4) {
                        result.GenerateRule = 0;
                    }
                }
               
                // A saved cargo is cleared when cargo-space management is off.
                if (!Web.Config.UserConfigSetting.mngcargospace && result.CargoID > 0) {
                    result.CargoID = 0;
                }
                if (result.EID > 0) {
                    result.DID = getDIDByEID(result.EID);
                }
            }
            return result;
        }

        /// <summary>
        /// Reads did from Bas_Employee for the given eid in its own database context; used for both
        /// the default and the saved rule.
        /// </summary>
        private int getDIDByEID(long eid)
        {
            using (var dbc = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = "SELECT did FROM dbo.Bas_Employee where eid=@eid";
                var param = new SqlDbParameters();
                param.Add("@eid", eid);
                var result = dbc.QueryFirstOrDefault(sql, param);
                return result.did;
            }
        }
    }

    /// <summary>
    /// Carries the settings both ways: GetRemberRule fills it for the page, and the client posts it
    /// back to CheckLimitAndRemeber, whose insert binds its members by name.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class RemberRule
    {
        public long OperationID { get; set; }
        public int GenerateBillType { get; set; } //0 请购生成采购  1 订单生成采购
        public int GenerateRule { get; set; } //0分供应商  1分部门  2分供应商分部门 3该供应商最近一次报价单  4 该供应商最近一次采购价格
        /// <summary>
        /// EID, KID and CargoID use 0 for nothing chosen, which both the permission checks and
        /// GetRemberRule rely on.
        /// </summary>
        public long EID { get; set; }
        public string EFullName { get; set; }
        public long DID { get; set; }
        public string DFullName { get; set; }
        public long KID { get; set; }
        public string KInFullName { get; set; }
        public long CargoID { get; set; }
        public string CargoFullName { get; set; }

        public bool PtypeToSupplier { get; set; }
        public bool IsRember { get; set; }
    }
}
