/*
 * Separates senders from receivers through a locked queue. SendMessage only enqueues, while a
 * DispatcherTimer created by Start drains the queue and raises MediatorMessageReceived once per
 * message. Until Start runs, messages simply accumulate.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace EvviRa
{
  //--------------------------------------------------------------------------------------
  public delegate void MediatorMessageTransferDelegate(object sender, MediatorMessage message);

  //--------------------------------------------------------------------------------------
  public class MediatorMessage
  {
    private int    _messageID;
    private object _data;

    //--------------------------------------------
    public MediatorMessage(int messageID, object data)
    {
      _messageID = messageID;
      _data      = data;
    }
    //--------------------------------------------
    public int MessageID
    {
      get                                   { return _messageID; }
    }
    //--------------------------------------------
    public object Data
    {
      get                                   { return _data; }
    }
  }

  //--------------------------------------------------------------------------------------
  // Queues messages sent from any thread; once started, hands them out in the order
  // sent on the thread that called Start.
  public class Mediator
  {
    public event MediatorMessageTransferDelegate MediatorMessageReceived;

    /// <summary>
    /// Null until Start; it also acts as the flag that lets Start take effect only once.
    /// </summary>
    private DispatcherTimer        _timer    = null;
    private Queue<MediatorMessage> _messages = new Queue<MediatorMessage>();

    /// <summary>
    /// A queued message waits up to about 20 ms, plus any dispatcher backlog, before the tick that
    /// delivers it.
    /// </summary>
    private const int cntMillisecsDeliveryInterval = 20;

    //--------------------------------------------
    public void Start()
    {
      if (_timer != null)
        return;

      // Binding to Dispatcher.CurrentDispatcher ties delivery to the thread calling Start; that
      // thread must run a dispatcher loop, or no tick fires.
      _timer = new DispatcherTimer(DispatcherPriority.Normal, Dispatcher.CurrentDispatcher);
      _timer.Interval = TimeSpan.FromMilliseconds(cntMillisecsDeliveryInterval);
      _timer.Tick += new EventHandler(_timer_Tick);

      _timer.Start();
    }
    //--------------------------------------------
    public void SendMessage(MediatorMessage message)
    {
      lock (_messages)
        _messages.Enqueue(message);
    }
    //--------------------------------------------
    void _timer_Tick(object sender, EventArgs e)
    {
      // Drains the whole queue in one tick, including messages that handlers send while it runs.
      while (true)
      {
        MediatorMessage message;

        lock (_messages)
        {
          if (_messages.Count == 0)
            return;

          // The lock is released before the event is raised, so senders on other threads are not
          // held up by slow handlers.
          message = _messages.Dequeue();
        }

        // With no subscriber, a dequeued message is dropped, not kept.
        if (MediatorMessageReceived != null)
          MediatorMessageReceived(this, message);
      }
    }
  }
  //--------------------------------------------------------------------------------------

}
