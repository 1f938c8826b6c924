/*
 * Deletes files from a per-database attachment folder when no row with storagetype 1 in either
 * attachment table still names them. ClearFiles wraps doClearFiles(ClearFilesArgs) in a myTask and
 * starts it without waiting, so the scan runs on a thread-pool thread and errors show up only in
 * the log. Both doClearFiles overloads load the alias list, then scan rootpath combined with the
 * database name. The string overload checks first that the folder exists. Any exception, including
 * a missing folder in the args overload, is caught and logged, and no further files are deleted.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace TelriDor.Web.Core.AttachFile
{
    public class AttachFileService
    {
        /// <summary>
        /// Returns as soon as the task has started. The task is not kept, so callers can neither
        /// await it nor see its exceptions.
        /// </summary>
        public static void ClearFiles(ClearFilesArgs args)
        {
            var firstTask = new myTask(args, doClearFiles);

            firstTask.Start();
        }


        /// <summary>
        /// clear file
        /// </summary>
        /// <param name="args"></param>
        public static void doClearFiles(ClearFilesArgs args)
        {
            try
            {

                using (var dbContext = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(args.connectionstring))
                {
                    // union all keeps duplicate aliases, which does no harm because only Contains
                    // is used. List.Contains is a linear scan, so each file costs one pass over
                    // every alias.
                    var fileArray = dbContext.Query<string>("select filealias from bill_attachfiles where storagetype = 1 " +
                                                                        "union all " +
                                                                        "select filealias from bas_attachfiles where storagetype = 1 ")
                                                                    .ToList();

                    var secondaryDirectory = new DirectoryInfo(Path.Combine(args.rootpath, args.dbName));


                    foreach (var myfile in secondaryDirectory.EnumerateFiles())
                    {
                        // The match is on the bare file name with default, case-sensitive string
                        // equality. For example, alias "a.png" keeps a.png but not A.PNG.
                        if (!fileArray.Contains(myfile.Name))
                            myfile.Delete();
                    }

                }
            }
            catch (Exception e)
            {
                IocInstance.Log.Error("删除附件时异常", e);
            }

        }

        public static void doClearFiles(string dbname, string connectionstring, string rootpath)
        {
            try
            {

                using (var dbContext = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(connectionstring))
                {
                    var fileArray = dbContext.Query<string>("select filealias from bill_attachfiles where storagetype = 1 " +
                                                                        "union all " +
                                                                        "select filealias from bas_attachfiles where storagetype = 1 ")
                                                                    .ToList();

                    var path = Path.Combine(rootpath, dbname);
                    // A missing folder means there is nothing to delete, so the method ends
                    // without logging anything.
                    if (Directory.Exists(path))
                    {
                        var secondaryDirectory = new DirectoryInfo(path);


                        foreach (var myfile in secondaryDirectory.EnumerateFiles())
                        {
                            if (!fileArray.Contains(myfile.Name))
                                myfile.Delete();
                        }
                    }

                }
            }
            catch (Exception e)
            {
                IocInstance.Log.Error("删除附件时异常", e);
            }

        }




        public class ClearFilesArgs
        {
            public string dbName { get; set; }

            public string rootpath { get; set; }

            public string connectionstring { get; set; }
        }


        public delegate void DF(ClearFilesArgs args);

        /// <summary>
        /// The base Task body calls f with the args captured at construction. Nothing runs until
        /// Start is called.
        /// </summary>
        public class myTask : Task
        {
            private ClearFilesArgs args;
            public myTask(ClearFilesArgs args, DF f) : base(() =>
            {
                f(args);
            })
            {
                this.args = args;
            }
        }

       

    }
}
