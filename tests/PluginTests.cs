using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ReplaySeeker;
using Xunit;

namespace SamplePlugin.Tests
{
    // Each test starts the stand-in host with the real plug-in, as `ReplaySeeker.exe SamplePlugin.dll` does.
    public class PluginTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so no host state carries over from one
        /// test to the next.
        /// </summary>
        private readonly MainForm host = new MainForm();

        public PluginTests()
        {
            host.LoadPlugins(typeof(Plugin).Assembly.Location);
            host.Show();
        }

        public void Dispose()
        {
            host.Dispose();
        }

        private ToolStripItem Item
        {
            // Single fails the test unless Initialize returned true exactly once, adding exactly
            // one menu item.
            get { return host.PluginsMenu.DropDownItems.Cast<ToolStripItem>().Single(); }
        }

        private PluginForm Form
        {
            // The plug-in's form is found only if the plug-in made the host its owner.
            get { return host.OwnedForms.OfType<PluginForm>().Single(); }
        }

        private Button Button
        {
            get { return Form.Controls.OfType<Button>().Single(); }
        }

        [Fact]
        public void LoadAddsMenuItemAndOwnsPluginForm()
        {
            Assert.Equal("That's my Name", Item.Text);
            Assert.Equal("That's my Description", Item.ToolTipText);
            Assert.NotNull(Form);
        }

        [Fact]
        public void MenuItemShowsFormAndUserCloseOnlyHidesIt()
        {
            // Close must leave the form undisposed and only hidden, since the second click shows
            // the same form again.
            Item.PerformClick();
            Assert.True(Form.Visible);
            Assert.Equal("Sample Plugin Form", Form.Text);
            Form.Close();
            Assert.False(Form.Visible);
            Item.PerformClick();
            Assert.True(Form.Visible);
        }

        [Fact]
        public void ButtonEnabledOnlyWhileReplayFound()
        {
            // No ReplayFound has been raised yet, so the button must start disabled.
            Assert.False(Button.Enabled);
            host.Found.Checked = true;
            Assert.True(Button.Enabled);
            host.Found.Checked = false;
            Assert.False(Button.Enabled);
        }

        [Fact]
        public void ButtonTellsPositionAsHoursMinutesSeconds()
        {
            // Button.PerformClick raises Click only when the button can be selected, so the form
            // is shown and the button enabled first.
            Item.PerformClick();
            host.Found.Checked = true;
            // 3723000 ms is 3723 s, which is 1 h 2 min 3 s and gives "1:02:03"; 307000 ms is 5 min
            // 7 s, which gives "05:07" with no hour part.
            Assert.Equal("Current replay time is: 1:02:03", Tell(3723000));
            Assert.Equal("Current replay time is: 05:07", Tell(307000));
        }

        [Fact]
        public void HostCloseReachesPluginAndEndsTheHostWithItsFormOpen()
        {
            var plugin = new Plugin();
            plugin.Initialize(host);
            // BeginInvoke queues the work until Application.Run starts pumping messages. By then
            // the plug-in's form is open when the host closes and raises AppClose.
            host.BeginInvoke((MethodInvoker)delegate { plugin.OnClick(); host.Close(); });
            Application.Run(host);
            Assert.True(host.IsDisposed);
            // The plug-in must have cleared its private form field by the time the host shut down.
            Assert.Null(typeof(Plugin).GetField("form", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugin));
        }

        // Clicks the button and reads and closes the message box that it opens.
        private string Tell(int position)
        {
            host.Position.Value = position;
            string text = null;
            // A Windows Forms timer ticks on the UI thread, and the modal message box's loop keeps
            // pumping while PerformClick waits.
            var timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                // It polls every 50 ms until the box appears.
                if (box == null)
                    return;
                timer.Stop();
                text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                // Closing the box ends its modal loop, and that lets PerformClick return.
                box.Close();
            };
            timer.Start();
            Button.PerformClick();
            timer.Dispose();
            // If the button opened no box, PerformClick returns at once and this is null.
            return text;
        }
    }
}
