using DORBENO.Core.Models.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;

namespace DORBENO.Api.OptionsSetup;

/// <summary>
/// Configures <see cref="JwtOptions"/> from configuration.
/// </summary>
public class JwtOptionsSetup : IConfigureOptions<JwtOptions>
{
    private readonly IConfiguration _configuration;

    /// <summary>
    /// Initializes a new instance of the <see cref="JwtOptionsSetup"/> class.
    /// </summary>
    /// <param name="configuration">The application configuration.</param>
    public JwtOptionsSetup(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    /// <summary>
    /// Configures the <see cref="JwtOptions"/>.
    /// </summary>
    /// <param name="options">The JWT options to configure.</param>
    public void Configure(JwtOptions options)
    {
        // Binds the configuration section named "JwtOptions"; keys missing from it leave the
        // matching properties at their defaults.
        _configuration.GetSection(nameof(JwtOptions)).Bind(options);
    }
}
