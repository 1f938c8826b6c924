/*
 * Controller for the add and edit dialog of limit-day settings. AddData expands the selected units
 * to all their leaf units and inserts one LimitDay row for each, unless any of those leaves
 * already has a row. EditData changes the LimitDay of one existing row. Initialize only sets two
 * view flags.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System.Data;

namespace TelriDor.Web.ReportModules.Stat.Intercourse
{
    [NeedLogin]
    public class IntercourseSettingEdit : ParamsPagerController<IntercourseSettingEditPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            BindData();
        }

        private void BindData()
        {
            Context["ifstype"] = false;
            Context["ifbtypeenable"] = true;
        }

        [WebMethod]
        public string AddData(string bid, string limitDay, string SID)
        {
            string strSql = string.Empty;
            strSql = "";
            string[] bids = bid.Split(',');
            SqlDbParameters para = new SqlDbParameters();
            para
                .Add("@BID", bid)
                .Add("@limitDay", limitDay)
                .Add("@SID", SID);
            // The batch gathers into @TBID, as a comma list, the BID of every Bas_BType row with
            // sonnum 0 whose typeId starts with the typeId of a selected BID, and STUFF drops the
            // leading comma. For example, a selected unit with typeId '0001' and leaves '000101'
            // (BID 11) and '000102' (BID 12) gives '11,12'. If none of these leaves has a
            // Bas_Btype_LimitDay row, one row per leaf is inserted with @SID and @limitDay and no
            // result set comes back. If even one leaf has a row, nothing is inserted and a single
            // row is selected instead.
            strSql = string.Format(
$@"
            CREATE TABLE #LimitDay (BID INT,SID INT,LimitDay INT)
            DECLARE @TBID VARCHAR(MAX)
            SET @TBID = (
            SELECT STUFF((
            SELECT ','+CAST(B.BID AS VARCHAR) FROM Bas_BType A inner join Bas_BType B ON B.typeId LIKE A.typeId+'%' WHERE A.BID in (select * from f_split(@BID,',')) AND B.sonnum = 0
                        FOR XML PATH('') ), 1, 1, '')   )
            if not exists(select top 1 1 from Bas_Btype_LimitDay where BID IN (select * from f_split(@TBID,',')))
            BEGIN
            INSERT #LimitDay
            SELECT a.BID,@SID,@limitDay FROM Bas_BType A  WHERE A.BID in (select * FROM f_split(@TBID,','))
            INSERT INTO dbo.Bas_Btype_LimitDay(BID, SID, LimitDay) select * FROM #LimitDay
            END
            ELSE 
            BEGIN 
            select top 1 1 from Bas_Btype_LimitDay where BID IN (select * from f_split(@TBID,',')) 
            END"
          );
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
          {
              DataTable dt = ctx.QueryDataTable(strSql, para, null, null, CommandType.Text);
                // A non-empty table can only come from the ELSE branch, so it means an existing
                // setting blocked the whole insert.
                if (dt.Rows.Count != 0)
                {
                    return "已设置相同的往来单位，请检查重试！";
                }
                return "添加成功";
            }
        }

        [WebMethod]
        public void EditData(string id,string limitDay, string SID)
        {
            string strSql = string.Empty;
            strSql = string.Format(
$@"UPDATE Bas_Btype_LimitDay SET LimitDay = @LimitDay ");
            // The row must match both ID and SID, so a wrong SID updates nothing without raising
            // an error.
            strSql += "WHERE ID = @ID AND SID = @SID";
            SqlDbParameters para = new SqlDbParameters();
            para
                .Add("@ID", id)
                .Add("@LimitDay", limitDay)
                .Add("@SID", SID);
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
                ctx.QueryDataTable(strSql, para, null, null, CommandType.Text);
        }
    }
}
