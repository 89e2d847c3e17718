/*
 * Defines the worksite response returned to API callers and copies a use-case WorksiteOutput into
 * it field by field. Configurations and Reroutings are assigned directly, so the response shares
 * the same list instances. Custom fields are rebuilt through ToCustomFieldRequestOutputs, which
 * decodes list-typed values.
 */
using Lordetro.Aquadvanced.Worksites.Application.UseCases;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

public class GetWorksiteRequestOutput
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Code { get; set; }
    public int? OperatorId { get; set; }
    public int? ReasonId { get; set; }
    public string CustomReason { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public int StatusId { get; set; }
    public string Description { get; set; }
    public List<WorksiteConfigurationOutput> Configurations { get; set; }
    public List<WorksiteReroutingOutput> Reroutings { get; set; }
    /// <summary>
    /// Values here are already decoded: list-typed ones hold a CustomFieldListRequestOutput, others
    /// the raw use-case value.
    /// </summary>
    public List<CustomFieldRequestOutput> CustomFields { get; set; }
    public string ExternApplication { get; set; }
    public string ExternId { get; set; }
    public bool IsActive { get; set; }
}

public static class GetWorksiteRequestOutputMapping
{
    extension(WorksiteOutput worksiteOutput)
    {
        public GetWorksiteRequestOutput ToRequestOutput()
        {
            // A null CustomFields collection stays null in the response rather than becoming an
            // empty list; every other member is copied as is.
            GetWorksiteRequestOutput getWorksiteRequestOutput = new()
            {
                Id = worksiteOutput.Id,
                Name = worksiteOutput.Name,
                Code = worksiteOutput.Code,
                OperatorId = worksiteOutput.OperatorId,
                ReasonId = worksiteOutput.ReasonId,
                CustomReason = worksiteOutput.CustomReason,
                StartDate = worksiteOutput.StartDate,
                EndDate = worksiteOutput.EndDate,
                StatusId = worksiteOutput.StatusId,
                Description = worksiteOutput.Description,
                Configurations = worksiteOutput.Configurations,
                Reroutings = worksiteOutput.Reroutings,
                CustomFields = worksiteOutput.CustomFields?.ToCustomFieldRequestOutputs(),
                ExternApplication = worksiteOutput.ExternApplication,
                ExternId = worksiteOutput.ExternId,
                IsActive = worksiteOutput.IsActive
            };

            return getWorksiteRequestOutput;
        }
    }
}
