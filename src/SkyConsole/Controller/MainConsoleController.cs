/*
 * Builds the console's command machinery and runs typed commands against it. The constructor uses
 * reflection to find classes marked as type parsers and command providers, checks each one,
 * instantiates it and stores the results in the shared ConsoleState; any class that fails a check
 * is logged and skipped. RunCommand splits a typed line into a command alias and its values. It
 * finds a handler using the alias, the value count and the component types of the selected object,
 * converts each value with the parser registered for its parameter type, then executes the handler
 * and prints the result. Toggling visibility and selecting an object by click also update the
 * state and notify the view.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text.RegularExpressions;
using SkyConsole.Model;
using SkyConsole.Utils;
using SkyConsole.View;
using UnityCore.Utils;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace SkyConsole.Controller
{
    public class MainConsoleController : IConsoleController
    {
        public ConsoleState State { get; private set; }
        public BaseConsoleView View;

        /// <summary>
        /// Parsers and commands are registered before the view is subscribed to log changes, so
        /// State.Parsers and State.Commands are already filled when any command can run.
        /// </summary>
        public MainConsoleController(ConsoleState state, BaseConsoleView view)
        {
            State = state;
            View = view;

            InitTypeParsers();
            InitCommandContainer();
            State.Log.OnLinesChanged += View.OnLogLinesChanged;
        }

        private void InitTypeParsers()
        {
            Type[] types = Util.GetAllTypesWithAttribute(typeof(ConsoleTypeParserAttribute)).ToArray();

            var parsers = new List<ITypeParser>();

            foreach (Type t in types)
            {
                string logErrorMessage = $"Class {t.Name} is not valid type parser : ";
                if (!t.GetInterfaces().Contains(typeof(ITypeParser)))
                {
                    Debug.LogError(logErrorMessage + $" does not implement ITypeParser interface");
                    continue;
                }

                // Static classes are abstract at the type level, so this one check rejects both
                // static and abstract classes.
                if (t.IsAbstract)
                {
                    Debug.LogError(logErrorMessage + "parser cannot be static or abstract");
                    continue;
                }

                // GetConstructors returns only public instance constructors, so a class whose only
                // parameterless constructor is private is rejected here before
                // Activator.CreateInstance is called.
                if (t.GetConstructors().Any(c => c.GetParameters().Length == 0) == false)
                {
                    Debug.LogError(logErrorMessage + $"does not have default constructor with no parameters");
                    continue;
                }

                try
                {
                    parsers.Add((ITypeParser)Activator.CreateInstance(t));
                }
                catch (Exception e)
                {
                    Debug.LogError($"Failed to instantiate parser {t.Name}" );
                    Debug.LogException(e);
                }
            }

            var parsersDict = new Dictionary<Type, ITypeParser>();

            foreach (ITypeParser p in parsers)
            {
                if (p.SupportedTypes == null || p.SupportedTypes.Length == 0)
                {
                    Debug.LogError($"Parser {p.GetType().Name} is invalid : SuppertedTypes is null or empty");
                    continue;
                }

                // When two parsers claim the same type, the dictionary keeps the one processed
                // last.
                foreach (Type t in p.SupportedTypes)
                {
                    parsersDict[t] = p;
                }
            }


            State.Parsers = parsersDict;
        }

        private void InitCommandContainer()
        {
            var container = new ConsoleCommandsContainer();
            State.Commands = container;

            Type[] providerTypes = Util.GetAllTypesWithAttribute(typeof(ConsoleCommandProviderAttribute)).ToArray();

            foreach (Type providerType in providerTypes)
            {
                string logErrorMessage = $"Class {providerType.Name} is not valid command provider : ";

                if (!providerType.GetInterfaces().Contains(typeof(ICommandProvider)))
                {
                    Debug.LogError(logErrorMessage + "does not realize ICommandProvider interface");
                    continue;
                }

                if (providerType.IsAbstract)
                {
                    Debug.LogError(logErrorMessage + "command provider cannot be static or abstract");
                    continue;
                }

                // This mirrors the parser checks: Activator.CreateInstance below needs a public
                // constructor with no parameters.
                if (!providerType.GetConstructors().Any(t => t.GetParameters().Length == 0))
                {
                    Debug.LogError(logErrorMessage + "does not have default constructor with no parameters");
                    continue;
                }

                ICommandProvider provider;
                try
                {
                    provider = (ICommandProvider)Activator.CreateInstance(providerType);
                }
                catch (Exception e)
                {
                    Debug.Log($"Failed to handle {providerType.Name} command provider:");
                    Debug.LogException(e);
                    continue;
                }

                IConsoleCommandHandler[] handlers;
                try
                {
                    // The sequence is turned into an array inside the try block, so an error
                    // thrown while it is enumerated still skips only this provider.
                    handlers = provider.GetCommands().ToArray();
                }
                catch (Exception e)
                {
                    Debug.Log($"Failed to get commands from {providerType.Name} command provider");
                    Debug.LogException(e);
                    continue;
                }

                // Handlers from every provider share one list, and duplicate aliases are not
                // filtered out here.
                container.Handlers.AddRange(handlers);

            }

            Debug.Log("total commands: " + container.Handlers.Count);
        }


        public void RunCommand(string commandStringInput)
        {
            SC.WriteLine(">" + commandStringInput);

            // replace 2+ spaces with single spaces
            string command = new Regex("[ ]{2,}", RegexOptions.None).Replace(commandStringInput, " ");
            if (command != commandStringInput)
            {
                SC.WriteLine("Removed double spaces");
                SC.WriteLine(">" + command);
            }

            string[] args = command.Split(' ');
            if (args.Length < 1)
            {
                Debug.Log("Empty command string");
                return;
            }

            string cmdAlias = args[0];
            string[] values = args.Skip(1).ToArray();

            // GetTypesOfObject returns null when nothing is selected, and that null is passed on
            // as the handler's object types.
            IConsoleCommandHandler cmd = State.Commands.FindHandler(cmdAlias, values.Length, GetTypesOfObject(State.SelectedObject));

            if (cmd == null)
            {
                SC.WriteLine($"Command \"{cmdAlias}\" not found");
                return;
            }


            // A target component is looked up only for handlers that declare an ObjectType. Other
            // handlers get a null target.
            object targetObject = null;
            if (cmd.ObjectType != null)
            {
                targetObject = State.SelectedObject.GetComponent(cmd.ObjectType);
            }


            // Only SkyConsoleException is caught and printed. Any other exception thrown by
            // Execute reaches the caller of RunCommand.
            try
            {
                // parse command values to objects
                object[] parameters = PrepareParametersForCommand(values, cmd);

                // execute command
                object res = cmd.Execute(targetObject, parameters);


                if (res != null)
                {
                    SC.WriteLine(res);
                }
            }
            catch (SkyConsoleException e)
            {
                SC.WriteLine("Error : " + e.Message);
            }
        }


        /// <summary>
        /// Each value is matched by index to cmd.Parameters[i], so the handler needs at least as
        /// many parameters as there are values. For example, the values "3" and "true" against
        /// parameters (int count, bool flag) are parsed with the parsers registered for int and
        /// bool, in that order.
        /// </summary>
        private object[] PrepareParametersForCommand(string[] values, IConsoleCommandHandler cmd)
        {
            ITypeParser parser;

            object[] paramsForCmd = new object[values.Length];

            for (int i = 0; i < paramsForCmd.Length; i++)
            {
                string value = values[i];
                CommandParameter cmdParam = cmd.Parameters[i];

                // A parameter type with no registered parser stops the whole command before
                // anything executes.
                if (State.Parsers.TryGetValue(cmdParam.Type, out parser) == false)
                {
                    throw new SkyConsoleException("No parser found for type " + cmdParam.Type.Name);
                }

                try
                {
                    paramsForCmd[i] = parser.Parse(value, cmdParam.Type, cmdParam.Name);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    throw new SkyConsoleException("Failed to parse " + cmdParam.Type.Name + " from \"" + value + "\" : " + e.Message, e);
                }
            }

            return paramsForCmd;
        }


        /// <summary>
        /// Distinct makes a type appear once even if the object has several components of that
        /// type. A null object gives null, not an empty array.
        /// </summary>
        private Type[] GetTypesOfObject(GameObject o)
        {
            if (o == null)
            {
                return null;
            }

            return o.GetComponents<Component>()
            .Select(t => t.GetType())
            .Distinct()
            .ToArray();
        }

        public void ToggleVisibility()
        {
            // The view is notified before the shown or hidden event fires, so listeners run after
            // the view has updated.
            State.IsConsoleVisible = !State.IsConsoleVisible;
            View.OnConsoleVisibleChanged();

            if (State.IsConsoleVisible)
            {
                State.OnConsoleShown.Invoke();
            }
            else
            {
                State.OnConsoleHidden.Invoke();
            }
        }

        public void SelectObjectUnderClick(Vector3 mousePos)
        {
            if (State.IsConsoleVisible == false)
            {
                throw new Exception("Cannot get object under click - console is not visible");
            }

            // Only the first object hit along the ray is used. Clicking empty space gives null,
            // which clears the current selection.
            GameObject clickedGameObject = GetObjectsUnderClick(mousePos).FirstOrDefault();

            // The view is notified only when the selection actually changes, so clicking the same
            // object again does nothing.
            if (State.SelectedObject != clickedGameObject)
            {
                State.SelectedObject = clickedGameObject;
                View.OnSelectedObjectChanged();
            }
        }

        private IEnumerable<GameObject> GetObjectsUnderClick(Vector3 mousePos)
        {
            // The ray is cast from Camera.main, and the result is copied to an array so it is
            // computed once.
            Ray ray = Camera.main.ScreenPointToRay(mousePos);
            return Util.GetClickableObjectsAlongRay(ray).ToArray();
        }

    }
}
