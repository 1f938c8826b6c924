/*
 * Reads lookup data for the stock pages through a context DbHelper with parameterized SQL,
 * disposing the helper after each call.
 */
using TelriDor.Web.BasicConfigModules.Application.Dto.Stock;
using System.Data;
using Galbenia.Web.Script;


namespace TelriDor.Web.BasicConfigModules.Base.Stock.Services
{
    public class StockService : IStockService
    {
        public DataTable GetCodeValue(int codeTypeID)
        {
            using (DbHelper context = DbHelper.GetContextDbHelper())
            {
                context.AddParameter("@codeTypeID", codeTypeID);
                // Only undeleted values of the given code type are returned, sorted by ShowOrder.
                return context.ExecuteSQL($"select CodeValueID,CodeTypeID,CodeValue from Bas_CodeValue where CodeTypeID=@codeTypeID and Deleted=0 order by ShowOrder");
            }
        }

        public IHashObject GetCustomValueDto(int id) 
        {
            using (DbHelper context = DbHelper.GetContextDbHelper())
            {
                context.AddParameter("@id", id);
                // Returns the first row of Bas_KType_UserDefine whose kid matches id.
                return context.SelectFirstRow("select * from Bas_KType_UserDefine where kid=@id");
            }
        }
    }
}
