/*
 * Mappers for loading a bill, each pairing the query parameters with a bill type. The default
 * mapper adds nothing to the base.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.Web.Models;

namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// 加载单据对象映射
    /// </summary>
    /// <typeparam name="TInput">加载单据对象参数模型</typeparam>
    public abstract class LoadBillObjectMapper<TInput> : IBillObjectMapper where TInput : LoadBillInputDto
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 查询参数
        /// </summary>
        public TInput QueryParams { get; private set; }

        public LoadBillObjectMapper(TInput queryParams, BillType billtype)
        {
            this.QueryParams = queryParams;
            // The mapper's BillType comes from the constructor argument, not from
            // queryParams.BillType, so the two can differ.
            this.BillType = billtype;
        }
    }

    public class DefaultLoadBillObjectMapper<TInput> : LoadBillObjectMapper<TInput> where TInput : LoadBillInputDto
    {
        public DefaultLoadBillObjectMapper(TInput queryParams, BillType billtype) : base(queryParams, billtype)
        {
        }
    }
}
