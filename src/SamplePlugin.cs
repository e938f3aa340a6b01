/*
 * Adds a small window to the ReplaySeeker host that reports the current replay position on
 * request. Plugin.Initialize stores the core, subscribes to its ReplayFound, ReplayNotFound and
 * AppClose events, and creates the form with the host's main form as owner. The replay events pass
 * a manager, or null, to PluginForm.SetReplay, which enables or disables the button accordingly.
 * Initialize must run before OnClick or any of these events, since they all use the form it
 * creates.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Net.Mime;
using System.Windows.Forms;
using ReplaySeeker;
using ReplaySeeker.Plugins;

#endregion

namespace SamplePlugin
{
    public class PluginForm : Form
    {
        private ReplaySeeker.IReplayManager replay;
        private Button tellReplayTimeB;
        private Label label1;
        private IContainer components = null;

        public PluginForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cancelling a user close and hiding the form keeps this one instance alive, so OnClick
        /// can show it again later.
        /// </summary>
        private void Form_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        /// <summary>
        /// The button is enabled only while a manager is held, which keeps the click handler from
        /// reading CurrentPosition through a null reference.
        /// </summary>
        internal void SetReplay(ReplaySeeker.IReplayManager replay)
        {
            this.replay = replay;
            if (replay != null)
                tellReplayTimeB.Enabled = true;
            else
                tellReplayTimeB.Enabled = false;
        }

        /// <summary>
        /// Treats ticks as milliseconds. For example, 3723000 gives 1 hour, (123000 / 60000) = 2
        /// minutes and (3723000 - 3600000 - 120000) / 1000 = 3 seconds, so "1:02:03". 83000 has no
        /// hours and gives "01:23".
        /// </summary>
        private string TicksToTimeString(int ticks)
        {
            int hours = ticks / 3600000;
            int minutes = ((ticks % 3600000) / 60000);
            int seconds = (ticks - hours * 1000 * 60 * 60 - minutes * 1000 * 60) / 1000;
            string s = string.Empty;

            // H:MM:ss
            if (hours > 0)
                s += hours.ToString("0", System.Globalization.NumberFormatInfo.InvariantInfo) + ":";

            s +=
                minutes.ToString("00", System.Globalization.NumberFormatInfo.InvariantInfo) + ":" +
                seconds.ToString("00", System.Globalization.NumberFormatInfo.InvariantInfo);

            return s;
        }

        private void tellReplayTimeB_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Current replay time is: " + TicksToTimeString(replay.CurrentPosition));
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The button starts disabled until SetReplay receives a manager.
        /// </summary>
        private void InitializeComponent()
        {
            this.tellReplayTimeB = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // tellReplayTimeB
            // 
            this.tellReplayTimeB.Enabled = false;
            this.tellReplayTimeB.Location = new System.Drawing.Point(113, 64);
            this.tellReplayTimeB.Name = "tellReplayTimeB";
            this.tellReplayTimeB.Size = new System.Drawing.Size(147, 23);
            this.tellReplayTimeB.TabIndex = 0;
            this.tellReplayTimeB.Text = "tell me current replay time";
            this.tellReplayTimeB.UseVisualStyleBackColor = true;
            this.tellReplayTimeB.Click += new System.EventHandler(this.tellReplayTimeB_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(361, 23);
            this.label1.TabIndex = 1;
            this.label1.Text = "When ReplaySeeker will find a replay, this button will become enabled";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // PluginForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(385, 99);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tellReplayTimeB);
            this.MaximizeBox = false;
            this.Name = "PluginForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Sample Plugin Form";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_FormClosing);
            this.ResumeLayout(false);

        }

        #endregion
    }

    public class Plugin : IReplaySeekerPlugin
    {
        private PluginForm form;

        private ReplaySeeker.IReplaySeekerCore core = null;
        private ReplaySeeker.IReplayManager replay = null;

        public string Name
        {
            get { return "That's my Name"; }
        }

        public string Description
        {
            get { return "That's my Description"; }
        }

        /// <summary>
        /// Subscribing before the form exists is fine here, since the handlers only touch the form
        /// when the host raises an event.
        /// </summary>
        public bool Initialize(ReplaySeeker.IReplaySeekerCore Core)
        {
            // keep the instance of ReplaySeeker core
            core = Core;

            // subscribe the replay find events
            core.ReplayFound += new ReplayEventHandler(Core_ReplayFound);
            core.ReplayNotFound += new ReplayEventHandler(Core_ReplayNotFound);
            core.AppClose += new EventHandler(Core_AppClose);

            // instance out form
            form = new PluginForm();
            // let the form know who are the controlling program (new place for it to appear)
            form.Owner = Core.AppForm;

            return true;
        }

        private void Core_ReplayFound(ReplaySeeker.IReplayManager replay)
        {
            this.replay = replay;
            // tell the form there is replay available
            form.SetReplay(replay);
        }

        /// <summary>
        /// Clears the stored manager on both the plugin and the form, so a stale replay's position
        /// is never shown.
        /// </summary>
        private void Core_ReplayNotFound(ReplaySeeker.IReplayManager replay)
        {
            // the passed "replay" object is ignored
            this.replay = null;
            // tell the form there is not any replay available
            form.SetReplay(null);
        }

        private void Core_AppClose(object sender, EventArgs e)
        {
            form = null;
        }

        // This function handles the user clicking on the plugin's menu item
        public void OnClick()
        {
            // Re-shows the same hidden instance rather than creating a new form.
            form.Show();
        }
    }
}
