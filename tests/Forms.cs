using System;
using System.Windows.Forms;
using Xunit;

// The forms share one display and message loop: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalleRo.Tests
{
    static class Forms
    {
        // Runs the form's message loop; false when the form had not closed itself after the given
        // seconds, and was closed by this guard.
        public static bool ClosesWithin(Form form, double seconds)
        {
            bool timedOut = false;
            Timer guard = After((int)(seconds * 1000), () => { timedOut = true; form.Close(); });
            Application.Run(form);
            guard.Dispose();
            return !timedOut;
        }

        // Calls the action once on the UI thread, after the given milliseconds.
        public static Timer After(int milliseconds, Action action)
        {
            Timer timer = new Timer { Interval = milliseconds };
            timer.Tick += (sender, e) => { timer.Dispose(); action(); };
            timer.Start();
            return timer;
        }
    }
}
