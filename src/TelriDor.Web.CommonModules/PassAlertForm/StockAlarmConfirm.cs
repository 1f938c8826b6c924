/*
 * Prepares the stock-limit warning page. The alarm rows become the data source, and the first
 * row's InOrOut value chooses the inbound or outbound wording for the message and the three column
 * labels.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System;
using System.Collections;
using System.Web;

namespace TelriDor.Web.CommonModules.PassAlertForm
{
    public class StockAlarmConfirm : ParamsPagerController<StockAlarmConfirmPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["StockAlarmDataSource"] = this.pageParams.StockAlarmConfirmTable;
            // msg stays empty when the first row is null.
            string msg = "";
            HashObject obj = (HashObject)this.pageParams.StockAlarmConfirmTable[0];
            if (obj != null)
            {
                // 0 selects the inbound text (upper limit, total after receipt) and any other
                // number the outbound text (lower limit, remainder after issue); int.Parse throws
                // if InOrOut is not an integer.
                int inOrOut = int.Parse(obj["InOrOut"].ToString());
                if (inOrOut == 0)
                {
                    msg = "本单明细中，包含入库（基本单位）后将超过入库仓库的库存上限（基本单位）";
                    this.Context["stocklimitname"] = "当前库存上限";
                    this.Context["inorout"] = "入";
                    this.Context["inoroutname"] = "入库后累计";
                }
                else
                {
                    msg = "本单明细中，包含出库（基本单位）后将超过出库仓库的库存下限（基本单位）";
                    this.Context["stocklimitname"] = "当前库存下限";
                    this.Context["inorout"] = "出";
                    this.Context["inoroutname"] = "出库后剩余";
                }
            }
            this.Context["msg"] = msg;
        }
    }

    [Serializable]
    public class StockAlarmConfirmPageParam : PageBaseParams
    {
        public IList StockAlarmConfirmTable { get; set; }
    }
}
