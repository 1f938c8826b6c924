/*
 * Serializable data transfer object that pairs a bill type number with a list of bill ID entities.
 * It has no logic of its own.
 */
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.ReportModules.Arap.BillJsAnalyze
{

    #region 数据Dto

    [Serializable]
    public class BillListWithIDDto : IDto, IModel
    {
        public int BillType { get; set; }
        public IList<BillIDEntity> BillIDList { get; set; }
        public BillListWithIDDto()
        {

        }
    }

    #endregion
}
