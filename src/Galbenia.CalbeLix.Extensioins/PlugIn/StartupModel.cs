/*
 * Pairs a plug-in's attribute name with its module type, as stored in PlugIns.
 */
using System;

namespace Galbenia.CalbeLix.Extensioins.PlugIn
{
    public class StartUpModel
    {
        public string PlugInName { get; set; }
        public Type PlugInType { get; set; }
    }
}
