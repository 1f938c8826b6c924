namespace TelriDor.Web.OpManage.Core.Dtos
{
    /// <summary>
    /// An account set as the login centre knows it: the company's cloud id and the account's GUID.
    /// </summary>
    public class AccountDto
    {
        public string YunCID { get; set; }
        public string AGuid { get; set; }
        public int Actived { get; set; }
        public int Display { get; set; }
    }
}
