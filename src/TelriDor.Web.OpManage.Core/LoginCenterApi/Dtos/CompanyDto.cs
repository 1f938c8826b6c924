using System;

namespace TelriDor.Web.OpManage.Core.LoginCenterApi.Dtos
{
    /// <summary>
    /// A company as the login centre's Company/Add and Company/Update take it (the columns
    /// CompanyDomainService merges into FMD_Company).
    /// </summary>
    public class CompanyDto
    {
        public string YunCID { get; set; }
        public string YunServerID { get; set; }
        public string FullName { get; set; }
        public string Tel { get; set; }
        public int UserCount { get; set; }
        public DateTime? ExpireDate { get; set; }
        public DateTime? ServerExpireDate { get; set; }
        public int AllowAccount { get; set; }
        public string HostUrl { get; set; }
    }

    /// <summary>
    /// Company/UpdateCompany: the name and phone only.
    /// </summary>
    public class CompanyUpdateDto
    {
        public string YunCID { get; set; }
        public string FullName { get; set; }
        public string Tel { get; set; }
    }

    /// <summary>
    /// Company/Delay: the new expiry dates and the number of delays added.
    /// </summary>
    public class CompanyDelayDto
    {
        public string YunCID { get; set; }
        public DateTime? ExpireDate { get; set; }
        public DateTime? ServerExpireDate { get; set; }
        public int DelayCount { get; set; }
    }

    /// <summary>
    /// Company/Remove.
    /// </summary>
    public class CompanyRemoveDto
    {
        public string YunCID { get; set; }
    }
}
