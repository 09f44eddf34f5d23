using System;
using Grouper.Network;

namespace Grouper.Sharing
{
/// <summary>
/// Values are single bits so that statuses can be combined, for example Away | Typing equals 10.
/// </summary>
[Flags]
public enum UserIMStatus
{
    Available = 1,
    Typing = 2,
    Busy = 4,
    Away = 8,
    Unknown = 16,
    SessionAborted = 32,
    BeRightBack = 64,
    TextCleared = 128,
    // The name the chat window uses: the sender emptied the text box.
    StopTyping = TextCleared,
    // The sender ignores this user: the message shows nothing.
    ignoring = 256
}

} // namespace Priteren.Sharing
