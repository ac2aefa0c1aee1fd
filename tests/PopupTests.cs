/*
 * Tests that each popup button completes with its own result. They also check that the progress
 * popup follows a fake process, reporting progress and completion through the dispatcher and
 * ignoring a completion that arrives after cancel.
 */
using System;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using Xunit;

namespace EvviRa.Tests
{
  public class PopupTests
  {
    class AskNamePopup:PopupObject
    {
      public void Done() { CompletePopup(PopupResult.Yes); }
    }

    /// <summary>
    /// A fake process whose Report and Complete raise its events on whichever thread calls them;
    /// Cancel only records the call.
    /// </summary>
    class Process:IProgressObject
    {
      public event EventHandler ProgressChanged;
      public event EventHandler ProcessCompleted;
      public int Progress { get; set; }
      public bool Cancelled;
      public void Start() { }
      public void Cancel() { Cancelled = true; }
      public void Report(int progress) { Progress = progress; ProgressChanged(this, EventArgs.Empty); }
      public void Complete() { ProcessCompleted(this, EventArgs.Empty); }
    }

    /// <summary>
    /// Returns null if pressing the button did not complete the popup; otherwise the result is read
    /// from the sender's Results.
    /// </summary>
    static PopupResult? Press(PopupObject popup, ICommand button)
    {
      PopupResult? result = null;
      popup.PopupCompleted += (s, e) => result = ((PopupObject)s).Results.Result;
      button.Execute(null);
      return result;
    }

    [Fact]
    public void EachButtonCompletesWithItsResult()
    {
      OkPopupViewModel ok = new OkPopupViewModel("OK");
      Assert.Equal(PopupResult.Ok, Press(ok, ok.OkCommand));
      OkCancelPopupViewModel okCancel = new OkCancelPopupViewModel("OK", "Cancel");
      Assert.Equal(PopupResult.Ok, Press(okCancel, okCancel.OkCommand));
      Assert.Equal(PopupResult.Cancel, Press(okCancel, okCancel.CancelCommand));
      YesNoPopupViewModel yesNo = new YesNoPopupViewModel("Yes", "No");
      Assert.Equal(PopupResult.Yes, Press(yesNo, yesNo.YesCommand));
      Assert.Equal(PopupResult.No, Press(yesNo, yesNo.NoCommand));
      YesNoCancelPopupViewModel yesNoCancel = new YesNoCancelPopupViewModel("Yes", "No", "Cancel");
      Assert.Equal(PopupResult.Yes, Press(yesNoCancel, yesNoCancel.YesCommand));
      Assert.Equal(PopupResult.No, Press(yesNoCancel, yesNoCancel.NoCommand));
      Assert.Equal(PopupResult.Cancel, Press(yesNoCancel, yesNoCancel.CancelCommand));
    }

    [Fact]
    public void CustomPopupCompletesTheSameWay()
    {
      AskNamePopup popup = new AskNamePopup();
      Assert.Equal(PopupResult.Yes, Press(popup, new CommandObject(popup.Done)));
    }

    [Fact]
    public void ProgressPopupFollowsProcessUntilDone()
    {
      ProgressPopupViewModel popup = new ProgressPopupViewModel("Cancel", Dispatcher.CurrentDispatcher);
      Process process = new Process();
      PopupResultObject result = null;
      popup.PopupCompleted += (s, e) => result = popup.Results;
      popup.SetProcess(process);

      // The worker reports 40 and completes 300 ms later, leaving a window in which Progress can
      // be seen at 40 before the popup ends.
      Thread worker = new Thread(() => { process.Report(40); Thread.Sleep(300); process.Complete(); });
      worker.Start();
      // Progress changes only while Pump runs the dispatcher, because the popup posts updates
      // there.
      Assert.True(Pump.Until(() => popup.Progress == 40));
      Assert.True(Pump.Until(() => result != null));
      Assert.Equal(PopupResult.Ok, result.Result);
    }

    [Fact]
    public void CancelStopsProcessAndIgnoresItsLateCompletion()
    {
      ProgressPopupViewModel popup = new ProgressPopupViewModel("Cancel", Dispatcher.CurrentDispatcher);
      Process process = new Process();
      int completions = 0;
      popup.PopupCompleted += (s, e) => completions++;
      popup.SetProcess(process);

      process.Complete();   // still on its way to the dispatcher when cancelled
      // Cancel completes synchronously, so Results can be read right away without pumping.
      popup.CancelCommand.Execute(null);
      Assert.True(process.Cancelled);
      Assert.Equal(PopupResult.Cancel, popup.Results.Result);

      // A new process is tracked before pumping, so the old process's queued completion finds a
      // different _process and is dropped; completions stays at 1.
      popup.SetProcess(new Process());
      Assert.False(Pump.Until(() => completions > 1, 300));
    }
  }
}
