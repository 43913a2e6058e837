/*
 * Extends the tool strip so that, with ClickThrough on, a click that activates its window also
 * reaches the strip instead of being discarded.
 */
namespace ToolStripExtensions
{
    using System;
    using System.Windows.Forms;

    public class ToolStripEx : ToolStrip
    {
        private bool _ClickThrough;

        public bool ClickThrough
        {
            get
            {
                return this._ClickThrough;
            }
            set
            {
                this._ClickThrough = value;
            }
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (this._ClickThrough)
            {
                if (m.Msg == NativeConstants.WmMouseActivate)
                {
                    // Runs after the base handler so only its activate-and-discard reply is
                    // replaced; other replies stay unchanged.
                    if (m.Result == (IntPtr) NativeConstants.MaActivateAndEat)
                    {
                        m.Result = (IntPtr) NativeConstants.MaActivate;
                    }
                }
            }
        }
    }
}
