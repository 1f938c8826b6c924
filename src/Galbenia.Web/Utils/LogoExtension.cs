/*
 * Prints an ASCII banner in blue to the console while services are configured, and returns the
 * same collection so the call can be chained.
 */
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Galbenia.Web.Utils
{
    public static class LogoExtension
    {
        public static IServiceCollection AddLogo(this IServiceCollection services)
        {
            // 在应用程序启动时打印 ASCII 字符画
            Console.ForegroundColor = ConsoleColor.Blue;
            // The foreground color is not reset, so console output after this stays blue.
            Console.WriteLine($@"   
       ______                      _____   _   ______________
      / ____/___ __________  ____ |__  /  / | / / ____/_  __/
     / /   / __ `/ ___/ __ \/ __ `//_ <  /  |/ / __/   / /   
    / /___/ /_/ / /  / /_/ / /_/ /__/ / / /|  / /___  / /    
    \____/\__,_/_/  / .___/\__,_/____(_)_/ |_/_____/ /_/     
                   /_/                                       ");
            return services;
        }
    }
}
