/*
 * Runs named validation delegates on the dispatcher thread and publishes their combined result.
 * Validations are registered before Start; callers then feed values through UpdateValue, which
 * marks an entry dirty. A DispatcherTimer ticking every 100 ms re-runs only the dirty enabled
 * entries, reuses stored results for the rest, and assigns the combined outcome to
 * ValidationPassed, which raises ValidationChanged. Ticks with no changes do no work.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace EvviRa
{
  //--------------------------------------------------------------------------------------
  public delegate bool ValidatinMethodDelegate(string value);

  //--------------------------------------------------------------------------------------
  public enum ValidatedStateType { Unknown, Disabled, Success, Error }

  //--------------------------------------------------------------------------------------
  public class BackgroundValidator:IDisposable
  {
    public event EventHandler ValidationChanged;

    //----------------------------------------------------------
    private class ValidationEntry
    { 
      /// <summary>
      /// Compared with ==, so names are case sensitive.
      /// </summary>
      public string                   Name      = "";
      public bool                     Validated = false;
      public bool                     Updated   = false;
      public bool                     Enabled   = false;
      public string                   Value     = "";
      public ValidatinMethodDelegate  ValidatorMethod = null;
    }
    //----------------------------------------------------------

    private DispatcherTimer   _timer    = null;
    /// <summary>
    /// Starts true so the first tick after Start computes ValidationPassed; with no values updated
    /// yet, every enabled entry is still marked validated, so the first result is true.
    /// </summary>
    public bool               _changesMade=true;
    private bool              _disposed = false;
    private bool              _validationPassed = false;
    private List<ValidationEntry> _validations = new List<ValidationEntry>();

    private const int cntMillisecsValidationInterval = 100;

    //--------------------------------------------
    public BackgroundValidator()
    {
    }
    //--------------------------------------------
    public void Start()
    {
      // A second Start while running is ignored; the timer is bound to the dispatcher of the
      // calling thread, so ticks and validator calls run on that thread.
      if (_timer != null) 
        return;

      _timer = new DispatcherTimer(DispatcherPriority.Normal, Dispatcher.CurrentDispatcher);
      _timer.Interval = TimeSpan.FromMilliseconds(cntMillisecsValidationInterval);
      _timer.Tick += new EventHandler(_timer_Tick);      

      _timer.Start();
    }

    //--------------------------------------------
    public bool AppendValidation(string name, ValidatinMethodDelegate proc)
    {
      return AppendValidation(name, true, proc);
    }
    //--------------------------------------------
    public bool AppendValidation(string name, bool enabled, ValidatinMethodDelegate proc)
    {
      // Registration is closed while the timer exists, that is, between Start and Stop.
      if (_timer != null)
        return false;

      if (proc == null)
        return false;

      if (string.IsNullOrEmpty(name))
        return false;

      if (name.Trim() == "")
        return false;

      // A name that is already registered is rejected.
      for (int i = 0; i < _validations.Count; i++)
      {
        if (name == _validations[i].Name)
          return false;
      }

      ValidationEntry entry = new ValidationEntry();

      entry.ValidatorMethod = proc;
      entry.Enabled = enabled;
      entry.Name = name;
      entry.Updated = false;
      // New entries count as valid until a value is first checked, so untouched fields do not fail
      // the combined result.
      entry.Validated = true;
      _validations.Add(entry);

      return true;
    }
    //--------------------------------------------
    public bool UpdateValue(string name, string value)
    {
      ValidationEntry entry = GetValidationEntry(name);

      if (entry == null)
        return false;

      // A value for a disabled entry is refused rather than stored.
      if (entry.Enabled == false)
        return false;

      entry.Value = value;
      entry.Updated = true;
      _changesMade = true;
      return true;
    }
    //--------------------------------------------
    private bool DoValidations()
    {
      bool passed = true;

      for (int i = 0; i < _validations.Count; i++)
      {
        if (_validations[i].Enabled == false)
          continue;

        // An entry without a new value contributes its stored result; if A gets a failing value
        // and B is untouched but valid, the result is false, and a later tick with no updates
        // still gives false from A's stored result.
        if (_validations[i].Updated == false)
        {
          passed = passed && _validations[i].Validated;
          continue;
        }

        // Cleared before the validator runs, so a later UpdateValue marks the entry dirty again.
        _validations[i].Updated = false;

        if (_validations[i].ValidatorMethod(_validations[i].Value) == false)
        {
          passed = false;
          _validations[i].Validated = false;
        }
        else
          _validations[i].Validated = true;
      }

      return passed;
    }
    //--------------------------------------------
    public void ForceAllValidations()
    { 
      for (int i = 0; i < _validations.Count; i++)
      {
        if (_validations[i].Enabled == false)
          continue;

        // Every enabled entry is marked dirty, so the next tick re-runs all of them with their
        // current values.
        _validations[i].Updated = true;
      }
      _changesMade = true;
    }
    //--------------------------------------------
    public void Stop()
    {
      if (_timer == null)
        return;

      _timer.Stop();
      // Clearing the reference reopens AppendValidation and lets Start create a fresh timer.
      _timer = null;
    }
    //--------------------------------------------
    public bool ValidationPassed
    {
        get { return _validationPassed; }
        private set
        {
            // ValidationChanged is raised on every assignment, even when the value does not
            // change, so it fires after each tick that had changes.
            _validationPassed = value;
            if (null != ValidationChanged)
            {
                ValidationChanged(this, new EventArgs());
            }
        }
    }
    //--------------------------------------------
    public ValidatedStateType GetValidatedState(string name)
    {
      ValidationEntry entry = GetValidationEntry(name);

      if (entry == null)
        return ValidatedStateType.Unknown;

      if (entry.Enabled == false)
        return ValidatedStateType.Disabled;

      if(entry.Validated == true)
        return ValidatedStateType.Success;

      return ValidatedStateType.Error;
    }
    //--------------------------------------------
    public void EnableValidation(string name)
    {
      ValidationEntry entry = GetValidationEntry(name);

      if (entry == null)
        return;

      // Re-enabling does not mark the entry updated, so on the next tick it rejoins the combined
      // result with its last stored outcome.
      entry.Enabled = true;
      _changesMade = true;
    }
    //--------------------------------------------
    public void DisableValidation(string name)
    {
      ValidationEntry entry = GetValidationEntry(name);

      if (entry == null)
        return;

      entry.Enabled = false;
      _changesMade = true;
    }

    //--------------------------------------------
    private ValidationEntry GetValidationEntry(string name)
    {
      for (int i = 0; i < _validations.Count; i++)
      {
        if (_validations[i].Name == name)
          return _validations[i];
      }

      return null;
    }


    //--------------------------------------------
    void _timer_Tick(object sender, EventArgs e)
    {
      // The timer is paused while validators and ValidationChanged handlers run, and resumed
      // afterwards.
      _timer.IsEnabled = false;
      if (_changesMade == false)
      {
        _timer.IsEnabled = true;
        return;
      }

      _changesMade = false;

      ValidationPassed = DoValidations();

      // A ValidationChanged handler may have called Stop, which nulls the timer, so the timer is
      // resumed only if it still exists.
      if (_timer != null)
        _timer.IsEnabled = true;
    }

    //--------------------------------------------
    public void Dispose()
    {
      // Repeated calls are ignored; disposal only stops the timer.
      if (_disposed == true)
        return;

      Stop();

      _disposed = true;
    }
  }
  //--------------------------------------------------------------------------------------

}
