using System;
using System.Windows.Threading;

namespace EvviRa.Tests
{
  // Runs the current thread's dispatcher until the condition holds or a few seconds pass.
  static class Pump
  {
    public static bool Until(Func<bool> condition, int millisecs = 3000)
    {
      DispatcherFrame frame = new DispatcherFrame();
      // Background priority lets queued Normal-priority work, such as mediator ticks and
      // BeginInvoke callbacks, run before each check.
      DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.Background, Dispatcher.CurrentDispatcher);
      DateTime end = DateTime.Now.AddMilliseconds(millisecs);
      timer.Interval = TimeSpan.FromMilliseconds(10);
      timer.Tick += (s, e) => { if (condition() || DateTime.Now > end) frame.Continue = false; };
      timer.Start();
      Dispatcher.PushFrame(frame);
      timer.Stop();
      // The condition is checked again, so a timeout returns false.
      return condition();
    }
  }
}
