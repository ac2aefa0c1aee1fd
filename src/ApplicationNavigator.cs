/*
 * Hosts WPF views, each paired with a view model, inside a window's panels and switches which one
 * is visible, while routing mediator messages, navigation requests and modal popups. A root
 * navigator owns the window, a Grid used as the root space for popups, and a Mediator whose
 * received messages it pushes down through child navigators depth first and then to registered
 * view models. Child navigators share the root's mediator and forward every popup request up to
 * the root. Views are appended before Begin, which at the root starts the mediator and shows the
 * window, then activates the default view. Popups block the caller in a nested dispatcher loop
 * until their view model raises PopupCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Documents;


namespace EvviRa
{
    //--------------------------------------------------------------------------------------
    public class ANCustomPopupEntry
    {
        public Control View { get; set; }
        /// <summary>
        /// Stored as a type rather than an instance: ShowCustomPopup matches the exact runtime type
        /// of a supplied view model against this, and AddCustomPopup only accepts types whose
        /// direct base is PopupObject.
        /// </summary>
        public Type ViewModelType { get; set; }

        public ANCustomPopupEntry() { }
        public ANCustomPopupEntry(Control view, Type viweModelType) { View = view; ViewModelType = viweModelType;}
    }

    //--------------------------------------------------------------------------------------
    public class ANCustomPopupEntryCollection:List<ANCustomPopupEntry>
    {
        public ANCustomPopupEntryCollection() { }
    }

    //--------------------------------------------------------------------------------------
    public class ANPopupEntry
    {
        public Control      View { get; set; }
        /// <summary>
        /// Set only when SetPopupInternal first creates the entry; later calls for the same slot
        /// replace the view but keep this view model.
        /// </summary>
        public PopupObject  ViewModel { get; set; }

        public ANPopupEntry() { }
        public ANPopupEntry(Control view, PopupObject viwemodel) { View = view; ViewModel = viwemodel;}
    }

    //--------------------------------------------------------------------------------------
    public class ANViewEntry
    {
        public Control          View { get; set; }
        /// <summary>
        /// AppendView also makes this the view's DataContext and sets its Navigator to the owning
        /// navigator.
        /// </summary>
        public ViewModelObject  ViewModel { get; set; }

        public ANViewEntry(){}
        public ANViewEntry(Control view, ViewModelObject viwemodel) { View = view; ViewModel = viwemodel;}
    }

    //--------------------------------------------------------------------------------------
    public class ANViewEntryCollection:List<ANViewEntry>
    {
        public ANViewEntryCollection() { }
    }

    //--------------------------------------------------------------------------------------
    //--------------------------------------------------------------------------------------
    public class ApplicationNavigatorBase
    {
        /// <summary>
        /// Navigate does nothing while no handler is attached; handlers receive the target entry
        /// chosen by OnNavigate and the normalised directive, and Navigate itself does not change
        /// the active view.
        /// </summary>
        public event NavigationRequestedDelegate NavigationRequested;

        /// <summary>
        /// Null until SetActiveView runs; ShowPopup and ShowCustomPopup dereference it to redirect
        /// focus, so an active view must exist on the root before a popup is shown.
        /// </summary>
        protected ANViewEntry _activeView;
        /// <summary>
        /// The first appended view unless DefaultView is assigned; Begin activates it.
        /// </summary>
        protected ANViewEntry _defaultView;
        /// <summary>
        /// Views registered by AppendView in insertion order; GetView and OnNavigate return the
        /// first entry whose type matches.
        /// </summary>
        private ANViewEntryCollection _uiElements = new ANViewEntryCollection();
        /// <summary>
        /// Filled by the child constructor; PushMediatorMessage visits these before this
        /// navigator's own handling.
        /// </summary>
        private List<ApplicationNavigatorBase> _childNavigators = new List<ApplicationNavigatorBase>();
        /// <summary>
        /// Set by ShowPopup to the built-in slot that matches the requested PopupType.
        /// </summary>
        ANPopupEntry _popup;
        /// <summary>
        /// One slot per built-in popup kind, filled by the Set*Popup methods on the root; ShowPopup
        /// reads the slot without a null check, so the matching setter must run before that popup
        /// type is shown.
        /// </summary>
        ANPopupEntry _okPopup;
        ANPopupEntry _okCancelPopup;
        ANPopupEntry _yesNoPopup;
        ANPopupEntry _yesNoCancelPopup;
        ANPopupEntry _progressPopup;
        /// <summary>
        /// Null while a popup is open; ViewModel_PopupCompleted sets it, which ends the wait loop
        /// in ShowPopup or ShowCustomPopup.
        /// </summary>
        PopupResultObject _popupResult;
        /// <summary>
        /// The window's Content cast to Grid; popup views are added here and span all of its rows
        /// and columns so they overlay everything.
        /// </summary>
        Grid _rootSpace;
        /// <summary>
        /// Keyed by view model type; AddCustomPopup keeps the first view registered for a type.
        /// </summary>
        ANCustomPopupEntryCollection _customPopups = new ANCustomPopupEntryCollection();
        private Panel        _chromeSpace;
        private Window       _frame;
        private Panel _activitySpace;
        private ApplicationNavigatorBase _parent;
        /// <summary>
        /// Created by the root constructor; child constructors take the parent's instance, so the
        /// whole tree shares one mediator.
        /// </summary>
        private Mediator  _mediator = null;
        /// <summary>
        /// View_GotFocus sends focus back to this view while a popup is open.
        /// </summary>
        private Control _activePopup = null;
        //-----------------------------------------
        public Grid RootSpace
        {
          get                                   { return _rootSpace; }
          set                                   { _rootSpace = value; }
        }
        //-----------------------------------------
        public Panel Chrome
        {
          get                                   { return _chromeSpace; }
          set                                   { _chromeSpace = value; }
        }
        //-----------------------------------------
        public Window Frame
        {
          get                                   { return _frame; }
          set                                   { _frame = value; }
        }
        //-----------------------------------------
        protected Panel ActivitySpace
        {
          get                                   { return _activitySpace; }
          set                                   { _activitySpace = value; }
        }
        //-----------------------------------------
        private ApplicationNavigatorBase Parent
        {
          // Null for the root; when set, the popup setters do nothing and popup calls are
          // forwarded upward.
          get                                   { return _parent; }
          set                                   { _parent = value; }
        }
        //-----------------------------------------
        public ApplicationNavigatorBase(Window window, object chromePanel, object activityPanel)
        {
          Frame         = window;
          // The window's Content must already be a Grid and both panel arguments must be Panels,
          // or these casts throw InvalidCastException.
          RootSpace     = (Grid) Frame.Content;
          Chrome        = (Panel)chromePanel;
          ActivitySpace = (Panel)activityPanel;

          _mediator = new Mediator();
          // Only the root subscribes to the mediator, so each received message enters the tree
          // once, here, and PushMediatorMessage carries it down to the children.
          _mediator.MediatorMessageReceived += new MediatorMessageTransferDelegate(_mediator_MediatorMessageReceived);
        }
        //-----------------------------------------
        void _mediator_MediatorMessageReceived(object sender, MediatorMessage message)
        {
          PushMediatorMessage(message);
        }
        //-----------------------------------------
        public ApplicationNavigatorBase(ApplicationNavigatorBase parent, object activityPanel)
        {
          // A child gets no window, chrome or root grid, so its RootSpace stays null; popup setup
          // and display are left to the root for that reason.
          Parent = parent;
          _mediator = parent.Mediator;
          // Registering with the parent lets the parent's PushMediatorMessage reach this navigator
          // and its views.
          Parent._childNavigators.Add(this);
          ActivitySpace = (Panel)activityPanel;
        }
        //-------------------------------------------------------------------------------

        public ANViewEntry DefaultView
        {
          get                                   { return _defaultView; }
          set                                   { _defaultView = value; }
        }
        //-------------------------------------------------------------------------------

        public Mediator Mediator
        {
          get { return _mediator; }
        }
        //-------------------------------------------------------------------------------

        protected virtual void ProcessMediatorMessage(MediatorMessage msg)
        {
        }
        //-------------------------------------------------------------------------------
        public void PushMediatorMessage(MediatorMessage msg)
        { 
          // Delivery is depth first: each child subtree is handled completely, then this
          // navigator's ProcessMediatorMessage hook, then its own view models in append order. For
          // a root with one child C, C's hook and views get the message before the root's hook and
          // the root's views.
          if(_childNavigators != null && _childNavigators.Count>0)
          {
            foreach (ApplicationNavigatorBase child in _childNavigators)
              child.PushMediatorMessage(msg);
          }
          ProcessMediatorMessage(msg);

          foreach (ANViewEntry view in _uiElements)
          {
            // Every appended entry must carry a view model; only view models registered for this
            // MessageID receive the message.
            if (view.ViewModel.IsRegisteredToReceiveMediatorMessage(msg.MessageID))
              view.ViewModel.PushMediatorMessage(msg);
          }
        }
        //-------------------------------------------------------------------------------
        public void SetActiveView(ANViewEntry obj)
        {
          // A null entry, or an entry without a view, leaves the current view untouched.
          if (obj == null)
            return;
          
          if (obj.View == null)
              return;

          // Only one view in the activity panel is visible at a time, so the previous active one
          // is hidden first; passing the entry that is already active hides it, calls Activate
          // again and shows it again.
          if (_activeView != null)
            _activeView.View.Visibility = Visibility.Hidden;

          obj.ViewModel.Activate();
          obj.View.Visibility = Visibility.Visible;

          // Focusing the panel first and then the view moves keyboard focus into the newly shown
          // view.
          ActivitySpace.Focus();
          obj.View.Focus();

          _activeView = obj;
        }
        //-------------------------------------------------------------------------------
        public bool AppendView(Control view, ViewModelObject viewModel)
        {
          ANViewEntry e = null;

          // Duplicates are detected by view model reference, not by type; a second instance of the
          // same view model type is accepted, though the type-based GetView overloads and
          // OnNavigate return only the first.
          if (ViewModelExists(viewModel))
              return false;

          e = new ANViewEntry(view, viewModel);
          // Appended views start hidden; only SetActiveView shows one.
          e.View.Visibility = Visibility.Hidden;
          viewModel.Navigator = this;
          e.View.DataContext = viewModel;
          _uiElements.Add(e);

          // The first appended view becomes the default unless DefaultView was assigned earlier.
          if (_defaultView == null)
            _defaultView = e;

          e.ViewModel.SetParent(this);
          ActivitySpace.Children.Add(e.View);
          return true;
        }
        //-------------------------------------------------------------------------------

        public void Begin()
        {
          // With no views appended Begin does nothing at all: the mediator is not started and the
          // window is not shown.
          if (_uiElements.Count < 1)
            return;

          // Only the root starts the shared mediator and shows the window; a child just activates
          // its default view.
          if (Parent == null)
          {
            _mediator.Start();
            if (Frame != null)
              Frame.Show();
          }

          SetActiveView(_defaultView);
        }
        //---------------------------------------------------------------------------------
        public void SetOkPopup(Control view, string okText)
        {
          // Popup slots live only on the root, so calling a setter on a child is ignored;
          // ShowPopup on a child forwards to the root.
          if(Parent!=null) return;

          SetPopupInternal(view, new OkPopupViewModel(okText), ref _okPopup);
        }
        //-------------------------------------------------------------------------------
        public void SetOkCancelPopup(Control view, string okText, string cancelText)
        {
          if (Parent != null) return;

          SetPopupInternal(view, new OkCancelPopupViewModel(okText, cancelText), ref _okCancelPopup);
        }
        //-------------------------------------------------------------------------------
        public void SetYesNoPopup(Control view, string yesText, string noText)
        {
          if (Parent != null) return;

          SetPopupInternal(view, new YesNoPopupViewModel(yesText, noText), ref _yesNoPopup);
        }
        //-------------------------------------------------------------------------------
        public void SetYesNoCancelPopup(Control view, string yesText, string noText, string cancelText)
        {
          if (Parent != null) return;

          SetPopupInternal(view, new YesNoCancelPopupViewModel(yesText, noText, cancelText), ref _yesNoCancelPopup);
        }
        //-------------------------------------------------------------------------------
        public void SetProgressPopup(Control view, string cancelText, Dispatcher dispatcher)
        {
          if (Parent != null) return;

          SetPopupInternal(view, new ProgressPopupViewModel(cancelText, dispatcher), ref _progressPopup);
        }
        //-------------------------------------------------------------------------------
        private void SetPopupInternal(Control view, PopupObject viewModel, ref ANPopupEntry entry)
        {
          if (view==null)
            throw new Exception("View cannot be null");

          // On first use the entry is created with the supplied view model; on later calls the
          // argument is not stored, and the existing view model is bound to the new view instead.
          if (entry == null)
          {
            entry = new ANPopupEntry();
            entry.ViewModel         = viewModel;
          }

          entry.View = view;

          entry.View.Visibility   = System.Windows.Visibility.Hidden;
          entry.View.DataContext  = entry.ViewModel;

          RootSpace.Children.Add(entry.View);

          // override grid row/col span
          int rowCnt = RootSpace.RowDefinitions.Count;
          // The popup spans every defined row and column so it covers the whole root grid; a grid
          // with 3 rows and 2 columns gives RowSpan 3 and ColumnSpan 2, while a grid with no
          // definitions is a single cell and needs no span.
          if (rowCnt>0)
            entry.View.SetValue(Grid.RowSpanProperty, rowCnt);

          int colCnt = RootSpace.ColumnDefinitions.Count;
          if (colCnt>0)
            entry.View.SetValue(Grid.ColumnSpanProperty, colCnt);

          // ViewModel_PopupCompleted copies the sender's Results into _popupResult, which releases
          // the wait loop in ShowPopup.
          entry.ViewModel.PopupCompleted += new PopupCompetedDelegate(ViewModel_PopupCompleted);
        }
        //-------------------------------------------------------------------------------
        public void AddCustomPopup(Control view, Type viewModelType)
        {
          if (view==null)
            throw new Exception("View cannot be null");

          // Only the direct base type is checked, so a class derived from a subclass of
          // PopupObject is rejected.
          if (viewModelType.BaseType != typeof(PopupObject))
            throw new Exception("ViewModelType must be inherited from PopupObject");

          view.Visibility = System.Windows.Visibility.Hidden;

          RootSpace.Children.Add(view);

          // override grid row/col span
          int rowCnt = RootSpace.RowDefinitions.Count;
          if (rowCnt>0)
            view.SetValue(Grid.RowSpanProperty, rowCnt);

          int colCnt = RootSpace.ColumnDefinitions.Count;
          if (colCnt>0)
            view.SetValue(Grid.ColumnSpanProperty, colCnt);

          // Matching is by exact type; if the type is already registered, the earlier view stays
          // the one ShowCustomPopup uses.
          for (int i = 0; i < _customPopups.Count; i++)
          {
            if(_customPopups[i].ViewModelType == viewModelType)
              return; // skip adding it. Already exists.
          }

          _customPopups.Add(new ANCustomPopupEntry(view, viewModelType));
        }
        //-------------------------------------------------------------------------------
        public PopupResultObject ShowPopup(PopupType type, string caption, string message, object initdata = null)
        {
          // if an embedded view push this request up to the first parent
          if (Parent != null)
            return Parent.ShowPopup(type, caption, message, initdata);

          // Each built-in type selects its pre-configured slot; PopupType.Custom returns null
          // here, and custom popups are shown through ShowCustomPopup instead.
          switch (type)
          {
            case PopupType.OkOnly: _popup = _okPopup;
              break;
            case PopupType.OkCancel: _popup = _okCancelPopup;
              break;
            case PopupType.YesNo: _popup = _yesNoPopup;
              break;
            case PopupType.YesNoCancel: _popup = _yesNoCancelPopup;
              break;
            case PopupType.Progress:
              {
                // A progress popup needs an IProgressObject, passed to the view model through
                // SetProcess before the popup appears; null or any other object throws.
                if (initdata == null)
                  throw new Exception("A progress popup MUST have an IProgressObject as its initializer");

                if (initdata is IProgressObject == false)
                  throw new Exception("A progress popup MUST have an IProgressObject as its initializer");

                _popup = _progressPopup;

                ((ProgressPopupViewModel)_popup.ViewModel).SetProcess((IProgressObject)initdata);
              }
              break;
            case PopupType.Custom: return null;
          }

          _popup.ViewModel.Caption = caption;
          _popup.ViewModel.Text = message;
          _popup.View.Visibility = Visibility.Visible;
          // Recording the popup view lets View_GotFocus send focus back to it.
          _activePopup = _popup.View;
          ActivitySpace.Focus();
          // While the popup is open, focus that lands on the active view is bounced back to the
          // popup. Removing the handler later with a new delegate works because delegates with the
          // same target and method compare equal.
          _activeView.View.GotFocus += new RoutedEventHandler(View_GotFocus);
          _popup.View.Focus();

          _popupResult = null;

          // This loop makes the call modal without freezing the UI: DoEvents processes pending
          // dispatcher work, including the input that eventually raises PopupCompleted, and the
          // loop repeats until _popupResult is set.
          while (_popupResult == null)
          {
            DoEvents();
            // If the application shuts down while the popup waits, the popup is hidden, focus is
            // restored and the loop is left with no result, which the next check turns into
            // Cancel.
            if (Dispatcher.CurrentDispatcher.HasShutdownStarted)
            {
              _popup.View.Visibility = Visibility.Hidden;
              _activeView.View.GotFocus -= new RoutedEventHandler(View_GotFocus);
              _activeView.View.Focus();
              break;
            }
          }

          // the dispatcher has been killed. So return "Cancel"
          if (_popupResult == null)
            return new PopupResultObject(PopupResult.Cancel);

          // On normal completion the popup is hidden and focus is handed back to the active view
          // before the view model's results are returned.
          _popup.View.Visibility = Visibility.Hidden;
          _activeView.View.GotFocus -= new RoutedEventHandler(View_GotFocus);
          _activeView.View.Focus();
          return _popupResult;
        }
        //-------------------------------------------------------------------------------
        public PopupResultObject ShowCustomPopup(PopupObject viewmodel, string caption, string message, object initdata = null)
        {
          // if an embedded view push this request up to the first parent
          if (Parent != null)
            return Parent.ShowCustomPopup(viewmodel, caption, message, initdata);

          // The view is chosen by the exact runtime type of the supplied view model; a type that
          // never went through AddCustomPopup yields null and nothing is shown.
          ANCustomPopupEntry entry = null;

          for (int i = 0; i < _customPopups.Count; i++)
          {
            if (_customPopups[i].ViewModelType == viewmodel.GetType())
            {
              entry = _customPopups[i];
              break;
            }
          }

          if (entry == null)
            return null;

          // Unlike the built-in slots, the custom view model is subscribed only for this call and
          // unsubscribed after a completed result, so one registered view can serve fresh view
          // model instances.
          viewmodel.PopupCompleted += new PopupCompetedDelegate(ViewModel_PopupCompleted);

          entry.View.DataContext = viewmodel;

          viewmodel.Caption = caption;
          viewmodel.Text = message;
          // initdata reaches a custom popup through InitializationData, unlike the progress popup,
          // which takes it through SetProcess.
          viewmodel.InitializationData = initdata;
          
          entry.View.Visibility = Visibility.Visible;
          _activePopup = entry.View;
          
          ActivitySpace.Focus();

          // Making the active view unfocusable, on top of the GotFocus redirect, keeps focus off
          // it until the popup closes; both the shutdown path and the normal path undo this.
          _activeView.View.Focusable = false;
          _activeView.View.GotFocus  += new RoutedEventHandler(View_GotFocus);
          entry.View.Focus();

          _popupResult = null;

          while (_popupResult == null)
          {
            DoEvents();
            if (Dispatcher.CurrentDispatcher.HasShutdownStarted)
            {
              entry.View.Visibility = Visibility.Hidden;
              _activeView.View.GotFocus -= new RoutedEventHandler(View_GotFocus);
              _activeView.View.Focusable = true;
              _activeView.View.Focus();
              break;
            }
          }

          // the dispatcher has been killed. So return "Cancel"
          if (_popupResult == null)
            return new PopupResultObject(PopupResult.Cancel);

          viewmodel.PopupCompleted -= new PopupCompetedDelegate(ViewModel_PopupCompleted);

          entry.View.Visibility = Visibility.Hidden;
          _activeView.View.GotFocus -= new RoutedEventHandler(View_GotFocus);
          _activeView.View.Focusable = true;
          _activeView.View.Focus();
          return _popupResult;
        }
        //-------------------------------------------------------------------------------
        void View_GotFocus(object sender, RoutedEventArgs e)
        {
          _activePopup.Focus();
          // Marking the event handled stops it from routing further once focus has been sent back
          // to the popup.
          e.Handled = true;
        }
        //-------------------------------------------------------------------------------
        void DoEvents()
        {
          // Pushes a nested dispatcher frame and queues ExitFrame at Background priority. The
          // frame keeps dispatching until that operation runs, so work queued at higher
          // priorities, such as input and rendering, is processed before PushFrame returns.
          DispatcherFrame frame = new DispatcherFrame(true);
          Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);
          Dispatcher.PushFrame(frame);
        }
        //-----------------------------------------
        private object ExitFrame(object f)
        {
          ((DispatcherFrame)f).Continue = false;
          // Clearing Continue ends the nested frame pushed by DoEvents.
          return null;
        }
        //-------------------------------------------------------------------------------
        void ViewModel_PopupCompleted(object sender, EventArgs e)
        {
          // The sender must be a PopupObject; built-in and custom popups both report here, and
          // setting the result ends whichever wait loop is running.
          _popupResult = ((PopupObject)sender).Results;
        }
        //-------------------------------------------------------------------------------
        protected virtual ANViewEntry OnNavigate(ViewModelObject srceViewModel, string directive)
        {
          // The default target is the registered entry whose view model has the same type as the
          // source, which is normally the source's own view; the directive is not used here.
          for (int i = 0; i < _uiElements.Count; i++)
          {
            if (srceViewModel.GetType() == _uiElements[i].ViewModel.GetType())
            {
              return (_uiElements[i]);
            }
          }
      
          return null;
        }
        //-------------------------------------------------------------------------------
        public virtual void Navigate(ViewModelObject srceViewModel, string directive)
        {
          ANViewEntry retVal = null;
          string dir="";

          if (srceViewModel == null)
            return;

          // The directive is trimmed and lower-cased before OnNavigate sees it, so " Next "
          // becomes "next"; null becomes an empty string.
          if (directive == null)
            dir = "";
          else
            dir = directive.Trim().ToLower();

          // Without a NavigationRequested handler nothing is resolved, so OnNavigate is not even
          // called.
          if (NavigationRequested == null)
            return;

          retVal = OnNavigate(srceViewModel, dir);
          // A null target from OnNavigate drops the request without raising the event.
          if (retVal == null)
            return;

          NavigateViewsEventArgs args = new NavigateViewsEventArgs(retVal, dir);
          
          // signal change occurred
          NavigationRequested(this, args);
        }
        //-------------------------------------------------------------------------------
        public ANViewEntry GetView(Control obj)
        {
          if (obj == null)
            return null;

          // Lookups compare exact runtime types, not references, so the argument only needs to be
          // of the same class as a registered view.
          for (int i = 0; i < _uiElements.Count; i++)
          {
            if (_uiElements[i].View.GetType() == obj.GetType())
              return (_uiElements[i]);
          }

          return null;
        }
        //-----------------------------------------
        public ANViewEntry GetView(ViewModelObject obj)
        {
          if (obj == null)
            return null;

          for (int i = 0; i < _uiElements.Count; i++)
          {
            if (_uiElements[i].ViewModel.GetType() == obj.GetType())
              return (_uiElements[i]);
          }

          return null;
        }
        //-----------------------------------------
        public ANViewEntry GetView(Type type)
        {
          if (type == null)
            return null;

          for (int i = 0; i < _uiElements.Count; i++)
          {
            // The argument is compared with each view model's exact type; a base or derived type
            // does not match.
            if (_uiElements[i].ViewModel.GetType() == type)
              return (_uiElements[i]);
          }

          return null;
        }
        //-----------------------------------------
        public bool ViewModelExists(ViewModelObject viewModel)
        {
          for (int i = 0; i < _uiElements.Count; i++)
          {
            // Compares references, unlike the type-based GetView overloads.
            if (viewModel == _uiElements[i].ViewModel)
              return true;
          }
          return false;
        }
    }

    //--------------------------------------------------------------------------------------
    public class ApplicationNavigatorSimple:ApplicationNavigatorBase
    {
      public ApplicationNavigatorSimple(Window window, object chromePanel, object activityPanel) :
                                                                base(window, chromePanel, activityPanel)
        {}

      public ApplicationNavigatorSimple(ApplicationNavigatorBase parent, object activityPanel) :
                                                                 base(parent, activityPanel)
        {}
   
    }


    //--------------------------------------------------------------------------------------
    public  class ApplicationNavigatorWithController:ApplicationNavigatorBase
    {
      /// <summary>
      /// The controller entry is kept apart from the appended views: it sits in its own panel,
      /// stays visible and is never switched by SetActiveView.
      /// </summary>
      private ANViewEntry _hubControl;
      private Panel       _controlSpace;

      //--------------------------------------------
      public ANViewEntry Controller
      {
        get                                 { return _hubControl; }
        set                                 { _hubControl = value; }
      }

      //--------------------------------------------
      public Panel ControlSpace
      {
        get                                 { return _controlSpace; }
        set                                 { _controlSpace = value; }
      }
      //-----------------------------------------

      public ApplicationNavigatorWithController(Window window, object chromePanel, object activityPanel, object controllerPanel,
                                                Control hubview, ViewModelObject hubViewModel) :
                                                                      base(window, chromePanel, activityPanel)
      {
        // ControlSpace must be assigned before SetControllerView adds the hub view to it.
        ControlSpace = (Panel)controllerPanel;
        SetControllerView(hubview, hubViewModel);
      }
      //-----------------------------------------
      public ApplicationNavigatorWithController(ApplicationNavigatorBase parent, object activityPanel, object controllerPanel,
                                            Control hubview, ViewModelObject hubViewModel) : base(parent, activityPanel)
      {
        ControlSpace = (Panel)controllerPanel;
        SetControllerView(hubview, hubViewModel);
      }
      //-----------------------------------------
      void SetControllerView(Control view, ViewModelObject viewModel)
      {
        ANViewEntry e = null;

        if (ViewModelExists(viewModel))
          return;

        e = new ANViewEntry(view, viewModel);

        // Shown at once, unlike appended views, which start hidden; its view model is bound as the
        // DataContext and gets this navigator.
        e.View.Visibility = Visibility.Visible;
        viewModel.Navigator = this;
        e.View.DataContext = viewModel;

        Controller = e;
        ControlSpace.Children.Add(e.View);
      }
      //-------------------------------------------------------------------------------
      protected override ANViewEntry OnNavigate(ViewModelObject srceViewModel, string directive)
      {
        // Every navigation request targets the controller entry, whatever the source or directive.
        return Controller;
      }
      //-----------------------------------------
      protected override void ProcessMediatorMessage(MediatorMessage msg)
      {
        // The controller is not in the appended views list, so this hook is how mediator messages
        // reach its view model; it runs after child navigators and before the appended views, and
        // unlike them it ignores message registration.
        if ((Controller != null) && (Controller.ViewModel != null))
          Controller.ViewModel.PushMediatorMessage(msg);
      }
    }

    //--------------------------------------------------------------------------------------

}
