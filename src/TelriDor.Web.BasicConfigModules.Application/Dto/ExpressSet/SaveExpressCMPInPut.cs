/*
 * Carries an express company record to be saved. ColumnConfigValidator checks it against the
 * "Express" page's column configuration, which decides which properties are required. SaveExpress
 * binds its properties as SQL parameters, except ShowOrder, IsDefault, Deleted and
 * ColumnLimitPageID.
 */
using TelriDor.Web.BasicConfigModules.Application.Dto.Common.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.ExpressSet
{
    [Validator(typeof(ColumnConfigValidator))]
    public class SaveExpressCMPInPut : BillEntityDto, IColumnLimitDto
    {
        public int ID { get; set; }
        public string FullName { get; set; }
        public string DealRange { get; set; }
        public string UserCode { get; set; }
        public string LAR { get; set; }
        public string BPN { get; set; }
        public string Tel { get; set; }
        public string Mobile { get; set; }
        public string PostCode { get; set; }
        public string RegistrationCode { get; set; }
        public string SESAccount { get; set; }
        public string SESPassWord { get; set; }
        public string MonthCode { get; set; }
        public string InBoundArea { get; set; }
        public int IsQueryService { get; set; }
        public int PrintMode { get; set; }
        public int IsExpress { get; set; }
        public int ShipperID { get; set; }
        public string TemplateId { get; set; }
        public string ExpressMan { get; set; }
        /// <summary>
        /// Defaults to 1 and is written on both insert and update.
        /// </summary>
        public int DataType { get; set; } = 1;
        public int ShowOrder { get; set; }
        public int IsDefault { get; set; }
        public int Deleted { get; set; }
        /// <summary>
        /// Tells the validator, through IColumnLimitDto, which page's column set to load.
        /// </summary>
        public string ColumnLimitPageID { get; set; } = "Express";
    }
}
