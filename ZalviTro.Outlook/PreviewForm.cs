using System.Drawing;
using System.Windows.Forms;

namespace ZalviTro.Outlook
{
    /// <summary>
    /// Shows the tracked content before it is sent; Send closes it with OK, Cancel or the close
    /// box with Cancel.
    /// </summary>
    public class PreviewForm : Form
    {
        public PreviewForm(string previewContent)
        {
            var content = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Both,
                Dock = DockStyle.Fill,
                Text = previewContent
            };
            var send = new Button { Text = "Send", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            // The flow runs right to left, so Cancel, added first, sits at the right edge with
            // Send beside it.
            buttons.Controls.AddRange(new Control[] { cancel, send });

            this.Controls.Add(content);
            // Added after the Fill text box so it is docked first and keeps the bottom strip;
            // added before it, the text box would cover it.
            this.Controls.Add(buttons);
            this.AcceptButton = send;
            this.CancelButton = cancel;
            this.ClientSize = new Size(600, 400);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Preview tracked email";
        }
    }
}
