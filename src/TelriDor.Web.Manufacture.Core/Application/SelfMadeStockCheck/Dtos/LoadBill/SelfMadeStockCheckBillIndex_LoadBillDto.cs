/*
 * Carries the header of a self-made stock check bill when it is loaded, together with its detail
 * rows and the user-defined index and detail data. It extends BillBase_IndexModel and implements
 * INewBillResponse by forwarding that interface's bill members to the base class. StockQtyEndDate
 * is the only property with logic: its setter turns any assigned text into a date-only string.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeStockCheck.Dtos.LoadBill
{
    /// <summary>
    /// 新建自制品盘点单详情
    /// </summary>
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    [Serializable] 
    public class SelfMadeStockCheckBillIndex_LoadBillDto : TelriDor.Web.Models.Bill.BillBase_IndexModel, INewBillResponse
    {
        /// <summary>
        /// Has no initializer, so it is null until assigned.
        /// </summary>
        public List<SelfMadeStockCheckBillDetail_LoadBillDto> details { get; set; }
        public global::TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<global::TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto> UserDefineDetail { get; set; }
        /// <summary>
        /// 列表类型 
        /// </summary>
        public int GridType { get; set; }
        /// <summary>
        /// 草稿
        /// </summary>
        public bool Draft { get; set; }
        public int WithFile { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int WID { get; set; }
        public string WFullName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public int IfAudit { get; set; }
        public int IsDone { get; set; }
        public int IfSerialCheck { get; set; }
        private string _StockQtyEndDate;
        public string StockQtyEndDate
        {
            get
            {
                return _StockQtyEndDate;
            }
            set
            {
                // Parses with Convert.ToDateTime under the current culture and keeps only the
                // date, so any time of day is dropped; a null value becomes the date of
                // DateTime.MinValue, and unparseable text throws a FormatException, leaving the
                // previous value unchanged.
                _StockQtyEndDate = Convert.ToDateTime(value).ToString("yyyy-MM-dd");
            }
        }
        public int ImportType { get; set; }

        #region INewBillResponse
        /// <summary>
        /// These explicit implementations hide the members from the class's own surface, and reads
        /// or writes made through the interface go straight to the base properties, so both views
        /// always see the same values.
        /// </summary>
        string INewBillResponse.BillCode { get => base.BillCode; set => base.BillCode = value; }
        string INewBillResponse.BillDate { get => base.BillDate; set => base.BillDate = value; }
        BillType INewBillResponse.BillType { get => base.BillType; set => base.BillType = value; }
        long INewBillResponse.BillNumberID { get => base.BillNumberID; set => base.BillNumberID = value; }
        #endregion
    }
}
