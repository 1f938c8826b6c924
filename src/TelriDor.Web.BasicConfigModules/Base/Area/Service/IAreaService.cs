/*
 * Declares the internal area service contract: code values for a code type as a DataTable, and one
 * record's user-defined values as a hash object.
 */
using System.Data;

using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.Core;

using Galbenia.Web.Script;
using Galbenia.Web.Models;

using JalviTec.ORM;
using JalviTec.Standard;

namespace TelriDor.Web.BasicConfigModules.Base.Area.Service
{
    internal interface IAreaService
    {        
        DataTable GetCodeValue(int codeTypeID);

        IHashObject GetCustomValueDto(int id);
    }
}
