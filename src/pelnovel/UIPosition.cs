using System;
using System.Drawing;
using System.Windows.Forms;

namespace pelnovel
{
    /// <summary>
    /// Keeps a form on a visible screen: a form that would lie outside the working areas
    /// of all screens is moved inside the working area of the nearest screen.
    /// </summary>
    public class UIPosition
    {
        private readonly Form form;

        /// <summary>
        /// Keeps the form on a visible screen.
        /// </summary>
        /// <param name="form">the form to keep visible</param>
        /// <param name="whenLoaded">true: check when the form loads, after its caller has restored
        /// its saved position; false: check at once</param>
        public UIPosition(Form form, bool whenLoaded)
        {
            this.form = form;
            if (form == null)
                return;

            if (whenLoaded)
                form.Load += OnFormLoad;
            else
                KeepOnScreen();
        }

        private void OnFormLoad(object sender, EventArgs e)
        {
            form.Load -= OnFormLoad;
            KeepOnScreen();
        }

        private void KeepOnScreen()
        {
            if (form.WindowState != FormWindowState.Normal)
                return;

            Rectangle bounds = form.Bounds;
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.WorkingArea.Contains(bounds))
                    return;
            }

            Rectangle area = Screen.FromRectangle(bounds).WorkingArea;
            int x = Math.Max(area.Left, Math.Min(bounds.Left, area.Right - bounds.Width));
            int y = Math.Max(area.Top, Math.Min(bounds.Top, area.Bottom - bounds.Height));
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new Point(x, y);
        }
    }
}
