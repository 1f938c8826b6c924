/*
 * Page exposing one Ajax web method that writes a chosen card reader port into the ERP user
 * configuration row named vipreaderport.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.VipModules.UI
{
    public class VipCardReaderTip : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        [WebMethod]
        public void ChangeVipCardReaderPort(string port)
        {
            using (var ctx = IocInstance.Resolve<IDbContextFactory>(Constant.ERP).Create())
            {
                var param = new SqlDbParameters();
                // The port travels as a SQL parameter rather than being spliced into the
                // statement, and every row with that config name is updated.
                param.Add("@port", port);
                var sql = "UPDATE dbo.Sys_Userconfig SET Value = @port WHERE ConfigName = 'vipreaderport'";
                //修改用户配置表

                ctx.Execute(sql, param);
            }
        }

    }
}
