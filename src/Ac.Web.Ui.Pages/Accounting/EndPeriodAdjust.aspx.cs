/*
 * Serves the period-end adjustment page: Initialize loads period info and grid columns, and
 * GetList returns adjustment rows from IEndPeriodAdjustService for the given cids. Processing
 * sends the voucher header, the chosen rows and the currency rates to that service's
 * CreateVouchers and returns its result unchanged.
 */
using System.Collections.Generic;
using Ac.IBusiness.Accounting;
using Ac.Model;
using Ac.Model.Accounting;
using Ac.Model.Enum;
using Ac.Model.FinanceProcess;
using Ac.Web.Core;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Pages.Accounting
{
    public class EndPeriodAdjust : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetAcPeriodInfo();
            Context.SetGridColumnDataSource(SourceType.报表列表);
        }

        [WebMethod]
        public ObjResult<List<EndPeriodAdjustListDto>> GetList(int[] cids)
        {
            return IocManager.Resolve<IEndPeriodAdjustService>().GetList(cids);
        }


        [WebMethod]
        public ObjResult<bool> Processing(EndPeriodAdjustVoucherDto index,
            List<EndPeriodAdjustListDto> details, List<EndPeriodAdjustRateDto> currency)
        {
            return IocManager.Resolve<IEndPeriodAdjustService>().CreateVouchers(index, details, currency);
        }

    }

}
