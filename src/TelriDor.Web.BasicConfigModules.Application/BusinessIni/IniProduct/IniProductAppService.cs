/*
 * Saves and loads the opening-stock record of a product in a warehouse. Save runs in a fixed
 * order: input validity check, member filling by ValueHandler, mapping the DTO and its detail rows
 * to IniProductEntity, a check through the Web_CheckInfo stored procedure, and only then the
 * domain service save; each failure path shown returns a failed BillResultOutput instead of
 * throwing. LoadBill maps the domain service's entity to IniProductOutput. Calls pass through
 * ParameterValidationInterceptor, and the service is registered as transient.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniProduct.Dtos;
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniProduct.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using System;
using System.Data;
using TelriDor.Web.Core.Billings.Exceptions;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniProduct;

[Interceptor(typeof(ParameterValidationInterceptor))]
public class IniProductAppService : IIniProductAppService, ITransientDependency
{

    private IDbContextFactory _dbConnectionFacotry;

    /// <summary>
    /// 对象转换工具
    /// </summary>
    public ICreateMapper mapper { get; set; }

    /// <summary>
    /// 期初商品领域服务
    /// </summary>
    /// <returns></returns>
    public IIniProductDomainService IniProductDomainService { get; }

    /// <summary>
    /// 对象初始值处理类，为特定成员赋值
    /// </summary>
    public IObjectMemberNullValueHandler ValueHandler { get; set; }

    /// <summary>
    /// 日志工具
    /// </summary>
    public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

    /// <summary>
    /// 构造：创建应用服务类的新实例
    /// </summary>
    /// <param name="IniProductDomainService">期初商品领域服务</param>
    /// <param name="dbConnectionFacotry">数据库操作详细接口</param>
    /// <param name="mapper">对象转化映射服务</param>
    public IniProductAppService(IIniProductDomainService IniProductDomainService, IDbContextFactory dbConnectionFacotry, ICreateMapper mapper)
    {
        _dbConnectionFacotry = dbConnectionFacotry;
        this.IniProductDomainService = IniProductDomainService;
        this.mapper = mapper;
    }

    /// <summary>
    /// 保存期初商品信息
    /// </summary>
    /// <param name="input">期初商品请求信息</param>
    /// <param name="rate">比率</param>
    /// <returns></returns>
    public BillResultOutput Save(IniProductInput input, decimal rate)
    {
        // IsValid comes from the BillEntityDto base; when it is false, AsResult turns the input
        // into the returned result and nothing is mapped, checked or saved.
        if (!input.IsValid)
        { return input.AsResult(); }

        try
        {

            //对象赋值
            ValueHandler?.HandleObject(input);

            //建立对象映射
            // Dto 转换为  领域实体
            var entity = mapper.Map<IniProductEntity>(input, expression =>
            {
                //按照特性 定义的 设置， 映射类型 CreateMapToAttribute , CreateMapFromAttribute
                expression.CreateAutoAttributeMaps(typeof(IniProductInput));
                // Registering IniProductDetailInput as well lets the mapper convert the
                // PublicEntity rows nested in the input, not just the header fields.
                expression.CreateAutoAttributeMaps(typeof(IniProductDetailInput));
            });

            #region 2014年8月29日 10:25:36
            string returnMsg = "";
            // The using block disposes this connection before the domain save begins, so the check
            // and the save do not share it.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                try
                {
                    // Web_CheckInfo receives the product and warehouse ids with KID and DealBID
                    // fixed at 0, and reports back through the two output parameters @intReturn
                    // and @strMsg.
                    var para = new SqlDbParameters();
                    para.Add("@intPID", input.PID);
                    para.Add("@intKID", 0);
                    para.Add("@intWID", input.WID);
                    para.Add("@intDealBID", 0);
                    para.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    para.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    db.ExecuteNonQueryProcedure("Web_CheckInfo", para);
                    var IRID = para.Get<int>("@intReturn");
                    returnMsg = para.Get<string>("@strMsg");
                    // Any nonzero return code aborts the save and passes the procedure's message
                    // back as the failure text; for example @intReturn = 1 yields Failed(strMsg)
                    // and IniProductDomainService.Save is never called, while 0 lets the save
                    // proceed.
                    if (IRID != 0)
                    {
                        return BillResultOutput.Failed(returnMsg);
                    }
                }
                catch (MessageException ex)
                {
                    // Only MessageException is caught here; any other exception from the check
                    // falls through to the outer handlers below.
                    return BillResultOutput.Failed(ex.ToString());
                }
            }
            #endregion

            //执行保存，返回结果修改，以原 AppCode 输出保存结果
            var result = IniProductDomainService.Save(entity, rate);
            // A null result from the domain service is treated as a failure and answered with the
            // generic save-failed message.
            if (result != null) { return new BillResultOutput(result); }

            return BillResultOutput.Failed("保存失败！");
        }
        catch (BillHandleResultException ex)
        {
            //单据处理类异常，常见是必要信息和条件没有提供
            return new BillResultOutput(ex.HandleResult);
        }
        catch (Exception ex)
        {
            // The logger returns an id for the logged error; when it is non-empty it is appended
            // to the message so the user's report can be matched to the log entry.
            var id = this.Logger.Error("保存异常", ex);
            return BillResultOutput.Failed("保存失败！" + (!string.IsNullOrEmpty(id) ? "异常ID：" + id : string.Empty));
        }
    }

    /// <summary>
    /// 按商品和仓库获取期初商品信息
    /// </summary>
    /// <param name="pid">商品 ID</param>
    /// <param name="wid">仓库 ID</param>
    /// <returns></returns>
    public IniProductOutput LoadBill(int pid, int wid)
    {
        // No validation or exception handling wraps this path, so anything the domain service
        // throws reaches the caller.
        var entity = IniProductDomainService.LoadBill(pid, wid);
        return mapper.Map<IniProductOutput>(entity);
    }


}
