using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The host's part, which Unity plays on a device: it starts the engine stand-in, which boots the game, then turns
// the commands typed on standard input, one a line, into frames and the player's presses. The game's log is
// written to standard output.
const float FRAME = 1f / 30f;
Assembly game = typeof(GameScreenManager).Assembly;
Engine.Start(game);

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
    {
        continue;
    }
    Console.WriteLine("> " + line.Trim());
    switch (words[0])
    {
        case "wait":
            Engine.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
            break;
        case "click":
            Press(words[1], words.Skip(2).Select(w => (object)int.Parse(w)).ToArray());
            break;
        case "touch":
            Press("TouchArea.OnPointerDown", new object[0]);
            break;
        case "win":
            GameplayEvents.SendLevelComplete();
            Engine.Frame(FRAME);
            break;
        case "fail":
            GameplayEvents.SendLevelFailedEvent();
            Engine.Frame(FRAME);
            break;
        case "offline":
        case "online":
            Application.internetReachability = words[0] == "online" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            break;
        case "pause":
        case "resume":
            Engine.ApplicationPause(words[0] == "pause");
            Engine.Frame(FRAME);
            break;
        case "show":
            Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
            foreach (GameObject root in Engine.RootObjects)
            {
                Show(root, "  ");
            }
            break;
        default:
            Console.WriteLine("Unknown command: " + words[0] + " (wait <seconds>, click <Component>.<Method> [int], touch, win, fail, offline, online, pause, resume, show)");
            break;
    }
}

// A button press: calls the public method on the first active component of that type (an int argument is taken
// as the parameter's type: a number or a flag), then runs the frame.
void Press(string target, object[] args)
{
    string[] parts = target.Split('.');
    Type type = game.GetTypes().FirstOrDefault(t => t.Name == parts[0] && typeof(Component).IsAssignableFrom(t));
    MethodInfo method = type?.GetMethods().FirstOrDefault(m => m.Name == parts.Last() && m.GetParameters().Length == args.Length);
    UnityEngine.Object component = type == null ? null : UnityEngine.Object.FindObjectOfType(type);
    if (method == null || !component)
    {
        Console.WriteLine("Nothing to press: " + target);
        return;
    }
    try
    {
        method.Invoke(component, args.Select((a, i) => Convert.ChangeType(a, method.GetParameters()[i].ParameterType)).ToArray());
    }
    catch (TargetInvocationException e)
    {
        Debug.LogError(e.InnerException);
    }
    Engine.Frame(FRAME);
}

// An object as the player sees it: its text, its button state; hidden ones as "(inactive)".
void Show(GameObject obj, string indent)
{
    if (!obj.activeSelf)
    {
        Console.WriteLine(indent + obj.name + " (inactive)");
        return;
    }
    string text = indent + obj.name;
    Text label = obj.GetComponent<Text>();
    Button button = obj.GetComponent<Button>();
    if (label && label.text != "")
    {
        text += " \"" + label.text + "\"";
    }
    if (button)
    {
        text += button.interactable ? " [button]" : " [button, not interactable]";
    }
    Console.WriteLine(text);
    for (int i = 0; i < obj.transform.childCount; i++)
    {
        Show(obj.transform.GetChild(i).gameObject, indent + "  ");
    }
}
