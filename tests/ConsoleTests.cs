/*
 * xUnit tests that drive MainConsoleController through the stubbed UnityEngine. The constructor
 * builds a view from bare objects, captures standard error while the controller starts and then
 * wires the view. Each test runs commands, toggles or clicks and checks the log, the state and the
 * UI text. The attributed classes at the top give the controller's start one valid parser, valid
 * commands and two invalid classes to reject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SkyConsole;
using SkyConsole.Controller;
using SkyConsole.Model;
using SkyConsole.Utils;
using SkyConsole.View;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// SC's log, Input and the stand-in's camera and collider lists are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// An empty component whose only role is to be the type that whoami requires.
/// </summary>
public class Marker : MonoBehaviour
{
}

[ConsoleCommandProvider]
public class TestCommands : ICommandProvider
{
    public IEnumerable<IConsoleCommandHandler> GetCommands() => new[]
    {
        new ConsoleCommandHandler("add", null, new[] { new CommandParameter(typeof(int), "a"), new CommandParameter(typeof(int), "b") },
            (o, p) => (int)p[0] + (int)p[1]),
        new ConsoleCommandHandler("half", null, new[] { new CommandParameter(typeof(double), "x") }, (o, p) => p[0]),
        new ConsoleCommandHandler("whoami", typeof(Marker), new CommandParameter[0], (o, p) => ((Marker)o).gameObject.name),
    };
}

/// <summary>
/// Has the parser attribute but does not implement ITypeParser, so the start logs it as invalid.
/// </summary>
[ConsoleTypeParser]
public class NotAParser
{
}

/// <summary>
/// Has no parameterless constructor, so it cannot be created and is logged as invalid.
/// </summary>
[ConsoleCommandProvider]
public class ProviderWithoutDefaultConstructor : ICommandProvider
{
    public ProviderWithoutDefaultConstructor(int unused)
    {
    }

    public IEnumerable<IConsoleCommandHandler> GetCommands() => null;
}

public class ConsoleTests
{
    private readonly BaseConsoleView view;
    private readonly MainConsoleController console;
    private readonly string errors;

    public ConsoleTests()
    {
        view = new GameObject("Console").AddComponent<BaseConsoleView>();
        view.Panel = new GameObject("Panel");
        view.LogText = new GameObject("Log").AddComponent<Text>();
        view.SelectedObjectText = new GameObject("Selected").AddComponent<Text>();
        view.CommandInput = new GameObject("Input").AddComponent<InputField>();
        var state = new ConsoleState();
        // Each test gets a fresh state, with SC's static log pointed at it as ConsoleBehaviour
        // does.
        SC.Log = state.Log;
        TextWriter stderr = Console.Error;
        var captured = new StringWriter();
        // Standard error is redirected only while the controller is built, so errors holds just
        // what its start wrote.
        Console.SetError(captured);
        console = new MainConsoleController(state, view);
        Console.SetError(stderr);
        errors = captured.ToString();
        view.Controller = console;
    }

    private string Run(string command)
    {
        console.RunCommand(command);
        // The last line is the command's result or error message.
        return console.State.Log.Lines.Last();
    }

    [Fact]
    public void StartRegistersValidParsersAndProvidersAndLogsEachInvalidOne()
    {
        Assert.IsType<BasicTypeParser>(console.State.Parsers[typeof(int)]);
        Assert.Equal(new[] { "add", "half", "whoami" }, console.State.Commands.Handlers.Select(h => h.Alias));
        Assert.Contains("Class NotAParser is not valid type parser", errors);
        Assert.Contains("Class ProviderWithoutDefaultConstructor is not valid command provider", errors);
    }

    [Fact]
    public void TypedCommandIsCleanedParsedRunAndShown()
    {
        // The double space is logged and removed, the cleaned command is echoed, and the int add
        // gives 2 + 40 = 42.
        console.RunCommand("add  2 40");

        Assert.Equal(new[] { ">add  2 40", "Removed double spaces", ">add 2 40", "42" }, console.State.Log.Lines);
        Assert.Equal(string.Join("\n", console.State.Log.Lines), view.LogText.text);
    }

    [Fact]
    public void TypedCommandErrorsGoToTheLog()
    {
        Assert.Equal("Command \"nope\" not found", Run("nope"));
        Assert.Equal("Command \"add\" not found", Run("add 1"));
        Assert.Equal("Error : No parser found for type Double", Run("half 3"));
        // The message goes on after this prefix with text the test does not pin.
        Assert.StartsWith("Error : Failed to parse Int32 from \"x\" : ", Run("add x 1"));
    }

    [Fact]
    public void CommandBoundToComponentRunsOnlyOnMatchingSelection()
    {
        // With nothing selected no object types are passed, so a handler bound to Marker cannot
        // match.
        Assert.Equal("Command \"whoami\" not found", Run("whoami"));
        console.State.SelectedObject = new GameObject("Plain");
        // Plain carries only its Transform, with no Marker.
        Assert.Equal("Command \"whoami\" not found", Run("whoami"));
        console.State.SelectedObject = new GameObject("Marked");
        console.State.SelectedObject.AddComponent<Marker>();
        // The handler receives the Marker component and returns its object's name.
        Assert.Equal("Marked", Run("whoami"));
    }

    [Fact]
    public void ToggleVisibilityTellsTheViewThenCallsBack()
    {
        var calls = new List<string>();
        // Each callback records the panel's state at call time, so "shown True" and "hidden False"
        // prove that the view is updated before each callback runs.
        console.State.OnConsoleShown = () => calls.Add("shown " + view.Panel.activeSelf);
        console.State.OnConsoleHidden = () => calls.Add("hidden " + view.Panel.activeSelf);

        console.ToggleVisibility();
        console.ToggleVisibility();

        Assert.Equal(new[] { "shown True", "hidden False" }, calls);
    }

    [Fact]
    public void ClickSelectsTheNearestObjectUnderIt()
    {
        var camera = new GameObject("Camera") { tag = "MainCamera" };
        // A screen point (10, 0) casts from (110, 100, -10). Both unit boxes at x 110 are hit:
        // Near at 4.5 + 10 = 14.5 and Far at 29.5. At (30, 0) the origin's x is 130, which is 20
        // from the boxes, so nothing is hit and the selection clears.
        camera.AddComponent<Camera>().transform.position = new Vector3(100, 100, -10);
        foreach (var (name, z) in new[] { ("Far", 20), ("Near", 5) })
        {
            var box = new GameObject(name);
            box.transform.position = new Vector3(110, 100, z);
            box.AddComponent<Collider>();
        }

        // While the console is hidden, a click throws exactly System.Exception.
        Assert.Throws<Exception>(() => console.SelectObjectUnderClick(new Vector3(10, 0, 0)));
        console.ToggleVisibility();
        console.SelectObjectUnderClick(new Vector3(10, 0, 0));
        Assert.Equal("Near", view.SelectedObjectText.text);
        console.SelectObjectUnderClick(new Vector3(30, 0, 0));
        Assert.Null(console.State.SelectedObject);
        Assert.Equal("", view.SelectedObjectText.text);
    }

    [Fact]
    public void ConsoleBehaviourStartsTheConsoleAndHandsItInput()
    {
        // AddComponent runs ConsoleBehaviour's Awake at once, which builds a second state and
        // controller and makes them the view's Controller.
        view.Panel.SetActive(false);
        view.gameObject.AddComponent<ConsoleBehaviour>();
        Input.KeysDown.Add(KeyCode.BackQuote);
        view.gameObject.SendMessage("Update");
        // Input is static, so it is cleared to keep this key out of later tests.
        Input.KeysDown.Clear();
        Assert.True(view.Panel.activeSelf);

        view.CommandInput.onEndEdit.Invoke("add 1 2");
        Assert.EndsWith(">add 1 2\n3", view.LogText.text);
    }
}
