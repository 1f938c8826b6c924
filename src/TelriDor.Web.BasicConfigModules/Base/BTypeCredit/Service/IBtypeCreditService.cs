/*
 * Declares the internal credit service contract: reading credit levels, saving one credit record
 * from a DTO, and copying credit settings from a DTO.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.Core;

using Galbenia.Web.Script;
using Galbenia.Web.Models;

using JalviTec.ORM;
using JalviTec.Standard;
using TelriDor.Web.BasicConfigModules.Base.BTypeCredit.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.BTypeCredit.Service
{
    internal interface IBtypeCreditService
    {
        IHashObjectList GetLevel();
        int Save(  BTypeCreditDto dto);
        bool CopyCredit(BTypeCreditCopyDto dto);
    }
}
