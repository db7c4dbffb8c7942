/*
 * Modal picker for a removable drive. The caller fills the drop-down with LoadDropDown before
 * showing the form, which preselects the first drive. OK, or Enter through AcceptButton, copies
 * the selection out and closes the form; Cancel or Escape closes it through the button's own
 * DialogResult.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DraroRio
{
    /// <summary>
    /// Modal dialog that lets the user choose one of several removable drives. OK leaves the
    /// chosen drive in m_strSelectedDrive and returns DialogResult.OK; Cancel returns Cancel.
    /// </summary>
    class SelectDrive : Form
    {
        public string m_strSelectedDrive;
        private ComboBox m_cboDrives;

        public SelectDrive()
        {
            Text = "Select Drive";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(280, 90);

            Label lbl = new Label();
            lbl.Text = "Removable drive:";
            lbl.SetBounds(10, 14, 100, 20);
            m_cboDrives = new ComboBox();
            m_cboDrives.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cboDrives.SetBounds(115, 10, 155, 24);

            // OK has no DialogResult of its own, so the form stays open until OnOk sets one.
            Button btnOk = new Button();
            btnOk.Text = "OK";
            btnOk.SetBounds(110, 52, 75, 26);
            btnOk.Click += new EventHandler(OnOk);
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.SetBounds(195, 52, 75, 26);
            btnCancel.DialogResult = DialogResult.Cancel;

            Controls.AddRange(new Control[] { lbl, m_cboDrives, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public void LoadDropDown(ArrayList drives)
        {
            m_cboDrives.Items.Clear();
            foreach (string strDrive in drives)
            {
                m_cboDrives.Items.Add(strDrive);
            }
            // With an empty list nothing is selected, so OK does nothing and only Cancel closes
            // the dialog.
            if (m_cboDrives.Items.Count > 0)
            {
                m_cboDrives.SelectedIndex = 0;
            }
        }

        private void OnOk(object sender, EventArgs e)
        {
            if (m_cboDrives.SelectedItem == null)
            {
                return;
            }
            m_strSelectedDrive = (string)m_cboDrives.SelectedItem;
            // Setting DialogResult on a modal form closes it and makes ShowDialog return OK.
            DialogResult = DialogResult.OK;
        }
    }
}
