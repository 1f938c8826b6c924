/*
 * Marks a class as a plug-in entry type and gives the name that PlugIns is keyed by.
 */
using System;

namespace Galbenia.CalbeLix.Extensioins.PlugIn
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class PlugInStartupAttribute : Attribute
    {
	    public PlugInStartupAttribute(string name)
	    {
		    PlugInStartupName = name;
	    }
	    public string PlugInStartupName { get; set; }
    }
}
