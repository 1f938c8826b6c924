/*
 * Shows and saves how an MRP run merges identical goods. Initialize loads the merge settings
 * through GetMRPCombine, which looks for the bill's own setting, then the operator's saved record,
 * then zero defaults. It turns the two stored values into the ifsamecombine, mergebyitems and
 * mergebygoods page flags. SaveMRPconfig writes the edited settings back as the current operator's
 * record, which later serves as the fallback for bills without their own row.
 */
using System;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.SelfMade.MRPOperation.MRPConfig
{
    public class CombineType : ReportBaseController<MRP_CombinePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["IfUserFreeCustom"] = Config.UserConfigSetting.IsFreeItem;
            long billnumberid = pageParams.billnumberid;
            IHashObject drCombine = GetMRPCombine(billnumberid);
            // Edited data from the caller wins for MRPConfig. The three flags below still come
            // from the stored row drCombine, not from ConfigData.
            Context["MRPConfig"] = pageParams.HasDataSource ? pageParams.ConfigData : drCombine;
            //设置是否相同商品合并和合并规则
            if (drCombine["ifsamecombine"].ToString().ToLower() == "true" || drCombine["ifsamecombine"].ToString() == "1")
            {
                // Stored values may arrive as boolean text or as 1, so both "true" (any case) and
                // "1" count as set. Example: IfSameCombine 1 and CombineRule 0 give ifsamecombine
                // true, mergebygoods true and mergebyitems false.
                Context["ifsamecombine"] = true;
                if (drCombine["combinerule"].ToString().ToLower() == "true" || drCombine["combinerule"].ToString() == "1")
                {
                    Context["mergebyitems"] = true;
                    Context["mergebygoods"] = false;
                }
                else
                {
                    Context["mergebyitems"] = false;
                    Context["mergebygoods"] = true;
                }
            }
            else
            {
                // With merging off, both merge modes are false. So one mode is true only when
                // merging is on.
                Context["ifsamecombine"] = false;
                Context["mergebygoods"] = false;
                Context["mergebyitems"] = false;
            }
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo();
        }
        #region 获取MRP合并配置
        private IHashObject GetMRPCombine(long billnumberid)
        {
            using (var conn = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                SqlDbParameters args = new SqlDbParameters();
                IHashObject drCombine = null;
                // Ids of zero or less skip the bill lookup and go straight to the operator record.
                if (billnumberid > 0)
                {
                    //单据状态正常设置查询单据上的设置
                    args.Add("@billnumberid", billnumberid);
                    drCombine = conn.SelectFirstRow(@"SELECT IfSameCombine,CombineRule FROM Bill_MRPIndex WHERE BillNumberID=@billnumberid", args);
                }
                // Also reached when the bill id is positive but no Bill_MRPIndex row matches.
                if (drCombine == null)
                {
                    //查询默认操作人设置
                    args.Add("@operator", SessionManager.EID);
                    drCombine = conn.SelectFirstRow(@"SELECT IfSameCombine,CombineRule FROM Bill_MRPConfigRecord WHERE Operator=@operator", args);
                }
                // Supplies 0/0 defaults, so Initialize still gets a row for an operator with no
                // saved record.
                if (drCombine == null)
                {
                    //查询默认参数
                    drCombine = conn.SelectFirstRow(@"SELECT 0 IfSameCombine,0 CombineRule ");
                }
                return drCombine;
            }

        }
        #endregion

        #region 编辑后保存到配置
        [WebMethod]
        public void SaveMRPconfig(IHashObject data)
        {
            using (var conn = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                try
                {
                    // A transaction is opened only if the connection has none yet.
                    if (!conn.HasBeginTransaction()) { conn.BeginTransaction(); }
                    SqlDbParameters args = new SqlDbParameters();
                    args.Add("@operator", SessionManager.EID);
                    args.Add("@IfSameCombine", data.GetValue<bool>("ifsamecombine"));
                    args.Add("@CombineRule", data.GetValue<int>("combinerule"));
                    // Updates the session operator's record if one exists, otherwise inserts one.
                    // So this path keeps at most one row per operator.
                    conn.Execute($@" IF EXISTS(SELECT TOP 1 1 FROM dbo.Bill_MRPConfigRecord WHERE Operator=@operator)
    BEGIN
		UPDATE dbo.Bill_MRPConfigRecord
		SET IfSameCombine=@IfSameCombine,
		    CombineRule=@CombineRule
		WHERE Operator=@operator
    END
    ELSE
    BEGIN
		INSERT INTO dbo.Bill_MRPConfigRecord
		        ( Operator ,
		          IfSameCombine,
                  CombineRule
		        )
		VALUES  ( @operator , 
		          @IfSameCombine,
                  @CombineRule
		        )
    END", args);
                    if (conn.HasBeginTransaction()) { conn.Commit(); }
                }
                catch (Exception ex)
                {
                    // Errors are logged and rolled back, then passed on to the caller.
                    IocInstance.Log.Error("MRP保存合并商品设置异常：" + ex.Message);
                    if (conn.HasBeginTransaction()) { conn.Rollback(); }
                    throw;
                }
            }

        }
        #endregion

    }
}
