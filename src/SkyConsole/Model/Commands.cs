/*
 * Describes console commands: attributed providers hand out handlers, each with an alias, an
 * optional component type it must run on and typed parameters. ConsoleCommandHandler turns a
 * delegate into such a handler. ConsoleCommandsContainer keeps the registered handlers and picks
 * one for a typed command by alias, argument count and the selected object's component types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SkyConsole.Model
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ConsoleCommandProviderAttribute : Attribute
    {
    }

    public interface ICommandProvider
    {
        IEnumerable<IConsoleCommandHandler> GetCommands();
    }

    public interface IConsoleCommandHandler
    {
        string Alias { get; }
        /// <summary>
        /// Null means the command runs with nothing selected. Otherwise FindHandler needs this
        /// exact Type among the selected object's types, because Contains compares Types exactly.
        /// </summary>
        Type ObjectType { get; }
        CommandParameter[] Parameters { get; }
        object Execute(object targetObject, object[] parameters);
    }

    public class CommandParameter
    {
        public Type Type { get; }
        public string Name { get; }

        public CommandParameter(Type type, string name)
        {
            Type = type;
            Name = name;
        }
    }

    // A command made from a delegate, so that providers need no handler classes.
    public class ConsoleCommandHandler : IConsoleCommandHandler
    {
        public string Alias { get; }
        public Type ObjectType { get; }
        public CommandParameter[] Parameters { get; }
        private readonly Func<object, object[], object> execute;

        public ConsoleCommandHandler(string alias, Type objectType, CommandParameter[] parameters, Func<object, object[], object> execute)
        {
            Alias = alias;
            ObjectType = objectType;
            Parameters = parameters;
            this.execute = execute;
        }

        public object Execute(object targetObject, object[] parameters)
        {
            // The delegate's return value is what the console logs, as in the tests' "42".
            return execute(targetObject, parameters);
        }
    }

    public class ConsoleCommandsContainer
    {
        public readonly List<IConsoleCommandHandler> Handlers = new List<IConsoleCommandHandler>();

        // Null objectTypes: nothing is selected, so only handlers with no ObjectType match.
        public IConsoleCommandHandler FindHandler(string alias, int valuesCount, Type[] objectTypes)
        {
            // The first match in registration order wins. "add 1" passes valuesCount 1 and so
            // misses a two-parameter add, which is reported as not found rather than as a bad
            // argument.
            return Handlers.FirstOrDefault(h => h.Alias == alias
                && h.Parameters.Length == valuesCount
                && (h.ObjectType == null || (objectTypes != null && objectTypes.Contains(h.ObjectType))));
        }
    }
}
