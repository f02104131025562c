/*
 * Drives LicenseManageForm and its dialogs through the Gui helpers. Each test builds, shows and
 * disposes the form inside Gui.Run, sets fields by control name, clicks buttons and checks the
 * text each click returns. The tests cover startup, refusals of empty or undecodable keys and
 * files, the detail and options dialogs, and the service and about menus. Tests that touch shared
 * state restore it in finally blocks; that state is the registry card list, the app config file
 * and LicenseClientDefine.DataHostAddress.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using AppClassLibrary;
using LicenseClientCS;
using LicenseWebAPI.Controllers.Models;
using LicenseWebAPI.Dto;
using LicenseWebAPI.Local;
using LicensingManagerApp;
using Microsoft.Win32;
using Utility;
using Xunit;

namespace LicensingManager.Tests
{
    /// <summary>
    /// The jobs of LicensingManagerApp, through LicenseManageForm under Xvfb.
    /// </summary>
    [Collection("App")]
    public class ManagerWindowTests
    {
        const string Cards = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\NetworkCards";
        /// <summary>
        /// Has the five-group key shape that the masked boxes accept but decodes to no license, so
        /// every key check refuses it.
        /// </summary>
        const string BadKey = "ABCDE-ABCDE-ABCDE-ABCDE-ABCDE";

        /// <summary>
        /// The form lives only for the callback; assertions run inside Gui.Run, before the using
        /// block disposes the form.
        /// </summary>
        static void WithForm(Action<LicenseManageForm> test)
        {
            Gui.Run(() =>
            {
                using (LicenseManageForm form = new LicenseManageForm())
                {
                    form.Show();
                    test(form);
                }
            });
        }

        [Fact]
        public void Start_ReadsMachineCodeServiceStatusAndEmptyStore()
        {
            // Empties the store first, because the status text asserted below expects no activated
            // license.
            StoreBackup.Empty();
            // Seeds the card list as a try does (README), and removes it afterwards.
            bool hadCards = Registry.LocalMachine.OpenSubKey(Cards) != null;
            // First throws when no Ethernet adapter is up, which fails the test before anything is
            // written to the registry.
            string card = NetworkInterface.GetAllNetworkInterfaces().First(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet && n.OperationalStatus == OperationalStatus.Up).Id;
            // Writes a card entry under subkey 99 whose ServiceName is that adapter's Id.
            Registry.LocalMachine.CreateSubKey(Cards + @"\99").SetValue("ServiceName", card);
            try
            {
                NetworkUtil.Initialize();
                // Clears the machine codes after NetworkUtil.Initialize, so the count asserted
                // below can only come from the form's startup.
                LicenseEnvironment.ByteMachineCodes.Clear();
                WithForm(form =>
                {
                    Assert.StartsWith(AppExtension.ProductInfo() + " - ", form.Text);
                    Assert.StartsWith("No activated license.", Gui.Field<Label>(form, "label_License_Status_Message").Text);
                });
                Assert.Equal(6, LicenseEnvironment.ByteMachineCodes.Count);
            }
            finally
            {
                // Deletes only the added 99 entry when the card list existed before, or the whole
                // list when the test created it.
                Registry.LocalMachine.DeleteSubKeyTree(hadCards ? Cards + @"\99" : Cards);
            }
        }

        [Fact]
        public void InternetActivation_RefusesEmptyAndUndecodableKeys()
        {
            WithForm(form =>
            {
                // An empty key box and a full but undecodable key give the same message.
                Assert.Equal("Invalid license key", Gui.Click(form, "Btn_Internet_License_Active"));
                Gui.Field<MaskedTextBox>(form, "maskedTextBox_Internet_LicenseKey").Text = BadKey;
                Assert.Equal("Invalid license key", Gui.Click(form, "Btn_Internet_License_Active"));
            });
        }

        [Fact]
        public void GenerateCode_RefusesUndecodableKey()
        {
            WithForm(form =>
            {
                Gui.Field<MaskedTextBox>(form, "maskedTextBox_Manual_LicenseKey").Text = BadKey;
                Assert.Equal("Invalid license key", Gui.Click(form, "Btn_Manual_RequestCode_Generate"));
            });
            // The controller refuses the same key without the form, with Error 112.
            LicenseResult result = new LicenseController(LicenseClientDefine.DataHostAddress, "https").GetRequestCode(BadKey);
            Assert.Equal(112, result.Error);
        }

        [Fact]
        public void ManualActivation_RefusesMissingCodesAndUndecodableKey()
        {
            WithForm(form =>
            {
                MaskedTextBox key = Gui.Field<MaskedTextBox>(form, "maskedTextBox_Manual_LicenseKey");
                MaskedTextBox request = Gui.Field<MaskedTextBox>(form, "maskedTextBox_Manual_RequestCode");
                key.Text = BadKey;
                // The checks run in the order request code, activation code, key. Each filled box
                // moves the refusal one step on, and the key is checked last.
                Assert.Equal("Invalid Request Code", Gui.Click(form, "Btn_Manual_License_Active"));
                request.Text = BadKey;
                Assert.Equal("Invalid Activation Code", Gui.Click(form, "Btn_Manual_License_Active"));
                Gui.Field<MaskedTextBox>(form, "maskedTextBox_Manual_ActiveCode").Text = BadKey;
                Assert.Equal("Invalid license key", Gui.Click(form, "Btn_Manual_License_Active"));
            });
            ProductInfoDto product = new ProductInfoDto { ProductCode = "SSIC" };
            // Called directly with all three codes set to the bad key plus a product code, the
            // controller also returns Error 112.
            LicenseInfoResult result = new LicenseController(LicenseClientDefine.DataHostAddress, "https").ManualLicenseActive(BadKey, BadKey, BadKey, product);
            Assert.Equal(112, result.Error);
        }

        [Fact]
        public void LicenseFile_RefusesNoFileAndAFileThatIsNotALicense()
        {
            string path = Path.GetTempFileName();
            // Writes 64 bytes valued 0 to 63, giving a file that exists but is not a license.
            File.WriteAllBytes(path, Enumerable.Range(0, 64).Select(i => (byte)i).ToArray());
            WithForm(form =>
            {
                Assert.Equal("Select a license file", Gui.Click(form, "Btn_LicenseFile_License_Active"));
                Gui.Field<TextBox>(form, "textBox_LicenseFile_Filename").Text = path;
                Assert.Equal("The license file is not valid.", Gui.Click(form, "Btn_LicenseFile_License_Active"));
            });
            File.Delete(path);
        }

        [Fact]
        public void Remove_AsksForASelection()
        {
            StoreBackup.Empty();
            // With the store emptied, no license row can be selected, so Deactivate asks for one.
            WithForm(form => Assert.Equal("Select a license", Gui.Click(form, "Btn_License_Deactivate")));
        }

        [Fact]
        public void Detail_ShowsTheLicenseFields()
        {
            LicenseInfoModel info = new LicenseInfoModel
            {
                LicenseKey = BadKey,
                Product = new LicenseFileProduct { Title = "AMAG Integration Plugin", Name = "AMAG", Description = "Plugin" },
                ExpireDate = "Lifetime",
                Channels = 4,
            };
            Gui.Run(() =>
            {
                using (LicenseDetailDlg dlg = new LicenseDetailDlg { LicenseInfo = info })
                {
                    dlg.Show();
                    // Show raises Load, so the text box is already filled when it is read here.
                    string text = Gui.Field<TextBox>(dlg, "textBox_Detail").Text;
                    Assert.Contains(BadKey, text);
                    Assert.Contains("AMAG Integration Plugin", text);
                    Assert.Contains("Channels: 4", text);
                    Assert.Contains("Lifetime", text);
                }
            });
        }

        [Fact]
        public void Options_OkStoresTheAddressAndCancelKeepsIt()
        {
            string before = LicenseClientDefine.DataHostAddress;
            LicenseClientDefine.DataHostAddress = "localhost:7111";
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Keeps the config file's bytes, or null when none existed, because OK writes the
            // address into that file.
            byte[] savedConfig = File.Exists(config.FilePath) ? File.ReadAllBytes(config.FilePath) : null;
            try
            {
                Gui.Run(() =>
                {
                    using (ManageSettingDlg dlg = new ManageSettingDlg())
                    {
                        dlg.Show();
                        TextBox address = Gui.Field<TextBox>(dlg, "textBox_DataHostAddress");
                        Assert.Equal("localhost:7111", address.Text);
                        address.Text = "localhost:7199";
                        // Cancel on the same dialog must leave the stored address alone; OK
                        // afterwards stores the edited text.
                        Gui.Click(dlg, "Btn_Cancel");
                        Assert.Equal("localhost:7111", LicenseClientDefine.DataHostAddress);
                        Gui.Click(dlg, "Btn_OK");
                    }
                });
                Assert.Equal("localhost:7199", LicenseClientDefine.DataHostAddress);
                Configuration saved = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // Reopens the config from disk, so the check sees what OK saved in the
                // DataHostAddress app setting.
                Assert.Equal("localhost:7199", saved.AppSettings.Settings["DataHostAddress"].Value);
            }
            finally
            {
                LicenseClientDefine.DataHostAddress = before;
                // Restores the config file exactly, or deletes it when the test created it.
                if (savedConfig == null) File.Delete(config.FilePath); else File.WriteAllBytes(config.FilePath, savedConfig);
            }
        }

        [Fact]
        public void ServiceMenu_ReportsTheErrorItGets()
        {
            WithForm(form =>
            {
                // Mono has no service control: opening Tools reports it and disables both items.
                Assert.Equal(ServiceControl.ServiceName + " service not installed", Gui.Click(form, "toolsToolStripMenuItem", method: "OnDropDownShow"));
                Assert.False(Gui.Field<ToolStripMenuItem>(form, "startServiceToolStripMenuItem").Enabled);
                Assert.False(Gui.Field<ToolStripMenuItem>(form, "stopServiceToolStripMenuItem").Enabled);
            });
        }

        [Fact]
        public void AboutShowsProductInfoAndExitCloses()
        {
            WithForm(form =>
            {
                Assert.Contains(AppExtension.ProductInfo(), Gui.Click(form, "aboutToolStripMenuItem"));
                // Exit hides the form while it is still inside WithForm; disposal follows when the
                // callback returns.
                Gui.Click(form, "exitToolStripMenuItem");
                Assert.False(form.Visible);
            });
        }
    }
}
