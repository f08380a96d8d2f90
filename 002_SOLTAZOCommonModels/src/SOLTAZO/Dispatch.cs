/*
 * Sends messages and warnings to whichever handlers have subscribed to the static events, and
 * falls back to the console when none are subscribed. SuppressMessages silences only the Message
 * overloads, so warnings are always delivered. The overloads that take format arguments go through
 * FormatMessage, which is also used by SOLTAZOException.
 */
namespace SOLTAZO
{
    /// <summary>
    /// Provides method to send warnings and messages to the main application.
    /// </summary>
    public static class Dispatch
    {
        public delegate void WarningRaisedEventHandler(string source, WarningLevel level, int number, string message);
        public delegate void MessageRaisedEventHandler(string message);

        public static event MessageRaisedEventHandler MessageRaised;
        public static event WarningRaisedEventHandler WarningRaised;
        /// <summary>
        /// Only checked by the Message overloads; Warning ignores it.
        /// </summary>
        public static bool SuppressMessages { get; set; }

        /// <summary>
        /// Send a string message to the main app/console to be displayed to the user.
        /// </summary>
        /// <param name="message">Message to be displayed.</param>
        public static void Message(string message)
        {
            if (SuppressMessages) return;

            if (MessageRaised != null)
            {
                MessageRaised(message);
            }
            else
            {
                // Without a subscriber, messages go to standard output.
                System.Console.WriteLine(message);
            }
        }

        public static void Message(string message, params object[] args)
        {
            if (SuppressMessages) return;

            if (MessageRaised != null)
            {
                MessageRaised(FormatMessage(message, args));
            }
            else
            {
                System.Console.WriteLine(FormatMessage(message, args));
            }
        }

        public static void Message(object o)
        {
            if (SuppressMessages) return;

            if (MessageRaised != null)
            {
                MessageRaised(o.ToString());
            }
            else
            {
                System.Console.WriteLine(o);
            }
        }

        public static void Warning(string source, WarningLevel level, int number, string message)
        {
            if (WarningRaised != null)
            {
                WarningRaised(source, level, number, message);
            }
            else
            {
                // Without a subscriber, only the message text reaches the console; the source,
                // level and number are not shown.
                System.Console.WriteLine(message);
            }
        }

        public static void Warning(string source, WarningLevel level, int number, string message, params object[] args)
        {
            if (WarningRaised != null)
            {
                WarningRaised(source, level, number, FormatMessage(message, args));
            }
            else
            {
                System.Console.WriteLine(FormatMessage(message, args));
            }
        }

        /// <summary>
        /// When the arguments do not fit the format string, a high-level warning is raised and the
        /// unformatted template is returned, so callers still get text and no exception.
        /// </summary>
        internal static string FormatMessage(string message, object[] args)
        {
            try
            {
                return string.Format(message, args);
            }
            catch (System.FormatException e)
            {
                // send a warning that this message format failed
                Warning("Message", WarningLevel.High, 0, "Developer failed to properly format message. {0}\r\nCheck parameters for message: {1}", e.Message, message);

                return message; // return the unformatted message to the dispatch
            }
        }
    }
}
