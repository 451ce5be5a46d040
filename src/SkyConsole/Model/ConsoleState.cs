/*
 * Shared mutable state that the controller and view read and write: the log, parsers keyed by
 * type, the command handlers, the selection, visibility and the show and hide callbacks. The
 * callbacks default to empty lambdas, so they can be invoked without a null check.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace SkyConsole.Model
{
    public class ConsoleState
    {
        public ConsoleLog Log = new ConsoleLog();
        public Dictionary<Type, ITypeParser> Parsers;
        public ConsoleCommandsContainer Commands;
        public GameObject SelectedObject;
        public bool IsConsoleVisible;
        public Action OnConsoleShown = () => { };
        public Action OnConsoleHidden = () => { };
    }

    public class ConsoleLog
    {
        public readonly List<string> Lines = new List<string>();
        public event Action OnLinesChanged;

        public void WriteLine(object line)
        {
            // Uses the invariant culture, so 1.5f is logged as "1.5" in any locale. The event
            // fires after each line is added.
            Lines.Add(Convert.ToString(line, CultureInfo.InvariantCulture));
            OnLinesChanged?.Invoke();
        }
    }

    public class SkyConsoleException : Exception
    {
        public SkyConsoleException(string message) : base(message)
        {
        }

        public SkyConsoleException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
