using System;
using System.Windows.Forms;

namespace QUARATRO.GUI
{
    /// <summary>
    /// Base of the main window's child windows. setGUI makes the window an MDI child and gives it
    /// a button on the main window's window bar; closing the window removes the button.
    /// </summary>
    public class GUI_Form : Form
    {
        protected GUI_QUARATRO quaratro;
        /// <summary>
        /// Image index of the window-bar button.
        /// </summary>
        public int ImagePos = 0;
        public ToolStripButton button;

        /// <summary>
        /// With null the window stays a plain form.
        /// </summary>
        public GUI_Form(GUI_QUARATRO quaratro)
        {
            this.quaratro = quaratro;
        }

        public void setGUI()
        {
            if (quaratro == null)
                return;
            this.MdiParent = quaratro;
            button = new ToolStripButton(this.Text);
            button.ImageIndex = ImagePos;
            button.MouseUp += new MouseEventHandler(button_MouseUp);
            quaratro.AddWindowButton(button);
        }

        protected virtual void button_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                setFocus();
        }

        /// <summary>
        /// Brings the window forward.
        /// </summary>
        public virtual void setFocus()
        {
            if (this.WindowState == FormWindowState.Minimized)
                this.WindowState = FormWindowState.Normal;
            if (this.MdiParent == null || this.MdiParent.ActiveMdiChild != this)
                this.Activate();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (button != null && button.Owner != null)
                button.Owner.Items.Remove(button);
        }
    }
}
