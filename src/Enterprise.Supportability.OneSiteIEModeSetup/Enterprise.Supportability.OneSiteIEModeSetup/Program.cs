/*
 * Sets Edge's Internet Explorer integration policy in the machine-wide registry and reports the
 * outcome in a message box. Main opens the 64-bit HKLM view, opens or creates the Edge policy key,
 * and writes the site-list URL only if no site list is set. If a different site list is already
 * present, nothing is written and a warning is shown. Otherwise it also writes the integration
 * level and shows a success message. Any exception ends in the same warning, followed by the
 * exception's message and stack trace.
 */
using System;
using Microsoft.Win32;
 
namespace OneSiteIEModePolicySetup
{
    static class Program
    {
        // Edge's policy registry key
        // Opting in to IE compatibility via site lists
        // https://learn.microsoft.com/en-us/deployedge/edge-learnmore-ie-compatibility-policies
        private const string edgeRegistryPath = @"SOFTWARE\Policies\Microsoft\Edge";
        private const string internetExplorerIntegrationSiteList = "InternetExplorerIntegrationSiteList";
        /// <summary>
        /// The value written, and then compared as a string, to decide whether an existing site
        /// list counts as ours.
        /// </summary>
        private const string internetExplorerIntegrationSiteListValue = "https://www.sitelist.example/extresources/IECompatibility/OneSiteIEModeSiteList.xml";
        private const string internetExplorerIntegrationLevel = "InternetExplorerIntegrationLevel";
        /// <summary>
        /// Written as a DWORD, but only when the site list is absent or matches the value above.
        /// </summary>
        private const int internetExplorerIntegrationLevelValue = 1;
        private const string successMessage = "You have successfully enabled IE Compatibility Mode for OneSite.";
        private const string failureMessage = "WARNING - Your site list could not be updated due to prior customization.  Please contact your IT staff or BraraNia Support.";
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                bool siteListCustomized = false;
                // Asking for the 64-bit view explicitly means a 32-bit process still writes the
                // native key rather than the one under Wow6432Node.
                RegistryKey registryKeyLocalMachine = RegistryKey.OpenBaseKey
                (RegistryHive.LocalMachine, RegistryView.Registry64);
                // The true argument opens the key for writing, which the later SetValue calls
                // need; the call returns null when the key does not exist.
                RegistryKey registryKeyForUpdate = registryKeyLocalMachine.OpenSubKey(edgeRegistryPath, true);
                if (registryKeyForUpdate == null)
                {
                    registryKeyForUpdate = registryKeyLocalMachine.CreateSubKey(edgeRegistryPath);
                }

                // When there is no site list, the URL is written and siteListCustomized stays
                // false, so the level is set as well.
                if (registryKeyForUpdate.GetValue(internetExplorerIntegrationSiteList) == null)
                {
                    registryKeyForUpdate.SetValue(
                        internetExplorerIntegrationSiteList,
                        internetExplorerIntegrationSiteListValue,
                        RegistryValueKind.String);
                }
                else if (registryKeyForUpdate.GetValue(
                    internetExplorerIntegrationSiteList).ToString()
                    != internetExplorerIntegrationSiteListValue)
                {
                    // Any other existing string counts as customized, even one that differs only
                    // in letter case. A matching value from an earlier run does not, so running
                    // again still sets the level and reports success.
                    siteListCustomized = true;
                }

                // Writing the level only when the list is ours leaves an existing custom setup
                // untouched.
                if (!siteListCustomized)
                {
                    registryKeyForUpdate.SetValue(internetExplorerIntegrationLevel, internetExplorerIntegrationLevelValue,
                    RegistryValueKind.DWord);
                    System.Windows.Forms.MessageBox.Show(
                    successMessage,
                    "Info",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(
                    failureMessage,
                    "Warning",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception exceptionResponse)
            {
                // Failures while opening, creating or writing the key, such as lacking rights to
                // HKLM, all end here.
                System.Windows.Forms.MessageBox.Show(
                    failureMessage + System.Environment.NewLine
                    + System.Environment.NewLine + "Message: " + exceptionResponse.Message
                    + System.Environment.NewLine + "Technical Message: " + exceptionResponse.StackTrace,
                    "Warning",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Exclamation);
            }

        }
    }
}
