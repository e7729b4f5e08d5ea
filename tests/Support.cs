/*
 * Supplies the test fixtures. Host plays the hosting application: it registers itself as the
 * settings and application service on the process-wide ServiceContainer, creates the
 * SymbolProvider, loads sample sources from the example data folder, and records error messages,
 * help requests and symbol selections in lists the tests read. Its Add methods return the Host, so
 * loads can be chained. Ui answers each window that opens while an action runs, shows a control in
 * a form of its own and selects list rows by text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Vector.CANalyzer.Panels.Common;
using Vector.CANalyzer.Panels.Design;

namespace Tests
{
    /// <summary>
    /// Does the host's part as the example does: sets the services and loads the sample sources.
    /// </summary>
    internal sealed class Host : IDisposable, IApplicationSettingsService, IApplicationService
    {
        /// <summary>
        /// Goes four folders up from the test binaries' base directory and then into example/data.
        /// Every Add method resolves its file name against this folder.
        /// </summary>
        internal static readonly string Data = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "example", "data"));

        internal readonly SymbolProvider Provider;
        /// <summary>
        /// Filled in call order by ShowGlobalErrorMessage, so tests can check messages by index.
        /// </summary>
        internal readonly List<string> Errors = new List<string>();
        internal readonly List<string> Help = new List<string>();
        /// <summary>
        /// Filled by the SymbolSelectionChanged handler; each event appends its list.
        /// </summary>
        internal readonly List<SymbolConfiguration> Chosen = new List<SymbolConfiguration>();

        internal Host()
        {
            // The container is process-wide, so the most recently built Host replaces any earlier
            // one. Only that Host receives error and help calls.
            ServiceContainer.Instance().ApplicationSettingsService = this;
            ServiceContainer.Instance().ApplicationService = this;
            Provider = new SymbolProvider();
            ServiceContainer.Instance().SymbolProviderService = Provider;
            Provider.ShowNetworks = true;
            Provider.SymbolSelectionChanged += list => Chosen.AddRange(list);
        }

        /// <summary>A host with every sample source loaded.</summary>
        internal static Host Loaded()
        {
            // Loads three databases, whose aliases become "database", "flexray" and "ethernet",
            // plus the system variables, diagnostics and function bus library.
            return new Host().AddDatabase("database.xml", "CAN1", "1").AddDatabase("flexray.xml", "FR1", "2")
                             .AddDatabase("ethernet.xml", "Eth1", "3").AddSysVars("variables.vsysvar")
                             .AddDiagnostics("diagnostics.xml").AddFunctionBus("functions.xml");
        }

        public HostApplications HostApplication { get; set; }

        internal Host AddDatabase(string file, string network, string channel)
        {
            // The alias is the file name without its extension, so "database.xml" becomes
            // "database", the database name that configurations pass.
            DatabaseInfo info = new DatabaseInfo { DBInfoString = "Open*DatabaseFile*" + Path.Combine(Data, file) + "*", Alias = Path.GetFileNameWithoutExtension(file) };
            info.Networks.Add(new DatabaseInfo.Network { Name = network, Channel = channel });
            Provider.AddDatabase(info);
            return this;
        }

        internal Host AddSysVars(string file)
        {
            Provider.AddSystemVariableFile(Path.Combine(Data, file));
            return this;
        }

        internal Host AddDiagnostics(string file)
        {
            // Every description is registered as ECU "Door", variant "Door_Base", in English,
            // whatever file is given.
            Provider.AddDiagnosticDescription(new DiagnosticDescription { EcuQualifier = "Door", Variant = "Door_Base", Language = "en", Filename = Path.Combine(Data, file) });
            return this;
        }

        internal Host AddFunctionBus(string file)
        {
            Provider.SetFunctionBusLibrary(Path.Combine(Data, file));
            return this;
        }

        public void ShowHelp(HelpNavigator navigator, string topic)
        {
            Help.Add(navigator + " " + topic);
        }

        public void ShowGlobalErrorMessage(string message)
        {
            Errors.Add(message);
        }

        /// <summary>
        /// Disposes only the provider; the container keeps its references to this Host until the
        /// next Host replaces them.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)Provider).Dispose();
        }
    }

    /// <summary>
    /// Answers the windows that open while an action runs, as a user would.
    /// </summary>
    internal static class Ui
    {
        /// <summary>Runs the action; each form it shows is handed once to answer. Gives the captions seen.</summary>
        internal static List<string> Run(Action action, Action<Form> answer)
        {
            List<string> captions = new List<string>();
            HashSet<Form> answered = new HashSet<Form>();
            // Application.Idle fires whenever the thread's message loop, including a modal
            // dialog's loop, runs out of messages, so answer runs while the action is still
            // blocked in that dialog.
            EventHandler onIdle = delegate
            {
                // HashSet.Add returns false for a form already seen, so each visible form is
                // answered once. ToList takes a snapshot, because answering may close forms and
                // change OpenForms during the loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && answered.Add(f)).ToList())
                {
                    captions.Add(form.Text);
                    answer(form);
                }
            };
            Application.Idle += onIdle;
            try
            {
                action();
            }
            finally
            {
                // Removing the handler in finally means a throwing action does not leave it
                // attached to later tests.
                Application.Idle -= onIdle;
            }
            return captions;
        }

        /// <summary>Shows the control in a window of its own, as a host shows the explorer.</summary>
        internal static Form Show(Control control)
        {
            Form form = new Form();
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.Show();
            // Processes pending messages so the form and control are created and laid out before
            // returning; the caller must close the form.
            Application.DoEvents();
            return form;
        }

        /// <summary>Selects the rows with the given texts and no others.</summary>
        internal static void Choose(ListView list, params string[] texts)
        {
            // Rows whose text is not listed are deselected, so an empty list clears the selection.
            foreach (ListViewItem row in list.Items)
                row.Selected = texts.Contains(row.Text);
        }
    }
}
