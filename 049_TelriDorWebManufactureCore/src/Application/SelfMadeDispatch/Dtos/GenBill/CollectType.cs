using System;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.GenBill
{
    /// <summary>
    /// Flags enum: values are distinct powers of two, so members combine with bitwise OR; WID | DID
    /// gives 5.
    /// </summary>
    [Flags]
    public enum CollectType
    {
        WID = 1,
        EID = 2,
        DID = 4
    }

    /// <summary>
    /// Chooses one generated bill per source row or one merged bill.
    /// </summary>
    public enum GenBillType
    {
        OneByOne = 0,
        Collect = 1
    }
}
