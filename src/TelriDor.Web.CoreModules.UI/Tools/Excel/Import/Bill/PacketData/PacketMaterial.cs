using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.PacketData
{
    /// <summary>
    /// 配套详情
    /// </summary>
    public class PacketMaterial
    {
        /// <summary>
        /// 更新是否议价的标识
        /// fnegotiated
        /// 0:否
        /// 1:是
        /// </summary>
        /// <param name="PID"></param>
        public void GetBomToProcedure(long PID)
        {
            var EditionType = "严密或非严密";
           
            if (EditionType == "工序流程管理")
            {
            }
        }
    }

}
