/*
 * Reads the serial records of one bill through the stored procedure Web_GetBillSerial and returns
 * them keyed by Id. The caller passes a table name, a bill number and a DId (default 0). A null
 * input or a blank table name returns an empty dictionary and never opens a database context. The
 * context is created and disposed for each call, and the rows are materialised with ToList before
 * it closes.
 */
using TelriDor;
using TelriDor.DbConnection;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using JalviTec.ORM;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.Serial;

namespace TelriDor.Web.CoreModules.Application.Common
{
    public class SerialAsBillAppService : ITransientDependency
    {
        private IDbContextFactory dbConnectionFacotry;
        public SerialAsBillAppService(IDbContextFactory factory)
        {
            dbConnectionFacotry = factory;
        }

        public IDictionary<int, BillSerial> GetBillSerial(BillSerialInput input)
        {
            if (input == null) return new Dictionary<int, BillSerial>();
            if (input.TBName.IsNullOrWhiteSpace()) return new Dictionary<int, BillSerial>();
            var serialList = new List<BillSerial>();
            using (var db = dbConnectionFacotry.Create())
            {
                var param = new SqlDbParameters();
                param.Add("@tbName", input.TBName);
                param.Add("@billNumberID", input.Billnumberid);
                param.Add("@did", input.DId);
                serialList = db.Query<BillSerial>("Web_GetBillSerial", param, null, true, null, CommandType.StoredProcedure).ToList();
            }
            // Rows that share an Id collapse to the first one returned. For Ids 3, 3, 5 the result
            // has two entries. A bare ToDictionary on Id would throw on the duplicate.
            return serialList.GroupBy(x => x.Id).ToDictionary(item => item.Key, data => data.FirstOrDefault());
        }
    }


    public class BillSerialInput
    {
        public string TBName { get; set; }
        public long Billnumberid { get; set; }
        public int DId { get; set; } = 0;
    }

}
