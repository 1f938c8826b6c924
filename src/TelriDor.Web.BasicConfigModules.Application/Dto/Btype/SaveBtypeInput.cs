/*
 * Carries a Btype record for saving and turns outcomes into a response. SaveBtypeInput is checked
 * by its Required attributes and by SaveBtypeInputValidator, then mapped onto BtypeEntity, with
 * MapTo attributes renaming fields whose entity names differ. SaveBtypeOutput builds the response
 * from validation results, a stopped parent, a domain BtypeResult or a BtypeResultException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Domain.Model.Btype;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.BasicConfigModules.Application.Dto.Btype.BtypeValidator;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Btype
{
    [Galbenia.AutoMappers.CreateMapTo(true, typeof(BtypeEntity))]
    [Validator(typeof(SaveBtypeInputValidator))]
    [EntityClass(LowerCaseKey = true)]
    public class SaveBtypeInput : BillEntityDto
    {
        /// <summary>
        /// Type and BtypeType are separate members, an int and an enum.
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// Enum from TelriDor.Web.Config, imported by the using directive above.
        /// </summary>
        public BtypeType BtypeType { get; set; }
        public int BID { get; set; }

        public string Typeid { get; set; }

        [Required(ErrorMessage = "编号不能为空！")]
        public string Usercode { get; set; }

        [Required(ErrorMessage = "名称不能为空！")]
        public string Fullname { get; set; }

        public string Pycode { get; set; }

        public bool PriceTrackEnable { get; set; }

        /// <summary>
        /// Besides being required, ParId must have a length accepted by IsMultipleOfFive, and its
        /// first five characters must not be 00000, per SaveBtypeInputValidator.
        /// </summary>
        [Required(ErrorMessage = "父级ID不能为空！")]
        public string ParId { get; set; }

        public DateTime? Createdate { get; set; }

        public int Maker { get; set; }

        public DateTime? newCreatetime { get; set; }

        public int Reviser { get; set; }

        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// Stored on the entity as BuyPriceType. This and the other MapTo names must follow the
        /// entity's member names.
        /// </summary>
        [MapTo("BuyPriceType")]
        public int BuyPrice { get; set; }

        public int SalePriceType { get; set; }

        [MapTo("ArID")]
        public string areaid { get; set; }
        public string EID { get; set; }

        public string StopDate { get; set; }

        [MapTo("Credit")]
        public string ArLimit { get; set; }

        /// <summary>
        /// Both discounts are optional; the validator rejects values below 0 but lets null and 0
        /// through.
        /// </summary>
        public decimal? SaleDiscount { get; set; }

        public decimal? BuyDiscount { get; set; }

        public string DenominatedID { get; set; }
        public string CID { get; set; }
        public string Tel1 { get; set; }
        public string Tel2 { get; set; }
        public string Tel3 { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }

        [MapTo("WWW")]
        public string WebUrl { get; set; }
        public string PostCode { get; set; }
        /// <summary>
        /// A bool here but a string in ApiBtypeModel.
        /// </summary>
        public bool WithPic { get; set; }

        [MapTo("TelAndAddress")]
        public string Address { get; set; }
        public string BankAndAcount { get; set; }
        public int ExpressID { get; set; }
        public string Bank { get; set; }
        public string BankName { get; set; }
        public string TaxNumber { get; set; }
        public string Comment { get; set; }
        public int Chkskmonthday { get; set; }
        public int armonth { get; set; }
        /// <summary>
        /// An int here but a string in ApiBtypeModel. FKMonthday below is likewise a decimal? here
        /// and a string there.
        /// </summary>
        public int skmonthday { get; set; }
        public byte CkarlimitTime { get; set; }
        public int ArlimitTime { get; set; }
        public string CQdays { get; set; }
        public int Chkfkmonthday { get; set; }
        public decimal? apMonth { get; set; }
        public decimal? FKMonthday { get; set; }
        public byte Ckpaymentltime { get; set; }
        public decimal? paymentltime { get; set; }
        public string FKCQdays { get; set; }
        public int DZdays { get; set; }
        public int DZWarningdays { get; set; }
        public int FKDZdays { get; set; }
        public string FKDZWarningdays { get; set; }
        public string LtSaleoutsday { get; set; }
        public string LtBuyinsday { get; set; }
        public string LtSaleorderday { get; set; }
        public string LtBuyorderday { get; set; }
        public string LtSalertday { get; set; }
        public string LtBuyrtday { get; set; }
        public int ValEditPrice { get; set; }
        public int IsHaveCostom { get; set; }

        [MapTo("Contacts")]
        public List<ContactsDto> LinkManDetails { get; set; }
        public bool IsCarrier { get; set; }
        public int SonNum { get; set; }
        public string ImgRandom { get; set; }
        public string BaseGuid { get; set; }
        public string Level { get; set; }
        public string IsClient { get; set; }
        /// <summary>
        /// A CustomValueDto, while SaveAreaInput uses CustomValueEntity directly.
        /// </summary>
        public CustomValueDto CustomData { get; set; }
        public string Name { get; set; }
        public int ImportType { get; set; }
        public bool IsOutsourcing { get; set; }

        //分页数据
        public int intPageNo { get; set; }
        public int intPageSize { get; set; }

    }

    [EntityClass(LowerCaseKey = true)]
    public class SaveBtypeOutput
    {
        public string Message { get; set; }
        public int Id { get; set; }

        /// <summary>
        /// Each factory below assigns Code, so SUCCESS remains only on objects created directly.
        /// </summary>
        public string Code { get; set; } = "SUCCESS";

        /// <summary>
        /// Expects at least one result and reports only the first. Its ErrorMessage becomes
        /// Message, and its first member name becomes Code, or null when it has none. Id stays 0.
        /// </summary>
        public static SaveBtypeOutput Failed(List<ValidationResult> validationResult)
        {
            var result = validationResult.FirstOrDefault();
            return new SaveBtypeOutput()
            {
                Message = result.ErrorMessage,
                Code = result.MemberNames.FirstOrDefault()
            };
        }

        /// <summary>
        /// Fixed failure for a stopped parent; callers can test Code against ParIdStop.
        /// </summary>
        public static SaveBtypeOutput Failed_ParIdStop()
        {
            return new SaveBtypeOutput()
            {
                Message = "当前父级ID已经被停用，禁止添加",
                Code = "ParIdStop"
            };
        }

        /// <summary>
        /// Copies the message, code and id from the domain result unchanged.
        /// </summary>
        public static SaveBtypeOutput ToResult(BtypeResult domainResult)
        {
            return new SaveBtypeOutput()
            {
                Message = domainResult.Message,
                Code = domainResult.Code,
                Id = domainResult.Id
            };
        }

        /// <summary>
        /// Takes the message and code from the exception; Id is left at 0.
        /// </summary>
        public static SaveBtypeOutput ToResult(BtypeResultException exception)
        {
            return new SaveBtypeOutput()
            {
                Message = exception.Message,
                Code = exception.Code
            };
        }
    }
}
