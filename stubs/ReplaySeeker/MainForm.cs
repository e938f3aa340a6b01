// Stand-in for the ReplaySeeker host program: a window that loads plug-ins into its Plugins menu
// and raises ReplayFound, ReplayNotFound and AppClose by hand; no replay files, no game process.

using System;
using System.Reflection;
using System.Windows.Forms;
using ReplaySeeker.Plugins;

namespace ReplaySeeker
{
    public class MainForm : Form, IReplaySeekerCore, IReplayManager
    {
        public readonly ToolStripMenuItem PluginsMenu = new ToolStripMenuItem("Plugins");
        public readonly NumericUpDown Position = new NumericUpDown { Maximum = int.MaxValue, Width = 120 };
        public readonly CheckBox Found = new CheckBox { Text = "Replay found" };

        public event ReplayEventHandler ReplayFound;
        public event ReplayEventHandler ReplayNotFound;
        public event EventHandler AppClose;

        public MainForm()
        {
            Text = "ReplaySeeker";
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
            panel.Controls.Add(new Label { Text = "Replay position (ms):", AutoSize = true });
            panel.Controls.Add(Position);
            panel.Controls.Add(Found);
            MainMenuStrip = new MenuStrip();
            MainMenuStrip.Items.Add(PluginsMenu);
            Controls.Add(panel);
            Controls.Add(MainMenuStrip);
            Found.CheckedChanged += delegate { (Found.Checked ? ReplayFound : ReplayNotFound)?.Invoke(this); };
            FormClosed += delegate { AppClose?.Invoke(this, EventArgs.Empty); };
        }

        public Form AppForm
        {
            get { return this; }
        }

        public int CurrentPosition
        {
            get { return (int)Position.Value; }
        }

        public void LoadPlugins(string path)
        {
            foreach (Type type in Assembly.LoadFrom(path).GetExportedTypes())
            {
                if (type.IsAbstract || !typeof(IReplaySeekerPlugin).IsAssignableFrom(type))
                    continue;
                var plugin = (IReplaySeekerPlugin)Activator.CreateInstance(type);
                if (plugin.Initialize(this))
                    PluginsMenu.DropDownItems.Add(new ToolStripMenuItem(plugin.Name, null, delegate { plugin.OnClick(); }) { ToolTipText = plugin.Description });
            }
        }

        [STAThread]
        private static void Main(string[] args)
        {
            var form = new MainForm();
            foreach (string path in args)
                form.LoadPlugins(path);
            Application.Run(form);
        }
    }
}
