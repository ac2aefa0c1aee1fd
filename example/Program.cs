/*
 * Builds a two-view WPF example entirely in code. Each view is a UserControl whose StackPanel
 * holds bound TextBlocks and command Buttons; it is paired with a view model and handed to an
 * ApplicationNavigatorSimple, along with an OK/Cancel popup layout. The first view model asks
 * through that popup before requesting navigation, and it shows greetings that arrive as mediator
 * messages. The second view model sends such a greeting and then requests navigation back. The
 * NavigationRequested handler in Main picks the view to activate from the request's directive.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace EvviRa.Example
{
  //--------------------------------------------------------------------------------------
  // Asks before it navigates, and shows the greeting the second view sends.
  public class FirstViewModel:ViewModelObject
  {
    /// <summary>
    /// Message ID shared by sender and receiver: SecondViewModel sends with it, and the constructor
    /// below registers for it.
    /// </summary>
    public const int MsgGreeting = 1;

    private string   _received = "No message yet";
    private ICommand _nextCommand;

    //--------------------------------------------
    public FirstViewModel()
    {
      _nextCommand = new CommandObject(GoNext);
      RegisterToReceiveMediatorMessage(MsgGreeting);
    }
    //--------------------------------------------
    public string Received
    {
      get                                   { return _received; }
      set                                   { _received = value; RaisePropertyChanged("Received"); }
    }
    //--------------------------------------------
    public ICommand NextCommand
    {
      get                                   { return _nextCommand; }
    }
    //--------------------------------------------
    void GoNext()
    {
      // Navigation is requested only when the popup's result is Ok; any other result leaves the
      // current view in place.
      if (Navigator.ShowPopup(PopupType.OkCancel, "Navigate", "Go to the second view?").Result == PopupResult.Ok)
        Navigator.Navigate(this, " Next ");
    }
    //--------------------------------------------
    protected override void ProcessMediatorMessage(MediatorMessage msg)
    {
      // Data is cast straight to string, so a message handled here must carry a string or null;
      // the Received setter then notifies the bound TextBlock.
      Received = (string)msg.Data;
    }
  }

  //--------------------------------------------------------------------------------------
  // Sends a greeting to the first view and goes back to it.
  public class SecondViewModel:ViewModelObject
  {
    private ICommand _sendCommand;

    //--------------------------------------------
    public SecondViewModel()
    {
      _sendCommand = new CommandObject(() =>
      {
        Navigator.Mediator.SendMessage(new MediatorMessage(FirstViewModel.MsgGreeting, "Hello from the second view"));
        // Under the handler in Main, "back" is not "next", so this directive selects the first
        // view.
        Navigator.Navigate(this, "back");
      });
    }
    //--------------------------------------------
    public ICommand SendCommand
    {
      get                                   { return _sendCommand; }
    }
  }

  //--------------------------------------------------------------------------------------
  public static class Program
  {
    //--------------------------------------------
    static TextBlock Bound(string path)
    {
      TextBlock text = new TextBlock { Margin = new Thickness(8) };
      // The path resolves against whatever DataContext the TextBlock ends up with, so one helper
      // serves every view model.
      text.SetBinding(TextBlock.TextProperty, path);
      return text;
    }
    //--------------------------------------------
    static Button CommandButton(object content, string commandPath)
    {
      Button button = new Button { Content = content, Margin = new Thickness(8) };
      button.SetBinding(Button.CommandProperty, commandPath);
      return button;
    }
    //--------------------------------------------
    static UserControl View(Brush background, params UIElement[] children)
    {
      StackPanel panel = new StackPanel { Background = background, VerticalAlignment = VerticalAlignment.Center };
      foreach (UIElement child in children)
        panel.Children.Add(child);
      return new UserControl { Content = panel };
    }
    //--------------------------------------------
    [STAThread]
    static void Main()
    {
      // The Application is created first, and app.Run(window) at the end shows the window and
      // blocks on this STA thread until shutdown.
      Application app      = new Application();
      Grid        root     = new Grid();
      Grid        activity = new Grid();
      Window      window   = new Window { Title = "EvviRa example", Width = 400, Height = 300, Content = root };
      root.Children.Add(activity);

      ApplicationNavigatorSimple navigator = new ApplicationNavigatorSimple(window, null, activity);
      navigator.AppendView(View(Brushes.White, Bound("Received"), CommandButton("Next", "NextCommand")), new FirstViewModel());
      navigator.AppendView(View(Brushes.LightBlue, CommandButton("Send a greeting", "SendCommand")), new SecondViewModel());
      // The popup layout binds Caption, Text, OkText, OkCommand, CancelText and CancelCommand,
      // which OkCancelPopupViewModel and its bases expose. The buttons take bound TextBlocks as
      // content, so their labels come from the view model's texts.
      navigator.SetOkCancelPopup(View(Brushes.LightYellow, Bound("Caption"), Bound("Text"),
                                      CommandButton(Bound("OkText"), "OkCommand"), CommandButton(Bound("CancelText"), "CancelCommand")),
                                 "OK", "Cancel");

      // Only the exact directive "next" selects the second view; any other string falls through to
      // the first.
      navigator.NavigationRequested += (sender, args) =>
        navigator.SetActiveView(navigator.GetView(args.Directive == "next" ? typeof(SecondViewModel) : typeof(FirstViewModel)));

      // Called after both views and the popup are registered and before the message loop starts.
      navigator.Begin();
      app.Run(window);
    }
  }
}
