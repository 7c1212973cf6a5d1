using System;

namespace GeneralUI.Models
{
    /// <summary>
    /// An error whose Message is meant for the user as it is; the screens show it without a prefix.
    /// </summary>
    public class MessageException : Exception
    {
        public MessageException(string message) : base(message)
        {
        }
    }
}
