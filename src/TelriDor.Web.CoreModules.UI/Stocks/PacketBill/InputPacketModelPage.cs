/*
 * Answers one Ajax web method that reports whether an assembly-template name already exists in
 * PacketModel_Index, so the client can stop a duplicate name before saving.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
    /// <summary>
    /// ERP_默认站点_组装单:输入模板
    /// </summary>
    public class InputPacketModelPage : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// 检查名称
        /// </summary>
        /// <param name="modelname"></param>
        /// <returns></returns>
        [WebMethod]
        public bool CheckModelName(string modelname)
        {
            bool result = false;
            using (var c = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var sql = $@"SELECT COUNT(*) FROM dbo.PacketModel_Index WHERE PacketModelName=@name";
                var param = new SqlDbParameters();
                param.Add("@name", modelname);
                // The name is bound as a parameter rather than spliced into the SQL. Any count
                // above zero makes the method return true; for example, a count of 2 for two
                // matching rows gives true, and 0 gives false.
                var num = c.ExecuteScalar<int>(sql, param);
                if (num > 0)
                {
                    result = true;
                }
            }
            return result;
        }
    }
}
