/*
 * Starts the console at Awake. It makes a fresh ConsoleState and points SC's log at its log. It
 * builds a MainConsoleController over that state and the BaseConsoleView on this object, and
 * routes the input field's end-edit event to RunCommand. Each Update toggles visibility on
 * ToggleKey and, only while the console is visible, selects what a left click hits.
 */
using SkyConsole.Controller;
using SkyConsole.Model;
using SkyConsole.Utils;
using SkyConsole.View;
using UnityEngine;

namespace SkyConsole
{
    // Starts the console beside its BaseConsoleView and hands it the player's input.
    public class ConsoleBehaviour : MonoBehaviour
    {
        public KeyCode ToggleKey = KeyCode.BackQuote;
        private MainConsoleController controller;

        private void Awake()
        {
            var state = new ConsoleState();
            SC.Log = state.Log;
            var view = GetComponent<BaseConsoleView>();
            controller = new MainConsoleController(state, view);
            view.Controller = controller;
            view.CommandInput.onEndEdit.AddListener(controller.RunCommand);
        }

        private void Update()
        {
            if (Input.GetKeyDown(ToggleKey))
            {
                controller.ToggleVisibility();
            }

            if (Input.GetMouseButtonDown(0) && controller.State.IsConsoleVisible)
            {
                controller.SelectObjectUnderClick(Input.mousePosition);
            }
        }
    }
}
