/*
 * Audit contracts for creation, modification and deletion. IModifycation targets one Id while
 * IDeletion carries a list of ids; a class implementing more than one of them satisfies every
 * UserId with a single public property.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BasicConfigModules.Application;

namespace TelriDor.Web.BasicConfigModules
{
    public interface ICreation
    {
        DateTime CreateTime { get; set; }

        string UserId {get;set;}

        string UserCode {get;set;}
    }

    public interface IModifycation
    {

        DateTime ModifyTime { get; set; }

        string UserId { get; set; }

        int Id { get; set; }
    }

    public interface IDeletion
    {
        DateTime DeleteTime { get; set; }

        string UserId { get; set; }

        List<int> DeletedIds { get; set; }

    }
}
