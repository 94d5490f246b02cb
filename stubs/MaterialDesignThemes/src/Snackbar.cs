// Stand-in for MaterialDesignThemes' snackbar (package not served here): a message queue and a
// control that shows each queued message in turn for a few seconds.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf;

public interface ISnackbarMessageQueue
{
    void Enqueue(object content);

    void Enqueue(object content, bool neverConsiderToBeDuplicate);
}

public class SnackbarMessageQueue : ISnackbarMessageQueue
{
    private readonly Queue<object> _messages = new();

    /// <summary>
    /// Raised when a message is queued.
    /// </summary>
    public event EventHandler MessageQueued;

    public void Enqueue(object content) => Enqueue(content, false);

    public void Enqueue(object content, bool neverConsiderToBeDuplicate)
    {
        lock (_messages)
        {
            // A message equal to the one still waiting last is dropped unless the caller says otherwise.
            if (!neverConsiderToBeDuplicate && _messages.Count > 0 && Equals(_messages.ToArray()[^1], content)) return;
            _messages.Enqueue(content);
        }

        MessageQueued?.Invoke(this, EventArgs.Empty);
    }

    public bool TryDequeue(out object content)
    {
        lock (_messages) return _messages.TryDequeue(out content);
    }
}

public class Snackbar : ContentControl
{
    public static readonly DependencyProperty MessageQueueProperty =
        DependencyProperty.Register(nameof(MessageQueue), typeof(SnackbarMessageQueue), typeof(Snackbar),
            new PropertyMetadata(null, (d, e) => ((Snackbar)d).OnQueueChanged(e.OldValue as SnackbarMessageQueue, e.NewValue as SnackbarMessageQueue)));

    private bool _showing;

    public SnackbarMessageQueue MessageQueue
    {
        get => (SnackbarMessageQueue)GetValue(MessageQueueProperty);
        set => SetValue(MessageQueueProperty, value);
    }

    public Snackbar()
    {
        Visibility = Visibility.Collapsed;
    }

    private void OnQueueChanged(SnackbarMessageQueue oldQueue, SnackbarMessageQueue newQueue)
    {
        if (oldQueue != null) oldQueue.MessageQueued -= OnMessageQueued;
        if (newQueue != null) newQueue.MessageQueued += OnMessageQueued;
    }

    private void OnMessageQueued(object sender, EventArgs e) => Dispatcher.InvokeAsync(ShowNextAsync);

    private async Task ShowNextAsync()
    {
        if (_showing) return;
        _showing = true;
        while (MessageQueue != null && MessageQueue.TryDequeue(out var content))
        {
            Content = content;
            Visibility = Visibility.Visible;
            await Task.Delay(3000);
        }

        Visibility = Visibility.Collapsed;
        _showing = false;
    }
}
