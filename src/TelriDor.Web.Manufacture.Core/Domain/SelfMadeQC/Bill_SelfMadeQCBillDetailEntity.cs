using System;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeQC
{
    /// <summary>
    /// 自制生产检验单明细: a row of Bill_SelfMadeQCBill (its columns as the repository entity holds them)
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeQCBill", "生产质检明细表 一张送检对应一张质检")]
    public class Bill_SelfMadeQCBillDetailEntity : TelriDor.Repository.Entitys.SelfMade.Bill_SelfMadeQCBillEntity, IEntity
    {
    }
}
