/*
 * What the view and ConsoleBehaviour use to reach the console: its state, running commands,
 * visibility and click selection.
 */
using SkyConsole.Model;
using UnityEngine;

namespace SkyConsole.Controller
{
    public interface IConsoleController
    {
        ConsoleState State { get; }
        void RunCommand(string commandStringInput);
        void ToggleVisibility();
        void SelectObjectUnderClick(Vector3 mousePos);
    }
}
