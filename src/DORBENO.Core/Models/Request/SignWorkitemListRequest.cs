namespace DORBENO.Core.Models.Request;

/// <summary>
/// Signs several work items at once.
/// </summary>
public class SignWorkitemListRequest
{
    public List<int> WorkItemReferenceIds { get; set; } = [];
}
