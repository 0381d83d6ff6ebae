/*
 * Checks that the program writes Edge's IE-mode site list and level policies, reporting "Info",
 * unless another site list is already set, when it reports "Warning" and writes nothing. Three
 * runs share one registry key, so each step depends on the values left by the run before.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace OneSiteIEModePolicySetup.Tests
{
    public class ProgramTests
    {
        private const string siteList = "https://www.sitelist.example/extresources/IECompatibility/OneSiteIEModeSiteList.xml";

        // Runs the program's entry point, presses OK on its message box and returns the box's caption.
        private static string Run()
        {
            string caption = null;
            // Idle fires while the message box's modal loop runs, so closing the first open form
            // lets the call return.
            EventHandler pressOk = (sender, e) =>
            {
                if (Application.OpenForms.Count > 0)
                {
                    caption = Application.OpenForms[0].Text;
                    Application.OpenForms[0].Close();
                }
            };
            Application.Idle += pressOk;
            AppDomain.CurrentDomain.ExecuteAssemblyByName("Enterprise.Supportability.OneSiteIEModeSetup");
            // Each Run adds its own handler, so leaving one attached would close forms in later
            // runs.
            Application.Idle -= pressOk;
            return caption;
        }

        [Fact]
        public void SetsTheOneSiteSiteListAndLevelUnlessAnotherSiteListIsSet()
        {
            // A random folder gives Mono's file-backed registry an empty store for this test.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH",
                Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            RegistryKey edge = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Policies\Microsoft\Edge");

            Assert.Equal("Info", Run());
            Assert.Equal(siteList, edge.GetValue("InternetExplorerIntegrationSiteList"));
            Assert.Equal(1, edge.GetValue("InternetExplorerIntegrationLevel"));

            // With the matching site list kept, the program still restores level 1.
            edge.DeleteValue("InternetExplorerIntegrationLevel");
            Assert.Equal("Info", Run());
            Assert.Equal(siteList, edge.GetValue("InternetExplorerIntegrationSiteList"));
            Assert.Equal(1, edge.GetValue("InternetExplorerIntegrationLevel"));

            edge.DeleteValue("InternetExplorerIntegrationLevel");
            // A different site list makes the program warn, leave it as is and write no level.
            edge.SetValue("InternetExplorerIntegrationSiteList", "https://other.example/sitelist.xml");
            Assert.Equal("Warning", Run());
            Assert.Equal("https://other.example/sitelist.xml", edge.GetValue("InternetExplorerIntegrationSiteList"));
            Assert.Null(edge.GetValue("InternetExplorerIntegrationLevel"));
        }
    }
}
