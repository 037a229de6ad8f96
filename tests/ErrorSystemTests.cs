/*
 * Checks the texts ErrorSystem builds from an exception chain and the dialog that SendException
 * shows. TwoLevels makes a fresh two-level chain on each call, so texts from separate calls can be
 * compared. The dialog fact runs a WinForms timer that polls Application.OpenForms, reads the
 * MessageForm's caption, text box and picture, and then closes the form so that SendException can
 * return.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Quest.Compare.General.Sys;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>Job 10: exception texts and the error dialog.</summary>
    public class ErrorSystemTests
    {
        private static Exception TwoLevels()
        {
            return new InvalidOperationException("outer", new ArgumentException("inner"));
        }

        [Fact]
        public void ExceptionTextsCarryLevelHeadersFromTheResources()
        {
            string sText = ErrorSystem.GetFullExceptionText(TwoLevels());

            // The full text opens with the outer message, then a header per level numbered from 1
            // with type and message, then the call stack; the inner exception is level 2.
            Assert.StartsWith("outer\r\nLevel 1 Inner Exception System.InvalidOperationException:outer\r\nCall Stack:", sText);
            Assert.Contains("Level 2 Inner Exception System.ArgumentException:inner\r\n", sText);
            Assert.Equal(sText, ErrorSystem.GetShortExceptionText(TwoLevels()));
            // Passing true keeps only the message line, and an exception without an inner one also
            // gives just its message.
            Assert.Equal("outer\r\n", ErrorSystem.GetFullExceptionText(TwoLevels(), true));
            Assert.Equal("alone\r\n", ErrorSystem.GetFullExceptionText(new Exception("alone")));
            // The stack text lists each message in the chain, each followed by a blank line.
            Assert.Equal("outer\r\n\r\ninner\r\n\r\n", ErrorSystem.GetFullExceptionStackText(TwoLevels()));
            Assert.Equal("Error:", ErrorSystem.CommonData_ExceptionCore_Error);
        }

        [Fact]
        public void SendExceptionShowsTheDialogWithTextAndPicture()
        {
            string sCaption = null, sText = null;
            Image imagePicture = null;
            // The timer ticks on this thread's message loop, so it can reach the dialog while
            // SendException is still waiting for that dialog to close.
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                Form form = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
                if (form is MessageForm)
                {
                    timer.Stop();
                    sCaption = form.Text;
                    foreach (Control control in form.Controls)
                    {
                        if (control is TextBox)
                            sText = control.Text;
                        if (control is PictureBox)
                            imagePicture = ((PictureBox)control).Image;
                    }
                    form.Close();
                }
            };
            timer.Start();

            ErrorSystem.SendException(TwoLevels());
            timer.Dispose();

            Assert.Equal("Error:", sCaption);
            Assert.Equal(ErrorSystem.GetFullExceptionText(TwoLevels()), sText);
            Assert.NotNull(imagePicture);
        }
    }
}
