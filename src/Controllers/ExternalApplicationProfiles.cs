/*
 * AutoMapper profile for the synchronization API. It converts inbound DTOs into use-case types and
 * converts results, logs, custom fields and unknown-field reports back into DTOs.
 * ConfigureWorksiteApi picks it up by scanning this assembly.
 */
using AutoMapper;
using Lordetro.Aquadvanced.Worksites.Application.UseCases;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

internal class ExternalApplicationProfiles : Profile
{
    public ExternalApplicationProfiles()
    {
        this.CreateMap<WorksiteToSynchronizedDto, WorksiteToSynchronized>();
        this.CreateMap<WorksiteConfigurationDto, WorksiteConfigurationValue>();
        this.CreateMap<CustomFieldDto, CustomFieldInput>();

        this.CreateMap<SynchronizationResult, SynchronizationResultDto>();
        this.CreateMap<SynchronizationResult, SynchronizeWorksitesAndConfigurationsResultDto>();
        this.CreateMap<WorksiteConfigurationCustomField, WorksiteConfigurationCustomFieldDto>();
        this.CreateMap<CustomFieldCategory, CustomFieldCategoryDto>();
        // BaseUnknownFieldDto is abstract and cannot be created, so As redirects a mapping to the
        // base onto the concrete subtype. That redirect depends on the subtype's own map, declared
        // on the following line.
        this.CreateMap<WorksiteUnknownField, BaseUnknownFieldDto>()
            .As<WorksiteUnknownFieldDto>();
        this.CreateMap<WorksiteUnknownField, WorksiteUnknownFieldDto>();
        this.CreateMap<WorksiteConfigurationUnknownField, BaseUnknownFieldDto>()
            .As<WorksiteConfigurationUnknownFieldDto>();
        this.CreateMap<WorksiteConfigurationUnknownField, WorksiteConfigurationUnknownFieldDto>();
        this.CreateMap<WorksiteConfigurationValue, WorksiteConfigurationDto>();
        this.CreateMap<CustomFieldInput, CustomFieldDto>();
        this.CreateMap<SynchronizationLog, SynchronizationLogDto>();
        this.CreateMap<SynchronizationLogSeverity, SynchronizationLogSeverityDto>();
    }
}
