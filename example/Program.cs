/*
 * Runs the symbol selection dialog without a host application. It reads up to five optional
 * command-line arguments and falls back to sample files under example/data for any that are
 * missing. It registers a SymbolProvider and console-backed message and host services in the
 * shared ServiceContainer. It then loads a database with one network, a system variable file, one
 * diagnostic description and a function bus library into that provider. A handler prints each
 * configuration the provider hands back, with its database defaults, and the provider is disposed
 * once the dialog returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Vector.CANalyzer.Panels.Common;
using Vector.CANalyzer.Panels.Design;

namespace Example
{
    /// <summary>
    /// Does the host's part: sets the services, loads the sample sources, opens the selection dialog
    /// for a control type and prints each configuration it hands back.
    /// Usage: Example.exe [control type] [database] [system variables] [diagnostics] [function bus library]
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Windows Forms dialogs need a single-threaded apartment, and this attribute sets one for
        /// the main thread.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            string controlType = Argument(args, 0, "AnalogGaugeControl");
            string database = Argument(args, 1, Path.Combine("example", "data", "database.xml"));

            // The same provider instance is both registered as the symbol provider service and
            // loaded with the sources below.
            SymbolProvider provider = new SymbolProvider();
            ServiceContainer.Instance().SymbolProviderService = provider;
            ServiceContainer.Instance().ApplicationSettingsService = new MessageService();
            ServiceContainer.Instance().ApplicationService = new HostService();

            provider.ShowNetworks = true;
            DatabaseInfo databaseInfo = new DatabaseInfo();
            // The info string wraps the path as "DatabaseFile*<path>*". With the default path this
            // gives "DatabaseFile*" followed by example/data/database.xml, built with the
            // platform's separator, then "*". The alias below becomes "database".
            databaseInfo.DBInfoString = "DatabaseFile*" + database + "*";
            databaseInfo.Alias = Path.GetFileNameWithoutExtension(database);
            databaseInfo.Networks.Add(new DatabaseInfo.Network { Name = "CAN1", Channel = "1" });
            provider.AddDatabase(databaseInfo);
            provider.AddSystemVariableFile(Argument(args, 2, Path.Combine("example", "data", "variables.vsysvar")));
            provider.AddDiagnosticDescription(new DiagnosticDescription
            {
                EcuQualifier = "Door", Variant = "Door_Base", Language = "en",
                Filename = Argument(args, 3, Path.Combine("example", "data", "diagnostics.xml"))
            });
            provider.SetFunctionBusLibrary(Argument(args, 4, Path.Combine("example", "data", "functions.xml")));

            // The handler is attached before ShowDialog, so it is in place for selections the
            // provider reports while the dialog is open.
            provider.SymbolSelectionChanged += delegate(IList<SymbolConfiguration> list)
            {
                foreach (SymbolConfiguration config in list)
                {
                    Console.WriteLine("{0} {1}: {2}", config.GetType().Name, config.SymbolName, config.SerializationString);
                    // Settings can be null; in that case only the line above is printed for that
                    // configuration.
                    DefaultDatabaseSettings settings = provider.GetDefaultDatabaseSettings(config);
                    if (settings != null)
                    {
                        // A null unit list prints "-". Otherwise the units are joined with "/", so
                        // a list holding "km/h" and "m/s" prints "km/h/m/s".
                        Console.WriteLine("  {0}, {1} .. {2}, step {3}, {4} decimal places, unit {5}, alarm {6}, read-only {7}",
                                          settings.SymbolCategory, settings.Minimum, settings.Maximum, settings.Step, settings.DecimalPlaces,
                                          settings.UnitList == null ? "-" : string.Join("/", settings.UnitList), settings.AlarmDisplay, settings.ReadOnly);
                    }
                }
            };
            // The control type name is passed for both name arguments and is also used to look up
            // the allowed symbol kinds and data types. An unknown name gives None for both.
            provider.ShowDialog(controlType, controlType, Utility.GetSupportedSymbolTypes(controlType),
                                Utility.GetSupportedSymbolDataTypes(controlType), null);
            ((IDisposable)provider).Dispose();
            return 0;
        }

        private static string Argument(string[] args, int index, string defaultValue)
        {
            // Only a missing argument falls back to the default, and an empty string given on the
            // command line is used as it is. For example, with two arguments, index 2 takes its
            // default.
            return args.Length > index ? args[index] : defaultValue;
        }
    }

    /// <summary>Prints error messages and help requests.</summary>
    internal class MessageService : IApplicationSettingsService
    {
        public void ShowHelp(HelpNavigator navigator, string topic)
        {
            Console.WriteLine("Help: {0} {1}", navigator, topic);
        }

        public void ShowGlobalErrorMessage(string message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    internal class HostService : IApplicationService
    {
        public HostApplications HostApplication
        {
            // Always reports Measurement.
            get { return HostApplications.Measurement; }
        }
    }
}
