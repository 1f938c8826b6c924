/*
 * Supports changing a member card's code. Initialize exposes the card-reader setting,
 * ReadVipCardInfo returns the card's current VipCardCode by ID, and ChangeVipCardCode sends the
 * old code, card ID and new code to the GP_ChangeVipcardcode procedure. Each web method creates
 * and disposes its own database context.
 */
using TelriDor.Web.FrameWorks;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;

namespace TelriDor.Web.VipModules.UI.VipCardSign
{
    public class VipCardCodeModify : DbPage
    {
        public override void Initialize()
        {
            base.Initialize();
            // Runs after base.Initialize and copies the user's card-reader setting into the page
            // context.
            this.Context["IsUseCardReaderEquipment"] = TelriDor.Web.Config.UserConfigSetting.UseCardReaderEquipment;
        }
        [Galbenia.Web.Ajax.WebMethod]
        [Galbenia.Web.Ajax.NeedSyncProxy]
        public IHashObject ReadVipCardInfo(string vipcardid)
        {
            using (var dbContext = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbParameter = new SqlDbParameters();
                dbParameter.Add("@vipcardid", vipcardid);
                string sql = "SELECT  VipCardCode FROM  Bas_VipCard WHERE ID=@vipcardid";
                // Only the first row matching the ID is returned, holding just the VipCardCode
                // column.
                return dbContext.SelectFirstRow(sql, dbParameter);
            }
        }
        [Galbenia.Web.Ajax.WebMethod]
        public void ChangeVipCardCode(IHashObject data)
        {
            using (var dbContext = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbParameter = new SqlDbParameters();
                // Values are read from the posted object by key; the parameter names must match
                // what GP_ChangeVipcardcode expects.
                dbParameter.Add("@oldcardcode", data["oldcardcode"]);
                dbParameter.Add("@vipcardid", data["vipcardid"]);
                dbParameter.Add("@newcardcode", data["newcardcode"]);
                dbContext.ExecuteNonQueryProcedure("GP_ChangeVipcardcode", dbParameter);
            }
        }
    }
}
