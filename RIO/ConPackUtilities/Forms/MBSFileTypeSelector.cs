/*
 * Collects a Modbus point list report type and, for CSV, a target file, then passes both to
 * MBSReportFactory together with the mapping file given to the constructor. The combo box text is
 * both the user's choice and the factory's key, and IsCsv, derived from it, enables the file
 * controls and decides whether a file name is sent. The dialog closes with OK when the report was
 * saved and with Abort when it was not.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.ModbusReportingHelper;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Forms
{
	/// <summary>
	/// Asks for the kind of Modbus point list report (CSV file or PDF report) and, for CSV, the file
	/// to write; OK hands the choice to MBSReportFactory, which writes the report of the device from
	/// the Modbus mapping file.
	/// </summary>
	public class MBSFileTypeSelector : Form
	{
		/// <summary>
		/// These texts serve as the combo box items, the factory key and, for CSV, the save dialog
		/// filter, so changing one changes all three.
		/// </summary>
		public const string CSV_FILTER = "CSV (*.csv)|*.csv";
		public const string PDF_FILTER = "PDF (*.pdf)|*.pdf";

		private readonly IPCMNavigatorStructureObject nso;
		private readonly string masterXmlFile;

		internal readonly ComboBox cmbFileType = new ComboBox();
		internal readonly TextBox txtFileName = new TextBox();
		internal readonly Button btnBrowse = new Button();
		internal readonly Button btnOk = new Button();
		internal readonly Button btnCancel = new Button();

		public MBSFileTypeSelector(IPCMNavigatorStructureObject nso, string masterXmlFile)
		{
			cmbFileType.Name = "cmbFileType";
			txtFileName.Name = "txtFileName";
			btnBrowse.Name = "btnBrowse";
			btnOk.Name = "btnOk";
			btnCancel.Name = "btnCancel";
			this.nso = nso;
			this.masterXmlFile = masterXmlFile;

			Text = Dyn_ConPackUtilities.TxtReportTypeSelection;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(420, 130);

			var lblType = new Label { Text = Dyn_ConPackUtilities.TxtSelectReportType, Location = new Point(10, 14), AutoSize = true };
			cmbFileType.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbFileType.Items.AddRange(new object[] { CSV_FILTER, PDF_FILTER });
			// Index 0 is set before the change handler is attached, so no handler runs here; the
			// file controls start enabled, which matches the CSV default.
			cmbFileType.SelectedIndex = 0;
			cmbFileType.SetBounds(160, 10, 250, 21);
			// Both file controls follow the type: CSV enables them, PDF disables them.
			cmbFileType.SelectedIndexChanged += (s, e) => txtFileName.Enabled = btnBrowse.Enabled = IsCsv;

			var lblFile = new Label { Text = Dyn_ConPackUtilities.txtFileType, Location = new Point(10, 46), AutoSize = true };
			txtFileName.SetBounds(160, 42, 170, 21);
			txtFileName.Text = nso.Caption + ".csv";
			btnBrowse.Text = Dyn_ConPackUtilities.SelectBrowseBtn;
			btnBrowse.SetBounds(335, 41, 75, 23);
			btnBrowse.Click += btnBrowse_Click;

			btnOk.Text = Dyn_ConPackUtilities.TxtOk;
			btnOk.SetBounds(254, 95, 75, 23);
			btnOk.Click += btnOk_Click;
			btnCancel.Text = Dyn_ConPackUtilities.TxtCancel;
			btnCancel.SetBounds(335, 95, 75, 23);
			btnCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = btnOk;
			CancelButton = btnCancel;

			Controls.AddRange(new Control[] { lblType, cmbFileType, lblFile, txtFileName, btnBrowse, btnOk, btnCancel });
		}

		private bool IsCsv
		{
			// Case-insensitive check for "CSV" in the selected filter text; the PDF text does not
			// contain it, so PDF gives false.
			get { return cmbFileType.Text.ToUpper().Contains("CSV"); }
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				dlg.Filter = CSV_FILTER;
				dlg.FileName = txtFileName.Text;
				if (dlg.ShowDialog(this) == DialogResult.OK)
					txtFileName.Text = dlg.FileName;
			}
		}

		/// <summary>
		/// The report type text is the filter the factory picks the writer by. The PDF report is shown
		/// by the reporting service and needs no file.
		/// </summary>
		private void btnOk_Click(object sender, EventArgs e)
		{
			// PDF is sent with an empty file name, because the text box is ignored for that type.
			string fileName = IsCsv ? txtFileName.Text : string.Empty;
			bool saved = MBSReportFactory.GetMBSReportHelper(cmbFileType.Text).SaveReport(nso, fileName, masterXmlFile);
			if (!saved)
				MessageBox.Show(this, Dyn_ConPackUtilities.ErrorInModbusPointListGeneration, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			else if (IsCsv)
				MessageBox.Show(this, Dyn_ConPackUtilities.CSVReportGenerated + ": " + fileName, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			// Abort rather than Cancel lets the caller tell a failed report from the user pressing
			// Cancel.
			DialogResult = saved ? DialogResult.OK : DialogResult.Abort;
			Close();
		}
	}
}
