/*
 * Provides popup view models that each end with a single result. PopupObject holds the caption,
 * text and result; its CompletePopup stores a PopupResultObject and then raises PopupCompleted.
 * The OK, OK/Cancel, Yes/No and Yes/No/Cancel classes each build one CommandObject per button in
 * their constructors, and subclasses inherit buttons by chaining base constructors.
 * ProgressPopupViewModel instead completes from an IProgressObject. It posts the process's events
 * onto a given Dispatcher and ignores events from any process it no longer tracks.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace EvviRa
{
  //--------------------------------------------------------------------------------------
  public enum PopupType { OkOnly, OkCancel, YesNo, YesNoCancel, Progress, Custom }

  //--------------------------------------------------------------------------------------
  public enum PopupResult { Ok, Cancel, Yes, No }

  //--------------------------------------------------------------------------------------
  public delegate void PopupCompetedDelegate(object sender, EventArgs e);

  //--------------------------------------------------------------------------------------
  public class PopupResultObject
  {
    private PopupResult _result;

    //--------------------------------------------
    public PopupResultObject(PopupResult result)
    {
      _result = result;
    }
    //--------------------------------------------
    public PopupResult Result
    {
      get                                   { return _result; }
    }
  }

  //--------------------------------------------------------------------------------------
  // The command behind a popup's button.
  public class CommandObject:ICommand
  {
    /// <summary>
    /// Subscriptions are discarded; CanExecute is fixed at true, so there is never a change to
    /// announce and bound buttons stay enabled.
    /// </summary>
    public event EventHandler CanExecuteChanged { add { } remove { } }

    private Action _execute;

    //--------------------------------------------
    public CommandObject(Action execute)
    {
      _execute = execute;
    }
    //--------------------------------------------
    public bool CanExecute(object parameter)
    {
      return true;
    }
    //--------------------------------------------
    public void Execute(object parameter)
    {
      // The parameter is ignored, so buttons need no CommandParameter.
      _execute();
    }
  }

  //--------------------------------------------------------------------------------------
  public class PopupObject:ViewModelObject
  {
    public event PopupCompetedDelegate PopupCompleted;

    private string            _caption = "";
    private string            _text = "";
    /// <summary>
    /// Plain storage with no change notification; nothing in these popup classes reads it.
    /// </summary>
    private object            _initializationData = null;
    /// <summary>
    /// Null until the popup completes. Each completion replaces it, so a reused popup overwrites
    /// its earlier result.
    /// </summary>
    private PopupResultObject _results = null;

    //--------------------------------------------
    public string Caption
    {
      get                                   { return _caption; }
      set                                   { _caption = value; RaisePropertyChanged("Caption"); }
    }
    //--------------------------------------------
    public string Text
    {
      get                                   { return _text; }
      set                                   { _text = value; RaisePropertyChanged("Text"); }
    }
    //--------------------------------------------
    public object InitializationData
    {
      get                                   { return _initializationData; }
      set                                   { _initializationData = value; }
    }
    //--------------------------------------------
    public PopupResultObject Results
    {
      get                                   { return _results; }
    }
    //--------------------------------------------
    protected void CompletePopup(PopupResult result)
    {
      // The result is stored before the event fires, so handlers can already read Results through
      // the sender.
      _results = new PopupResultObject(result);

      if (PopupCompleted != null)
        PopupCompleted(this, new EventArgs());
    }
    //--------------------------------------------
    protected ICommand CompleteCommand(PopupResult result)
    {
      // The lambda captures result, so each button's command completes with its own fixed value;
      // CompleteCommand(PopupResult.No), for example, always yields No.
      return new CommandObject(() => CompletePopup(result));
    }
  }

  //--------------------------------------------------------------------------------------
  public class OkPopupViewModel:PopupObject
  {
    private string   _okText;
    private ICommand _okCommand;

    //--------------------------------------------
    public OkPopupViewModel(string okText)
    {
      OkText     = okText;
      _okCommand = CompleteCommand(PopupResult.Ok);
    }
    //--------------------------------------------
    public string OkText
    {
      get                                   { return _okText; }
      set                                   { _okText = value; }
    }
    //--------------------------------------------
    public ICommand OkCommand
    {
      get                                   { return _okCommand; }
    }
  }

  //--------------------------------------------------------------------------------------
  public class OkCancelPopupViewModel:OkPopupViewModel
  {
    private string   _cancelText;
    private ICommand _cancelCommand;

    //--------------------------------------------
    public OkCancelPopupViewModel(string okText, string cancelText):base(okText)
    {
      // The base constructor has already supplied OkText and OkCommand, so this class adds only
      // the Cancel pair.
      CancelText     = cancelText;
      _cancelCommand = CompleteCommand(PopupResult.Cancel);
    }
    //--------------------------------------------
    public string CancelText
    {
      get                                   { return _cancelText; }
      set                                   { _cancelText = value; }
    }
    //--------------------------------------------
    public ICommand CancelCommand
    {
      get                                   { return _cancelCommand; }
    }
  }

  //--------------------------------------------------------------------------------------
  public class YesNoPopupViewModel:PopupObject
  {
    private string   _yesText;
    private string   _noText;
    private ICommand _yesCommand;
    private ICommand _noCommand;

    //--------------------------------------------
    public YesNoPopupViewModel(string yesText, string noText)
    {
      YesText     = yesText;
      NoText      = noText;
      _yesCommand = CompleteCommand(PopupResult.Yes);
      _noCommand  = CompleteCommand(PopupResult.No);
    }
    //--------------------------------------------
    public string YesText
    {
      get                                   { return _yesText; }
      set                                   { _yesText = value; }
    }
    //--------------------------------------------
    public string NoText
    {
      get                                   { return _noText; }
      set                                   { _noText = value; }
    }
    //--------------------------------------------
    public ICommand YesCommand
    {
      get                                   { return _yesCommand; }
    }
    //--------------------------------------------
    public ICommand NoCommand
    {
      get                                   { return _noCommand; }
    }
  }

  //--------------------------------------------------------------------------------------
  public class YesNoCancelPopupViewModel:YesNoPopupViewModel
  {
    private string   _cancelText;
    private ICommand _cancelCommand;

    //--------------------------------------------
    public YesNoCancelPopupViewModel(string yesText, string noText, string cancelText):base(yesText, noText)
    {
      // Yes and No come from the base; this Cancel pair is separate from the one in the OK/Cancel
      // class.
      CancelText     = cancelText;
      _cancelCommand = CompleteCommand(PopupResult.Cancel);
    }
    //--------------------------------------------
    public string CancelText
    {
      get                                   { return _cancelText; }
      set                                   { _cancelText = value; }
    }
    //--------------------------------------------
    public ICommand CancelCommand
    {
      get                                   { return _cancelCommand; }
    }
  }

  //--------------------------------------------------------------------------------------
  // The caller's long-running process, shown by the progress popup. Its events may be
  // raised from any thread, with the process itself as sender.
  public interface IProgressObject
  {
    event EventHandler ProgressChanged;
    event EventHandler ProcessCompleted;

    int Progress { get; }   // 0 to 100

    void Start();
    void Cancel();
  }

  //--------------------------------------------------------------------------------------
  public class ProgressPopupViewModel:PopupObject
  {
    /// <summary>
    /// Only a label for the view; cancelling itself goes through CancelCommand.
    /// </summary>
    private string          _cancelText;
    private ICommand        _cancelCommand;
    private int             _progress = 0;
    /// <summary>
    /// Every progress update and completion from the process is posted to this dispatcher, so
    /// Progress and PopupCompleted change on its thread.
    /// </summary>
    private Dispatcher      _dispatcher;
    /// <summary>
    /// The process currently tracked, or null when none has been set or the last one has ended.
    /// Both event paths compare their sender with it to drop stale events.
    /// </summary>
    private IProgressObject _process = null;

    //--------------------------------------------
    public ProgressPopupViewModel(string cancelText, Dispatcher dispatcher)
    {
      CancelText     = cancelText;
      _dispatcher    = dispatcher;
      // Not built with CompleteCommand, because cancelling must also stop the process, not only
      // set a result.
      _cancelCommand = new CommandObject(CancelProcess);
    }
    //--------------------------------------------
    public string CancelText
    {
      get                                   { return _cancelText; }
      set                                   { _cancelText = value; }
    }
    //--------------------------------------------
    public ICommand CancelCommand
    {
      get                                   { return _cancelCommand; }
    }
    //--------------------------------------------
    public int Progress
    {
      get                                   { return _progress; }
      private set                           { _progress = value; RaisePropertyChanged("Progress"); }
    }
    //--------------------------------------------
    public void SetProcess(IProgressObject process)
    {
      _process = process;
      // Reset so a reused popup starts from zero instead of the previous process's last value.
      Progress = 0;

      // Handlers are attached before Start, so events raised during or right after Start are not
      // missed.
      process.ProgressChanged  += new EventHandler(process_ProgressChanged);
      process.ProcessCompleted += new EventHandler(process_ProcessCompleted);
      process.Start();
    }
    //--------------------------------------------
    void process_ProgressChanged(object sender, EventArgs e)
    {
      // BeginInvoke posts without waiting, so the process thread is not blocked. The sender check
      // runs later on the dispatcher thread, after any cancel or replacement already made. A
      // report of 40 from a worker, for example, reaches Progress only when the dispatcher runs
      // the posted action.
      _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
      {
        if (sender == _process)
          Progress = _process.Progress;
      }));
    }
    //--------------------------------------------
    void process_ProcessCompleted(object sender, EventArgs e)
    {
      // Completion also goes through the dispatcher, so PopupCompleted is raised on that thread
      // with result Ok.
      _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => EndProcess(sender, PopupResult.Ok)));
    }
    //--------------------------------------------
    void CancelProcess()
    {
      // Nothing to cancel before SetProcess or after the process has already completed or been
      // cancelled.
      if (_process == null)
        return;

      _process.Cancel();
      // Ends synchronously with Cancel, so Results is set when the command returns; a completion
      // from the process that is still queued is later ignored by EndProcess.
      EndProcess(_process, PopupResult.Cancel);
    }
    //--------------------------------------------
    void EndProcess(object process, PopupResult result)
    {
      // A queued completion from a cancelled or replaced process finds _process null or different
      // and does nothing, so PopupCompleted fires at most once per tracked process.
      if (process != _process)
        return;

      // Removing a newly created delegate works because delegate equality compares target and
      // method, which matches the handlers attached in SetProcess.
      _process.ProgressChanged  -= new EventHandler(process_ProgressChanged);
      _process.ProcessCompleted -= new EventHandler(process_ProcessCompleted);
      // Cleared before CompletePopup, so a completion handler that calls SetProcess again keeps
      // its new process instead of having it wiped afterwards.
      _process = null;

      CompletePopup(result);
    }
  }
  //--------------------------------------------------------------------------------------

}
