// The start: does the engine's part and no more. It names the scenes and their root objects, loads
// scene 0, steps frames of 1/60 s and feeds input from commands on standard input (or a file named
// on the command line), printing what a player would see as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// One frame is 1/60 s; every step of the engine here advances by exactly this.
    /// </summary>
    private const float _frame = 1f / 60;
    /// <summary>
    /// The point of the last touch, so that release ends the touch where touch, move or tile last
    /// put it.
    /// </summary>
    private static Vector2 _touchPosition;

    public static int Main(string[] args)
    {
        // With the invariant culture, the float.Parse calls without a culture and the printed
        // positions read and write "1.5" the same on any machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        // The scene table and scene 0 must exist before the first command runs.
        Start();
        Run(input, Console.Out);
        return 0;
    }

    /// <summary>Registers the scene table and loads scene 0.</summary>
    public static void Start()
    {
        Engine.RegisterScene(0, "Title", () =>
        {
            Root("Data Manager", typeof(DataManager));
            GameObject filter = Root("Profanity Filter", typeof(ProfanityFilter));
            Set(filter.GetComponent<ProfanityFilter>(), "_profanityWordList", new List<TextAsset> { Resources.Load<TextAsset>("ProfanityWordList") });
            Root("Title Manager", typeof(TitleManager));
            GameObject screen = Root("Black Screen", typeof(ScreenScript), typeof(SpriteRenderer));
            screen.GetComponent<ScreenScript>().LoadingBullet = Bullet(screen.transform);
            Root("Move Scene", typeof(MoveScene)).GetComponent<MoveScene>().BlackScreen = screen.GetComponent<ScreenScript>();
        });
        Engine.RegisterScene(1, "MainMenu", () =>
        {
            GameObject menu = Root("Menu Manager", typeof(MenuManager));
            Set(menu.GetComponent<MenuManager>(), "_loadingBullet", Bullet(menu.transform));
            Root("UI Camera", typeof(Camera), typeof(TouchBehaviour));
            GameObject effects = Root("Menu Effects", typeof(RectTransform), typeof(MeshRenderer), typeof(ComponentArrowMovement), typeof(ComponentUVScrolling), typeof(RotateEffectScript));
            effects.GetComponent<ComponentArrowMovement>().EndValue = 40;
            Set(effects.GetComponent<ComponentUVScrolling>(), "xSpeed", 0.1f);
            Set(effects.GetComponent<ComponentUVScrolling>(), "ySpeed", 0.05f);
        });
        Engine.RegisterScene(2, "GamePlay", () =>
        {
            Root("Game Manager", typeof(GameManager));
            Root("Balloon Manager", typeof(BalloonManager));
            Root("Tutorial Cursor", typeof(TutorialCursorScript), typeof(SpriteRenderer));
        });
        Engine.LoadScene(0);
    }

    /// <summary>
    /// Makes a root object and adds each listed component type, skipping a type the object already
    /// has rather than adding a second one.
    /// </summary>
    private static GameObject Root(string argName, params Type[] argComponents)
    {
        GameObject root = new GameObject(argName);
        foreach (Type type in argComponents)
        {
            if (root.GetComponent(type) == null)
            {
                root.AddComponent(type);
            }
        }
        return root;
    }

    private static void Set(Component argOwner, string argField, object argValue)
    {
        // Writes a non-public instance field declared on the component's runtime type; a wrong
        // name gives null from GetField, and the call throws.
        argOwner.GetType().GetField(argField, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(argOwner, argValue);
    }

    /// <summary>The dots of a loading bullet: three balls and the four slots they move through.</summary>
    private static LoadingBulletScript Bullet(Transform argParent)
    {
        GameObject bullet = new GameObject("Loading Bullet");
        bullet.transform.SetParent(argParent);
        LoadingBulletScript script = bullet.AddComponent<LoadingBulletScript>();
        List<Transform> balls = new List<Transform>(), slots = new List<Transform>();
        // Four slots at x = 0, 20, 40 and 60, but only three balls (i = 0, 1, 2), so one slot is
        // always free.
        for (int i = 0; i < 4; i++)
        {
            GameObject slot = new GameObject("Slot " + i);
            slot.transform.SetParent(bullet.transform);
            slot.transform.localPosition = new Vector3(i * 20, 0, 0);
            slots.Add(slot.transform);
            if (i < 3)
            {
                GameObject ball = new GameObject("Ball " + i);
                ball.transform.SetParent(bullet.transform);
                balls.Add(ball.transform);
            }
        }
        Set(script, "_ball", balls);
        Set(script, "_ballPos", slots);
        return script;
    }

    /// <summary>Reads commands, one a line, until the input ends or "quit".</summary>
    public static void Run(TextReader argInput, TextWriter argOutput)
    {
        string line;
        // Stops at the end of the input, or when Command returns false after "quit".
        while ((line = argInput.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are neither echoed nor run.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            // The command is echoed before it runs, so its output appears under it.
            argOutput.WriteLine("> " + line);
            if (!Command(line, argOutput))
            {
                break;
            }
        }
    }

    public static void Wait(float argSeconds)
    {
        // Counts frames of 1/60 s; the 1e-4 margin keeps rounding in t from adding one. Wait(0.5)
        // runs 30 frames, Wait(0.1) runs 6, Wait(0.01) runs 1 and Wait(0) runs none.
        for (float t = 0; t < argSeconds - 1e-4f; t += _frame)
        {
            Frame();
        }
    }

    private static void Frame()
    {
        Engine.Step(_frame);
    }

    // A touch lasts as the stand-in keeps it: Began and Moved turn Stationary after the frame,
    // Ended leaves after it.
    private static void Touch(Vector2 argPosition, TouchPhase argPhase)
    {
        // Each touch is seen by exactly one frame, and the position is kept for a later release.
        _touchPosition = argPosition;
        Input.SetTouch(argPosition, argPhase);
        Frame();
    }

    public static bool Command(string argLine, TextWriter argOutput)
    {
        // Splits into the command word and the rest, then the rest into words. An empty line
        // leaves no words[0], and that throws, so it is reported as a failed command.
        string[] words = argLine.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
        string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words[0])
            {
                case "wait":
                    // The whole rest is the number of seconds.
                    Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                    break;
                case "touch":
                    Touch(new Vector2(float.Parse(args[0]), float.Parse(args[1])), TouchPhase.Began);
                    break;
                case "move":
                    Touch(new Vector2(float.Parse(args[0]), float.Parse(args[1])), TouchPhase.Moved);
                    break;
                case "release":
                    Touch(_touchPosition, TouchPhase.Ended);
                    break;
                case "tile":
                    // A tap on a board tile: Began and Ended on two frames, then half a second for
                    // the game to react.
                    Vector2 tap = TileOnScreen(float.Parse(args[0]), float.Parse(args[1]));
                    Touch(tap, TouchPhase.Began);
                    Touch(tap, TouchPhase.Ended);
                    Wait(0.5f);
                    break;
                case "drag":
                    // Sends no Began of its own, only Moved and then Ended at the target tile, 0.1
                    // s apart, followed by 0.3 s.
                    Vector2 target = TileOnScreen(float.Parse(args[0]), float.Parse(args[1]));
                    Touch(target, TouchPhase.Moved);
                    Wait(0.1f);
                    Touch(target, TouchPhase.Ended);
                    Wait(0.3f);
                    break;
                case "press":
                    // A disabled EventSystem takes no input, and a graphic that takes no raycasts lets the
                    // touch through: the touch then selects nothing.
                    GameObject pressed = Find(rest);
                    EventSystem events = EventSystem.current;
                    Graphic graphic = pressed.GetComponent<Graphic>();
                    events?.SetSelectedGameObject(graphic != null && !graphic.raycastTarget ? null : pressed);
                    Camera camera = Camera.main;
                    // Uses the object's screen point through the main camera, or (0, 0) with no
                    // main camera.
                    Vector2 at = camera != null ? (Vector2)camera.WorldToScreenPoint(pressed.transform.position) : Vector2.zero;
                    Touch(at, TouchPhase.Began);
                    // Clears the selection after the single frame, so the next frames do not see
                    // it.
                    events?.SetSelectedGameObject(null);
                    break;
                case "click":
                    // A click on a toggle flips it, telling its listeners; on a button it runs onClick.
                    // The engine sends no click to one that is not interactable.
                    GameObject clicked = Find(rest);
                    // A toggle comes before a button on the same object. With neither,
                    // GetComponent<Button> gives null, the Invoke throws, and the command is
                    // reported as failed.
                    Toggle toggle = clicked.GetComponents<Toggle>().FirstOrDefault();
                    Selectable selectable = (Selectable)toggle ?? clicked.GetComponent<Button>();
                    if (selectable != null && !selectable.interactable)
                    {
                        argOutput.WriteLine(rest + " is not interactable");
                    }
                    else if (toggle != null)
                    {
                        toggle.isOn = !toggle.isOn;
                    }
                    else
                    {
                        clicked.GetComponent<Button>().onClick.Invoke();
                    }
                    // One frame runs after every case, even the one that is not interactable.
                    Frame();
                    break;
                case "call":
                    // The words are "Type.Method" followed by that method's arguments.
                    Call(args);
                    Frame();
                    break;
                case "key":
                    // Key names are matched without regard to case, as in "key escape".
                    Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                    Frame();
                    break;
                case "texts":
                    foreach (GameObject go in Active())
                    {
                        TMP_Text tmp = go.GetComponent<TMP_Text>();
                        Text text = go.GetComponent<Text>();
                        // TextMeshPro text wins over a legacy Text on the same object; empty texts
                        // are skipped.
                        string value = tmp != null ? tmp.text : text != null ? text.text : null;
                        if (!string.IsNullOrEmpty(value))
                        {
                            argOutput.WriteLine("  " + go.name + ": " + value.Replace("\n", " / "));
                        }
                    }
                    break;
                case "objects":
                    foreach (GameObject go in Active())
                    {
                        // Prints the path, the world position and the z rotation to one decimal
                        // place.
                        argOutput.WriteLine("  " + Engine.PathOf(go) + " " + go.transform.position + " z " + go.transform.eulerAngles.z.ToString("0.0", CultureInfo.InvariantCulture));
                    }
                    break;
                case "prefs":
                    foreach (KeyValuePair<string, object> pair in PlayerPrefs.All)
                    {
                        argOutput.WriteLine("  " + pair.Key + " = " + pair.Value);
                    }
                    break;
                case "quit":
                    Application.Quit();
                    // Returning false is what ends Run.
                    return false;
                default:
                    argOutput.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
        catch (Exception e)
        {
            // Any other failure is printed, and Command still returns true, so the run continues.
            argOutput.WriteLine("command failed: " + e.Message);
        }
        return true;
    }

    private static IEnumerable<GameObject> Active()
    {
        // Skips entries that are null or destroyed (Unity's overloaded comparison) and objects
        // inactive in the hierarchy.
        return Engine.AllObjects.Where(go => go != null && go.activeInHierarchy);
    }

    private static GameObject Find(string argName)
    {
        GameObject found = Engine.FindObject(argName);
        if (found == null)
        {
            // The exception reaches Command's catch and is printed as a failed command.
            throw new ArgumentException("no active object named " + argName);
        }
        return found;
    }

    /// <summary>The screen point of a board tile as the game's camera sees it.</summary>
    private static Vector2 TileOnScreen(float argX, float argY)
    {
        FieldInfo field = typeof(GameManager).GetField("_activeCamera", BindingFlags.NonPublic | BindingFlags.Instance);
        // Reads GameManager's private camera field, and uses Camera.main when that field does not
        // exist or holds no Camera.
        Camera camera = (field?.GetValue(UnityEngine.Object.FindObjectOfType<GameManager>()) as Camera) ?? Camera.main;
        // The board lies on the XZ plane: tile (2, 3) is the world point (2, 0, 3).
        return camera.WorldToScreenPoint(new Vector3(argX, 0, argY));
    }

    /// <summary>What a scene button's persistent call does: a public method of the active component of that type.</summary>
    private static void Call(string[] argArgs)
    {
        // Splits at the last dot, so "A.B.C" gives the type "A.B" and the method "C". Without a
        // dot, Substring(0, -1) throws. The type is matched by its short Name only.
        int dot = argArgs[0].LastIndexOf('.');
        string typeName = argArgs[0].Substring(0, dot), methodName = argArgs[0].Substring(dot + 1);
        // Of all enabled components with that name on active objects, the last one found is used.
        MonoBehaviour target = Active().SelectMany(go => go.GetComponents<MonoBehaviour>())
            .LastOrDefault(c => c != null && c.enabled && c.GetType().Name == typeName);
        if (target == null)
        {
            throw new ArgumentException("no active " + typeName);
        }
        MethodInfo method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .First(m => m.Name == methodName && m.GetParameters().Length >= argArgs.Length - 1);
        ParameterInfo[] parameters = method.GetParameters();
        object[] values = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            Type type = parameters[i].ParameterType;
            if (i + 1 >= argArgs.Length)
            {
                // A parameter past the given words takes its default value, or null when it has
                // none.
                values[i] = parameters[i].HasDefaultValue ? parameters[i].DefaultValue : null;
            }
            else if (type.IsEnum)
            {
                values[i] = Enum.Parse(type, argArgs[i + 1], true);
            }
            else if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
            {
                // Object names are written with underscores for spaces: "Menu_Manager" finds "Menu
                // Manager".
                GameObject go = Find(argArgs[i + 1].Replace('_', ' '));
                values[i] = type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            else
            {
                // Any other type is converted from the word in the invariant culture.
                values[i] = Convert.ChangeType(argArgs[i + 1], type, CultureInfo.InvariantCulture);
            }
        }
        // An exception inside the method comes out wrapped in TargetInvocationException, which
        // Command logs.
        method.Invoke(target, values);
    }
}
