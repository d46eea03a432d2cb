/*
 * Registers the service to run as LocalSystem and start automatically. Before install, it removes
 * any service already registered under the same name, using this installer's context. After
 * install, it writes a language config file beside the assembly if none exists, starts the service
 * and sets its recovery actions. Errors in either step are shown in a message box and do not fail
 * the install.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;

namespace FenvoTor
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        ServiceInstaller serviceInstaller;

        private const string languageConfigFile = "language.config";
        private string targetDir;

        public ProjectInstaller()
        {
            serviceInstaller = new ServiceInstaller()
            {
                ServiceName = Configuration.ServiceName,
                StartType = ServiceStartMode.Automatic
            };

            ServiceProcessInstaller processInstaller = new ServiceProcessInstaller()
            {
                Account = ServiceAccount.LocalSystem
            };

            Installers.Add(processInstaller);
            Installers.Add(serviceInstaller);
        }

        protected override void OnBeforeInstall(IDictionary savedState)
        {
            try
            {
                var services = ServiceController.GetServices();

                if (services.Any(s => s.ServiceName == Configuration.ServiceName))
                {
                    // The inner ServiceInstaller borrows this installer's Context so its uninstall
                    // uses the current parameters and log; the old context is put back only if
                    // Uninstall returns normally.
                    var oldContext = serviceInstaller.Context;
                    serviceInstaller.Context = Context;

                    serviceInstaller.Uninstall(null);

                    serviceInstaller.Context = oldContext;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Installing exception: " + ex.Message);
            }
            finally
            {
                // In finally, so base processing runs even when removing the old service fails.
                base.OnBeforeInstall(savedState);
            }
        }

        protected override void OnAfterInstall(IDictionary savedState)
        {
            base.OnAfterInstall(savedState);
            try
            {
                UpdateLanguageConfig();
                using (ServiceController serviceController = new ServiceController(Configuration.ServiceName))
                {
                    serviceController.Start();
                }
                // Recovery actions are set only after a successful start; if Start throws, they
                // are skipped.
                SetServiceRecoveryActions();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception during service start: " + ex.Message);
            }
        }

        private void UpdateLanguageConfig()
        {
            var configPath = Path.Combine(TargetDir, languageConfigFile);

            try
            {
                // An existing file is kept, so a reinstall does not overwrite the stored language;
                // any I/O error here is swallowed.
                if (!File.Exists(configPath))
                {
                    using (StreamWriter writer = File.CreateText(configPath))
                    {
                        // Writes the raw value of the LNG install parameter as the whole file
                        // content.
                        writer.Write(Context.Parameters["LNG"]);
                    }
                }
            }
            catch {}
        }

        private void SetServiceRecoveryActions()
        {
            var actions = new System.Collections.Generic.List<WindowsServiceRecoveryProperty.SC_ACTION>();
            // Three actions with delays of 30000, 60000 and 300000 ms, that is 30 seconds, 1
            // minute and 5 minutes.
            actions.Add(new WindowsServiceRecoveryProperty.SC_ACTION() { Type = 1, Delay = 30000 });
            actions.Add(new WindowsServiceRecoveryProperty.SC_ACTION() { Type = 1, Delay = 60000 });
            actions.Add(new WindowsServiceRecoveryProperty.SC_ACTION() { Type = 1, Delay = 300000 });

            WindowsServiceRecoveryProperty.ServiceRecoveryProperty.ChangeRecoveryProperty
                (Configuration.ServiceName, actions, 0, "", false, "");
        }

        private string TargetDir
        {
            get
            {
                if (targetDir == null)
                {
                    // assemblypath holds the installed executable's path; its directory is
                    // computed once and cached.
                    targetDir = Path.GetDirectoryName(Context.Parameters["assemblypath"]);
                }
                return targetDir;
            }
        }
    }
}
