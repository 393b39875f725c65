/*
 * A modal dialog reads an IED's configuration over FTP and lets the user choose the IED's
 * technical key from three options: the name stored in the device, the tool's SCLTechnicalKey, or
 * a custom name. Initialize must run before the dialog is shown. It opens the connection, saves
 * the FTP credentials in a table, and downloads the configuration and IO parameter files into a
 * local directory, and okButton_Click later reuses those paths and the oldConfFile flag. On OK, a
 * name that differs from the device name is written into the local file, both files are uploaded,
 * and after the device comes back the tool key is committed or rolled back. While files move,
 * CommunicationHelper events write volatile progress fields, and a background thread forwards them
 * to a small progress window every 50 ms until operationReady becomes true.
 */
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
	/// <summary>
	/// Holds the state that Initialize sets up and that okButton_Click later depends on: iedNso,
	/// the temporary file paths and oldConfFile.
	/// </summary>
	public class IEDNameSetter : Form
	{
		/// <summary>
		/// If the device reports this name or DEFAULT_IED_NAME2 (compared ignoring case),
		/// Initialize preselects the tool-key radio instead of the device-name radio.
		/// </summary>
		private const string DEFAULT_IED_NAME = "RIO600";
		private const string DEFAULT_IED_NAME2 = "BAY1";

		/// <summary>
		/// Absolute path on the device from which Initialize reads the IO parameters.
		/// </summary>
		private const string IOPARAM_REMOTEFILE = "C:\\IOParams_Backup.xml";
		/// <summary>
		/// Local file name for the downloaded IO parameters, and the remote name used when an
		/// old-format configuration is written back.
		/// </summary>
		private const string IOPARAM_FILETOWRITE = "IOParams.xml";
		/// <summary>
		/// Local file name for the downloaded configuration, and the remote name used when an
		/// old-format configuration is written back.
		/// </summary>
		private const string CONFIG_REMOTEFILE = "RioConf.xml";
		/// <summary>
		/// Longest technical key accepted. okButton_Click raises it to 60 for Edition2 IEDs and
		/// longer names are cut to this length, so once raised it stays at 60 for the life of the
		/// form.
		/// </summary>
		int MaxLenTechKey = 32; //Default length in 1.1 and lesser versions
		/// <summary>
		/// Only its directory is used, as the folder for the two downloaded files.
		/// </summary>
		string tempFileLocation = "";
		string tempIOparamFileLocation = "";
		string tempConfFileLocation = "";
		/// <summary>
		/// Set only by Initialize, so okButton_Click fails if Initialize was never called.
		/// </summary>
		IPCMNavigatorStructureObject iedNso = null;
		System.Threading.Thread updaterThread;
		/// <summary>
		/// Replaced with a fresh control each time a progress window is built;
		/// UpdateCurrentProgress writes to whichever instance is current.
		/// </summary>
		ProgressBar pBar = new ProgressBar();
		Label lab = new Label();
		/// <summary>
		/// Table and property names under which the FTP user and password are saved after a
		/// successful connect and removed again.
		/// </summary>
		private const string _tableName = "PD_IEDValue";
		private const string _userNameProp = "STKUsername";
		private const string _passwdProp = "STKPassword";
		/// <summary>
		/// Volatile because commHelper_OnUpdateEvent writes these fields and a callback queued from
		/// the polling thread reads them.
		/// </summary>
		volatile int currentProgress = 0;
		volatile string currentProgressLabelText = "";
		/// <summary>
		/// Loop condition for GUIUpdaterThreadStart. It must be set to false before the thread
		/// starts, or the loop exits at once; setting it to true stops the polling.
		/// </summary>
		bool operationReady = true;
		/// <summary>
		/// Copied from commHelper.TempOldConfFileVersion after the reads. When true, okButton_Click
		/// uploads to the fixed remote file names.
		/// </summary>
		bool oldConfFile = false;
		ConPackUtilitiesRIO conpackUtilities = null;
		CommunicationHelper commHelper = null;
		/// <summary>
		/// Shared lookup for every message, caption and window title string shown by this dialog.
		/// </summary>
		private static ResourceManager resourceManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Dyn_ConPackUtilities", Assembly.GetExecutingAssembly());

		public IEDNameSetter()
		{

			// InitializeComponent runs before conpackUtilities is created, and every later member
			// that touches credentials uses that instance.
			StartPosition = FormStartPosition.CenterParent;
			InitializeComponent();
			conpackUtilities = new ConPackUtilitiesRIO();
		}

		/// <summary>
		/// Reads the configuration from the IED and fills in the name choices.
		/// </summary>
		/// <param name="nso"></param>
		/// <param name="silentMode"></param>
		/// <returns></returns>
		public bool Initialize(IPCMNavigatorStructureObject nso, bool silentMode)
		{
			// Returns true only if the user confirms, the export check passes, the device is
			// online, both files are read and the device name is parsed. Module-mismatch rules
			// depend on whether the IED version is below 1.2 or at least 1.2.
			commHelper = new CommunicationHelper(nso);
			iedNso = nso;
			//Delete password and username from references table
			conpackUtilities.RemoveIedUserPassword(iedNso, _tableName, _userNameProp, _passwdProp);
			string iedName = "";
			DialogResult result = DialogResult.Cancel;
			bool operationSuccessful = false;
			string t_sTechnicalKey = "";
			string user = ConPackUtilitiesRIO.FTP_USER_NAME;
			string pass = ConPackUtilitiesRIO.FTP_PASSWORD;
			string tmpFilePath = "";
			string moduleConfigurationFilePath = string.Empty;
			Version requiredIEDVersion = null;

			// Choosing Cancel skips all work and returns false without opening any connection.
			result = MessageBox.Show(resourceManager.GetString("dlgSetIEDName_text"), resourceManager.GetString("dlgSetIEDName_info"), MessageBoxButtons.OKCancel);

			if (result == DialogResult.OK)
			{
				// If the export check fails, the method returns before the progress window or
				// polling thread exists, so neither needs cleanup.
				if (false == ConPackUtilitiesRIO.ExportConfigurationIedOpeation(nso))
				{
					return false;
				}
				if (commHelper.IsDeviceOnline(nso) == false)
				{
					MessageBox.Show(resourceManager.GetString("deviceOffline"), resourceManager.GetString("dlgSetIEDName_caption"), MessageBoxButtons.OK);

					return false;
				}

				// The handler is subscribed before any transfer, so read progress reaches the
				// progress fields.
				commHelper.OnUpdateEvent += new CommunicationHelper.UpdateEventHandler(commHelper_OnUpdateEvent);

				Form upd = new Form();
				upd.SuspendLayout();
				upd.Height = 80;
				upd.Width = 400;
				upd.ShowIcon = false;
				upd.ShowInTaskbar = false;
				upd.MaximizeBox = false;
				upd.MinimizeBox = false;
				upd.ControlBox = false;
				upd.FormBorderStyle = FormBorderStyle.FixedToolWindow;
				upd.Text = resourceManager.GetString("readConf");
				upd.TopMost = true;
				upd.StartPosition = FormStartPosition.CenterScreen;

				pBar = new ProgressBar();
				pBar.Visible = true;
				pBar.Minimum = 0;
				pBar.Maximum = 100;
				pBar.Value = 0;
				pBar.Step = 1;
				pBar.Dock = DockStyle.Top;

				lab = new Label();
				lab.Size = new System.Drawing.Size(upd.Width, 23);
				lab.Dock = DockStyle.Bottom;
				lab.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
				lab.AutoSize = false;

				upd.Controls.Add(pBar);
				upd.Controls.Add(lab);
				upd.ResumeLayout();
				upd.Show();

				// For example, if GetADFilePath returns a file in folder D, the downloads land in
				// D\RioConf.xml and D\IOParams.xml.
				tempFileLocation = ConPackUtilitiesRIO.GetADFilePath(nso);
				tempConfFileLocation = Path.Combine(Path.GetDirectoryName(tempFileLocation), CONFIG_REMOTEFILE);
				tempIOparamFileLocation = Path.Combine(Path.GetDirectoryName(tempFileLocation), IOPARAM_FILETOWRITE);


				updaterThread = new System.Threading.Thread(GUIUpdaterThreadStart);
				updaterThread.IsBackground = true;
				// operationReady is cleared before Start so the polling loop runs at least until
				// the reads finish.
				operationReady = false;
				updaterThread.Start();
				try
				{
					if (null == nso)
						throw new System.Exception("IPCMNavigatorStructureObject null");
					// The progress window stays non-topmost only while the connection opens. user
					// and pass are passed by ref, and the values that come back are saved and used
					// for every read.
					upd.TopMost = false;
					operationSuccessful = commHelper.OpenFTPConnection(nso, ref user, ref pass, ConPackUtilitiesRIO.ConnPackDispatcher.Any, false);
					upd.TopMost = true;
					if (operationSuccessful)
					{
						conpackUtilities.SaveIedUserPassword(nso, _tableName, _userNameProp, _passwdProp, user, pass);

						///STK to Tool module mismatch check for IEDs whose version is less than 1.2
						conpackUtilities.DownloadHWComposFile(nso, out moduleConfigurationFilePath);

						// The configuration read passes only the local path; the IO parameter
						// reads below also pass the remote path IOPARAM_REMOTEFILE.
						operationSuccessful = commHelper.ReadFileFromIED(nso, tempConfFileLocation, user, pass, silentMode);
						if (commHelper != null)
						{
							commHelper.FTPClose();
						}
						if (!operationSuccessful)
						{
							operationSuccessful = false;
							MessageBox.Show(resourceManager.GetString("configFileNotFound"), resourceManager.GetString("dlgSetIEDName_caption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
						else
						{
							requiredIEDVersion = System.Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));
							// Below version 1.2, a module mismatch stops the process before the IO
							// parameters are read; at 1.2 or later the mismatch is checked only
							// after the device name has been parsed.
							if (requiredIEDVersion < new Version(1, 2))
							{
								if (conpackUtilities.IsModuleMismatch(moduleConfigurationFilePath))
								{
									operationSuccessful = false;
									MessageBox.Show(resourceManager.GetString("invalidConfiguration"), resourceManager.GetString("dlgSetIEDName_caption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
								}
								if (operationSuccessful)
									operationSuccessful = commHelper.ReadFileFromIED(nso, IOPARAM_REMOTEFILE, tempIOparamFileLocation, user, pass, silentMode);
							}
							else
							{
								operationSuccessful = commHelper.ReadFileFromIED(nso, IOPARAM_REMOTEFILE, tempIOparamFileLocation, user, pass, silentMode);
							}
						}
						// Recorded whether or not the reads succeeded, because okButton_Click
						// chooses its upload form from this flag.
						if (commHelper.TempOldConfFileVersion == true) oldConfFile = true;
						else oldConfFile = false;
					}
					else
					{
						// A failed connection removes any stored credentials, so none remain for
						// this IED.
						conpackUtilities.RemoveIedUserPassword(nso, _tableName, _userNameProp, _passwdProp);

						new PCMToolMessage($"{ Dyn_ConPackUtilities.FailedToSetTechnicalKey} ", Category.OK);
					}
				}
				catch (Exception ex)
				{
					new PCMToolMessage("FTP read failed. " + ex.Message, Category.ERROR);
					upd.TopMost = true;
				}
				if (!operationSuccessful)
				{
					new PCMToolMessage(resourceManager.GetString("setIEDNameFailure"), Category.WARNING);
					new PCMToolMessage(resourceManager.GetString("establishCommunication"), Category.INFORMATION);
				}

				//Get IEDName from the configuration file
				if (operationSuccessful)
				{
					try
					{
						// Takes the iedName attribute of the first ConnectedAP element. If there
						// is no such element or attribute, an exception is thrown, logged in the
						// catch, and the result becomes false.
						iedName = XMLHandler.GetXPathNodes(tempConfFileLocation, "/SCL/Communication/SubNetwork/ConnectedAP")[0].Attributes["iedName"].Value;
						operationSuccessful = true;
						///STK to Tool module mismatch check for IEDs whose version is above 1.2
						if (requiredIEDVersion >= new Version(1, 2))
						{
							// At version 1.2 or later a mismatch always fails the dialog.
							// Answering Yes only copies the device name into SCLTechnicalKey and
							// reads it back to confirm the change.
							if (conpackUtilities.IsModuleMismatch(moduleConfigurationFilePath))
							{
								operationSuccessful = false;
								// Set the SCLTechnicalKey to IED name found in readed scd file
								if (MessageBox.Show(string.Format(resourceManager.GetString("SetTKinModuleMismatch"), iedName), resourceManager.GetString("dlgSetIEDName_caption"), MessageBoxButtons.YesNo, MessageBoxIcon.Question).Equals(DialogResult.Yes))
								{
									if (!string.IsNullOrEmpty(iedName))
									{
										if (iedNso.Dso.HasProperty("SCLTechnicalKey")) iedNso.Dso.SetPropertyValue("SCLTechnicalKey", iedName);
									}

									if (iedNso.Dso.HasProperty("SCLTechnicalKey"))
									{
										if (string.Compare(iedNso.Dso.GetPropertyValue("SCLTechnicalKey").ToString(), iedName, StringComparison.InvariantCulture) == 0)
										{
											new PCMToolMessage("setTechnicalKeySucceeded", Category.ERROR);
											MessageBox.Show(resourceManager.GetString("setTechnicalKeySucceeded"), resourceManager.GetString("dlgSetIEDName_caption"), MessageBoxButtons.OK, MessageBoxIcon.Information);
										}
										else
											new PCMToolMessage(resourceManager.GetString("setIEDNameFailure"), Category.WARNING);
									}
								}
							}
						}
					}
					catch (Exception ex)
					{
						new PCMToolMessage("Could not get iedName from " + tempConfFileLocation + ". " + ex.Message, Category.ERROR);
						operationSuccessful = false;
					}
				}
				if (operationSuccessful)
				{
					currentNameBox.Text = iedName;

					// Sync the CBParameter SCLTechnicalKey
					if (nso.Dso.HasProperty("SCLTechnicalKey"))
					{
						t_sTechnicalKey = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
					}
					pcmNameBox.Text = t_sTechnicalKey;

					// For example, a device name of "bay1" matches DEFAULT_IED_NAME2 ignoring
					// case, so the tool key is offered as the default choice.
					if (String.Compare(iedName, DEFAULT_IED_NAME, StringComparison.InvariantCultureIgnoreCase) == 0 || String.Compare(iedName, DEFAULT_IED_NAME2, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						pcmNameRadio.Checked = true;
					}
					else
					{
						currentNameRadio.Checked = true;
					}
					// The custom box stays disabled until customNameRadio_CheckedChanged enables
					// it.
					customNameBox.Enabled = false;

				}
				// The polling loop is stopped before the progress window is closed and disposed.
				operationReady = true;
				try
				{
					if (File.Exists(tmpFilePath))
						File.Delete(tmpFilePath);
				}
				catch
				{
				}// Best effort attempt
				updaterThread.Abort();
				upd.Close();
				upd.Dispose();
				updaterThread = null;
			}


			return operationSuccessful;

		}

		void commHelper_OnUpdateEvent(UpdateEventEventArgs e)
		{
			// A status of OK shows the percentage, for example Message "Reading" with Percentage
			// 40 gives "Reading 40/100". Any other status fills the bar and shows only the
			// message.
			if (e.Status == UpdateEventEventArgs.UpdateStatus.OK)
			{
				currentProgress = e.Percentage;
				currentProgressLabelText = e.Message + " " + e.Percentage + "/100";
			}
			else
			{
				currentProgress = pBar.Maximum;
				currentProgressLabelText = e.Message;
			}
			// Processes pending window messages on the calling thread while a transfer is in
			// progress.
			Application.DoEvents();
		}

		void UpdateCurrentProgress()
		{
			// Runs on the thread that owns pBar. The value must stay within Minimum 0 to Maximum
			// 100.
			pBar.Value = currentProgress;
			lab.Text = currentProgressLabelText;
			Refresh();
		}

		void GUIUpdaterThreadStart()
		{
			while (!operationReady)
			{
				// BeginInvoke queues the update on pBar's owning thread without waiting, so this
				// loop never blocks on the UI.
				pBar.BeginInvoke(new MethodInvoker(UpdateCurrentProgress));
				System.Threading.Thread.Sleep(50);
			}
		}

		private void customNameRadio_CheckedChanged(object sender, EventArgs e)
		{
			// The custom text box is editable only while its radio is checked, and it receives
			// focus when selected.
			if (customNameRadio.Checked)
			{
				customNameBox.Enabled = true;
				customNameBox.Focus();
			}
			else
				customNameBox.Enabled = false;
		}

		/// <summary>
		/// okButton has DialogResult OK. Every early exit here replaces it with Retry or Abort, and
		/// that value is what the ShowDialog caller receives.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{

			string user = ConPackUtilitiesRIO.FTP_USER_NAME;
			string pass = ConPackUtilitiesRIO.FTP_PASSWORD;
			string toolIPAddress = string.Empty;
			string newIedName = pcmNameBox.Text;
			string currentIedName = string.Empty;
			string tmpFilePath = string.Empty;
			string moduleConfigurationFilePath = string.Empty;
			string sCLTechnicalKey = string.Empty;
			bool success = false;
			bool operationSuccessful = false;
			string ipMask;
			string gateway;
			string firstDHCPIPAddress;

			// A new helper is created, so the update handler attached in Initialize does not apply
			// here and is attached again before the upload.
			commHelper = new CommunicationHelper(iedNso);
			SclEdition.Scl61850Editions sclEditionOfIed = iedNso.GetSclEdition(SclEdition.Of.IED);
			if (sclEditionOfIed == SclEdition.Scl61850Editions.Edition2)
			{
				MaxLenTechKey = 60;
			}
			currentIedName = currentNameBox.Text;
			// illegalChars matches any character other than letters, digits or underscore, and
			// digitCheck matches a leading digit. For example, "Bay-1" and "1Bay" are rejected,
			// while "_Bay1" passes both checks but is refused further on.
			System.Text.RegularExpressions.Regex illegalChars = new System.Text.RegularExpressions.Regex(@"[^a-zA-Z_0-9]");
			System.Text.RegularExpressions.Regex digitCheck = new System.Text.RegularExpressions.Regex(@"^[0-9]");


			// Unless the device name is kept, the stored credentials are cleared before
			// reconnecting, and they are saved again if the connection succeeds.
			if (!currentNameRadio.Checked)
			{
				//Delete password and username from references table
				conpackUtilities.RemoveIedUserPassword(iedNso, _tableName, _userNameProp, _passwdProp);

			}

			TopMost = false;
			// If the connection fails, the dialog closes with Abort before any name is validated
			// or written.
			success = commHelper.OpenFTPConnection(iedNso, ref user, ref pass, ConPackUtilitiesRIO.ConnPackDispatcher.Any, false);
			if (success)
			{
				conpackUtilities.SaveIedUserPassword(iedNso, _tableName, _userNameProp, _passwdProp, user, pass);
				if (commHelper != null)
				{
					commHelper.FTPClose();
				}
			}
			else
			{
				conpackUtilities.RemoveIedUserPassword(iedNso, _tableName, _userNameProp, _passwdProp);
				DialogResult = DialogResult.Abort;
				return;
			}

			///STK to Tool module mismatch check
			conpackUtilities.DownloadHWComposFile(iedNso, out moduleConfigurationFilePath);
			// With no module mismatch, the name is validated and possibly written to the device.
			// With a mismatch, only the current-name choice is allowed, and it updates only the
			// tool key. Any other choice fails with invalidConfiguration.
			if (!conpackUtilities.IsModuleMismatch(moduleConfigurationFilePath))
			{
				// This checks to see if that the technical key follows the standard prescribed by IEC 61850-6.
				// The name is limited to starting with a letter or an underscore ("_"), and then letters, digits and underscore.
				#region technical key validation
				if (pcmNameRadio.Checked)
				{
					newIedName = pcmNameBox.Text;

					if (illegalChars.IsMatch(newIedName) || digitCheck.IsMatch(newIedName) || newIedName.Equals(""))
					{
						MessageBox.Show(resourceManager.GetString("illegalChars"), resourceManager.GetString("dlgSetIEDName_caption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
						DialogResult = DialogResult.Retry;
						return;
					}
				}
				else if (customNameRadio.Checked)
				{
					if (illegalChars.IsMatch(customNameBox.Text) || digitCheck.IsMatch(customNameBox.Text) || customNameBox.Text.Equals(""))
					{
						MessageBox.Show(resourceManager.GetString("illegalChars"), resourceManager.GetString("dlgSetIEDName_caption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
						DialogResult = DialogResult.Retry;
						return;
					}
				}
				#endregion

				// Update only if the option to use current IED name is NOT selected
				if (pcmNameRadio.Checked || customNameRadio.Checked)
				{
					#region Validate and truncate the name selected for technical key
					// For example, a 40-character custom name on a non-Edition2 IED keeps its
					// first 32 characters, and the user is shown the truncated result.
					if (customNameRadio.Checked)
					{
						tmpFilePath = customNameBox.Text;
						if (tmpFilePath.Length > MaxLenTechKey)
						{
							tmpFilePath = tmpFilePath.Substring(0, MaxLenTechKey);
							MessageBox.Show(resourceManager.GetString("maxLenTechKeyError") + Convert.ToString(MaxLenTechKey) + " characters.\nHence it is truncated to '" + tmpFilePath + "'.", resourceManager.GetString("dlgSetIEDName_caption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						newIedName = tmpFilePath;
					}
					if (pcmNameRadio.Checked)
					{
						tmpFilePath = pcmNameBox.Text;
						if (tmpFilePath.Length > MaxLenTechKey)
						{
							tmpFilePath = tmpFilePath.Substring(0, MaxLenTechKey);
							MessageBox.Show(resourceManager.GetString("maxLenTechKeyError") + Convert.ToString(MaxLenTechKey) + " characters.\nHence it is truncated to '" + tmpFilePath + "'.", resourceManager.GetString("dlgSetIEDName_caption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						newIedName = tmpFilePath;
					}
					#endregion

					//Sync the SCLTechnicalKey
					if (iedNso.Dso.HasProperty("SCLTechnicalKey"))
					{
						// The previous key is saved so it can be restored if the device rejects
						// the new configuration or does not reconnect.
						sCLTechnicalKey = iedNso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
					}
					// Validation has already rejected empty names, so Substring(0, 1) is safe
					// here. A leading underscore passes the regexes but is refused here with
					// Retry.
					if (!newIedName.Substring(0, 1).Equals("_"))
					{
						// The device is rewritten only if the new name differs from its current
						// name ignoring case; otherwise only the tool key is updated, in the
						// branch further down.
						if (String.Compare(newIedName, currentIedName, StringComparison.InvariantCultureIgnoreCase) != 0 && DialogResult != DialogResult.Abort)
						{
							// Update only if the option to change the name is selected
							#region Name Change on both ports
							// See if we have a connection OK. If we don't, don't go any further
							if (commHelper.IsDeviceOnline(iedNso) == false)
							{
								MessageBox.Show(resourceManager.GetString("deviceOffline"), resourceManager.GetString("dlgSetIEDName_caption"), MessageBoxButtons.OK);
								DialogResult = DialogResult.Abort;
								return;
							}
							try
							{
								DRAVEVIO.PCM.Communication.PCMCommunicationWrapper m_cm = null;
								try
								{
									if (null == m_cm)
									{
										m_cm = new DRAVEVIO.PCM.Communication.PCMCommunicationWrapper();
									}
								}
								catch
								{
								}
								try
								{
									// If the selected IP address cannot be read, the method logs
									// an error and aborts before the local file is changed.
									toolIPAddress = m_cm.GetSelectedIPAddress(iedNso);
								}
								catch
								{
									new PCMToolMessage("Getting active IP address from communication wrapper failed.", Category.ERROR);
									DialogResult = DialogResult.Abort;
									return;
								}
							}
							catch 
							{
							}
							ipMask = "";
							gateway = "";
							firstDHCPIPAddress = "";

							// The tool key is set and read back before the file is rewritten; if
							// it does not take, nothing is uploaded.
							if (!(SetandCheckUniqueTechnicalKey(iedNso, newIedName)))
							{
								new PCMToolMessage(resourceManager.GetString("setIEDNameFailure"), Category.WARNING);
								new PCMToolMessage(resourceManager.GetString("establishCommunication"), Category.INFORMATION);
								DialogResult = DialogResult.Abort;
								return;
							}
							try
							{
								// Rewrites the local configuration downloaded by Initialize,
								// replacing currentIedName with newIedName and using the tool IP
								// and the empty mask, gateway and DHCP values. Any exception
								// aborts the dialog.
								conpackUtilities.ChangeSCLTechnicalKey(tempConfFileLocation, currentIedName, newIedName, toolIPAddress, ipMask, gateway, firstDHCPIPAddress, "192.168.2.10", "");
							}
							catch
							{
								DialogResult = DialogResult.Abort;
								return;
							}

							commHelper.OnUpdateEvent += new CommunicationHelper.UpdateEventHandler(commHelper_OnUpdateEvent);

							Form upd = new Form();
							upd.SuspendLayout();
							upd.Height = 80;
							upd.Width = 400;
							upd.ShowIcon = false;
							upd.ShowInTaskbar = false;
							upd.MaximizeBox = false;
							upd.MinimizeBox = false;
							upd.ControlBox = false;
							upd.Text = resourceManager.GetString("writeConf");
							upd.TopMost = true;
							upd.StartPosition = FormStartPosition.CenterScreen;


							pBar = new ProgressBar();
							pBar.Visible = true;
							pBar.Minimum = 0;
							pBar.Maximum = 100;
							pBar.Value = 0;
							pBar.Step = 1;
							pBar.Dock = DockStyle.Top;

							lab = new Label();
							lab.Size = new System.Drawing.Size(upd.Width, 23);
							lab.Dock = DockStyle.Bottom;
							lab.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
							lab.AutoSize = false;

							upd.Controls.Add(pBar);
							upd.Controls.Add(lab);
							upd.FormBorderStyle = FormBorderStyle.FixedToolWindow;
							upd.ResumeLayout();
							upd.Show();
							updaterThread = new System.Threading.Thread(GUIUpdaterThreadStart);
							updaterThread.IsBackground = true;
							operationReady = false;
							updaterThread.Start();
							try
							{
								upd.TopMost = false;
								// Old-format configurations are uploaded to the fixed remote
								// names; otherwise only the local paths are passed. The && means
								// the IO parameters are not sent if the configuration upload
								// fails.
								if (oldConfFile)
								{
									// Write conffile 
									success = commHelper.WriteFileToIED(iedNso, CONFIG_REMOTEFILE, tempConfFileLocation, user, pass, false);
									// Write IOParams.xml.
									success = success && commHelper.WriteFileToIED(iedNso, IOPARAM_FILETOWRITE, tempIOparamFileLocation, user, pass, false);
								}
								else
								{
									success = commHelper.WriteFileToIED(iedNso, tempConfFileLocation, user, pass, false);
									success = success && commHelper.WriteFileToIED(iedNso, tempIOparamFileLocation, user, pass, false);
								}

								// This flag records only that no exception was thrown; success
								// decides which branch runs next.
								operationSuccessful = true;
								upd.TopMost = true;
							}
							catch (Exception ex)
							{
								new PCMToolMessage(resourceManager.GetString("ftpReadFailed") + ex.Message, Category.ERROR);
								success = false;
								upd.TopMost = true;
							}
							if (!success)
							{
								new PCMToolMessage(resourceManager.GetString("setIEDNameFailure"), Category.WARNING);
								new PCMToolMessage(resourceManager.GetString("establishCommunication"), Category.INFORMATION);
								DialogResult = DialogResult.Abort;
								operationReady = true;
								updaterThread.Abort();
								upd.Close();
								upd.Dispose();
								updaterThread = null;
							}
							else
							{
								try
								{
									if (operationSuccessful)
									{
										new PCMToolMessage(resourceManager.GetString("wait") + resourceManager.GetString("iedReboot"), Category.INFORMATION);
										// After the upload, this waits for the device to
										// reconnect. The new key is kept only if the device
										// reconnects and accepts the configuration; otherwise the
										// saved key is restored.
										success = ConPackUtilitiesRIO.IsIEDConnectedAfterWrite(iedNso);
										if (success)
										{
											string String_IEDConfigurationVersion = "";
											if (conpackUtilities.IsConfigurationAcceptedByDevice(iedNso))
											{
												if (iedNso.Dso.HasProperty("SCLTechnicalKey")) iedNso.Dso.SetPropertyValue("SCLTechnicalKey", newIedName);

												new PCMToolMessage("IED reboot successful.", Category.INFORMATION);
												DialogResult = DialogResult.OK;

											}
											else
											{
												if (iedNso.Dso.HasProperty("SCLTechnicalKey")) iedNso.Dso.SetPropertyValue("SCLTechnicalKey", sCLTechnicalKey);

												new PCMToolMessage(resourceManager.GetString("setIEDNameFailure"), Category.WARNING);
												DialogResult = DialogResult.Abort;
											}
										}//if (success)
										else // if (!success)
										{
											if (iedNso.Dso.HasProperty("SCLTechnicalKey")) iedNso.Dso.SetPropertyValue("SCLTechnicalKey", sCLTechnicalKey);

											new PCMToolMessage(resourceManager.GetString("communicationFailedAfterWriteOperation"), Category.WARNING);
											DialogResult = DialogResult.Abort;
										}
									}//if (operationSuccessful)
								}
								catch (Exception ex)
								{
									MessageBox.Show(resourceManager.GetString("rebootingFailedPleaseRebootDevice"), resourceManager.GetString("dlgSetIEDName_caption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
									new PCMToolMessage("okButton_Click: " + ex.Message, Category.ERROR);
									DialogResult = DialogResult.Abort;
								}
								finally
								{
									// Runs on every outcome of the reboot check: it stops polling,
									// closes the progress window and hides this dialog.
									operationReady = true;
									updaterThread.Abort();
									upd.Close();
									upd.Dispose();
									this.Visible = false;
									updaterThread = null;
								}
							}
							#endregion
						}
						// Update the previous PCM-Tool bay Technical key
						else if (String.Compare(sCLTechnicalKey, newIedName, StringComparison.InvariantCultureIgnoreCase) != 0)
						{
							// The device name already matches, so only the tool key changes, and
							// no upload or reboot takes place.
							if (!(SetandCheckUniqueTechnicalKey(iedNso, newIedName)))
							{
								new PCMToolMessage(resourceManager.GetString("setIEDNameFailure"), Category.WARNING);
								new PCMToolMessage(resourceManager.GetString("establishCommunication"), Category.INFORMATION);
								DialogResult = DialogResult.Abort;
								return;
							}
						}
					}
					else
					{
						MessageBox.Show(resourceManager.GetString("errStrtngWt_1") + "\r\n" + resourceManager.GetString("errStrtngWt_2"), resourceManager.GetString("dlgSetIEDName_caption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
						DialogResult = DialogResult.Retry;
						return;
					}

				}
				//Current name radio selected
				if (currentNameRadio.Checked)
				{
					// Update only if the currentNameRadio name differs from the technical key name
					if (String.Compare(currentIedName, newIedName, StringComparison.InvariantCultureIgnoreCase) != 0 && DialogResult != DialogResult.Abort)
					{
						// Sets the tool key to the device's current name. If the read-back
						// matches, the OPC server is restarted; a mismatch sets Abort, but the
						// restart still runs.
						if (!(SetandCheckUniqueTechnicalKey(iedNso, currentIedName)))
						{
							new PCMToolMessage(resourceManager.GetString("setIEDNameFailure"), Category.WARNING);
							new PCMToolMessage(resourceManager.GetString("establishCommunication"), Category.INFORMATION);
							DialogResult = DialogResult.Abort;
							return;
						}
						if (iedNso.Dso.HasProperty("SCLTechnicalKey"))
						{
							if (String.Compare(iedNso.Dso.GetPropertyValue("SCLTechnicalKey").ToString(), currentIedName, StringComparison.InvariantCulture) == 0)
							{
								new PCMToolMessage("SCLTechnicalKey changed succesfully.", Category.ERROR);
							}
							else
							{
								DialogResult = DialogResult.Abort;
								new PCMToolMessage(resourceManager.GetString("setIEDNameFailure"), Category.WARNING);
							}
							commHelper.RestartOPCServer(iedNso);
						}
					}
				}
			}

			else if (currentNameRadio.Checked)
			{
				// Update only if the currentNameRadio name differs from the technical key name
				if (String.Compare(currentIedName, newIedName, StringComparison.InvariantCultureIgnoreCase) != 0 && DialogResult != DialogResult.Abort)
				{
					// In the mismatch path the key is set directly, without
					// SetandCheckUniqueTechnicalKey, and an empty device name leaves the key
					// unchanged.
					if (!string.IsNullOrEmpty(currentIedName))
					{
						if (iedNso.Dso.HasProperty("SCLTechnicalKey")) iedNso.Dso.SetPropertyValue("SCLTechnicalKey", currentIedName);
					}

					if (iedNso.Dso.HasProperty("SCLTechnicalKey"))
					{
						if (String.Compare(iedNso.Dso.GetPropertyValue("SCLTechnicalKey").ToString(), currentIedName, StringComparison.InvariantCulture) == 0)
						{
							new PCMToolMessage("SCLTechnicalKey changed succesfully.", Category.ERROR);
						}
						else
						{
							DialogResult = DialogResult.Abort;
							new PCMToolMessage(resourceManager.GetString("setIEDNameFailure"), Category.WARNING);
						}
						commHelper.RestartOPCServer(iedNso);
					}
				}
			}
			else
			{
				MessageBox.Show(resourceManager.GetString("invalidConfiguration"), resourceManager.GetString("dlgSetIEDName_caption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				new PCMToolMessage(resourceManager.GetString("invalidConfiguration"), Category.WARNING);
				DialogResult = DialogResult.Abort;
			}

			try
			{
				// Runs on every path that reaches the end of the method. Errors are swallowed so
				// they cannot turn into a click failure.
				if (File.Exists(moduleConfigurationFilePath))
					File.Delete(moduleConfigurationFilePath);
				if (File.Exists(tempConfFileLocation))
					File.Delete(tempConfFileLocation);
				conpackUtilities.RemoveIedUserPassword(iedNso, _tableName, _userNameProp, _passwdProp);
			}
			catch { } // Best effort attempt          
		}

		/// <summary>
		/// Set and check the uniqueness of the technical key
		/// </summary>
		/// <param name="iedNso"></param>
		/// <param name="technicalKey"></param>
		/// <returns></returns>
		static bool SetandCheckUniqueTechnicalKey(IPCMNavigatorStructureObject iedNso, string technicalKey)
		{
			// An empty key returns true without touching the property. Otherwise the key is set,
			// if the property exists, and read back, and the result is false only when the
			// read-back differs. An exception is logged, and the result is still true.
			bool operationSuccessful = true;
			try
			{
				if (!string.IsNullOrEmpty(technicalKey))
				{
					if (iedNso.Dso.HasProperty("SCLTechnicalKey")) iedNso.Dso.SetPropertyValue("SCLTechnicalKey", technicalKey);

					if (iedNso.Dso.GetPropertyValue("SCLTechnicalKey").ToString() == technicalKey)
					{
						operationSuccessful = true;
					}
					else if (iedNso.Dso.GetPropertyValue("SCLTechnicalKey").ToString() != technicalKey)
					{
						operationSuccessful = false;
					}
				}
			}
			catch (Exception ex)
			{
				new PCMToolMessage("Failing to check whether technical unique or not " + ex.Message, Category.ERROR);
			}
			return operationSuccessful;
		}

		private void customNameRadio_Click(object sender, EventArgs e)
		{

		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Each radio pairs with the text box beneath it: the device's current name, the tool
		/// technical key, and a custom name; okButton_Click acts on whichever radio is checked.
		/// </summary>
		private System.Windows.Forms.Label headerLabel;
		private System.Windows.Forms.RadioButton currentNameRadio;
		private System.Windows.Forms.RadioButton pcmNameRadio;
		private System.Windows.Forms.RadioButton customNameRadio;
		private System.Windows.Forms.TextBox currentNameBox;
		private System.Windows.Forms.TextBox pcmNameBox;
		private System.Windows.Forms.TextBox customNameBox;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Splitter splitter1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				//Delete password and username from references table
				conpackUtilities.RemoveIedUserPassword(iedNso, _tableName, _userNameProp, _passwdProp);

				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IEDNameSetter));
			this.headerLabel = new System.Windows.Forms.Label();
			this.currentNameRadio = new System.Windows.Forms.RadioButton();
			this.pcmNameRadio = new System.Windows.Forms.RadioButton();
			this.customNameRadio = new System.Windows.Forms.RadioButton();
			this.currentNameBox = new System.Windows.Forms.TextBox();
			this.pcmNameBox = new System.Windows.Forms.TextBox();
			this.customNameBox = new System.Windows.Forms.TextBox();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.SuspendLayout();
			// 
			// headerLabel
			// 
			resources.ApplyResources(this.headerLabel, "headerLabel");
			this.headerLabel.Name = "headerLabel";
			// 
			// currentNameRadio
			// 
			resources.ApplyResources(this.currentNameRadio, "currentNameRadio");
			this.currentNameRadio.Name = "currentNameRadio";
			this.currentNameRadio.TabStop = true;
			this.currentNameRadio.UseVisualStyleBackColor = true;
			// 
			// pcmNameRadio
			// 
			resources.ApplyResources(this.pcmNameRadio, "pcmNameRadio");
			this.pcmNameRadio.Name = "pcmNameRadio";
			this.pcmNameRadio.TabStop = true;
			this.pcmNameRadio.UseVisualStyleBackColor = true;
			// 
			// customNameRadio
			// 
			resources.ApplyResources(this.customNameRadio, "customNameRadio");
			this.customNameRadio.Name = "customNameRadio";
			this.customNameRadio.TabStop = true;
			this.customNameRadio.UseVisualStyleBackColor = true;
			this.customNameRadio.CheckedChanged += new System.EventHandler(this.customNameRadio_CheckedChanged);
			this.customNameRadio.Click += new System.EventHandler(this.customNameRadio_Click);
			// 
			// currentNameBox
			// 
			resources.ApplyResources(this.currentNameBox, "currentNameBox");
			this.currentNameBox.Name = "currentNameBox";
			// 
			// pcmNameBox
			// 
			resources.ApplyResources(this.pcmNameBox, "pcmNameBox");
			this.pcmNameBox.Name = "pcmNameBox";
			// 
			// customNameBox
			// 
			resources.ApplyResources(this.customNameBox, "customNameBox");
			this.customNameBox.Name = "customNameBox";
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// splitter1
			// 
			resources.ApplyResources(this.splitter1, "splitter1");
			this.splitter1.Name = "splitter1";
			this.splitter1.TabStop = false;
			// 
			// IEDNameSetter
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.customNameBox);
			this.Controls.Add(this.pcmNameBox);
			this.Controls.Add(this.currentNameBox);
			this.Controls.Add(this.customNameRadio);
			this.Controls.Add(this.pcmNameRadio);
			this.Controls.Add(this.currentNameRadio);
			this.Controls.Add(this.headerLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "IEDNameSetter";
			this.TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
