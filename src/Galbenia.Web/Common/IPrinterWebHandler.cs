namespace Galbenia.Web.Common
{
    /// <summary>
    /// The program's answer to the print client: a template's print info, and a finished run.
    /// </summary>
    public interface IPrinterWebHandler
    {
        PrintInfo GetPrintInfo(string reportName);

        void Printing(PrintInfo info);
    }
}
