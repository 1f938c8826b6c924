/*
 * Holds the header of a self-made receive bill together with its product rows, material rows and
 * user-defined data. Besides plain properties, it implements INewBillResponse and
 * IBillIndexAgreeOn explicitly, forwarding each interface member to the inherited
 * BillBase_IndexModel property of the same name. As a result, code holding the object through
 * either interface reads and writes the same stored values as code using the class directly. No
 * member computes totals or validates anything, so whoever builds the object must fill the lists
 * and the header consistently.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;


namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill
{
    /// <summary>
    /// Serializable lets .NET runtime serializers handle the type, and each type reachable from it
    /// must also be serializable. IBillUserDefineIndexAgreeOn gets no explicit members below, so
    /// whatever it declares is met by public members of this class or its base.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeReceiveBillIndex_LoadBillDto : BillBase_IndexModel, INewBillResponse, IBillIndexAgreeOn, IBillUserDefineIndexAgreeOn
    {
        #region list

        /// <summary>
        /// 商品List
        /// </summary>
        public List<SelfMadeReceiveBill_Product_LoadBillDto> products { get; set; }

        /// <summary>
        /// 材料List
        /// </summary>
        public List<SelfMadeReceiveBill_Material_LoadBillDto> details { get; set; }

        #endregion

        #region 自定义项

        /// <summary>
        /// 自定义项
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义项
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        #endregion


        public int GridType { get; set; }

        public bool Draft { get; set; }

        #region 返回值

        /// <summary>
        /// RedWord and WithFile are ints rather than bools, so any value, not only 0 or 1, passes
        /// through unchanged.
        /// </summary>
        public   int RedWord { get; set; }
        public  int WithFile { get; set; }
        /// <summary>
        /// The numeric and name pairs that follow, such as SID with SFullName and KInId with
        /// KInFullName, are independent properties. Setting one does not refresh the other, so a
        /// load must fill both.
        /// </summary>
        public int SID { get; set; }

        public string SFullName { get; set; }

        public int KInId { get; set; }

        public string KInFullName { get; set; }

        public int EID { get; set; }

        public string EFullName { get; set; }

        public int DID { get; set; }

        public string DFullName { get; set; }

        /// <summary>
        /// 杂收类型
        /// </summary>
        public int OtherInOutType { get; set; }

        /// <summary>
        /// Stored next to OtherInOutType but not looked up from it; both must be set together.
        /// </summary>
        public string OtherTypeFullName { get; set; }

        /// <summary>
        /// 进货类型：0，正常成本；1，期初成本；
        /// </summary>
        public int IsNormalCost { get; set; }


        /// <summary>
        /// 数量合计
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 总账面成本
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 参考最后的材料成本:0否1取最后材料成本,
        /// </summary>
        public int IfGetLastMatr { get; set; }


        /// <summary>
        /// 检测领用的材料是否少于最后成本计算材料
        /// </summary>
        public int IfTrashInStock { get; set; }

        /// <summary>
        /// 审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 是否自动生成材料
        /// </summary>
        public bool IsAutoGenerateMaterBill { get; set; }


        /// <summary>
        /// 转出库仓库ID
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        /// 转出库库房
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        /// 货位ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 货位
        /// </summary>
        public string CargoFullName { get; set; }

        /// <summary>
        /// Defaults to false. The save model declares a bool of the same name, so the value can be
        /// copied across directly.
        /// </summary>
        public bool ModifyProductionMaterialQty { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; }


        #endregion

        #region IDto

        /// <summary>
        /// This is visible only through an INewBillResponse reference. It reads and writes the
        /// inherited BillCode, so the value is shared with IBillIndexAgreeOn.BillCode and with the
        /// base property itself.
        /// </summary>
        string INewBillResponse.BillCode
        {
            get => base.BillCode;
            set => base.BillCode = value;
        }

        string INewBillResponse.BillDate
        {
            get => base.BillDate;
            set => base.BillDate = value;
        }

        /// <summary>
        /// Both interfaces declare BillType and BillNumberID. Because both forward to the same base
        /// members, a value set through one interface is the value the other returns.
        /// </summary>
        BillType INewBillResponse.BillType
        {
            get => base.BillType;
            set => base.BillType = value;
        }

        long INewBillResponse.BillNumberID
        {
            get => base.BillNumberID;
            set => base.BillNumberID = value;
        }

        #endregion

        #region IBillIndexAgreeOn

        /// <summary>
        /// Repeats the same forwarding for IBillIndexAgreeOn and adds Maker, MakerName, Reviser,
        /// ReviserName and CreateDate. Removing one of these blocks leaves that interface member
        /// unimplemented, unless the base exposes a public member with a matching name and type.
        /// </summary>
        string IBillIndexAgreeOn.BillCode
        {
            get => base.BillCode;
            set => base.BillCode = value;
        }

        string IBillIndexAgreeOn.BillDate
        {
            get => base.BillDate;
            set => base.BillDate = value;
        }

        BillType IBillIndexAgreeOn.BillType
        {
            get => base.BillType;
            set => base.BillType = value;
        }

        long IBillIndexAgreeOn.BillNumberID
        {
            get => base.BillNumberID;
            set => base.BillNumberID = value;
        }

        int IBillIndexAgreeOn.Maker
        {
            get => base.Maker;
            set => base.Maker = value;
        }

        string IBillIndexAgreeOn.MakerName
        {
            get => base.MakerName;
            set => base.MakerName = value;
        }

        int IBillIndexAgreeOn.Reviser
        {
            get => base.Reviser;
            set => base.Reviser = value;
        }

        string IBillIndexAgreeOn.ReviserName
        {
            get => base.ReviserName;
            set => base.ReviserName = value;
        }

        DateTime IBillIndexAgreeOn.CreateDate
        {
            get => base.CreateDate;
            set => base.CreateDate = value;
        }

        #endregion
    }
}
