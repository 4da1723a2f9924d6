/*
 * Run cleans a line, ignores it when blank or starting with #, and hands the words to Command,
 * which dispatches on the first word. Call and Set find their target among active objects, by
 * simple type name through reflection or by the slash path that SceneKit.PathOf builds, act on it
 * and then call Engine.Frame. Show reads the state back by the same paths. Failures come back as
 * "error:" text instead of escaping, so a script keeps running, and Quit ends Program's read loop.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns typed commands into the player's taps on the running scene: call, set, move, wait,
/// show and quit. Each command is followed by one frame, as a tap is handled within a frame.
/// </summary>
public class Session
{
    public bool Quit { get; private set; }

    public string Run(string line)
    {
        // Empty entries are dropped, so runs of spaces count as one separator: "call  Book
        // PickUp" gives three words.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return "";
        }
        // The count is taken first so that only errors the engine records while this command runs
        // are added below.
        int errors = Engine.Errors.Count;
        string output;
        try
        {
            output = Command(words, line.Trim());
        }
        catch (TargetInvocationException e)
        {
            // Reflection wraps a thrown exception in TargetInvocationException, so the inner
            // message is the one reported. This catch must stay before the general one.
            output = "error: " + e.InnerException.Message;
        }
        catch (Exception e)
        {
            // A missing word, for example "call Book" without a method, throws an index error and
            // lands here.
            output = "error: " + e.Message;
        }
        foreach (Exception e in Engine.Errors.Skip(errors))
        {
            output += "\nerror: " + e.Message;
        }
        return output;
    }

    string Command(string[] words, string line)
    {
        switch (words[0])
        {
            case "call":
                // Any words after the method name become the arguments, so their count selects the
                // overload.
                return Call(words[1], words[2], words.Skip(3).ToArray());
            case "set":
                // The value is rejoined with single spaces, so "set Canvas/Name  Big   Cat" stores
                // "Big Cat".
                return Set(words[1], string.Join(" ", words.Skip(2)));
            case "move":
                Action<Vector2> onMove = GameController.SharedController().onMove;
                // With no listener on onMove, only the frame runs; "move 0 1" passes Vector2(0,
                // 1).
                if (onMove != null)
                {
                    onMove(new Vector2(Number(words[1]), Number(words[2])));
                }
                Engine.Frame();
                return "";
            // Engine.Step receives the parsed number and no frame is added here.
            case "wait":
                Engine.Step(Number(words[1]));
                return "";
            case "show":
                return Show();
            case "quit":
                Quit = true;
                return "";
        }
        return "unknown command: " + words[0] + " (call, set, move, wait, show, quit)";
    }

    static float Number(string text)
    {
        // Invariant culture makes "0.5" parse the same on any system locale; bad text throws and
        // Run reports it.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// What a button's listener does: the method on the active component of that type, or on
    /// the one at an object's path when the type is written Type@path.
    /// </summary>
    string Call(string typeName, string method, string[] args)
    {
        // "Book@Root/Shelf/Book" splits into the type name "Book" and the path "Root/Shelf/Book".
        string[] parts = typeName.Split('@');
        Type type = typeof(GameController).Assembly.GetTypes().FirstOrDefault(t => t.Name == parts[0]);
        if (type == null)
        {
            return "no type " + parts[0];
        }
        // FindObjectOfType and Find only see active objects, so a hidden or inactive target gives
        // "no active".
        UnityEngine.Object target = parts.Length > 1 ? Find(parts[1])?.GetComponent(type) : UnityEngine.Object.FindObjectOfType(type);
        if (target == null)
        {
            return "no active " + typeName;
        }
        // Overloads are told apart by name and argument count only, and the first match wins;
        // non-public methods count too.
        MethodInfo info = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
        if (info == null)
        {
            return "no method " + typeName + "." + method + " with " + args.Length + " arguments";
        }
        object[] values = info.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
        info.Invoke(target, values);
        Engine.Frame();
        return "";
    }

    static object Convert(string text, Type type)
    {
        // The word null passes null for any parameter, before the type is looked at.
        if (text == "null")
        {
            return null;
        }
        if (type.IsEnum)
        {
            // Enum.Parse takes a member name or its number, matching case as written.
            return Enum.Parse(type, text);
        }
        // Other types go through IConvertible with the invariant culture, so "3" becomes an int
        // and "true" a bool.
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>Sets a toggle, slider or input field found by its path, firing its events.</summary>
    string Set(string path, string value)
    {
        GameObject go = Find(path);
        if (go == null)
        {
            return "no active object " + path;
        }
        // The first matching component in the order toggle, slider, input field decides how the
        // value is read.
        if (go.GetComponent<Toggle>() != null)
        {
            go.GetComponent<Toggle>().isOn = bool.Parse(value);
        }
        else if (go.GetComponent<Slider>() != null)
        {
            go.GetComponent<Slider>().value = Number(value);
        }
        else if (go.GetComponent<InputField>() != null)
        {
            InputField field = go.GetComponent<InputField>();
            // Setting text alone does not raise onEndEdit, so it is invoked by hand as if the
            // player had finished typing.
            field.text = value;
            field.onEndEdit.Invoke(value);
        }
        else
        {
            return path + " is not a toggle, slider or input field";
        }
        Engine.Frame();
        return "";
    }

    static GameObject Find(string path)
    {
        // The whole path from the root must match; if two active objects share a path, the first
        // found is used.
        return UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => SceneKit.PathOf(t) == path)?.gameObject;
    }

    /// <summary>The screen: every active text, bar, input field, slider, toggle and button.</summary>
    public static string Show()
    {
        StringBuilder screen = new StringBuilder();
        // Objects come in no guaranteed order, and one object may add several lines, one per
        // matching component.
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            string path = SceneKit.PathOf(t);
            Text text = t.GetComponent<Text>();
            // Disabled, fully transparent and empty texts are left out; newlines become " / " so
            // each text stays on one line.
            if (text != null && text.enabled && text.color.a > 0f && !string.IsNullOrEmpty(text.text))
            {
                screen.AppendLine(path + ": " + text.text.Replace("\n", " / "));
            }
            // Only images named fillImage count as bars; a fill of 0.5 prints as "0.50".
            if (t.GetComponent<Image>() != null && t.name == "fillImage")
            {
                screen.AppendLine(path + ": " + t.GetComponent<Image>().fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
            }
            if (t.GetComponent<InputField>() != null)
            {
                screen.AppendLine(path + ": [" + t.GetComponent<InputField>().text + "]");
            }
            if (t.GetComponent<Slider>() != null)
            {
                // The "0.##" format prints 3 as "3" and 0.125 as "0.13".
                screen.AppendLine(path + ": slider " + t.GetComponent<Slider>().value.ToString("0.##", CultureInfo.InvariantCulture));
            }
            if (t.GetComponent<Toggle>() != null)
            {
                screen.AppendLine(path + ": toggle " + (t.GetComponent<Toggle>().isOn ? "on" : "off"));
            }
            if (t.GetComponent<Button>() != null)
            {
                screen.AppendLine(path + ": button");
            }
        }
        // Dropping the final newline means an empty screen returns "", which Program does not
        // print.
        return screen.ToString().TrimEnd();
    }
}
