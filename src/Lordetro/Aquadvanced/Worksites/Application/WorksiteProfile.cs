/*
 * Configures AutoMapper for the module. It maps the stored domain objects to the use-case outputs
 * by matching member names, maps the rerouting input to a WorksiteRerouting, and adds same-type
 * maps that the clone use case uses to copy a worksite. When a worksite is copied, its
 * Configurations, Reroutings and CustomFields lists are mapped element by element through the maps
 * at the end, so each nested configuration and rerouting also gets a fresh Guid.
 */
using AutoMapper;
using Lordetro.Aquadvanced.Worksites.Application.Management;
using Lordetro.Aquadvanced.Worksites.Application.UseCases;
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application;

/// <summary>
/// Maps the stored worksites to the use cases' outputs, and copies them.
/// </summary>
internal class WorksiteProfile : Profile
{
    public WorksiteProfile()
    {
        this.CreateMap<Worksite, WorksiteOutput>();
        this.CreateMap<Worksite, GetWorksitesOutput>();
        this.CreateMap<Worksite, GetWorksitesExtendedOutput>();
        this.CreateMap<WorksiteConfiguration, WorksiteConfigurationOutput>();
        this.CreateMap<WorksiteConfiguration, AddWorksiteConfigurationOutput>();
        this.CreateMap<WorksiteConfiguration, UpdateWorksiteConfigurationOutput>();
        this.CreateMap<WorksiteConfiguration, GetWorksiteConfigurationOutput>();
        this.CreateMap<WorksiteConfiguration, GetWorksitesExtendedConfigurationOutput>();
        this.CreateMap<CustomField, CustomFieldOutput>();
        this.CreateMap<CustomField, GetWorksitesExtendedCustomFieldOutput>();
        // The input has no Id. A rerouting built from it keeps an empty Id until the add use case
        // sets one, and an update mapped onto a stored rerouting keeps that rerouting's id.
        this.CreateMap<WorksiteReroutingInput, WorksiteRerouting>();
        this.CreateMap<WorksiteRerouting, WorksiteReroutingOutput>();
        this.CreateMap<WorksiteRerouting, AddWorksiteReroutingOutput>();
        this.CreateMap<WorksiteRerouting, GetWorksiteReroutingOutput>();
        this.CreateMap<WorksiteHistory, GetWorksiteHistoriesOutput>();
        this.CreateMap<Asset, AssetOutput>();
        this.CreateMap<Asset, SelectableAssetOutput>();
        // GetRawText gives the setting's JSON value as written, so a string value keeps its
        // quotes.
        this.CreateMap<CustomFieldSetting, GetCustomFieldsSettingsOutput>()
            .ForMember(output => output.Value, options => options.MapFrom(setting => setting.Value.GetRawText()));

        // A copy gets new ids and no history, and is linked to no external application.
        this.CreateMap<Worksite, Worksite>()
            .ForMember(worksite => worksite.Id, options => options.MapFrom(_ => Guid.NewGuid()))
            .ForMember(worksite => worksite.ExternApplication, options => options.Ignore())
            .ForMember(worksite => worksite.ExternId, options => options.Ignore())
            .ForMember(worksite => worksite.Histories, options => options.Ignore());
        // These element maps are what let AutoMapper copy the worksite's lists. The MapFrom runs
        // for each copied element, so two copies of one configuration get different ids.
        this.CreateMap<WorksiteConfiguration, WorksiteConfiguration>()
            .ForMember(configuration => configuration.Id, options => options.MapFrom(_ => Guid.NewGuid()));
        this.CreateMap<WorksiteRerouting, WorksiteRerouting>()
            .ForMember(rerouting => rerouting.Id, options => options.MapFrom(_ => Guid.NewGuid()));
        this.CreateMap<CustomField, CustomField>();
    }
}
