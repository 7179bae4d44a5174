/*
 * Extends the list entry of a notification with the full message, who created it, an optional link
 * and related user, and the expiry and read times.
 */
namespace DORBENO.Api.ViewModels.Forms;

/// <summary>
/// One notification with all its details.
/// </summary>
public class NotificationItemViewModel : NotificationListViewModel
{
    public string Message { get; set; } = string.Empty;

    public string CreatedBy { get; set; } = string.Empty;

    public string? ActionUrl { get; set; }

    public string? RelatedUserName { get; set; }

    public DateTime? ExpiresAt { get; set; }

    public DateTime? ReadAt { get; set; }
}
