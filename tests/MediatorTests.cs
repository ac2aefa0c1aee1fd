/*
 * Tests the Mediator's delivery rules and a view model's registration and push path, pumping the
 * dispatcher with Pump.Until.
 */
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace EvviRa.Tests
{
  public class MediatorTests
  {
    class ListeningViewModel:ViewModelObject
    {
      public MediatorMessage Received;
      protected override void ProcessMediatorMessage(MediatorMessage msg) { Received = msg; }
    }

    [Fact]
    public void DeliversMessagesInOrderOnTheStartingThreadOnlyAfterStart()
    {
      Mediator mediator = new Mediator();
      List<int> received = new List<int>();
      int starter = Thread.CurrentThread.ManagedThreadId;
      mediator.MediatorMessageReceived += (s, m) =>
      {
        // Asserted inside the handler: every delivery runs on the thread that calls Start.
        Assert.Equal(starter, Thread.CurrentThread.ManagedThreadId);
        received.Add(m.MessageID);
      };

      Thread sender = new Thread(() => { for (int i = 0; i < 3; i++) mediator.SendMessage(new MediatorMessage(i, null)); });
      sender.Start();
      sender.Join();
      // The three messages sent before Start stay queued; 200 ms of pumping delivers none of them.
      Assert.False(Pump.Until(() => received.Count > 0, 200));

      mediator.Start();
      sender = new Thread(() => { for (int i = 3; i < 6; i++) mediator.SendMessage(new MediatorMessage(i, null)); });
      sender.Start();
      Assert.True(Pump.Until(() => received.Count == 6));
      // Messages 0 to 2 queued before Start come out first, then 3 to 5 from the second sender, in
      // send order.
      Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, received);
    }

    [Fact]
    public void ViewModelReceivesOnlyRegisteredMessages()
    {
      ListeningViewModel viewModel = new ListeningViewModel();
      viewModel.RegisterToReceiveMediatorMessage(7);
      Assert.True(viewModel.IsRegisteredToReceiveMediatorMessage(7));
      Assert.False(viewModel.IsRegisteredToReceiveMediatorMessage(8));

      MediatorMessage msg = new MediatorMessage(7, "hello");
      viewModel.PushMediatorMessage(msg);
      // The same instance arrives, not a copy.
      Assert.Same(msg, viewModel.Received);
    }
  }
}
