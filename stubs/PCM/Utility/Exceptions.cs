// Stand-in for the PCM host's tool messages and exceptions (DRAVEVIO.PCM.Utility.Exceptions):
// constructing a PCMToolMessage logs it; the log is kept in memory and written to the console.
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.Utility.Exceptions
{
    public class PCMToolMessage
    {
        public static readonly List<PCMToolMessage> Log = new List<PCMToolMessage>();
        public string Message { get; }
        public Category Category { get; }
        public string Source { get; }
        public string Caption { get; }
        public object Sender { get; }

        public PCMToolMessage(string message) : this(message, Category.Information) { }
        public PCMToolMessage(string message, Category category) : this(message, category, null, null, null) { }
        /// <summary>A message for the platform's event log categories (logged as a trace).</summary>
        public PCMToolMessage(string message, DRAVEVIO.PCM.Utility.PlatformEventLogging.Categories category) : this(message, Category.Trace, category.ToString(), null, null) { }
        public PCMToolMessage(string message, Category category, string source) : this(message, category, source, null, null) { }
        public PCMToolMessage(string message, Category category, string source, string caption) : this(message, category, source, caption, null) { }
        public PCMToolMessage(string message, Category category, string source, string caption, object sender)
        {
            Message = message; Category = category; Source = source; Caption = caption; Sender = sender;
            lock (Log) Log.Add(this);
            if (Environment.GetEnvironmentVariable("PCM_QUIET") == null)
                Console.Error.WriteLine("[" + category + "] " + message);
        }
        public override string ToString() { return "[" + Category + "] " + Message; }
    }

    public class PCMToolException : ApplicationException
    {
        public Category Category { get; }
        public PCMToolException(string message) : base(message) { new PCMToolMessage(message, Category.Exception); }
        public PCMToolException(Exception inner) : base(inner?.Message, inner) { new PCMToolMessage(Message, Category.Exception); }
        public PCMToolException(string message, Category category) : base(message) { Category = category; new PCMToolMessage(message, category); }
    }
}
