using Galbenia.Web.Script;
using GartaDor.SDK.Entitys;
using System.Text;

namespace GartaDor.SDK.Domain
{
    internal class FMD_DealerOper
    {
        internal static void AddUserCount(DbHelper db, DogInfoResponse dogResponse)
        {
            StringBuilder sb = new StringBuilder();
            // The increment runs only while the company has no row in FMD_RENSATRASysadmin, so a
            // company's first activation is counted once on its dealer.
            sb.AppendLine("IF NOT EXISTS(SELECT 1 FROM  FMD_RENSATRASysadmin WHERE companyid=@companyID)");
            sb.AppendLine(" BEGIN ");
            sb.AppendLine("   UPDATE dl ");
            sb.AppendLine("   SET dl.DogUserCount = dl.DogUserCount + 1 ");
            sb.AppendLine("      ,dl.UserCount = dl.UserCount + 1 ");
            sb.AppendLine("   FROM    FMD_Dealer  dl ");
            sb.AppendLine("           INNER JOIN FMD_company cm ON dl.ID = cm.DealerID ");
            sb.AppendLine("   WHERE cm.ID = @companyID ");
            sb.AppendLine("  END ");
        }
    }
}
