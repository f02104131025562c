/*
 * Drives LicenseRemoteForm against a TestServer on localhost, whose received requests the tests
 * inspect through Paths. Each test gets a fresh server and form. The form is disposed inside
 * Gui.Run and the server after it. Tests point the form at the server by writing server.Host into
 * the address box.
 */
using System;
using System.IO;
using System.Windows.Forms;
using LicensingManagerApp;
using Microsoft.Win32;
using Utility;
using Xunit;

namespace LicensingManager.Tests
{
    /// <summary>
    /// The jobs of LicenseRemoteForm under Xvfb, against a refusing server on localhost.
    /// </summary>
    [Collection("App")]
    public class RemoteWindowTests
    {
        static void WithForm(Action<LicenseRemoteForm, TestServer> test)
        {
            using (TestServer server = new TestServer())
            {
                Gui.Run(() =>
                {
                    using (LicenseRemoteForm form = new LicenseRemoteForm())
                    {
                        form.Show();
                        test(form, server);
                    }
                });
            }
        }

        static TextBox Address(LicenseRemoteForm form)
        {
            return Gui.Field<TextBox>(form, "textBox_Client_HostAddress");
        }

        [Fact]
        public void Start_ShowsTheDefaultAddress()
        {
            // When the test sets no address, the box shows localhost on port 7111.
            WithForm((form, server) => Assert.Equal("localhost:7111", Address(form).Text));
        }

        [Fact]
        public void PingAndNonce_ReachTheAddressAndShowNothing()
        {
            WithForm((form, server) =>
            {
                Address(form).Text = server.Host;
                Assert.Null(Gui.Click(form, "BTN_getPing"));
                Assert.Null(Gui.Click(form, "BTN_getNonce"));
                // Ping and nonce each make one request, in click order, and show no message.
                Assert.Equal(new[] { "/api/ping", "/api/getnonce" }, server.Paths.ToArray());
            });
        }

        [Fact]
        public void Find_ReadsTheSymmetryAddressOrSaysItIsNotInstalled()
        {
            const string Multimax = @"SOFTWARE\WOW6432Node\Group4\Multimax\Multimax";
            WithForm((form, server) =>
            {
                // With neither the registry key nor the ini file present, the search reports
                // Symmetry missing.
                Assert.Equal("Symmetry is not installed", Gui.Click(form, "BTN_SymmetryFind"));
                // Under Mono this Windows path names a file in the current directory.
                const string Ini = @"C:\ProgramData\Security Management System\multimax.ini";
                // An ini file naming a server is not enough on its own; the search still reports
                // Symmetry missing.
                File.WriteAllText(Ini, "[multimax]\nServer=symmetry\n");
                try
                {
                    Assert.Equal("Symmetry is not installed", Gui.Click(form, "BTN_SymmetryFind"));
                }
                finally
                {
                    File.Delete(Ini);
                }
                // Once the registry value exists, the address is taken from it. From
                // symmetry-db,1433 the host before the comma is kept and the port is replaced by
                // 7111, giving symmetry-db:7111.
                Registry.LocalMachine.CreateSubKey(Multimax).SetValue("DatabaseInstance", "symmetry-db,1433");
                try
                {
                    Assert.Null(Gui.Click(form, "BTN_SymmetryFind"));
                    Assert.Equal("symmetry-db:7111", Address(form).Text);
                }
                finally
                {
                    // Removes the whole Group4 tree that CreateSubKey created, not just the
                    // Multimax key.
                    Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\WOW6432Node\Group4");
                }
            });
        }

        [Fact]
        public void EntireResource_ShowsTheRefusal()
        {
            WithForm((form, server) =>
            {
                Address(form).Text = server.Host;
                Assert.Equal("The remote server returned an error: (403) Forbidden.", Gui.Click(form, "BTN_getLicenseEntireResource"));
                Assert.Equal("", Gui.Field<Label>(form, "label_License_Status_Message").Text);
            });
        }

        [Fact]
        public void Check_ShowsTheRefusedNonce()
        {
            WithForm((form, server) =>
            {
                Address(form).Text = server.Host;
                Assert.Equal("The remote server returned an error: (403) Forbidden.", Gui.Click(form, "BTN_getCheck"));
                // Check stops at the refused nonce and sends no further request.
                Assert.Equal(new[] { "/api/getnonce" }, server.Paths.ToArray());
            });
        }

        [Fact]
        public void DetailBrowseAboutAndExit()
        {
            WithForm((form, server) =>
            {
                // Detail with no license selected returns no message, and Browse returns a
                // non-null result yet leaves the filename box empty.
                Assert.Null(Gui.Click(form, "Btn_License_Detail"));
                Assert.NotNull(Gui.Click(form, "Btn_LicenseFile_Browse"));
                Assert.Equal("", Gui.Field<TextBox>(form, "textBox_LicenseFile_Filename").Text);
                Assert.Contains(AppExtension.ProductInfo(), Gui.Click(form, "aboutToolStripMenuItem"));
                Gui.Click(form, "exitToolStripMenuItem");
                Assert.False(form.Visible);
            });
        }
    }
}
