using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stock.Validation;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stock;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Stock
{
    // 接收时使用
    [EntityClass(LowerCaseKey = true)]
    public class ApiStockModel
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        ///单据编号
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        ///明细ID
        /// </summary>
        public string TypeId { get; set; }

        /// <summary>
        ///上级仓库编码
        /// </summary>
        public string Parid { get; set; }

        /// <summary>
        ///仓库层级
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        ///明细序号
        /// </summary>
        public int Sonnum { get; set; }

        /// <summary>
        ///下级数量
        /// </summary>
        public int Soncount { get; set; }

        /// <summary>
        ///单位全称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        ///简称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        ///仓库描述
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        ///是否停用
        /// </summary>
        public bool Deleted { get; set; }

        /// <summary>
        ///地址
        /// </summary>
        public string Add { get; set; }

        /// <summary>
        ///电话
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        ///联系人姓名
        /// </summary>
        public string LinkMan { get; set; }

        /// <summary>
        ///省份
        /// </summary>
        public string ProvinceName { get; set; }


        /// <summary>
        /// 城市
        /// </summary>
        public string CityName { get; set; }

        /// <summary>
        /// 区县
        /// </summary>
        public string ExpAreaName { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        public string PostCode { get; set; }

        /// <summary>
        /// 联系电话
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 拼音
        /// </summary>
        public string PyCode { get; set; }

        /// <summary>
        /// SID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 微店同步
        /// </summary>
        public bool WdSyncFlag { get; set; }

        /// <summary>
        /// 自定义
        /// </summary>
        public CustomValueEntity CustomData { get; set; }


        /// <summary>
        /// 允许负库存发货
        /// </summary>
        public string AllowNegativeStock { get; set; }

        /// <summary>
        /// 严格的库存发货
        /// </summary>
        public string AllowRealNegativeStock { get; set; }

        /// <summary>
        /// 同步标志
        /// </summary>
        public int ImportType { get; set; }
    }



    /// <summary>
    /// Mapped onto TB_Bas_Stock_Entity and checked by StockValidator. Unlike ApiStockModel, the two
    /// negative-stock flags here are bool rather than string.
    /// </summary>
    [CreateMapTo(typeof(TB_Bas_Stock_Entity))]
    [Validator(typeof(StockValidator))]
    public class SaveStockInput : BillEntityDto
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        ///单据编号
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        ///明细ID
        /// </summary>
        public string TypeId { get; set; }

        /// <summary>
        ///上级仓库编码
        /// </summary>
        public string Parid { get; set; }

        /// <summary>
        ///仓库层级
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        ///明细序号
        /// </summary>
        public int Sonnum { get; set; }

        /// <summary>
        ///下级数量
        /// </summary>
        public int Soncount { get; set; }

        /// <summary>
        ///单位全称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        ///简称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        ///仓库描述
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        ///是否停用
        /// </summary>
        public bool Deleted { get; set; }

        /// <summary>
        ///地址
        /// </summary>
        public string Add { get; set; }

        /// <summary>
        ///电话
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        ///联系人姓名
        /// </summary>
        public string LinkMan { get; set; }

        /// <summary>
        ///省份
        /// </summary>
        public string ProvinceName { get; set; }


        /// <summary>
        /// 城市
        /// </summary>
        public string CityName { get; set; }

        /// <summary>
        /// 区县
        /// </summary>
        public string ExpAreaName { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        public string PostCode { get; set; }

        /// <summary>
        /// 联系电话
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 拼音
        /// </summary>
        public string PyCode { get; set; }

        /// <summary>
        /// SID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 微店同步
        /// </summary>
        public bool WdSyncFlag { get; set; }

        /// <summary>
        /// 自定义
        /// </summary>
        public CustomValueEntity CustomData { get; set; }

        /// <summary>
        /// 允许负库存发货
        /// </summary>
        public bool AllowNegativeStock { get; set; }

        /// <summary>
        /// 严格的库存发货
        /// </summary>
        public bool AllowRealNegativeStock { get; set; }

        /// <summary>
        /// 同步标志
        /// </summary>
        public int ImportType { get; set; }

        /// <summary>
        /// Paging values travel on the same input, and StockValidator never reads them.
        /// </summary>
        public int intPageNo { get; set; }

        public int intPageSize { get; set; }

    }


    /// <summary>
    /// Code starts as "SUCCESS" only when the object is built directly. Result sets Code from its
    /// argument, which defaults to an empty string.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SaveStockOutput
    {
        /// <summary>
        /// 编码
        /// </summary>
        public string Code { get; set; } = "SUCCESS";
        /// <summary>
        /// 保存后的主键Id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 消息提示
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Leaving out code gives an empty Code, not "SUCCESS". Callers that test for "SUCCESS"
        /// must pass it.
        /// </summary>
        public static SaveStockOutput Result(int id, string message, string code = "")
        {
            return new SaveStockOutput
            {
                Code = code,
                Id = id,
                Message = message
            };
        }

    }

}
