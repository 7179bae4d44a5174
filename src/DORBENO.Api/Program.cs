/*
 * Builds and runs the web host for the API. It sets up Serilog from configuration, controllers
 * with FluentValidation, memory caching, Swagger with a Bearer scheme, JWT bearer authentication,
 * an Admin role policy, CORS and a raised request body limit, then registers application services.
 * After building, it makes sure the database exists before serving requests. It then assembles the
 * middleware pipeline and blocks in app.Run until shutdown, after which buffered log events are
 * flushed.
 */
using System.Reflection;
using DORBENO.Api.Extensions;
using DORBENO.Api.Middleware;
using FluentValidation.AspNetCore;
using DORBENO.Api.OptionsSetup;
using DORBENO.Services;
using Serilog;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Server.IISIntegration;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.OpenApi.Models;

internal class Program
{
    private static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);

        Console.OutputEncoding = System.Text.Encoding.UTF8;

        // Logging
        builder.Host.UseSerilog((hostingContext, loggerConfiguration) => {
            // Sinks, levels and enrichers come from configuration, so logging can change without a
            // code change.
            loggerConfiguration
                .ReadFrom.Configuration(hostingContext.Configuration);
        });

        // Add services to the container.
        builder.Services.AddControllers();
        // Runs the registered FluentValidation validators during model binding, so their failures
        // land in ModelState before actions run.
        builder.Services.AddFluentValidationAutoValidation();
        builder.Services.AddMemoryCache();
        builder.Services.AddEndpointsApiExplorer();
        builder.Services.AddSwaggerGen(options =>
        {
            var xmlFile = Assembly.GetExecutingAssembly().GetName().Name + ".xml";
            var xmlPath = Path.Combine(AppContext.BaseDirectory, xmlFile);
            // The XML comments file exists only when the build generates documentation, and this
            // check lets Swagger start without it.
            if (File.Exists(xmlPath))
            {
                options.IncludeXmlComments(xmlPath);
            }
            options.AddSecurityDefinition("Bearer", new OpenApiSecurityScheme
            {
                Name = "Authorization",
                In = ParameterLocation.Header,
                Type = SecuritySchemeType.Http,
                Scheme = "Bearer"
            });
            // The requirement points to the Bearer definition by id, so Swagger UI sends the
            // entered token as an Authorization header on every operation.
            options.AddSecurityRequirement(
                new OpenApiSecurityRequirement
                    {
                        {
                            new OpenApiSecurityScheme
                            {
                                Reference = new OpenApiReference{ 
                                    Type = ReferenceType.SecurityScheme,
                                    Id = "Bearer"
                                }
                            },Array.Empty<string>()
                        }
                    }
                );
        });
            

        // Configure options for dependency injection pattern
        builder.Services.ConfigureOptions<JwtOptionsSetup>();
        // AddJwtBearer below is called without a configuration delegate, so its token validation
        // settings come from these options setup classes.
        builder.Services.ConfigureOptions<JwtBearerOptionsSetup>();

        // Authorization with JWT Bearer tokens with Group Membership validation
        builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer();
        builder.Services.AddAuthorization(opts =>
        {
            opts.AddPolicy("AdminOnly", policy =>
            {
                // The policy passes only for an authenticated principal that carries the Admin
                // role.
                policy.RequireAuthenticatedUser()
                    .RequireRole("Admin");
            });
        });

        // Register services
        builder.Services.RegisterDependencies(builder.Configuration);

        // Add CORS services and configure a policy
        builder.Services.AddCors(o => o.AddPolicy("AllowAllOrigins", policy =>
        {
            policy.AllowAnyOrigin();
            policy.AllowAnyMethod(); 
            policy.AllowAnyHeader();
        }));        

        // Accept large files - apply to Kestrel/IIS
        builder.WebHost.ConfigureKestrel(opts =>
        {
            // 52,428,800 bytes is 50 × 1024 × 1024. Kestrel and IIS each enforce their own limit,
            // so both are set to the same value.
            opts.Limits.MaxRequestBodySize = 52_428_800;
        });
        builder.Services.Configure<IISServerOptions>(opts =>
        {
            opts.MaxRequestBodySize = 52_428_800;
        });

        var app = builder.Build();

        // Creates the SQLite schema on first start.
        using (var scope = app.Services.CreateScope())
        {
            // EnsureCreated creates the database and its tables only when the database does not
            // yet exist and leaves an existing schema unchanged. The scope gives the context a
            // lifetime and disposes it afterwards.
            scope.ServiceProvider.GetRequiredService<DorbenoDbContext>().Database.EnsureCreated();
        }

        // Configure the HTTP request pipeline.
        app.UseRouting();

        // CORS
        app.UseCors("AllowAllOrigins");

        // Custom Exception and Request Logging Middleware
        app.UseMiddleware<ExceptionMiddleware>();
        // The exception middleware is added first, so it wraps the request-log middleware and
        // everything after it.
        app.UseMiddleware<RequestLogContextMiddleware>();

        // Swagger
        app.UseSwagger();
        app.UseSwaggerUI();       

        app.UseHttpsRedirection();

        // Because it comes after Swagger, requests that the Swagger middleware answers itself
        // never reach this request logging.
        app.UseSerilogRequestLogging();            

        // Authorization
        app.UseAuthentication();
        // Authentication must run before authorization so that role checks see the user built from
        // the bearer token.
        app.UseAuthorization();

        app.MapControllers();

        app.Run();

        // Runs after app.Run returns at shutdown and writes out log events that Serilog sinks
        // still hold in buffers.
        Log.CloseAndFlush();
    }
}
