/*
 * Serves subcontract share-fee bills for the application layer: it loads, creates, imports,
 * submits for audit and posts them. Loading and importing each open a fresh database context from
 * the configured factory and pass it to the domain service, disposing it when the call ends. Save,
 * SavePass and Pass go straight to the shared save-and-pass provider. Auditing validates the
 * input, maps it into auditing parameters, runs verification and maker audit, writes operation
 * logs, and may then call SavePass to post the bill at once. The BillAppUtils instance built in
 * the constructor is shared by NewBill, Auditing and the private helpers.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Dto.OutDto;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractShareFee;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee
{
  [IocServiceNamed("SUBCONTRACT_SHAREFEEBILL_VCHTYPE")]
  public class SubcontractShareFeeAppService : BillBaseAppProvider, ISubcontractShareFeeAppService
  {
    /// <summary>
    /// Built once in the constructor and reused by every call; it carries the logger, define
    /// manager, factory and session it was created with.
    /// </summary>
    private readonly BillAppUtils _appUtils;
    private readonly ISubcontractShareFeeDomainService _domainService;
    private readonly IDbContextFactory _factory;

    private readonly SubcontractShareFeeSavePassProvider savePassProvider;

    public SubcontractShareFeeAppService(ILogger log, IBillAppConfiguration configuration, SubcontractShareFeeSavePassProvider savePass, ISubcontractShareFeeDomainService domainService)
      : base(configuration)
    {
      // Only the factory is kept, so each data-access method creates its own context and disposes
      // it when it finishes.
      _factory = configuration.DBFactory;
      _domainService = domainService;
      savePassProvider = savePass;
      // Must follow the _factory assignment because it receives that field; defineManager and
      // session are not constructor parameters, and the base constructor has already run by this
      // point.
      _appUtils = new BillAppUtils(log, defineManager, _factory, session);
    }

    #region 单据常规

    /// <summary>
    /// Adds no checks of its own, so any validation lies in the provider.
    /// </summary>
    public BillResultOutput Save(SubcontractShareFeeIndexInPutDto input)
    {
      return savePassProvider.Save(input);
    }

    public SubcontractShareFeeIndexOutPutDto LoadBill(LoadBillInputDto input)
    {
      // The using block disposes the context on both returns below, including the early one.
      using (var dbContext = _factory.Create())
      {
        var entityContext = new DomainEntityContext(dbContext);
        var queryBillIndex = _domainService.LoadBill(entityContext, input.BillNumberID);
        #region 固定数据关联
        var userDefineIndex = new QueryBillUserDefineDataProvider();
        var userDefineInputDto = new QueryBillSelectorIndexDto()
        {
          BillNumberId = queryBillIndex.BillNumberID,
          BillType = queryBillIndex.BillType,
          DId = queryBillIndex.DID,
          EId = queryBillIndex.EID,
        };
        // Header user-defined fields are bound only for a stored bill with a positive id, but
        // detail binding below still runs when the id is 0.
        if (userDefineInputDto.BillNumberId > 0)
        {
          userDefineIndex.UserDefineIndexDataBind<SubcontractShareFeeIndexOutPutDto>(userDefineInputDto, queryBillIndex);
        }

        var userDefineDetailsInputDto = new QueryBillUserDefineDetailsDto()
        {
          BillNumberId = queryBillIndex.BillNumberID,
          BillType = queryBillIndex.BillType,
        };
        // Detail user-defined data is fetched once and reused for both row lists.
        var getDetails = userDefineIndex.GetDetailsData(userDefineDetailsInputDto);
        if (queryBillIndex.FeeDetails.Count > 0)
        {
          queryBillIndex.FeeDetails.ForEach(item =>
          {
            // Overwrites whatever InOrOut the domain service set: fee rows are tagged 0 and the
            // rows in Details are tagged 1, and the same value is handed to the binder.
            item.InOrOut = 0;
            userDefineIndex.SetUserDefineDetailsDataBinder(getDetails, item, (int)item.InOrOut);
          });
        }
        // Returning here gives the same result as falling through, because ForEach over an empty
        // list does nothing.
        if (queryBillIndex.Details.Count <= 0)
        {
          return queryBillIndex;
        }

        queryBillIndex.Details.ForEach(item =>
        {
          item.InOrOut = 1;
          userDefineIndex.SetUserDefineDetailsDataBinder(getDetails, item, (int)item.InOrOut);
        });
        #endregion
        return queryBillIndex;
      }
    }

    /// <summary>
    /// Builds an unsaved bill in memory. Only the bill type and number id are taken from the input,
    /// and both go to code generation.
    /// </summary>
    public SubcontractShareFeeIndexOutPutDto NewBill(LoadBillInputDto input)
    {
      var appUtils = _appUtils;
      var queryBillIndex = new SubcontractShareFeeIndexOutPutDto()
      {
        Maker = session.UserId,
        MakerName = session.UserName(),
        BillDate = DateTime.Now.FormatCN()
      };

      #region 分配责任人和责任部门
      // SID has to be filled before newCodeInput is built, because the generated code also depends
      // on it.
      var autoQueryData = appUtils.GetDefaultStype();
      queryBillIndex.SID = autoQueryData.SID;
      queryBillIndex.SFullName = autoQueryData.SFullname;
      var newCodeInput = new GetBillCodeEntity()
      {
        BillType = input.BillType,
        BillNumberID = input.BillNumberID,
        BillDate = queryBillIndex.BillDate,
        SID = queryBillIndex.SID
      };
      // When user settings forbid editing the responsible employee and the user is not an admin,
      // the code generator gets the current user's name and department. Otherwise those names are
      // left unset.
      if (!UserConfigSetting.BillEditEmployee && !SessionManager.IsAdmin)
      {
        newCodeInput.EFullName = SessionManager.UserName;
        newCodeInput.DFullName = UserInfoSetting.DepartmentName;
      }
      newCodeInput.MakerName = SessionManager.UserName;
      queryBillIndex.BillCode = appUtils.BillCodeManager.GetBillCode(newCodeInput);
      #endregion

      queryBillIndex.GridType = userConfig.Gridtype;
      // Marks the new bill as a draft until it is saved.
      queryBillIndex.Draft = true;
      return queryBillIndex;
    }
    #endregion

    #region 单据审核 
    /// <summary>
    /// Accepts any BillInputDto. A value of another type is not returned as an error result: it
    /// throws BillHandleResultException, whose message names the expected type.
    /// </summary>
    public BillResultOutput SavePass<TDto>(TDto obj) where TDto : BillInputDto
    {
      if (!(obj is SubcontractShareFeeIndexInPutDto input))
      {
        var result = new BillHandleResult
        {
          Message = "参数{0}错误。".FormatString(nameof(SubcontractShareFeeIndexInPutDto)),
          State = BillHandleState.Error,
          Type = MsgType.WithError
        };
        throw new BillHandleResultException(result);
      }

      return savePassProvider.SavePass(input);
    }
    #endregion

    #region 单据引入 


    /// <summary>
    /// The ids string is passed unchanged to the domain service, and the context exists only for
    /// this call.
    /// </summary>
    public SubcontractShareFeeIndexOutPutDto IntroduceSubcontractReceive(string ids)
    {
      using (var dbContext = _factory.Create())
      {
        var entityContext = new DomainEntityContext(dbContext);
        return _domainService.IntroduceSubcontractReceive(entityContext, ids);
      }
    }

    /// <inheritdoc />
    public SubcontractShareFeeIndexOutPutDto IntroduceSubcontractFee(string ids)
    {
      using (var dbContext = _factory.Create())
      {
        var entityContext = new DomainEntityContext(dbContext);
        return _domainService.IntroduceSubcontractFee(entityContext, ids);
      }
    }

    #endregion

    #region 单据提交审核

    public BillResultOutput Auditing(SubcontractShareFeeIndexInPutDto input)
    {
      #region 处理基础数据

      // Null input yields an error result instead of an exception.
      if (input == null)
      {
        return new BillResultOutput(new BillHandleResult
        {
          Type = MsgType.WithError,
          Message = "数据异常：{0}".FormatString(nameof(SubcontractShareFeeIndexInPutDto))
        });
      }

      // Only saved bills can be submitted; an unsaved bill with an id of 0 is rejected here.
      if (input.BillNumberID <= 0)
      {
        return new BillResultOutput(new BillHandleResult
        {
          Type = MsgType.WithError,
          Message = "提交审核的单据必须已经保存"
        });
      }
      #endregion
      // The mapper configuration is rebuilt on every call. The header totals add up the Details
      // rows; for example, ProcessingCosts of 30 and 20 give ProcessingFeeTotalMoney 50, and
      // OtherFee is summed the same way.
      var auditConfig = new MapperConfiguration(configExpression =>
      {
        configExpression.CreateMap<SubcontractShareFeeIndexInPutDto, AuditingReasonParams>()
                       .ForMember(a => a.ProcessingFeeTotalMoney, b =>
                        b.MapFrom(src => src.Details.Sum(c => c.ProcessingCosts)))
                       .ForMember(a => a.OtherProcessingFeeTotalMoney, b =>
                       b.MapFrom(src => src.Details.Sum(c => c.OtherFee)));
        configExpression.CreateMap<SubcontractShareFeeBillInPutDto, AuditingReasonDetailsParams>();
      });
      var mapper = auditConfig.CreateMapper();
      var auditingInput = mapper.Map<AuditingReasonParams>(input);
      var auditingDetails = new List<AuditingReasonDetailsParams>();
      // Fee rows carry only their AID and row index, so verification messages can point back to
      // the grid row.
      foreach (var item in input.FeeDetails)
      {
        var addUpDetails = new AuditingReasonDetailsParams()
        {
          FeeAID = item.AID,
          __RowIndex = item.__RowIndex
        };
        auditingDetails.Add(addUpDetails);
      }

      var auditingIndexDetails = new List<AuditingReasonDetailsParams>();
      // Rows in Details carry their source receive-bill type, number id, bill id and name for
      // verification.
      foreach (var item in input.Details)
      {
        var addUpDetails = new AuditingReasonDetailsParams()
        {
          FromBillType = item.ReceiveBillType,
          FromBillNumberId = item.ReceiveBillNumberID,
          FromBillId = item.ReceiveBillID,
          Fullname = item.PFullName,
          __RowIndex = item.__RowIndex
        };
        auditingIndexDetails.Add(addUpDetails);
      }

      // These assignments replace whatever the mapper put into Details and SourceDetails.
      auditingInput.Details = auditingDetails;
      auditingInput.SourceDetails = auditingIndexDetails;
      _appUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, auditingInput.UserDefineIndex);
      _appUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, auditingInput.UserDefineDetail);
      var auditVerify = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(auditingInput);
      // On a verification error the method returns before writing any operation log or running
      // maker audit.
      if (auditVerify.Result(AuditingResult.Error))
      {
        return new BillResultOutput(new BillHandleResult
        {
          BillNumberid = auditingInput.BillNumberId,
          State = BillHandleState.Error,
          Type = MsgType.WithError,
          Message = $"编号为：{input.BillCode}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{auditVerify.Msg}"
        });
      }
      //单据操作日志
      base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType,
        input.BillCode, input.BillDate,
        input.DealBID, input.BID, input.EID, input.DID,
        input.Details.Sum(a => a.Fee), BillOperationType.Add, true);
      // Maker audit runs after the Add log has been written, whatever the verification outcome
      // other than Error.
      var billMaker = IocManager.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams
      {
        BillNumberID = input.BillNumberID,
        BillType = input.BillType,
        Maker = input.Maker
      });

      // Posting at once needs all of these: successful verification, successful maker audit with
      // status AuditedPass, a bill that is not a draft, and LIMIT_AUDIT_BILL_AUTO_PASS enabled.
      // Without the last two, only the AuditedPass log is written.
      if (auditVerify.IsSuccess() && billMaker.IsSuccess() && billMaker.IfAudit == IfAuditStatus.AuditedPass)
      {
        base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType,
          input.BillCode, input.BillDate,
          input.DealBID, input.BID, input.EID, input.DID,
          input.Details.Sum(a => a.Fee), BillOperationType.AuditedPass, true);
        // SavePass gets the concrete input type here, so its type check always passes.
        if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
        {
          //单据审核过账操作
          var resultOutput = SavePass(input);
          // The AutoPass log is written only when posting succeeds, but the posting result is
          // returned either way with AuditedPass status and the bill id set.
          if (resultOutput.Result.Type == MsgType.WithOk)
          {
            //单据操作日志
            base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode,
              input.BillDate,
              input.DealBID, input.BID, input.EID, input.DID,
              input.Details.Sum(a => a.Fee),
              BillOperationType.AutoPass, false);
          }
          resultOutput.Result.AuditStatu = IfAuditStatus.AuditedPass;
          resultOutput.Result.BillNumberid = input.BillNumberID;
          return resultOutput;
        }
      }
      //判断是否需要审
      var isOrNotNeedAudit = auditVerify.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" :
        !input.Draft && auditVerify.IsSuccess() && billMaker.IsSuccess() &&
        billMaker.IfAudit == IfAuditStatus.AuditedPass
         ? "\n 单据审核完成！"
         : "\n 单据已经提交审核！";
      // Any verification message that is not an error travels back in MetaData next to the success
      // text.
      return new BillResultOutput(new BillHandleResult
      {
        BillNumberid = auditingInput.BillNumberId,
        State = BillHandleState.Success,
        Type = MsgType.WithOk,
        MetaData = auditVerify.Msg,
        Message = $"编号为：{input.BillCode}的单据保存成功！" + isOrNotNeedAudit
      });
    }
    #endregion

    #region 单据审核过账

    /// <summary>
    /// 审核过账（免提交审核的）
    /// </summary>
    /// <param name="obj">封装的信息</param>
    public BillResultOutput Pass(IDbContext dbContext, ApiPassBillInput obj)
    {
      // obj is cast to BillInputDto, so an ApiPassBillInput that is not a BillInputDto throws
      // InvalidCastException.
      var passBill = new PassBillIndexEntity(((BillInputDto)obj).BillType.ToInt(),
        ((BillInputDto)obj).BillNumberID)
      {
        SID = obj.SID,
        Poster = obj.Poster,
        PostTime = obj.PostTime
      };
      // Uses the context the caller passes in instead of creating one, so the caller controls its
      // lifetime.
      return savePassProvider.Pass(dbContext, passBill);
    }

    #endregion

    #region 私有方法

    /// <summary>
    /// Applies only to unsaved bills. FetchCheckeId fills userName through the ref parameter, and
    /// that value replaces MakerName.
    /// </summary>
    private void DealCheck(SubcontractShareFeeIndexInPutDto input)
    {
      if (input.BillNumberID <= 0)//单据新增的情况 制单人为登录因为
      {
        var userName = string.Empty;
        _appUtils.FetchCheckeId(input.Maker, ref userName);
        input.MakerName = userName;
      }
    }

    /// <summary>
    /// The result is the comment itself, except that a null comment becomes an empty string.
    /// </summary>
    private string AutoCreateComment(SubcontractShareFeeIndexInPutDto input)
    {
      var comment = input.Comment;
      if (string.IsNullOrEmpty(comment))
      {
        return string.Empty;
      }

      return comment;
    }
    #endregion
  }
}
