/*
 * Imports rows one group at a time, treating each group as one voucher. A fresh implementation
 * instance verifies and imports each group. A failure or exception marks every row in that group
 * -1 without stopping later groups. Afterwards the rows get numbered group messages, and the
 * groups are cached in the session.
 */
using System;
using System.Linq;
using Ac.IBusiness.Import;
using Ac.Model.System.Excel;
using Ac.Model.System.ExcelNew;
using Ac.Model.System.ExcelNew.Entity;

namespace Ac.Business.ImportNew.Base
{
    public class BillImport : BaseImport
    {
        
        public BillImport(ImportParametersDto par) : base(par)
        {
        }

        public override ObjResult<bool> ExecuteImport()
        {
            var groupIenumber = GetDataListGroup();
          // This local Type shadows the importType field, which GetImplementation has already
          // read.
          var importType = GetImplementation();

            foreach (var list in groupIenumber)
            {
                // ToList copies the group, but the rows are the same objects, so codes set through
                // ll also show in groupIenumber.
                var ll= list.ToList();
                try
                {
                    var ent=(ImportBaseNew)Activator.CreateInstance(importType);
                    ent.Initialization(ll, config);
                    this.isSuccess = ent.SimpleVerification();
                    if (isSuccess == false)
                    {
                        ErrorLineCodeSet(ll);
                        continue;
                    }

                     isSuccess=ent.Import();
                    if (isSuccess == false)
                    {
                        ErrorLineCodeSet(ll);
                    }
                }
                catch (Exception e)
                {
                    // The exception text is stored on the group's first row only.
                    ErrorLineCodeSet(ll, e.Message);
                }
                
            }
            // Messages are written before caching, so the session holds the numbered messages.
            GroupMessageSet(groupIenumber);
            SetCacheGroupList(groupIenumber);
            return new ObjResult<bool>(true);
        }
    }
}
