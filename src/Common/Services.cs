using System.Collections.Generic;
using System.Windows.Forms;
using Vector.Diagnostics;

namespace Vector.CANalyzer.Panels.Common
{
    /// <summary>
    /// Handles a new selection of symbols.
    /// </summary>
    public delegate void SymbolSelectionChangedHandler(IList<SymbolConfiguration> list);

    /// <summary>
    /// Tells what the panel configuration holds.
    /// </summary>
    public interface ISymbolProviderService
    {
        void ContainConfigDiagnosticFunctionBus(out bool containDiagnostic, out bool containFunctionBus);
    }

    /// <summary>
    /// Loads the symbol sources and hands out the chosen symbols.
    /// </summary>
    public interface ISymbolProvider : ISymbolProviderService
    {
        event SymbolSelectionChangedHandler SymbolSelectionChanged;
        void SuspendUpdate();
        void ResumeUpdate();
        void AddDatabase(DatabaseInfo databaseInfo);
        void AddDiagnosticDescription(DiagnosticDescription descriptionInfo);
        SymbolAccess GetDiagSymbolAccess(string ecuQualifier, string variantQualifier);
        void AddSystemVariableFile(string sysVarFile);
        void SetFunctionBusLibrary(string openInfoString);
        void RemoveDatabases();
        bool ShowNetworks { get; set; }
    }

    /// <summary>
    /// The host's help and error messages.
    /// </summary>
    public interface IApplicationSettingsService
    {
        void ShowHelp(HelpNavigator navigator, string topic);
        void ShowGlobalErrorMessage(string message);
    }

    /// <summary>
    /// The host application.
    /// </summary>
    public interface IApplicationService
    {
        HostApplications HostApplication { get; }
    }

    /// <summary>
    /// A control that symbols are dropped on.
    /// </summary>
    public interface ISymbolControl
    {
    }

    /// <summary>
    /// Holds the services of the host; the host sets them.
    /// </summary>
    public class ServiceContainer
    {
        private static readonly ServiceContainer sInstance = new ServiceContainer();

        private ServiceContainer()
        {
        }

        public static ServiceContainer Instance()
        {
            return sInstance;
        }

        public ISymbolProviderService SymbolProviderService { get; set; }

        public IApplicationSettingsService ApplicationSettingsService { get; set; }

        public IApplicationService ApplicationService { get; set; }
    }
}
