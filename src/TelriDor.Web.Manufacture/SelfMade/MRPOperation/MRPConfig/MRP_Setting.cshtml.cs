/*
 * Edits each operator's MRP settings (ExpandLevel, AheadDay, IfUseMaterial), kept in that
 * operator's Bill_MRPConfigRecord row. Initialize shows settings passed in through the page
 * parameters when HasDataSource is set; otherwise it loads the saved row or defaults.
 * SaveMRPconfig, called from the page, updates that row or inserts it inside a transaction.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.SelfMade.MRPOperation.MRPConfig
{
    public class MRP_Setting : ReportBaseController<MRP_SettingPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["MRPSetting"] = pageParams.HasDataSource ? pageParams.ConfigData : GetMRPSetting();
        }

        public override Web.Core.Pages.ReportPageInfo GetPageInfo()
        {
            return new TelriDor.Web.Core.Pages.ReportPageInfo(); ;
        }

        /// <summary>
        /// Returns the operator's saved row, or, when none exists, defaults of expand level 0, one
        /// day ahead and material use off.
        /// </summary>
        private IHashObject GetMRPSetting()
        {
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var sqlDbParams = new SqlDbParameters();
                sqlDbParams.Add("@operator", SessionManager.EID);

                var configResult = dbCtx.SelectFirstRow(@"SELECT ExpandLevel,AheadDay,IfUseMaterial FROM Bill_MRPConfigRecord WHERE Operator=@operator",
                    sqlDbParams);
                if (configResult == null || configResult.Count == 0)
                {
                    configResult = new HashObject();
                    configResult.Add("expandlevel", 0);
                    configResult.Add("aheadday", 1);
                    configResult.Add("ifusematerial", 0);
                }

                return configResult;
            }
        }

        [WebMethod]
        public void SaveMRPconfig(IHashObject data)
        {
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    // A transaction is started only if the context has none, and committed only
                    // while one is open, so the upsert runs as a single unit.
                    if (!dbCtx.HasBeginTransaction())
                    {
                        dbCtx.BeginTransaction();
                    }

                    var sqlDbParams = new SqlDbParameters();
                    sqlDbParams.Add("@operator", SessionManager.EID);
                    // Values are read from the posted object by key; ifusematerial is read as bool
                    // and stored in the IfUseMaterial column.
                    sqlDbParams.Add("@expandlevel", data.GetValue<int>("expandlevel"));
                    sqlDbParams.Add("@aheadday", data.GetValue<int>("aheadday"));
                    sqlDbParams.Add("@ifusematerial", data.GetValue<bool>("ifusematerial"));

                    // Upsert keyed on Operator: an existing row gets the new values and a fresh
                    // LastUpdateTime, otherwise a row is inserted. KID is not touched, so on
                    // update the warehouse choice saved by MRP_Stock is kept.
                    dbCtx.Execute(@" IF EXISTS(SELECT TOP 1 1 FROM dbo.Bill_MRPConfigRecord WHERE Operator=@operator)
    BEGIN
		UPDATE dbo.Bill_MRPConfigRecord
		SET LastUpdateTime=GETDATE(),
			ExpandLevel=@expandlevel,
			AheadDay=@aheadday,
			IfUseMaterial=@ifusematerial			
		WHERE Operator=@operator
    END
    ELSE
    BEGIN
		INSERT INTO dbo.Bill_MRPConfigRecord
		        ( Operator ,
		          LastUpdateTime ,
		          ExpandLevel ,
		          AheadDay ,
		          IfUseMaterial 
		        )
		VALUES  ( @operator , 
		          GETDATE() , 
		          @expandlevel , 
		          @aheadday , 
		          @ifusematerial  
		        )
    END", sqlDbParams, dbCtx.Transaction);

                    if (dbCtx.HasBeginTransaction())
                    {
                        dbCtx.Commit();
                    }
                }
                catch (Exception e)
                {
                    // Logs the message, rolls back any open transaction and rethrows, so the
                    // caller sees the failure.
                    IocInstance.Log.Error("MRP保存参数设置异常："+e.Message);
                    if (dbCtx.HasBeginTransaction())
                    {
                        dbCtx.Rollback();
                    }
                    throw;
                }
            }
        }
    }

    /// <summary>
    /// HasDataSource makes Initialize show ConfigData instead of the database row.
    /// </summary>
    [Serializable]
    public class MRP_SettingPageParams : PageBaseParams
    {
        public bool IsView
        {
            get;
            set;
        }

        public bool HasDataSource
        {
            get;
            set;
        }

        public IHashObject ConfigData
        {
            get;
            set;
        }
    }
}
