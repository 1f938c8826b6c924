/*
 * Declares the standard BOM service. It reads the edit model and BOM trees and saves BOMs, BOM
 * types, materials and substitute materials through overloaded EditSave methods. It also runs
 * batch delete, audit and reverse audit by lists of ids, and reverse queries by product.
 */
using Galbenia.Dependency;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM
{
    /// <summary>
    /// The batch delete, audit and reverse audit methods take a list of int BOM ids and all return
    /// StandardBomPageResponse.
    /// </summary>
    public interface IStandardBomAppService : ITransientDependency
    {
        StandardBomEditModel GetStandarBom(StandardBOMEditPageParams param);

        /// <summary>
        /// GetBomTree has a parameterless overload and one taking a page request; GetBomTreeExt
        /// takes the same request but returns object.
        /// </summary>
        DataTable GetBomTree();

        DataTable GetBomTree(StandardBomPageRequest request);

        object GetBomTreeExt(StandardBomPageRequest request);

        StandardBomEditResponse EditSave(StandardBomEditRequest request);

        StandardBomPageResponse BatchDeleteBOM(List<int> bomIds);

        StandardBomPageResponse BatchAuditBOM(List<int> bomIds);

        StandardBomPageResponse BatchReverseAuditBOM(List<int> bomIds);

        /// <summary>
        /// EditSave has four overloads; the request type picks which one runs, and each returns its
        /// own response type.
        /// </summary>
        StandardBomTypeResponse EditSave(StandardBomTypeRequest request);

        StandardBomTypeResponse DeleteStandardBomType(StandardBomTypeRequest request);

        /// <summary>
        /// The product reverse query returns object, while the standard BOM reverse query returns a
        /// DataTable.
        /// </summary>
        object GetBomReverseQuery(int pid);

        DataTable GetStandardBomReverseQuery(StandardBOMReverseQueryParams param);

        StandardBomMaterialsEditResponse EditSave(StandardBomMaterialsEditRequest request);

        SubstituteMaterialsEditResponse EditSave(SubstituteMaterialsEditRequest request);
    }
}
