/*
 * Finds the physical folder of an IIS site. It scans the children of the site's directory entry
 * for the virtual directory named root, compared without regard to case, and returns its Path
 * property or an empty string. If several match, the last one wins.
 */
using System;
using System.DirectoryServices;

public class IISWorker
{
    public static string GetWebsitePhysicalPath(DirectoryEntry rootEntry)
    {
        string physicalPath = "";
        foreach (DirectoryEntry deChild in rootEntry.Children)
        {
            if (deChild.SchemaClassName == "IIsWebVirtualDir" && deChild.Name.ToLower() == "root")
            {

                if (deChild.Properties["Path"].Value != null)
                {
                    physicalPath = deChild.Properties["Path"].Value.ToString();
                }
                else
                {
                    physicalPath = "";
                }
            }
        }
        return physicalPath;
    }
}
