using System;
using System.Threading;
using S3UpdateTools;

/// <summary>
/// Settings for one script run; the worker thread reads them and signals MREvent so the waiting
/// thread can go on.
/// </summary>
public class SqlEntity
{
    public string Service
    {
        set; get;
    }

    public string UserName { set; get; }

    public string Password { set; get; }

    public string DBName { get; set; }

    public string Path { get; set; }

    public UpdateType Type { get; set; }

    /// <summary>
    /// Set once the run ends: after osql or sqlcmd has exited, or when the script file is missing or
    /// the run fails (the failure is then in UpdateTools' result).
    /// </summary>
    public ManualResetEvent MREvent { get; set; } 
}

public class DbEntity
{
    public string DbName { set; get; }

    public string MasterDbName { set; get; }
}
