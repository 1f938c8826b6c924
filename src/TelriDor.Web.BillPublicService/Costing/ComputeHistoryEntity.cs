/*
 * Holds two lookups of a last compute date, one by account set and one by product and account set;
 * both return an empty string whatever arguments they get.
 */
using System.Data.SqlClient;
using TelriDor.Web.Models;
using TelriDor;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BillPublicService.Costing
{
    public class ComputeHistoryEntity
    {
        public string GetLastComputeDate(int SID)
        {
            return "";
        }

        public string GetLastComputeDateByPID(int PID, int SID)
        {
            return "";
        }
    }
}
