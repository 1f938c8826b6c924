/*
 * Declares a mapper profile derived from GalbeniaMapperProfile whose constructor adds no mappings.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;

using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService
{
    public class BillPublicProfile : GalbeniaMapperProfile
    {
        #region constructors

        public BillPublicProfile()
        {
          
        }
        #endregion
    }
}
