/*
 * Maps every entity of the application to a SQLite database through Entity Framework Core, and
 * fixes the model details that naming conventions alone do not settle. Server rows are keyed by
 * their HostName text instead of a numeric id. Three lookup tables get seed rows with fixed ids,
 * so these rows exist in the database without any service creating them. Services take the context
 * by constructor injection, and it is registered per scope, so a change one service stages is
 * written by whichever service next calls SaveChanges.
 */
using DORBENO.Core.Entities;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.Services;

/// <summary>
/// The DORBENO database (SQLite through Entity Framework Core).
/// </summary>
public class DorbenoDbContext(DbContextOptions<DorbenoDbContext> options) : DbContext(options)
{
    /// <summary>
    /// Each set is a read-only expression-bodied property over Set&lt;T&gt;(), so the context never
    /// has to initialise a settable DbSet field.
    /// </summary>
    public DbSet<User> Users => Set<User>();
    public DbSet<Process> Processes => Set<Process>();
    public DbSet<Queue> Queues => Set<Queue>();
    public DbSet<Connection> Connections => Set<Connection>();
    public DbSet<Right> Rights => Set<Right>();
    public DbSet<ProcessDocumentTemplateRight> ProcessDocumentTemplateRights => Set<ProcessDocumentTemplateRight>();
    public DbSet<DocumentTemplate> DocumentTemplates => Set<DocumentTemplate>();
    public DbSet<DocumentTemplateField> DocumentTemplateFields => Set<DocumentTemplateField>();
    public DbSet<WorkItem> WorkItems => Set<WorkItem>();
    public DbSet<TrackingRecord> TrackingRecords => Set<TrackingRecord>();
    public DbSet<Signature> Signatures => Set<Signature>();
    public DbSet<Document> Documents => Set<Document>();
    public DbSet<DocumentFieldValue> DocumentFieldValues => Set<DocumentFieldValue>();
    public DbSet<Notification> Notifications => Set<Notification>();
    public DbSet<Report> Reports => Set<Report>();
    public DbSet<Schedule> Schedules => Set<Schedule>();
    public DbSet<ScheduleType> ScheduleTypes => Set<ScheduleType>();
    public DbSet<ScheduleTask> ScheduleTasks => Set<ScheduleTask>();
    public DbSet<TaskType> TaskTypes => Set<TaskType>();
    public DbSet<TaskActionType> TaskActionTypes => Set<TaskActionType>();
    public DbSet<Server> Servers => Set<Server>();

    /// <inheritdoc />
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // A host name can occur only once, and adding a second Server with the same HostName fails
        // on save because of the key.
        modelBuilder.Entity<Server>().HasKey(s => s.HostName);

        // Fixed lookups that the admin API offers but never creates.
        modelBuilder.Entity<ScheduleType>().HasData(
            new ScheduleType { Id = 1, Name = "Once" },
            new ScheduleType { Id = 2, Name = "Daily" },
            new ScheduleType { Id = 3, Name = "Weekly" },
            new ScheduleType { Id = 4, Name = "Monthly" });
        // Seed rows belong to the model, so changing an Id or a Name here changes the model, and
        // the database needs a matching schema update.
        modelBuilder.Entity<TaskType>().HasData(
            new TaskType { Id = 1, Name = "Report" },
            new TaskType { Id = 2, Name = "Cleanup" },
            new TaskType { Id = 3, Name = "Import" });
        modelBuilder.Entity<TaskActionType>().HasData(
            new TaskActionType { Id = 1, Name = "Run" },
            new TaskActionType { Id = 2, Name = "Notify" },
            new TaskActionType { Id = 3, Name = "Export" });
    }
}
