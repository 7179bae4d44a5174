using DORBENO.Core.Models.Configuration;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using System.Text;

namespace DORBENO.Api.OptionsSetup
{
    /// <summary>
    /// Configures <see cref="JwtBearerOptions"/> after they are initialized.
    /// </summary>
    public class JwtBearerOptionsSetup : IPostConfigureOptions<JwtBearerOptions>
    {
        private readonly JwtOptions _jwtOptions;

        /// <summary>
        /// Initializes a new instance of the <see cref="JwtBearerOptionsSetup"/> class.
        /// </summary>
        /// <param name="jwtOptions">The JWT options.</param>
        public JwtBearerOptionsSetup(IOptions<JwtOptions> jwtOptions)
        {
            _jwtOptions = jwtOptions.Value;
        }

        /// <summary>
        /// Post-configures the <see cref="JwtBearerOptions"/>.
        /// </summary>
        public void PostConfigure(string name, JwtBearerOptions options)
        {
            // Issuer, audience and signing key all come from the bound JwtOptions, so tokens must
            // be issued with these same values or bearer validation rejects them.
            options.TokenValidationParameters.ValidIssuer = _jwtOptions.Issuer;
            options.TokenValidationParameters.ValidAudience = _jwtOptions.Audience;
            // The key is the UTF-8 bytes of SecretKey; a null SecretKey throws here when the
            // options are first built.
            options.TokenValidationParameters.IssuerSigningKey = new SymmetricSecurityKey(
                Encoding.UTF8.GetBytes(_jwtOptions.SecretKey));
            // Role checks such as Authorize(Roles = ...) compare against claims of this exact
            // type.
            options.TokenValidationParameters.RoleClaimType = "http://schemas.microsoft.com/ws/2008/06/identity/claims/role";
        }
    }
}
