/*
 * Redraws one part of the UI per method from Controller.State, so Controller must be set before
 * any of them is called.
 */
using SkyConsole.Controller;
using UnityEngine;
using UnityEngine.UI;

namespace SkyConsole.View
{
    public class BaseConsoleView : MonoBehaviour
    {
        public IConsoleController Controller;
        public GameObject Panel;
        public Text LogText;
        public Text SelectedObjectText;
        public InputField CommandInput;

        public void OnLogLinesChanged()
        {
            // Rebuilds the whole text on each change, joining lines with "\n". The example's loop
            // relies on this to print only the new suffix.
            LogText.text = string.Join("\n", Controller.State.Log.Lines);
        }

        public void OnConsoleVisibleChanged()
        {
            Panel.SetActive(Controller.State.IsConsoleVisible);
        }

        public void OnSelectedObjectChanged()
        {
            GameObject selected = Controller.State.SelectedObject;
            // With no selection the label is empty.
            SelectedObjectText.text = selected == null ? "" : selected.name;
        }
    }
}
