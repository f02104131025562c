/*
 * Lists the licenses the licensing library has stored and lets the user activate new ones in three
 * ways: online with a license key, manually with a license key plus request and activation codes,
 * or from a license file. It can also remove a selected license and start or stop the background
 * service. The constructor fills the shared machine-code and device-id byte lists if they are
 * still empty, clears the designer's sample text and wires every handler. Each activation or
 * removal path ends in RefreshLicenseList, which rebuilds the grid's binding list and rewrites the
 * status summary. The title bar shows the current service status, and the Tools menu enables its
 * Start and Stop items from the status read each time the menu opens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.ServiceProcess;
using Newtonsoft.Json;
using System.Net.Http;

using Utility;
using Utility.Debug;
using LicenseError = LicenseClientCS.Local.EmumLicenseError;

using LicenseClientCS;

using AppClassLibrary;

using LicenseWebAPI.Local;
using LicenseWebAPI.Controllers.Models;
using LicenseWebAPI.Dto;

namespace LicensingManagerApp
{
    public partial class LicenseManageForm : Form
    {
        /// <summary>
        /// Set to true only by the Exit menu item, just before Close is called.
        /// </summary>
        private bool needExit = false;

        /// <summary>
        /// Backing list for the grid, reached through bindingSource_ActiveLicenses, so clearing it
        /// or adding to it updates the rows at once. The grid has AutoGenerateColumns off, and its
        /// four columns read the LicenseKey, Product, ExpireDate and LicenseStatus properties of
        /// each item.
        /// </summary>
        BindingList<LicenseInfoModel> activeLicensesBindingList = new BindingList<LicenseInfoModel>();

        public LicenseManageForm()
        {
            InitializeComponent();

            // This must come after InitializeComponent, because the binding source is created
            // there.
            bindingSource_ActiveLicenses.DataSource = activeLicensesBindingList;

            //
            // Generates a global variable regardless of the time of ClientAPI
            //
            if (LicenseEnvironment.ByteMachineCodes.Count == 0)
            {
                Log.DebugLog("ByteMachineCodes generate");
                // Three lookups run in order: the primary adapter, then any adapter that is up,
                // then any adapter. Each fallback runs only when the one before it returned null
                // or an empty dictionary. The Count == 0 guard above means the bytes are appended
                // at most once, so building the form a second time does not double them.
                Dictionary<string, byte[]> addressInfo = null;

                //get notebook physicaladdress
                addressInfo = NetworkUtil.GetPrimaryIp4AndPhysicalAddress();

                if (addressInfo == null || addressInfo.Count == 0)
                {
                    //get a physical address of an up adapter
                    addressInfo = NetworkUtil.GetUpIp4AndPhysicalAddress();
                    if (addressInfo == null || addressInfo.Count == 0)
                    {
                        //get a random physical address
                        addressInfo = NetworkUtil.GetIp4AndPhysicalAddress();
                    }
                }

                // If all three lookups come back empty, ByteMachineCodes stays empty, and the next
                // construction of the form tries again.
                if (addressInfo != null && addressInfo.Count > 0)
                {
                    string key = addressInfo.First().Key;
                    // Only the first entry's physical-address bytes become the machine code.
                    byte[] bytesMacId = addressInfo.First().Value;

                    LicenseEnvironment.ByteMachineCodes.AddRange(bytesMacId);
                }
            }

            if (LicenseEnvironment.ByteDeviceIds.Count == 0)
            {
                Log.DebugLog("ByteDeviceIds generate");
                // The OS serial number has its dashes stripped and is then turned into ASCII
                // bytes. For example, "AB-12" becomes the four bytes of "AB12". Any non-ASCII
                // character is encoded as '?'.
                string strBiosNo = HardwareInfo.GetOSSerialNumber();
                strBiosNo = strBiosNo.Replace("-", "");
                byte[] bytesBiosNo = Encoding.ASCII.GetBytes(strBiosNo);

                LicenseEnvironment.ByteDeviceIds.AddRange(bytesBiosNo);
            }

            ///
            // Initializes component.
            ///
            maskedTextBox_Internet_LicenseKey.Text = "";

            // The designer leaves sample text in these boxes. Clearing them here means the form
            // starts empty.
            maskedTextBox_Manual_ActiveCode.Text = "";
            maskedTextBox_Manual_LicenseKey.Text = "";
            maskedTextBox_Manual_RequestCode.Text = "";
            // With the default format, Text keeps the mask's dashes even when nothing was typed, so
            // the emptiness checks below would never fire; the codes are read without them.
            maskedTextBox_Internet_LicenseKey.TextMaskFormat = MaskFormat.ExcludePromptAndLiterals;
            maskedTextBox_Manual_LicenseKey.TextMaskFormat = MaskFormat.ExcludePromptAndLiterals;
            maskedTextBox_Manual_RequestCode.TextMaskFormat = MaskFormat.ExcludePromptAndLiterals;
            maskedTextBox_Manual_ActiveCode.TextMaskFormat = MaskFormat.ExcludePromptAndLiterals;

            textBox_LicenseFile_Filename.Text = "";
            // The real status text is written by RefreshLicenseList when the form loads.
            label_License_Status_Message.Text = "";
            // License File Tab
            Btn_LicenseFile_License_Active.Click += Btn_LicenseFile_License_Active_Click;

            // Task Group
            Btn_License_Detail.Click += Btn_License_Detail_Click;
            dataGridView_ActiveLicenses.SelectionChanged += DataGridView_ActiveLicenses_SelectionChanged;


            // Internet
            Btn_Internet_License_Active.Click += Btn_Internet_License_Active_Click;

            // Manual
            Btn_Manual_License_Active.Click += Btn_Manual_License_Active_Click;
            Btn_Manual_RequestCode_Generate.Click += Btn_Manual_RequestCode_Generate_Click;

            // License File
            Btn_LicenseFile_Browse.Click += Btn_LicenseFile_Browse_Click;

            // License
            Btn_License_Deactivate.Click += Btn_License_Deactivate_Click;

            maskedTextBox_Internet_LicenseKey.TextChanged += MaskedTextBox_Internet_LicenseKey_TextChanged;
            // A request code and an activation code belong to one license key, so editing the
            // manual key clears both.
            maskedTextBox_Manual_LicenseKey.TextChanged += MaskedTextBox_Manual_LicenseKey_TextChanged;

            //
            // Initilaizes information.
            //
            groupBox_LicenseMessage.Text = "This software is ";

            // The service status and the license list are first read in Load, after construction
            // has finished.
            Load += LicenseManageForm_Load;
            FormClosing += LicenseManageForm_FormClosing;

            optionsToolStripMenuItem.Click += OptionsToolStripMenuItem_Click;
            startServiceToolStripMenuItem.Click += StartServiceToolStripMenuItem_Click;
            stopServiceToolStripMenuItem.Click += StopServiceToolStripMenuItem_Click;
            exitToolStripMenuItem.Click += ExitToolStripMenuItem_Click;
            aboutToolStripMenuItem.Click += AboutToolStripMenuItem_Click;
            // ServiceStatusUpdate later appends the service status to this title.
            this.Text = AppExtension.ProductInfo();

            // The Start and Stop items are re-enabled on every opening, so they follow service
            // state changes made outside this form.
            toolsToolStripMenuItem.DropDownOpening += ToolsToolStripMenuItem_DropDownOpening;
        }

        /// <summary>
        /// Maps the service status onto the menu items. Stopped enables only Start, Running enables
        /// only Stop, and both pending states disable both. Any other status, such as Paused,
        /// leaves the items as they were. If the controller cannot be created or its status read,
        /// both items are disabled and a message says the service is not installed.
        /// </summary>
        private void ToolsToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            try
            {
                using (var controller = new ServiceController(ServiceControl.ServiceName))
                {
                    if (controller.Status.Equals(ServiceControllerStatus.Stopped))
                    {
                        startServiceToolStripMenuItem.Enabled = true;
                        stopServiceToolStripMenuItem.Enabled = false;
                    }
                    else if (controller.Status.Equals(ServiceControllerStatus.Running))
                    {
                        startServiceToolStripMenuItem.Enabled = false;
                        stopServiceToolStripMenuItem.Enabled = true;
                    }
                    else if (controller.Status.Equals(ServiceControllerStatus.StartPending))
                    {
                        startServiceToolStripMenuItem.Enabled = false;
                        stopServiceToolStripMenuItem.Enabled = false;
                    }
                    else if (controller.Status.Equals(ServiceControllerStatus.StopPending))
                    {
                        startServiceToolStripMenuItem.Enabled = false;
                        stopServiceToolStripMenuItem.Enabled = false;
                    }
                }
            }
            catch (Exception)
            {
                startServiceToolStripMenuItem.Enabled = false;
                stopServiceToolStripMenuItem.Enabled = false;
                System.Windows.Forms.MessageBox.Show(ServiceControl.ServiceName + " service not installed");
            }
        }
        private void AboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A form shown with ShowDialog is not disposed when it closes, so the dialog is
            // disposed explicitly after it returns.
            AboutFormDlg dlg = new AboutFormDlg();
            dlg.ShowDialog(this);
            dlg.Dispose();
        }

        private void ExitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            needExit = true;
            Close();
        }

        /// <summary>
        /// Proceeds only on Yes. Whether the stop succeeds or throws, the title is refreshed at the
        /// end to show the resulting status.
        /// </summary>
        private void StopServiceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if(System.Windows.Forms.MessageBox.Show("Do you continue to stop the service?", "Service Stop",
                System.Windows.Forms.MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }
            try
            {
                ServiceControl.StopService3(ServiceControl.ServiceName);
                System.Windows.Forms.MessageBox.Show("Stopped");
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            ServiceStatusUpdate();
        }
        /// <summary>
        /// Mirrors the stop handler: only Yes proceeds, any exception's message is shown, and the
        /// title is refreshed either way.
        /// </summary>
        private void StartServiceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (System.Windows.Forms.MessageBox.Show("Do you continue to start the service?", "Service Start",
                System.Windows.Forms.MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }
            try
            {
                ServiceControl.StartService3(ServiceControl.ServiceName);
                System.Windows.Forms.MessageBox.Show("Started");
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            ServiceStatusUpdate();
        }
        private void OptionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ManageSettingDlg dlg = new ManageSettingDlg();
            dlg.ShowDialog(this);
            // The title is refreshed after the options dialog closes, so it reflects the service
            // state at that moment.
            ServiceStatusUpdate();
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            Log.DebugLog("OnClosing");
            base.OnClosing(e);
        }
        private void LicenseManageForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Log.DebugLog("LicenseManageForm_FormClosing");
        }

        /// <summary>
        /// Brings a minimized window back to normal size before activating it.
        /// </summary>
        private void NotifyIcon1_DoubleClick(object sender, EventArgs e)
        {
            //아이콘을 클릭하면 폼을 보여줌
            if (this.WindowState == FormWindowState.Minimized)
            {
                this.WindowState = FormWindowState.Normal;
            }
            this.Activate();
        }

        private void LicenseManageForm_Load(object sender, EventArgs e)
        {
            ServiceStatusUpdate();

            RefreshLicenseList();
        }

        /// <summary>
        /// Sets the title to the product info followed by the service status, for example
        /// "&lt;product&gt; - Running". If the service cannot be queried, the exception message
        /// takes the place of the status.
        /// </summary>
        private void ServiceStatusUpdate()
        {
            try
            {
                using (var controller = new ServiceController(ServiceControl.ServiceName))
                {
                    this.Text = $"{AppExtension.ProductInfo()} - {controller.Status.ToString()}";
                }
            }
            catch (Exception ex)
            {
                this.Text = $"{AppExtension.ProductInfo()} - " + ex.Message;
            }
        }

        private void MaskedTextBox_Manual_LicenseKey_TextChanged(object sender, EventArgs e)
        {
            maskedTextBox_Manual_RequestCode.Text = "";
            maskedTextBox_Manual_ActiveCode.Text = "";
        }

        private void MaskedTextBox_Internet_LicenseKey_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Removes the license in the selected row after a confirmation. If the server reports an
        /// error, its message is shown and forced removal is offered. Declining refreshes the list
        /// and stops. Accepting falls through to the refresh and the "removed" message. Any
        /// exception along the way is shown in a message box.
        /// </summary>
        private async void Btn_License_Deactivate_Click(object sender, EventArgs e)
        {
            LicenseInfoModel licenseInfo = null;
            if (dataGridView_ActiveLicenses.SelectedCells != null && dataGridView_ActiveLicenses.SelectedCells.Count > 0)
            {
                // The grid uses full-row selection, so the first selected cell's owning row is the
                // chosen license. Every bound item is a LicenseInfoModel.
                licenseInfo = (LicenseInfoModel)dataGridView_ActiveLicenses.SelectedCells[0].OwningRow.DataBoundItem;
            }

            if (licenseInfo == null)
            {
                MessageBoxShow("Select a license");
                return;
            }

            if (MessageBox.Show(this, "Are you sure you want to remove a selected license?", "Deactive", MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }

            string strLicenseKey = licenseInfo.LicenseKey;

            try
            {
                LicenseController controller = new LicenseController(LicenseClientDefine.DataHostAddress, "https");
                // The await resumes on the UI thread, so the message boxes and the list refresh
                // that follow run on the thread that owns the controls.
                LicenseResult licenseResult = await controller.LicenseRemoveAsync(strLicenseKey);

                if (licenseResult.Error != (int)LicenseError.Success)
                {
                    MessageBoxShow(licenseResult.ErrorMessage);
                    if (MessageBox.Show("Are you sure you want to permanently remove this license?", "Deactive", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        //The following command will forcibly remove the above license, so no count will be subtracted. It should be used with caution.
                        controller.LicenseRemoveForce(strLicenseKey);
                    }
                    else
                    {
                        RefreshLicenseList();
                        return;
                    }
                }

                RefreshLicenseList();

                MessageBoxShow($"License: {strLicenseKey} removed");
            }
            catch (Exception ex)
            {
                MessageBoxShow(ex.Message);
            }
        }

        /// <summary>
        /// The file filter limits choices to .enc files. OK or Yes copies the chosen path into the
        /// text box. Cancel leaves the previous path unchanged.
        /// </summary>
        private void Btn_LicenseFile_Browse_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.Filter = "License File(*.enc)|*.enc";  /*선언부*/
            DialogResult result = openFileDialog.ShowDialog(); /*대화상자 열기*/

            if (result == DialogResult.Yes || result == DialogResult.OK)  /*대화상자에서 OK시 실행문 정의부*/
            {
                textBox_LicenseFile_Filename.Text = openFileDialog.FileName;
            }
        }
        /// <summary>
        /// Rejects a blank path, then asks the controller to add the license from the file. A
        /// server error shows its message without refreshing the list. On success the list is
        /// refreshed, and the added key is reported only if license info came back.
        /// </summary>
        private void Btn_LicenseFile_License_Active_Click(object sender, EventArgs e)
        {
            string strLicenseFilename = textBox_LicenseFile_Filename.Text;
            if (string.IsNullOrWhiteSpace(strLicenseFilename))
            {
                MessageBoxShow("Select a license file");
                return;
            }

            try
            {
                LicenseController controller = new LicenseController(LicenseClientDefine.DataHostAddress, "https");
                LicenseInfoResult licenseResult = controller.LicenseFileAdd(strLicenseFilename);

                if (licenseResult.Error != (int)LicenseError.Success)
                {
                    MessageBoxShow(licenseResult.ErrorMessage);
                    return;
                }

                // The refresh runs before the null check, so the grid shows whatever was stored
                // even when no license info was returned.
                RefreshLicenseList();

                if (licenseResult.LicenseInfo == null)
                {
                    MessageBoxShow("A license activation failed");
                    return;
                }

                MessageBoxShow($"License: {licenseResult.LicenseInfo.LicenseKey} added");
            }
            catch (Exception ex)
            {
                MessageBoxShow(ex.Message);
            }

        }

        /// <summary>
        /// Builds a request code for the manual key. The key is read without the mask's dashes and
        /// upper-cased. It must decode, its product code must match a registered app class, and
        /// that app's Find must return true. Only then is the server asked for the code. A typed
        /// key such as "abcde-fghij-..." is read as "ABCDEFGHIJ..."; 25 characters when the mask is
        /// full.
        /// </summary>
        private void Btn_Manual_RequestCode_Generate_Click(object sender, EventArgs e)
        {
            // Both code boxes are cleared first, so a failure at any later step never leaves a
            // stale request or activation code on screen.
            maskedTextBox_Manual_ActiveCode.Text = "";
            maskedTextBox_Manual_RequestCode.Text = "";

            string strLicenseKey = maskedTextBox_Manual_LicenseKey.Text;
            if (string.IsNullOrWhiteSpace(strLicenseKey))
            {
                MessageBoxShow("Invalid license key");
                return;
            }

            strLicenseKey = strLicenseKey.ToUpper();

            LicenseHelper licenseHelper = new LicenseHelper();
            LicenseDecodeInfo licenseInfo = licenseHelper.DecodeLicenseKey(strLicenseKey);
            if (licenseInfo == null)
            {
                MessageBoxShow("Invalid license key");
                return;
            }

            // Only the decoded product code is upper-cased before the comparison, so a registered
            // ProductCode must already be upper case to match.
            IAppClass appClass = AppClass.AppClassLibraries.FirstOrDefault(x => x.ProductCode == licenseInfo.ProductCode.ToUpper());
            if (appClass == null)
            {
                MessageBoxShow("Invalid license key");
                return;
            }

            if (appClass.Find() == false)
            {
                MessageBoxShow($"{appClass.AppTitle} is not ready.");
                return;
            }

            try
            {
                LicenseController controller = new LicenseController(LicenseClientDefine.DataHostAddress, "https");
                LicenseResult licenseResult = controller.GetRequestCode(strLicenseKey);

                if (licenseResult.Error != (int)LicenseError.Success)
                {
                    MessageBoxShow(licenseResult.ErrorMessage);
                    return;
                }

                // The request code appears in the box only when the server reports success.
                maskedTextBox_Manual_RequestCode.Text = licenseResult.GetValue();
            }
            catch (Exception ex)
            {
                MessageBoxShow(ex.Message);
            }


            return;
        }

        /// <summary>
        /// Requires all three manual fields, each upper-cased. It repeats the key, product and app
        /// checks used when generating the request code. It then sends the key, both codes and a
        /// product description built from the matched app class.
        /// </summary>
        private void Btn_Manual_License_Active_Click(object sender, EventArgs e)
        {
            string strLicenseKey = maskedTextBox_Manual_LicenseKey.Text;
            if (string.IsNullOrWhiteSpace(strLicenseKey))
            {
                MessageBoxShow("Invalid license key");
                return;
            }

            strLicenseKey = strLicenseKey.ToUpper();

            string strRequestCode = maskedTextBox_Manual_RequestCode.Text;
            if (string.IsNullOrWhiteSpace(strRequestCode))
            {
                MessageBoxShow("Invalid Request Code");
                return;
            }
            strRequestCode = strRequestCode.ToUpper();

            string strActivationCode = maskedTextBox_Manual_ActiveCode.Text;
            if (string.IsNullOrWhiteSpace(strActivationCode))
            {
                MessageBoxShow("Invalid Activation Code");
                return;
            }
            strActivationCode = strActivationCode.ToUpper();

            // Describes the matched app class to the server: its name, description, title and
            // product code.
            ProductInfoDto productInfoDto;

            //
            // New process
            //
            LicenseHelper licenseHelper = new LicenseHelper();
            LicenseDecodeInfo licenseInfo = licenseHelper.DecodeLicenseKey(strLicenseKey);
            if (licenseInfo == null)
            {
                MessageBoxShow("Invalid license key");
                return;
            }

            IAppClass appClass = AppClass.AppClassLibraries.FirstOrDefault(x => x.ProductCode == licenseInfo.ProductCode.ToUpper());
            if (appClass == null)
            {
                MessageBoxShow("Invalid license key");
                return;
            }

            if (appClass.Find() == false)
            {
                MessageBoxShow($"{appClass.AppTitle} is not ready.");
                return;
            }

            productInfoDto = new ProductInfoDto()
            {
                Name = appClass.Name,
                Description = appClass.Description,
                Title = appClass.Title,
                ProductCode = appClass.ProductCode
            };

            try
            {
                LicenseController controller = new LicenseController(LicenseClientDefine.DataHostAddress, "https");
                LicenseInfoResult response = controller.ManualLicenseActive(strLicenseKey, strRequestCode, strActivationCode, productInfoDto);

                if (response.Error != (int)LicenseError.Success)
                {
                    MessageBoxShow(response.ErrorMessage);
                    // Only an already-activated result offers a re-activation. Any other error
                    // falls through to the refresh below.
                    if (response.Error == (int)LicenseError.AllreadyActivated)
                    {
                        if (MessageBox.Show("Do you want to re-active it?", "Active", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            // Re-activation force-removes the existing record and retries with the
                            // same key and codes. Either outcome of the retry refreshes the list
                            // before returning.
                            controller.LicenseRemoveForce(strLicenseKey);
                            response = controller.ManualLicenseActive(strLicenseKey, strRequestCode, strActivationCode, productInfoDto);
                            if (response.Error != (int)LicenseError.Success)
                            {
                                RefreshLicenseList();

                                MessageBoxShow(response.ErrorMessage);
                                return;
                            }
                            else
                            {
                                RefreshLicenseList();

                                if (response.LicenseInfo == null)
                                {
                                    MessageBoxShow("A license activation failed");
                                    return;
                                }
                                MessageBoxShow($"License: {strLicenseKey} activated");
                                return;
                            }
                        }
                        else
                        {
                            RefreshLicenseList();
                            return;
                        }
                    }
                    // Every error path ends with a refresh, so the grid matches the stored state
                    // after a failed attempt.
                    RefreshLicenseList();
                }
                else
                {
                    RefreshLicenseList();

                    if (response.LicenseInfo == null)
                    {
                        MessageBoxShow("A license activation failed");
                        return;
                    }
                    MessageBoxShow($"License: {strLicenseKey} activated");
                    // Clearing the key raises its TextChanged handler, which clears the request
                    // and activation boxes too. The next two lines find them already empty.
                    maskedTextBox_Manual_LicenseKey.Text = "";
                    maskedTextBox_Manual_RequestCode.Text = "";
                    maskedTextBox_Manual_ActiveCode.Text = "";
                }
            }
            catch (Exception ex)
            {
                MessageBoxShow(ex.Message);
            }
            return;
        }

        /// <summary>
        /// Online activation follows the same steps as the manual path: the key is checked, decoded
        /// and matched to a ready app class, and then sent to the server with the app's product
        /// code. An already-activated result can be force-removed and retried once. The key box is
        /// cleared only after a successful activation, so after a failure the key stays for another
        /// attempt.
        /// </summary>
        private async void Btn_Internet_License_Active_Click(object sender, EventArgs e)
        {
            string strLicenseKey = maskedTextBox_Internet_LicenseKey.Text;
            if (string.IsNullOrWhiteSpace(strLicenseKey))
            {
                MessageBoxShow("Invalid license key");
                return;
            }

            strLicenseKey = strLicenseKey.ToUpper();

            string strProductCode = "SSIC";

            //
            // New process
            //
            LicenseHelper licenseHelper = new LicenseHelper();
            LicenseDecodeInfo licenseInfo = licenseHelper.DecodeLicenseKey(strLicenseKey);
            if (licenseInfo == null)
            {
                MessageBoxShow("Invalid license key");
                return;
            }

            IAppClass appClass = AppClass.AppClassLibraries.FirstOrDefault(x => x.ProductCode == licenseInfo.ProductCode.ToUpper());
            if (appClass == null)
            {
                MessageBoxShow("Invalid license key");
                return;
            }

            if (appClass.Find() == false)
            {
                MessageBoxShow($"{appClass.AppTitle} is not ready.");
                return;
            }

            // The product code sent to the server is always the matched app class's own code.
            strProductCode = appClass.ProductCode;

            try
            {
                LicenseController controller = new LicenseController(LicenseClientDefine.DataHostAddress, "https");
                // Both awaits in this handler resume on the UI thread, so the refreshes and
                // message boxes that follow act on the form's own controls.
                LicenseInfoResult response = await controller.LicenseActiveAsync(strLicenseKey, strProductCode);

                if (response.Error != (int)LicenseError.Success)
                {
                    MessageBoxShow(response.ErrorMessage);
                    if (response.Error == (int)LicenseError.AllreadyActivated)
                    {
                        if (MessageBox.Show("Do you want to re-active it?", "Active", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            controller.LicenseRemoveForce(strLicenseKey);
                            response = await controller.LicenseActiveAsync(strLicenseKey, strProductCode);
                            if (response.Error != (int)LicenseError.Success)
                            {
                                RefreshLicenseList();

                                MessageBoxShow(response.ErrorMessage);
                                return;
                            }
                            else
                            {
                                RefreshLicenseList();

                                if (response.LicenseInfo == null)
                                {
                                    MessageBoxShow("A license activation failed");
                                    return;
                                }
                                MessageBoxShow($"License: {strLicenseKey} activated");
                                return;
                            }
                        }
                        else
                        {
                            RefreshLicenseList();
                            return;
                        }
                    }
                    RefreshLicenseList();
                }
                else
                {
                    RefreshLicenseList();

                    if (response.LicenseInfo == null)
                    {
                        MessageBoxShow("A license activation failed");
                        return;
                    }
                    maskedTextBox_Internet_LicenseKey.Text = "";
                    MessageBoxShow($"License: {strLicenseKey} activated");
                }
            }
            catch (Exception ex)
            {
                MessageBoxShow(ex.Message);
            }
            return;
        }

        private void DataGridView_ActiveLicenses_SelectionChanged(object sender, EventArgs e)
        {
            if (dataGridView_ActiveLicenses.SelectedRows != null && dataGridView_ActiveLicenses.SelectedRows.Count > 0)
            {

                DataGridViewRow selectedRow = dataGridView_ActiveLicenses.SelectedRows[0];
                var licenseInfo = selectedRow.DataBoundItem;

            }
        }
        /// <summary>
        /// Opens the detail dialog for the first selected row. With no row selected, nothing
        /// happens.
        /// </summary>
        private void Btn_License_Detail_Click(object sender, EventArgs e)
        {
            if (dataGridView_ActiveLicenses.SelectedRows != null && dataGridView_ActiveLicenses.SelectedRows.Count > 0)
            {

                DataGridViewRow selectedRow = dataGridView_ActiveLicenses.SelectedRows[0];
                var licenseInfo = selectedRow.DataBoundItem as LicenseInfoModel;

                LicenseDetailDlg dlg = new LicenseDetailDlg()
                {
                    LicenseInfo = licenseInfo
                };
                dlg.ShowDialog(this);
            }
        }

        /// <summary>
        /// When the event arrives on a thread other than the label's, the refresh is marshalled
        /// onto the UI thread with Invoke. This matters because changing the binding list updates
        /// the grid.
        /// </summary>
        private void License_StatusChanged(object sender, LicenseStatusChangedEventArg e)
        {
            if (label_License_Status_Message.InvokeRequired)
            {
                label_License_Status_Message.Invoke(new MethodInvoker(() =>
                {
                    RefreshLicenseList();
                }));
            }
            else
            {
                RefreshLicenseList();
            }

        }
        void MenuItem_Open_Click(object sender, EventArgs e)
        {
            Visible = true;
        }

        /// <summary>
        /// Rebuilds the grid from the licenses the controller returns and writes a summary of the
        /// counts into the status label. The status strings are compared with the enum names of
        /// Expired and Activated. Every other status is counted in the third bucket.
        /// </summary>
        void RefreshLicenseList()
        {
            int cntExpired = 0;
            int cntActivated = 0;
            int cntTrial = 0;

            // Clearing first keeps repeated refreshes from duplicating rows.
            activeLicensesBindingList.Clear();
            LicenseEntireResource entireResource = LicenseController.GetLicenses("");

            foreach (LicenseInfoModel licenseInfoModel in entireResource.Licenses)
            {
                if (licenseInfoModel.LicenseStatus == LicenseClientStatus.Expired.ToString())
                {
                    cntExpired++;
                }
                else if (licenseInfoModel.LicenseStatus == LicenseClientStatus.Activated.ToString())
                {
                    cntActivated++;
                }
                else
                {
                    cntTrial++;
                }

                activeLicensesBindingList.Add(licenseInfoModel);
            }

            if (entireResource.Licenses.Count == 0)
            {
                // With no licenses, the expiry date is shown unless the resource was created on
                // the current UTC date. That date is Created plus DemoMaxDays; with DemoMaxDays =
                // 30 and Created on day D, the message shows D + 30.
                if (entireResource.Created.Date != DateTime.UtcNow.Date)
                {
                    var trialExpireDate = entireResource.Created.AddDays(LicenseClientDefine.DemoMaxDays);
                    label_License_Status_Message.Text = $"No activated license. This software is expired by {trialExpireDate.ToShortDateString()}";

                }
                else
                {
                    label_License_Status_Message.Text = $"No activated license.";
                }

            }
            else
            {
                // Non-empty parts are joined with line breaks in a fixed order: expired,
                // activated, then other. For example, 1 expired and 2 activated give "1 expired
                // license(s)" and "2 activated license(s)" on two lines.
                string strLicenseMessage = "";
                if (cntExpired > 0)
                {
                    // A line break is added only when text is already present, so the first part
                    // starts without a leading newline.
                    strLicenseMessage = (string.IsNullOrWhiteSpace(strLicenseMessage) ? "" : strLicenseMessage + Environment.NewLine);
                    strLicenseMessage += $"{cntExpired} expired license(s)";
                }

                if (cntActivated > 0)
                {
                    strLicenseMessage = (string.IsNullOrWhiteSpace(strLicenseMessage) ? "" : strLicenseMessage + Environment.NewLine);
                    strLicenseMessage += $"{cntActivated} activated license(s)";
                }

                if (cntTrial > 0)
                {
                    strLicenseMessage = (string.IsNullOrWhiteSpace(strLicenseMessage) ? "" : strLicenseMessage + Environment.NewLine);
                    strLicenseMessage += $"{cntTrial} license(s)";
                }
                label_License_Status_Message.Text = strLicenseMessage;
            }
        }

        /// <summary>
        /// Passing the form as owner makes the message box modal to this window.
        /// </summary>
        private void MessageBoxShow(string message)
        {
            System.Windows.Forms.MessageBox.Show(this, message);
        }
    }
}
