/*
 * A fixed-size window with no control box or taskbar entry that shows one centred line of text,
 * set through SetMsg.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AppWebcUpdate
{
    /// <summary>
    /// 処理中に表示するスプラッシュウィンドウ（メッセージ１行）
    /// </summary>
    public class Splash : Form
    {
        private Label i_MsgLabel;

        public Splash()
        {
            i_MsgLabel = new Label();
            // Because the label fills the client area, MiddleCenter centres the text in the whole
            // window.
            i_MsgLabel.Dock = DockStyle.Fill;
            i_MsgLabel.TextAlign = ContentAlignment.MiddleCenter;

            this.ClientSize = new Size(360, 80);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Controls.Add(i_MsgLabel);
        }

        public void SetMsg(string msg)
        {
            i_MsgLabel.Text = msg;
        }
    }
}
