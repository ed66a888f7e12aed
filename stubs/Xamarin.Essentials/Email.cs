// Stands in for Xamarin.Essentials' Email and EmailMessage. A phone opens its mail composer with the
// message; here the message goes to the host that runs the app (ComposeRequested), which shows it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>A message to compose.</summary>
    public class EmailMessage
    {
        /// <summary>The subject.</summary>
        public string Subject { get; set; }

        /// <summary>The body text.</summary>
        public string Body { get; set; }

        /// <summary>The recipients' addresses.</summary>
        public List<string> To { get; set; } = new List<string>();
    }

    /// <summary>Opens the mail composer.</summary>
    public static class Email
    {
        /// <summary>For the host standing in for the phone's mail composer: raised with each message to compose.</summary>
        public static event EventHandler<EmailMessage> ComposeRequested;

        /// <summary>Opens the mail composer with <paramref name="message"/>.</summary>
        public static Task ComposeAsync(EmailMessage message)
        {
            ComposeRequested?.Invoke(null, message);
            return Task.CompletedTask;
        }
    }
}
