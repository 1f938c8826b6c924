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
        DID = 4,
        // the dispatch report page's names of these groupings, in the order of its GenScope codes 0, 3 and 4
        None = 0,
        BillColumn = WID,
        Product = EID,
        ProductProcedure = DID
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
