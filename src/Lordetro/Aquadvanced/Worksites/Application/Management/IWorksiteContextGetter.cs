namespace Lordetro.Aquadvanced.Worksites.Application.Management;

/// <summary>
/// The context that the program loading the module works in; handed in by that program.
/// </summary>
public interface IWorksiteContextGetter
{
    int DataContainerId { get; }

    bool IsReadonly { get; }

    DateTime? MinDate { get; }

    DateTime? MaxDate { get; }
}
