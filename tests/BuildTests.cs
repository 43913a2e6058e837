using System;
using System.Windows.Forms;
using ToolStripExtensions;
using Xunit;

namespace DrawTools.Tests
{
    public class ToolStripExTests
    {
        private sealed class ProbeStrip : ToolStripEx
        {
            public IntPtr MouseActivate()
            {
                Message m = Message.Create(Handle, 0x21, IntPtr.Zero, IntPtr.Zero);
                WndProc(ref m);
                return m.Result;
            }
        }

        [Fact]
        public void ClickThroughNeverEatsTheActivatingClick()
        {
            using (ProbeStrip strip = new ProbeStrip { ClickThrough = true })
            {
                Assert.NotEqual((IntPtr)2, strip.MouseActivate());
            }
        }
    }
}
