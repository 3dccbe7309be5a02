/*
 * Static store of log messages with assertions over it. The runner clears it before each test's
 * set-up and appends every message it is handed, so checks see only messages logged since that
 * test began, and the store is shared across the whole process. Each check gives Assert.That a
 * predicate and a failure text, using a default text when none is supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace uUnit
{
    public class LogAssert
    {
        internal static void ResetMessages()
        {
            _messages.Clear();
        }

        internal static void AddMessage(LogType type, string message, string stacktrace)
        {
            _messages.Add(new LogMessage
            {
                Type = type,
                Message = message,
                StackTrace = stacktrace
            });
        }

        static List<LogMessage> _messages = new List<LogMessage>();

        public static IList<LogMessage> LogMessages
        {
            get
            {
                // Callers get a read-only wrapper over the live list, so messages added later
                // still show up through it.
                return _messages.AsReadOnly();
            }
        }

        public static void Contains(LogType type, string message = null)
        {
            Assert.That(() => LogMessages.Any(x => x.Type == type), message ?? string.Format("Logs do not contain any messages with type {0}.", type));
        }

        public static void Contains(string message, string failMessage)
        {
            Assert.That(() => LogMessages.Any(x => x.Message == message), failMessage ?? string.Format("Logs do not contain any messages with message: {0}.", message));
        }

        public static void DoesNotContain(LogType type, string message = null)
        {
            // With no messages both DoesNotContain checks hold and both Contains checks fail,
            // since All over an empty sequence is true and Any is false.
            Assert.That(() => LogMessages.All(x => x.Type != type), message ?? string.Format("Logs contain one or more messages with type {0}.", type));
        }

        public static void DoesNotContain(string message, string failMessage)
        {
            Assert.That(() => LogMessages.All(x => x.Message != message), failMessage ?? string.Format("Logs contain one or more messages with message: {0}.", message));
        }
    }

    public class LogMessage
    {
        public LogType Type { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
    }
}
