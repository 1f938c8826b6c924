/*
 * Checks a bill against the audit reasons configured for its type and detail. AuditingVerify
 * copies the request into AuditingConfiguationParams and loads the configuration through
 * QueryBillReasonsList. For each configured reason, it resolves a checking provider by the
 * reason's key, hands it the reason and the request, and keeps the results that report success.
 * Services are resolved from the IoC container on each call, except the logger, which the
 * constructor resolves once.
 */
using Galbenia.Dependency;
using TelriDor.Web.Models.Auditing;
using System.Collections.Generic;
using System;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Auditing.AuditingReasons;

namespace TelriDor.Web.BillPublicService.Auditing
{
    public class AuditingProvider : IAuditingProvider, IAuditingApiProvider, ITransientDependency
    {
        protected IIocManager Ioc { get; set; }
        protected ILogger Log { get; set; }
        public AuditingProvider(IIocManager ioc)
        {            
            this.Ioc = ioc;
            this.Log = ioc.Resolve<ILogger>();
        }
        /// <summary>
        /// Maps a reason key to an AuditingReasonSet member and asks the reasons manager for its
        /// provider; a key that does not parse yields null, which the caller skips. Enum.TryParse
        /// also accepts numeric text, so a key such as "3" parses even without a matching name.
        /// </summary>
        private IAuditingReasons getAuditingReasonsProvider(string key)
        {
            AuditingReasonSet reason = AuditingReasonSet.None;
            if (Enum.TryParse(key, out reason))
            {
                var reasonService = Ioc.Resolve<IAuditingReasonsManager>();
                var provider = reasonService.GetAuditingReason(reason);
                return provider;
            }
            return null;            
        }

        public ResultOutput<AuditingVerifyDto> AuditingVerify(AuditingReasonParams auditReasonParams)
        {
            var result = new ResultOutput<AuditingVerifyDto>();
            var data = new AuditingVerifyDto();
            var BillConfigQueryParams = new AuditingConfiguationParams()
            {
                BillType = auditReasonParams.BillType,
                DID = auditReasonParams.DID
            };
            var p = this.QueryBillReasonsList(BillConfigQueryParams);
            // A missing configuration, or one whose AuditingID is zero or negative, counts as
            // auditing not set up, so the caller gets NotSet with an empty DTO.
            if (p == null || p.AuditingID <= 0)
            {
                result.Code = AuditingResult.NotSet.ToString();
                result.ResultData = data;
                return result;
            }
            data.AuditingID = p.AuditingID;
            data.AuditingType = p.AuditingType;
            data.BillNumberID = auditReasonParams.BillNumberId;
            data.BillType = auditReasonParams.BillType;

            var reasonList = p.AuditingStepAllReason;
            // By this point the DTO already carries the auditing and bill ids, so a NotSet result
            // without reasons still shows which auditing was found.
            if (reasonList == null || reasonList.Count <= 0)
            {
                result.Code = AuditingResult.NotSet.ToString();
                result.ResultData = data;
                return result;
            }
            var validateResult = new List<AuditingReasonVerifyDto>();
            foreach (var item in reasonList)
            {
                var reasonProvider = this.getAuditingReasonsProvider(item.ReasonKey);
                if (reasonProvider == null)
                {
                    continue;
                }
                // Both properties are set anew for every reason before Execute runs on that
                // provider.
                reasonProvider.ReasonEntity = item;
                reasonProvider.Data = auditReasonParams;
                AuditingReasonVerifyDto resultItem;
                // A provider that returns false adds nothing, and its out value is dropped.
                bool issuccess = reasonProvider.Execute(out resultItem);
                if (issuccess)
                {
                    validateResult.Add(resultItem);
                }
            }
            data.ReasonItems = validateResult;
            result.ResultData = data;
            // Success is reported whenever configuration and reasons exist, even if every provider
            // was skipped or failed and ReasonItems is empty.
            result.Code = AuditingResult.Success.ToString();
            return result;
        }

        public AuditingEntity QueryBillReasonsList(AuditingConfiguationParams auditParams)
        {
            // A null from the container is treated like missing configuration, so AuditingVerify
            // reports NotSet.
            var auditingConfiguation = Ioc.Resolve<IAuditingConfiguation>();
            if(auditingConfiguation == null) return null;
            return auditingConfiguation.Query(auditParams);
        }

        public ResultInfo Auditing(AuditingApiParams args)
        {
            ResultInfo info = new ResultInfo();
            info.Code = "NotImplemente";
            info.Msg = "";
            return info;
        }
    }
}
