/*
 * Cargo save request and response, with no mapping, validator or EntityClass attributes and no
 * BillEntityDto base.
 */
using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Cargo
{
	public class SaveCargoInput
	{
	    public int Id { get; set; }
		public int Type { get; set; }
		public string UserCode { get; set; }
		public string FullName { get; set; }
		public string PathNo { get; set; }
		public string Kid { get; set; }
		public string Comment { get; set; }
		public string PyCode { get; set; }
		public int IsDefault { get; set; }
	    public int ImportType { get; set; }

        /// <summary>
        /// Both defaults are read when the object is constructed, from the local clock and
        /// SessionManager.EID, unless the caller overwrites them.
        /// </summary>
        public DateTime OperateTime { get; set; } = DateTime.Now;
        public int Eid { get; set; } = SessionManager.EID;

    }
    public class SaveCargoOutput
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// code defaults to an empty string, and Code has no other default.
        /// </summary>
        public static SaveCargoOutput Result(int id, string message, string code = "")
        {
            return new SaveCargoOutput
            {
                Id = id,
                Code = code,
                Message = message
            };
        }
    }
}
