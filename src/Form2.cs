/*
 * A license-agreement dialog: propAgree reads AGREE_VAL only if the agree button was clicked,
 * while closing it any other way, including the disagree button or Esc, leaves NOTAGREE_VAL.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AppWebcUpdate
{
    /// <summary>
    /// 使用許諾の同意ウィンドウ
    /// </summary>
    public class Form2 : Form
    {
        public const int NOTAGREE_VAL = 0;
        public const int AGREE_VAL = 1;

        private int i_Agree;
        private TextBox i_TermsText;
        private Button i_AgreeButton;
        private Button i_DisagreeButton;

        public Form2()
        {
            i_Agree = NOTAGREE_VAL;
            InitializeComponent();
        }

        public int propAgree
        {
            get { return i_Agree; }
            set { i_Agree = value; }
        }

        private void InitializeComponent()
        {
            i_TermsText = new TextBox();
            i_TermsText.Multiline = true;
            i_TermsText.ReadOnly = true;
            i_TermsText.ScrollBars = ScrollBars.Vertical;
            i_TermsText.SetBounds(12, 12, 456, 200);
            i_TermsText.Text = Localize.Instance.GetLocalizeString("Msg002");

            i_AgreeButton = new Button();
            i_AgreeButton.SetBounds(262, 224, 100, 28);
            i_AgreeButton.Text = Localize.Instance.GetLocalizeString("Literal002");
            i_AgreeButton.Click += new EventHandler(AgreeButton_Click);

            i_DisagreeButton = new Button();
            i_DisagreeButton.SetBounds(368, 224, 100, 28);
            i_DisagreeButton.Text = Localize.Instance.GetLocalizeString("Literal003");
            i_DisagreeButton.DialogResult = DialogResult.Cancel;

            this.ClientSize = new Size(480, 264);
            this.Controls.Add(i_TermsText);
            this.Controls.Add(i_AgreeButton);
            this.Controls.Add(i_DisagreeButton);
            this.CancelButton = i_DisagreeButton;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Icon = Properties.Resources.program_update;
            this.Text = Localize.Instance.GetLocalizeString("Literal001");
        }

        private void AgreeButton_Click(object sender, EventArgs e)
        {
            // Set before closing so the caller sees the agreement once the dialog returns.
            i_Agree = AGREE_VAL;
            this.Close();
        }
    }
}
