using DORBENO.Core.DTO.IAdmin.Reports;
using DORBENO.Core.Ldap;
using DORBENO.Core.Services;
using DORBENO.Core.Services.IAdmin;
using DORBENO.Services.Admin;
using DORBENO.Services.Admin.Validators;
using DORBENO.Services.Helpers;
using DORBENO.Stubs;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace DORBENO.Services.Extensions;

/// <summary>
/// Registers the service layer in the IoC container.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the database, the sign-in directory and the services.
    /// </summary>
    /// <param name="services">The service collection to register to.</param>
    /// <param name="configuration">The application configuration.</param>
    /// <returns>The service collection.</returns>
    public static IServiceCollection RegisterServices(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddDbContext<DorbenoDbContext>(options =>
            options.UseSqlite(configuration.GetConnectionString("DefaultConnection")));

        // Stand-in for the LDAP / Active Directory server: users and groups come from a JSON file.
        services.AddSingleton<ILdapService, JsonLdapService>();

        services.AddScoped<RightsHelper>();
        services.AddScoped<IAuthenticationService, AuthenticationService>();
        services.AddScoped<IReportsService, ReportsService>();
        services.AddScoped<IValidator<CreateReportRequestDTO>, CreateReportRequestValidator>();
        services.AddScoped<INotificationService, NotificationService>();
        services.AddScoped<ISchedulesService, SchedulesService>();
        services.AddScoped<IScheduleTasksService, ScheduleTasksService>();
        services.AddScoped<IServersService, ServersService>();
        services.AddScoped<IProcessService, ProcessService>();
        services.AddScoped<IProcessDocumentTemplateRightsService, ProcessDocumentTemplateRightsService>();
        services.AddScoped<IQueueService, QueueService>();
        services.AddScoped<IRightsService, RightsService>();
        services.AddScoped<IConnectionService, ConnectionService>();
        services.AddScoped<IWorkItemService, WorkItemService>();
        services.AddScoped<IButtonService, ButtonService>();
        services.AddScoped<ITrackingRecordService, TrackingRecordService>();
        services.AddScoped<ISignatureService, SignatureService>();
        services.AddScoped<IDocumentService, DocumentService>();
        services.AddScoped<IDocumentTemplateService, DocumentTemplateService>();

        return services;
    }
}
