/*
 * Backs the page that adds or edits one substitute-material relationship. Initialize decides which
 * relationship the page starts with and puts it in Context["LoadEntity"]. The web methods Save,
 * Load and QueryPtypeInfo pass their calls to the application service, which the constructor
 * resolves. Save returns a validation failure from the service as a result listing the errors, so
 * the failure does not reach the caller as an exception.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials;
using TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.OutDto;
using TelriDor.Web.Config;
using System;
using System.Linq;

namespace TelriDor.Web.Manufacture.Base.SubstituteMaterials
{
    [NeedLogin]
    public class AddSubstituteMaterials : BillBaseController<AddSubstituteMaterialsPageParams>
    {
        /// <summary>
        /// Resolved once in the constructor and shared by Initialize and every web method, so each
        /// call on this controller instance reaches the same service.
        /// </summary>
        readonly ISubstituteMaterialsAppService _substituteMaterialsApp;

        public AddSubstituteMaterials()
        {
            _substituteMaterialsApp = Resolve<ISubstituteMaterialsAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // A positive RefId edits an existing relationship. Otherwise an existing relationship
            // for the material Pid is loaded, and only when none exists does a blank entry start
            // with the given RelationshipCode.
            if (pageParams.RefId > 0)
            {
                //编辑明细
                Context["LoadEntity"] = Load(pageParams.RefId);
                // Returning here keeps the later blank-entry assignment from overwriting the
                // loaded relationship.
                return;
            }
            else
            {
                SubstituteMaterialsOutPutDto loadEntity = _substituteMaterialsApp.LoadEntityByPId(pageParams.Pid);
                if (loadEntity != null)
                {
                    Context["LoadEntity"] = loadEntity;
                    return;
                }
            }

            // Reached only when RefId is zero or negative and the service returns null for Pid.
            // The new DTO sets only RelationshipCode, and its other members keep their defaults.
            Context["LoadEntity"] = new SubstituteMaterialsOutPutDto() { RelationshipCode = pageParams.RelationshipCode };
        }

        [WebMethod]
        public BillResultOutput Save(SubstituteMaterialsInPutDto inPut)
        {
            try
            {
                return _substituteMaterialsApp.Save(inPut);
            }
            catch (FrameWorks.Runtime.Validation.ValidationException e)
            {

                // Errors from every object in the exception are flattened into one list and turned
                // into a BillResultOutput. Other exception types are not caught and pass through
                // unchanged.
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod]
        public SubstituteMaterialsOutPutDto Load(long refId)
        {
            // Initialize also uses this method when editing, so the page's first load and a later
            // client call load a relationship the same way.
            return _substituteMaterialsApp.LoadEntity(refId);
        }

        [WebMethod]
        public PtypeInfoDto QueryPtypeInfo(int pid)
        {
            return _substituteMaterialsApp.QueryPtypeInfo(pid);
        }
    }

    [Serializable, EntityClass(LowerCaseKey = true)]
    public class AddSubstituteMaterialsPageParams : IPageParams
    {
        /// <summary>
        /// Zero or negative means no existing relationship is being edited. Initialize then falls
        /// back to looking one up by Pid.
        /// </summary>
        public long RefId { get; set; }
        public int Pid { get; set; }

        /// <summary>
        /// The default is empty rather than null, so a new entry always carries a non-null code.
        /// </summary>
        public string RelationshipCode { get; set; } = string.Empty;
    }
}
