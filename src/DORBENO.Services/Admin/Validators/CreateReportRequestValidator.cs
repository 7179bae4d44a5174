using DORBENO.Core.DTO.IAdmin.Reports;
using FluentValidation;

namespace DORBENO.Services.Admin.Validators;

/// <summary>
/// A new report needs a name and SQL.
/// </summary>
public class CreateReportRequestValidator : AbstractValidator<CreateReportRequestDTO>
{
    public CreateReportRequestValidator()
    {
        RuleFor(r => r.Name).NotEmpty();
        RuleFor(r => r.Sql).NotEmpty();
    }
}
