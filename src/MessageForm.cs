/*
 * Builds an error dialog in code: a 32-pixel error picture at the top left, a read-only multi-line
 * text box that scrolls both ways, and an OK button. The static Show creates the form, shows it
 * modally and disposes it once it closes, returning the button's result.
 */
using System.Drawing;
using System.Windows.Forms;
using Quest.Compare.General.Sys.Properties;

namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// Error dialog: the error picture, a long scrollable text and an OK button.
    /// </summary>
    public class MessageForm : Form
    {
        private PictureBox m_pictureboxError;
        private TextBox m_textboxText;
        private Button m_buttonOk;

        public MessageForm(string sText, string sCaption)
        {
            this.Text = sCaption;
            // The layout fits this size with 12-pixel margins: the text box spans 56 + 412 = 468,
            // and the button at x 393 with the default width of 75 also ends at 468, leaving 12 to
            // the right edge of 480.
            this.ClientSize = new Size(480, 240);
            this.StartPosition = FormStartPosition.CenterScreen;

            this.m_pictureboxError = new PictureBox();
            this.m_pictureboxError.Image = Resources.pbError;
            this.m_pictureboxError.Location = new Point(12, 12);
            this.m_pictureboxError.Size = new Size(32, 32);
            this.m_pictureboxError.SizeMode = PictureBoxSizeMode.Zoom;

            this.m_textboxText = new TextBox();
            this.m_textboxText.Multiline = true;
            this.m_textboxText.ReadOnly = true;
            this.m_textboxText.ScrollBars = ScrollBars.Both;
            this.m_textboxText.Text = sText;
            this.m_textboxText.Location = new Point(56, 12);
            this.m_textboxText.Size = new Size(412, 180);
            // Anchored on all four sides, the text box grows and shrinks with the form, while the
            // picture keeps its fixed spot.
            this.m_textboxText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            this.m_buttonOk = new Button();
            this.m_buttonOk.Text = "OK";
            // A button with a DialogResult closes a modal form with that result, so OK needs no
            // click handler.
            this.m_buttonOk.DialogResult = DialogResult.OK;
            this.m_buttonOk.Location = new Point(393, 204);
            // Anchored bottom-right, the button keeps its distance to that corner when the form is
            // resized, staying below the growing text box.
            this.m_buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            // Enter also presses OK, since the multi-line text box does not take the Return key by
            // default.
            this.AcceptButton = this.m_buttonOk;
            this.Controls.Add(this.m_pictureboxError);
            this.Controls.Add(this.m_textboxText);
            this.Controls.Add(this.m_buttonOk);
        }

        /// <summary>
        /// Shows the dialog until it is closed.
        /// </summary>
        public static DialogResult Show(string sText, string sCaption)
        {
            using (MessageForm messageform = new MessageForm(sText, sCaption))
            {
                // A form shown with ShowDialog is not disposed when it closes, so the using block
                // frees it after the dialog ends.
                return messageform.ShowDialog();
            }
        }
    }
}
