/*
 * Static holders for the builder's configuration, services and environment, which
 * ConfigureApplication captures. RootServices is set separately once the app is built.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Galbenia.Web;

internal static class InternalApp
{
    internal static IServiceCollection InternalServices;

    internal static IConfiguration Configuration;

    internal static IServiceProvider RootServices;

    internal static IWebHostEnvironment WebHostEnvironment;

    internal static WebApplicationBuilder ConfigureApplication(this WebApplicationBuilder builder)
    {
        // This keeps the builder's own configuration object, so sources added after the call
        // remain visible through it.
        Configuration = builder.Configuration;
        InternalServices = builder.Services;
        WebHostEnvironment = builder.Environment;
        return builder;
    }
}
