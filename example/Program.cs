// The start: plays Unity's part for the scripts in src/. It builds the scene, calls Start, runs
// frames, passes on touches and calls what the app's buttons call, one user action a line from
// standard input; after each it prints what the screen shows. It holds no logic of the app's own.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class Game
{
    /// <summary>
    /// Fixed step: every Frame sets deltaTime to it and adds it to Time.time, whatever the host's
    /// real speed.
    /// </summary>
    public const float FrameTime = 1f / 60;

    // the objects that hold scripts, in the order they were made
    public List<GameObject> objects = new List<GameObject>();

    public Holding holding;

    public GoogleIAP iap;

    public GooglePlayServices playServices;

    public testPixelHeight pixels;

    /// <summary>
    /// Null until fly creates it; the knob action and Print both check for that.
    /// </summary>
    public HdgKnob knob;

    /// <summary>
    /// An empty before dictionary makes the first screen list every Globals field; then one action
    /// is read per line until end of input.
    /// </summary>
    public static void Main()
    {
        Game game = new Game();
        game.Print(new Dictionary<string, object>());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // A missing or non-numeric argument prints cannot read and the loop goes on; any other
            // exception ends the program.
            try
            {
                game.Do(line);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("cannot read: " + line);
            }
        }
    }

    // Scene "HoldingSelection", its scripts started.
    public Game()
    {
        SceneManager.LoadScene("HoldingSelection");
        holding = Add<Holding>("Holding");
        iap = Add<GoogleIAP>("GoogleIAP");
        iap.ButtonRemoveAds.SetActive(false);
        playServices = Add<GooglePlayServices>("GooglePlayServices");
        // Made outside Add, so the camera is not in objects and gets no Start or Update. Its z of
        // -10 is added to the z of every ScreenToWorldPoint result.
        Camera.main = new GameObject("Main Camera").AddComponent<Camera>();
        Camera.main.transform.localPosition = new Vector3(0, 0, -10);
        pixels = Add<testPixelHeight>("UI");
        // GetComponent<RectTransform> skips the plain Transform at index 0 and finds this one.
        pixels.gameObject.AddComponent<RectTransform>();
        // Inactive, so Frame skips its Update except during the pixels action; SendMessage ignores
        // activeSelf, so Start still reaches it.
        pixels.gameObject.SetActive(false);
        foreach (GameObject o in objects)
        {
            o.SendMessage("Start");
        }
    }

    // A new object with the script, each of its GameObject fields joined to an object of its own.
    T Add<T>(string name) where T : MonoBehaviour, new()
    {
        GameObject o = new GameObject(name);
        T script = o.AddComponent<T>();
        foreach (FieldInfo field in Parts(script))
        {
            GameObject part = new GameObject(field.Name);
            // Fields ending in Text get a TextMesh and print as text; the rest print by angle.
            if (field.Name.EndsWith("Text"))
            {
                part.AddComponent<TextMesh>();
            }
            field.SetValue(script, part);
        }
        objects.Add(o);
        return script;
    }

    // the script's own public GameObject fields, as the editor shows them
    static IEnumerable<FieldInfo> Parts(MonoBehaviour script)
    {
        // DeclaredOnly drops fields from a base class; arrays or lists of GameObject don't count.
        return script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(field => field.FieldType == typeof(GameObject));
    }

    public void Frame()
    {
        Time.deltaTime = FrameTime;
        Time.time += FrameTime;
        // The active objects are fixed in an array first. An object added or switched on during an
        // Update waits a frame, and one switched off mid-frame still updates.
        foreach (GameObject o in objects.Where(o => o.activeSelf).ToArray())
        {
            o.SendMessage("Update");
        }
    }

    public void Do(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        Dictionary<string, object> before = GlobalsNow();
        // Repeated spaces leave no empty words; a blank line goes to default.
        switch (words.Length == 0 ? "" : words[0])
        {
            case "new":
                holding.NewHolding();
                break;
            case "wind":
                // Direction then speed, as in wind 90 20; Recalculate runs one frame.
                holding.SetWind(int.Parse(words[1]), int.Parse(words[2]));
                Recalculate();
                break;
            case "course":
                // Turns whichever figure is shown, the right-turn or the left-turn one; in the
                // tests, course 30 reads back as inbound 240 and outbound 60.
                GameObject figure = holding.HoldingRotRight.activeSelf ? holding.HoldingRotRight : holding.HoldingRotLeft;
                figure.transform.localEulerAngles = new Vector3(0, 0, float.Parse(words[1]));
                Holding.GetCourses(figure);
                Recalculate();
                break;
            case "radial":
                // In the tests, radial 30 gives aircraftRadial 330.
                holding.AircraftRot.transform.localEulerAngles = new Vector3(0, 0, float.Parse(words[1]));
                Holding.GetRadial(holding.AircraftRot);
                Recalculate();
                break;
            case "frames":
                for (int i = int.Parse(words[1]); i > 0; i--)
                {
                    Frame();
                }
                break;
            case "fly":
                // The constructor's Start loop is over, so the new aircraft and knob get Start
                // here, with sensitivity set first. Holding stays in objects and, while active,
                // keeps updating.
                holding.ButtonFly();
                SceneManager.LoadScene("Flight");
                GameObject aircraft = Add<Aircraft>("Aircraft").gameObject;
                knob = Add<HdgKnob>("HdgKnob");
                knob.sensitivity = 0.5f;
                aircraft.SendMessage("Start");
                knob.gameObject.SendMessage("Start");
                break;
            // With no knob yet, this case is skipped and the line falls to default; each further
            // word is one sideways move in pixels.
            case "knob" when knob != null:
                Drag(words.Skip(1).Select(float.Parse).ToArray());
                break;
            case "buy":
                iap.BuyNonConsumable_NoAds();
                break;
            case "restore":
                iap.RestorePurchases();
                break;
            case "achievements":
                playServices.ToAchievements();
                break;
            case "unlock":
                playServices.UnlockAchievement();
                break;
            case "unlock-incremental":
                playServices.UnlockIncrementalAchievement();
                break;
            case "pixels":
                // On for exactly one frame, so its Update runs once; that frame also updates the
                // other active objects and advances Time.
                pixels.GetComponent<RectTransform>().rect = new Rect { width = float.Parse(words[1]), height = float.Parse(words[2]) };
                pixels.gameObject.SetActive(true);
                Frame();
                pixels.gameObject.SetActive(false);
                break;
            default:
                Console.WriteLine(words.Length == 0 ? "blank line" : "unknown action: " + line);
                return;
        }
        Print(before);
    }

    void Recalculate()
    {
        Holding.triggerCalculations = true;
        Frame();
    }

    // A touch that begins on the knob, one frame for each sideways move, then the finger lifts.
    void Drag(float[] moves)
    {
        // x 540 is half the stub camera's 1080-pixel width; fingerId stays 0, matching pointerId 0
        // below.
        Touch touch = new Touch { phase = TouchPhase.Began, position = new Vector2(540, 200) };
        Input.touches = new[] { touch };
        knob.OnPointerEnter(new PointerEventData { pointerId = 0 });
        Frame();
        foreach (float move in moves)
        {
            // Each move shifts x and is also the deltaPosition: knob 20 40 40 gives x 560, 600,
            // 640.
            touch = new Touch { phase = TouchPhase.Moved, position = new Vector2(touch.position.x + move, 200), deltaPosition = new Vector2(move, 0) };
            Input.touches = new[] { touch };
            Frame();
        }
        Input.touches = new[] { new Touch { phase = TouchPhase.Ended, position = touch.position } };
        Frame();
        // Emptied afterwards, so later frames see no finger.
        Input.touches = new Touch[0];
    }

    static Dictionary<string, object> GlobalsNow()
    {
        // Public static fields only. A list keeps its reference when its items change, so changes
        // inside ActNAVs go unreported.
        return typeof(Globals).GetFields().ToDictionary(field => field.Name, field => field.GetValue(null));
    }

    // The screen: each part of the scripts with its text or angle, and the Globals that changed.
    void Print(Dictionary<string, object> before)
    {
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
        // playServices and pixels are never listed; knob is skipped while it is null.
        foreach (MonoBehaviour script in new MonoBehaviour[] { holding, iap, knob }.Where(script => script != null))
        {
            foreach (FieldInfo field in Parts(script))
            {
                GameObject o = (GameObject)field.GetValue(script);
                TextMesh text = o.GetComponent<TextMesh>();
                float x = o.transform.localPosition.x;
                // x shows only when it is not zero; angle 90.04 prints as angle 90.
                Console.WriteLine("  " + o.name + (o.activeSelf ? "" : " (off)") + ": " + (text != null ? text.text : "angle " + o.transform.localEulerAngles.z.ToString("0.#") + (x != 0 ? ", x " + x.ToString("0.##") : "")));
            }
        }
        foreach (KeyValuePair<string, object> global in GlobalsNow())
        {
            if (!before.TryGetValue(global.Key, out object old) || !Equals(old, global.Value))
            {
                Console.WriteLine("  Globals." + global.Key + " = " + global.Value);
            }
        }
    }
}
