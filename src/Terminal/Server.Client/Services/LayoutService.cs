/*
 * Relays text input by passing each string to all current subscribers.
 */
namespace Server.Client.Services;

public class LayoutService
{
    public event Action<string>? OnTextInputAction;
    public void BroadcastTextInput(string text)
    {
        OnTextInputAction?.Invoke(text);
    }
}
