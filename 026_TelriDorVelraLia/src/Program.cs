using Galbenia.Web.ApplicationConfig;
using Galbenia.Web.Extensions.Middleware;
using static System.Server;

internal class Program
{
    private static void Main(string[] args)
    {
        Run(args,
            injectActionBeforeBuilder: (builder) =>
            {
                // Config is initialised before the builder runs so later startup steps can read
                // it.
                GalbeniaConfig.InitConfig();
            },
            injectActionAfterBuild: (builder, app) =>
            {
                // Registered after build, so every incoming request passes through the logging
                // middleware.
                app.UseMiddleware<LogMiddleware>();
            },
            injectActionAfterMiddlewares: (builder, app) =>
            {

            }

            );
    }
}
