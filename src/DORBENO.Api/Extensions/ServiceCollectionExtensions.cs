using DORBENO.Core.Helpers;
using DORBENO.Services.Extensions;
using DORBENO.Services.Helpers;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace DORBENO.Api.Extensions;

/// <summary>
/// Provides extension methods for registering services in the IoC container.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers all API dependencies into the IoC container.
    /// </summary>
    /// <param name="services">The service collection to register dependencies to.</param>
    /// <param name="configuration">The application configuration.</param>
    /// <returns>The service collection with all dependencies registered.</returns>
    public static IServiceCollection RegisterDependencies(this IServiceCollection services, IConfiguration configuration)
    {
        // MessageProcessor is transient, so each consumer gets a new instance.
        services.AddTransient<IMessageProcessor, MessageProcessor>();

        // The service layer registers its own dependencies from the same configuration.
        services.RegisterServices(configuration);

        return services;
    }
}
