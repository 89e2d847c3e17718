// Stand-in for the maker's host program: it loads the worksites module the way the maker's
// runtime does, and signs every request in as the user of appsettings.json.
using FendaVia.Em2s.Runtime;
using Lordetro.Aquadvanced.Worksites.API;
using Lordetro.Aquadvanced.Worksites.Application;
using Lordetro.Aquadvanced.Worksites.Application.Management;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddEm2sRuntime();

// The worksite context is handed in only when the configuration describes one.
var worksiteContext = builder.Configuration.GetSection("WorksiteContext");
if (worksiteContext.Exists())
{
    builder.Services.AddSingleton<IWorksiteContextGetter>(worksiteContext.Get<ConfiguredWorksiteContext>()!);
}

new RuntimeInitializationContext(builder.Services, builder.Configuration)
    .ConfigureWorksiteApplication()
    .ConfigureWorksiteApi();

builder.Services
    .AddControllers(options => options.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true)
    .RegisterControllers();

var app = builder.Build();
app.RegisterMiddleWares();
app.UseRouting();
app.UseAuthentication();
app.UseAuthorization();
app.UseOpenApi();
app.MapControllers();
app.Run();

internal class ConfiguredWorksiteContext : IWorksiteContextGetter
{
    public int DataContainerId { get; set; } = 1;
    public bool IsReadonly { get; set; }
    public DateTime? MinDate { get; set; }
    public DateTime? MaxDate { get; set; }
}
