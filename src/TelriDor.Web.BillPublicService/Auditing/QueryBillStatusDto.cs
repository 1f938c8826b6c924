/*
 * Serializable query parameters for bill status that add nothing to AuditQueryParamsDto.
 */
using System;
using System.Web;
using TelriDor.Web.Models.Auditing;
using Newtonsoft.Json;

namespace TelriDor.Web.BillPublicService.Auditing
{
    [Serializable]
    public class QueryBillStatusDto : AuditQueryParamsDto
    {
    }
}
