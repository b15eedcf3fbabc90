// The host's part: loads a scene built by the game's start, steps frames, delivers typed input,
// and prints what the screen shows. Commands are read from standard input, one a line.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    static void Main(string[] args)
    {
        // Set both by Application.quitting and by the quit command. The read loop and the wait
        // loop both check it, so a quit raised by the game during a wait stops the stepping at
        // once.
        bool quit = false;
        Application.quitting += () => quit = true;
        GameScenes.Register();
        // The first command-line argument names the scene, or "menu" when none is given. One 1/60
        // s frame is stepped before the first command is read.
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "menu");
        Time.Step(1f / 60f);
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            // The line is trimmed and split on spaces with empty entries dropped, so "  set  x 0.5
            // " gives ["set","x","0.5"]. A blank line gives no words and is skipped.
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            string arg = w.Length > 1 ? w[1] : "";
            // Parses word i with the invariant culture, so "0.5" reads the same under any system
            // locale.
            float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
            // Only argument, format and index errors are caught and printed. Any other exception
            // leaves the loop and ends Main.
            try
            {
                switch (w[0])
                {
                    // Steps whole 1/60 s frames until the summed time reaches the requested
                    // seconds. "wait 0.04" steps at t = 0, 0.0167 and 0.0333, then stops at 0.05.
                    case "wait": for (float t = 0; t < F(1) && !quit; t += 1f / 60f) Time.Step(1f / 60f); break;
                    case "press": InputSystem.SetControl(arg, 1f); break;
                    case "release": InputSystem.SetControl(arg, 0f); break;
                    case "set": InputSystem.SetControl(arg, F(2), w.Length > 3 ? F(3) : 0f); break;
                    // Sends everything after the first five characters of the trimmed line, so
                    // spaces inside the text are kept. "type" alone throws
                    // ArgumentOutOfRangeException, which is an ArgumentException and gets printed.
                    case "type": InputSystem.TypeText(line.Trim().Substring(5)); break;
                    // Sends a submit event rather than a pointer click, so no screen position is
                    // needed.
                    case "click": ExecuteEvents.Execute<ISubmitHandler>(Find<Button>(arg).gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler); break;
                    case "slide": Find<Slider>(arg).value = F(2); break;
                    // Only the exact word "on" turns the toggle on; any other third word turns it
                    // off.
                    case "toggle": Find<Toggle>(arg).isOn = w[2] == "on"; break;
                    case "pick": Find<TMP_Dropdown>(arg).value = int.Parse(w[2]); break;
                    case "show":
                        Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
                        foreach (var txt in UnityEngine.Object.FindObjectsOfType<TMP_Text>().Where(x => x.isActiveAndEnabled && Shown(x.transform)))
                            Console.WriteLine(txt.name + ": " + txt.text);
                        break;
                    case "quit": quit = true; break;
                    default: Console.WriteLine("unknown command: " + w[0]); break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine(e.Message); }
        }
    }

    // A disabled canvas draws none of the texts under it.
    static bool Shown(Transform t) => t == null || (t.GetComponent<Canvas>() is not Canvas c || c.enabled) && Shown(t.parent);

    /// <summary>
    /// FindObjectsOfType skips inactive objects by default, so controls under a hidden panel are
    /// not found. The first match by object name wins, and a miss throws an ArgumentException that
    /// the loop prints.
    /// </summary>
    static T Find<T>(string name) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name) ?? throw new ArgumentException("no active " + typeof(T).Name + " named " + name);
}
