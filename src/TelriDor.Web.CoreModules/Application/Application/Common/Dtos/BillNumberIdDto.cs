/*
 * Holds a list of long bill number ids in one settable property, with the EntityClass attribute
 * set to LowerCaseKey.
 */
using System.Collections.Generic;

using Galbenia.Web.Ajax;
namespace TelriDor.Web.CoreModules.Application.Application.Common.Dtos
{
    [EntityClass(LowerCaseKey = true)]
    public class BillNumberIdDto
    {
        public List<long> BillNumerId { get; set; }

    }
}
