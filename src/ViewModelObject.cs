/*
 * Serves as the base for view models. It supplies property-change notification, a navigator
 * reference, overridable hooks and a per-instance list of wanted mediator message IDs. Messages
 * reach a view model through PushMediatorMessage, which forwards them to the
 * ProcessMediatorMessage override. The file also defines the arguments of a navigation request: a
 * view entry paired with a free-form directive string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace EvviRa
{
  //--------------------------------------------------------------------------------------
  public delegate void NavigationRequestedDelegate(object sender, NavigateViewsEventArgs args);

  //--------------------------------------------------------------------------------------
  public class NavigateViewsEventArgs:EventArgs
  {
    private ANViewEntry _viewEntry;
    private string      _directive;

    //--------------------------------------------
    public NavigateViewsEventArgs(ANViewEntry viewEntry, string directive)
    {
      _viewEntry = viewEntry;
      _directive = directive;
    }
    //--------------------------------------------
    public ANViewEntry ViewEntry
    {
      get                                   { return _viewEntry; }
    }
    //--------------------------------------------
    public string Directive
    {
      get                                   { return _directive; }
    }
  }

  //--------------------------------------------------------------------------------------
  public class ViewModelObject:INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    private ApplicationNavigatorBase _navigator = null;
    /// <summary>
    /// Message IDs this instance asked for, kept without duplicates; empty until registration.
    /// </summary>
    private List<int>                _mediatorMessages = new List<int>();

    //--------------------------------------------
    public ApplicationNavigatorBase Navigator
    {
      get                                   { return _navigator; }
      // Plain assignment; this setter does not call the separate SetParent hook.
      set                                   { _navigator = value; }
    }
    //--------------------------------------------
    public virtual void SetParent(ApplicationNavigatorBase navigator)
    {
    }
    //--------------------------------------------
    public virtual void Activate()
    {
    }
    //--------------------------------------------
    protected void RaisePropertyChanged(string propertyName)
    {
      // Does nothing when no binding or handler has subscribed.
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    //--------------------------------------------
    public void RegisterToReceiveMediatorMessage(int messageID)
    {
      // Registering the same ID twice leaves a single entry; registering 7 twice still stores 7
      // once.
      if (_mediatorMessages.Contains(messageID) == false)
        _mediatorMessages.Add(messageID);
    }
    //--------------------------------------------
    public bool IsRegisteredToReceiveMediatorMessage(int messageID)
    {
      return _mediatorMessages.Contains(messageID);
    }
    //--------------------------------------------
    public void PushMediatorMessage(MediatorMessage msg)
    {
      // The registration list is not consulted here, so a message with any ID reaches
      // ProcessMediatorMessage.
      ProcessMediatorMessage(msg);
    }
    //--------------------------------------------
    protected virtual void ProcessMediatorMessage(MediatorMessage msg)
    {
    }
  }
  //--------------------------------------------------------------------------------------

}
