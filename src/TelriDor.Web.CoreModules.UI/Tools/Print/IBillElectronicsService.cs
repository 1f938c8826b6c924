/*
 * Contract for bill electronic records: save by mode, delete or read by integer id, and
 * express-print a list of bill type DTOs into result infos.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.UI.Tools.Print
{
    public interface IBillElectronicsService
    {
        /// <summary>
        ///  type 0新增 1修改 
        /// </summary>
        /// <param name="data"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        int Save(BillElectronicsInput data, int type);
        int Delete(int Id);
        /// <summary>
        /// Rows come back as an untyped DataTable, so callers get no compile-time column types.
        /// </summary>
        System.Data.DataTable GetBillSes(int id);
        List<ExpressBirdHelper.ExpressResultInfo> ExpressPrint(List<BillElectronicsService.BillTypeInfoDto> dtos);
    }
}
