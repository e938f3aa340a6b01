// Stand-in for the ReplaySeeker host program: the plug-in API that SamplePlugin calls, no more.

using System;
using System.Windows.Forms;

namespace ReplaySeeker
{
    public delegate void ReplayEventHandler(IReplayManager replay);

    public interface IReplayManager
    {
        // the replay's current position in milliseconds
        int CurrentPosition { get; }
    }

    public interface IReplaySeekerCore
    {
        event ReplayEventHandler ReplayFound;
        event ReplayEventHandler ReplayNotFound;
        event EventHandler AppClose;
        Form AppForm { get; }
    }
}

namespace ReplaySeeker.Plugins
{
    public interface IReplaySeekerPlugin
    {
        string Name { get; }
        string Description { get; }
        bool Initialize(IReplaySeekerCore Core);
        void OnClick();
    }
}
