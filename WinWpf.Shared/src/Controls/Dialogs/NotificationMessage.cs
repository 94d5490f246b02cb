/*
 * Carries a notification's title and message text, both starting as empty strings rather than
 * null.
 */
namespace WinWpf.Shared.Controls.Dialogs;

public class NotificationMessage
{
    private string message = "";
    private string title = "";

    public string Message
    {
        get { return message; }
        set { message = value; }
    }

    public string Title
    {
        get { return title; }
        set { title = value; }
    }
}
