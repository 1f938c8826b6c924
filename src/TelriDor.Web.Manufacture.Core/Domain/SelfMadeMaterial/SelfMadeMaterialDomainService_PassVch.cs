/*
 * Empty service registered as transient, with only a parameterless constructor; it holds no state
 * and does no work.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterial
{
    public class SelfMadeMaterialDomainService_PassVch : ITransientDependency
    {
        public SelfMadeMaterialDomainService_PassVch()
        {
        }
    }
}
