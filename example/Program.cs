// Plays the engine's part: builds a scene, then runs one frame of input a line.
using System;
using System.Collections.Generic;
using System.Linq;
using DentedPixel;
using SkyConsole;
using SkyConsole.Model;
using SkyConsole.View;
using UnityEngine;
using UnityEngine.UI;

// Camera.main needs an active object tagged MainCamera. At the origin, a click at screen (x, y)
// casts from world (x, y, 0) along +z.
new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
foreach (var (name, x, z) in new[] { ("Crate", 0, 5), ("Barrel", 0, 10), ("Tree", 30, 8) })
{
    var box = new GameObject(name);
    box.transform.position = new Vector3(x, 0, z);
    // Size 4 gives a half-width of 2. "click 0 0" hits Crate, whose near face at z 3 is 3 away,
    // and Barrel at 8, while "click 30 0" hits only Tree.
    box.AddComponent<Collider>().size = new Vector3(4, 4, 4);
}

var view = new GameObject("Console").AddComponent<BaseConsoleView>();
view.Panel = new GameObject("Panel");
view.Panel.SetActive(false);
view.LogText = new GameObject("Log").AddComponent<Text>();
view.SelectedObjectText = new GameObject("Selected").AddComponent<Text>();
view.CommandInput = new GameObject("Input").AddComponent<InputField>();
// Added last because its Awake runs at once and reads this object's BaseConsoleView and its
// CommandInput.
view.gameObject.AddComponent<ConsoleBehaviour>();

string log = "", selected = "";
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ');
    // Cleared for every line, so a key or click counts for one frame only.
    Input.KeysDown.Clear();
    Input.MouseButtonsDown.Clear();
    if (line == "`")
    {
        Input.KeysDown.Add(KeyCode.BackQuote);
    }
    else if (words.Length == 3 && words[0] == "click")
    {
        Input.MouseButtonsDown.Add(0);
        Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
    }
    else
    {
        // The onEndEdit listener added in ConsoleBehaviour's Awake runs the command here, before
        // Update.
        view.CommandInput.text = line;
        view.CommandInput.onEndEdit.Invoke(line);
    }
    // Read before Update, because the backquote toggle happens there.
    bool wasVisible = view.Panel.activeSelf;
    view.gameObject.SendMessage("Update");

    if (view.LogText.text != log)
    {
        // LogText is every line joined by "\n", so the new part follows the old length. For
        // example, ">add 1 2" becoming ">add 1 2\n3" prints "3".
        Console.WriteLine(view.LogText.text.Substring(log.Length).TrimStart('\n'));
        log = view.LogText.text;
    }
    if (view.Panel.activeSelf != wasVisible)
    {
        Console.WriteLine(view.Panel.activeSelf ? "[console shown]" : "[console hidden]");
    }
    if (view.SelectedObjectText.text != selected)
    {
        selected = view.SelectedObjectText.text;
        Console.WriteLine("[selected: " + selected + "]");
    }
}

/// <summary>
/// Carries the provider attribute and has the parameterless constructor a provider needs.
/// </summary>
[ConsoleCommandProvider]
public class GameCommands : ICommandProvider
{
    private readonly LeanPool pool = new LeanPool();
    private readonly GameObject[] bullets;

    public GameCommands()
    {
        bullets = pool.init(new GameObject("Bullet"), 3);
        for (int i = 0; i < bullets.Length; i++)
        {
            // Distinct names let despawn find a bullet by name.
            bullets[i].name = "Bullet" + i;
        }
    }

    /// <summary>
    /// rename is bound to Collider, so it is found only while the selection has one, and o is that
    /// Collider. add, spawn and despawn run with nothing selected.
    /// </summary>
    public IEnumerable<IConsoleCommandHandler> GetCommands() => new[]
    {
        new ConsoleCommandHandler("add", null, new[] { new CommandParameter(typeof(float), "a"), new CommandParameter(typeof(float), "b") },
            (o, p) => (float)p[0] + (float)p[1]),
        new ConsoleCommandHandler("rename", typeof(Collider), new[] { new CommandParameter(typeof(string), "name") },
            (o, p) => "renamed to " + (((Collider)o).gameObject.name = (string)p[0])),
        new ConsoleCommandHandler("spawn", null, new CommandParameter[0], (o, p) => "spawned " + pool.retrieve().name),
        new ConsoleCommandHandler("despawn", null, new[] { new CommandParameter(typeof(string), "name") }, (o, p) =>
        {
            // Null when no bullet has that name, as after a rename.
            GameObject bullet = bullets.FirstOrDefault(b => b.name == (string)p[0]);
            if (bullet == null)
            {
                return "no " + p[0];
            }
            // giveup deactivates the bullet so that retrieve can hand it out again.
            pool.giveup(bullet);
            return "despawned " + bullet.name;
        }),
    };
}
