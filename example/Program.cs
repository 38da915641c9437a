// Plays the game as a person would, doing Unity's part: starts on the title, gives the input a
// player gives, steps frames and prints what the game shows.
using System;
using System.Linq;
using System.Reflection;
using TouchScript.Gestures;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// The scene name Play last reported; it starts null, so the first frame after Host.Load prints
    /// the loaded scene.
    /// </summary>
    static string s_scene;
    /// <summary>
    /// Game time at which Play next prints the HUD label, so it prints at most once per game
    /// second.
    /// </summary>
    static float s_nextHud;

    public static void Main()
    {
        Scenes.Register();
        Host.Load("Title");
        Play(1f);
        // A mouse press lasts only the next frame, because Host.Frame clears input at its end, so
        // it is set right before stepping.
        Host.ClickMouse();
        Play(10f, () => s_scene == "LevelSelect");
        LevelSelection selection = ShowLevels();
        PanGesture pan = selection.m_background.GetComponent<PanGesture>();
        // The delta is set before State because setting State raises StateChanged at once, so
        // listeners find the delta already in place.
        pan.WorldDeltaPosition = new Vector3(-2f, 0f, 0f);
        pan.State = Gesture.GestureState.Began;
        Say("Camera after the pan: " + Camera.main.transform.position);
        // Marks a tap on the selection's first child as recognized, which raises that gesture's
        // StateChanged.
        selection.transform.GetChild(0).GetComponent<TapGesture>().State = Gesture.GestureState.Recognized;
        Play(1f, () => s_scene != "LevelSelect");

        InGameGUI gui = (InGameGUI)UnityEngine.Object.FindObjectOfType(typeof(InGameGUI));
        Play(10f, () => gui.m_acceleratorButton.activeSelf);
        gui.SendMessage("acceleratorPressed");
        Driver driver = new Driver(UnityEngine.Object.FindObjectsOfType<CarRaceController>().First(car => car.UserControlled));
        // Driver.Steer runs before each frame, so the axis it sets is read in that same frame's
        // updates.
        Play(200f, () => gui.m_gameWonSprite.activeSelf || gui.m_gameLostSprite.activeSelf, driver.Steer);
        bool won = gui.m_gameWonSprite.activeSelf;
        Say(won ? "Race won" : "Race lost");
        // m_raceControllers is private, so reflection reads it, and it is printed in the array's
        // own order.
        CarRaceController[] standings = (CarRaceController[])typeof(InGameGUI).GetField("m_raceControllers", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(gui);
        for (int i = 0; i < standings.Length; i++)
        {
            Say($"{i + 1}. {standings[i].name}: {standings[i].WaypointsPassed} waypoints, health {standings[i].m_Health}");
        }
        Play(10f, () => gui.m_pauseMenuContainer.activeSelf);
        Transform menu = gui.m_pauseMenuContainer.transform;
        // Only active children are named, so buttons left hidden are missing from the list.
        Say("Pause menu: " + string.Join(", ", Enumerable.Range(0, menu.childCount).Select(menu.GetChild).Where(b => b.gameObject.activeSelf).Select(b => b.name)));
        gui.SendMessage(won ? "OnNextClicked" : "OnRestartClicked");
        Play(1f);
        // Instance is read again instead of gui, since the frames just stepped may have loaded a
        // new track scene.
        InGameGUI.Instance.SendMessage("OnHomeClicked");
        Play(1f, () => s_scene == "LevelSelect");
        ShowLevels();
        Host.Press(KeyCode.Escape);
        Play(1f, () => Host.HasQuit);
    }

    static LevelSelection ShowLevels()
    {
        // Play(Host.Step) steps exactly one frame: t passes at 0, then reaches 0.02 and fails the
        // test.
        Play(Host.Step);
        LevelSelection selection = (LevelSelection)UnityEngine.Object.FindObjectOfType(typeof(LevelSelection));
        for (int i = 0; i < selection.transform.childCount; i++)
        {
            GameObject thumbnail = selection.transform.GetChild(i).gameObject;
            TextMesh number = thumbnail.GetComponentInChildren<TextMesh>();
            Say("Level thumbnail " + thumbnail.name + (number == null ? "" : " " + number.text));
        }
        return selection;
    }

    /// <summary>Steps frames until done holds or the game time passes, printing scene loads and the HUD.</summary>
    static void Play(float seconds, Func<bool> done = null, Action eachFrame = null)
    {
        // t counts frames times Step rather than Time.time, so a zero time scale cannot stall the
        // wait. done is tested before each frame, so a condition that already holds steps no
        // frames.
        for (float t = 0f; t < seconds && (done == null || !done()); t += Host.Step)
        {
            eachFrame?.Invoke();
            Host.Frame();
            if (Application.loadedLevelName != s_scene)
            {
                s_scene = Application.loadedLevelName;
                Say("Scene " + s_scene);
            }
            if (InGameGUI.Instance && Time.time >= s_nextHud)
            {
                s_nextHud = Time.time + 1f;
                Say("HUD: " + InGameGUI.Instance.m_guiLabel.text);
            }
        }
    }

    static void Say(string line) => Console.WriteLine(line);
}

/// <summary>What a player does with the Horizontal axis: steers toward the next waypoint in sight.</summary>
public class Driver
{
    readonly Transform m_car;
    Waypoint m_target;

    public Driver(CarRaceController car)
    {
        m_car = car.transform;
        m_target = UnityEngine.Object.FindObjectsOfType<Waypoint>().First(w => w.m_isStart);
    }

    public void Steer()
    {
        // 4.5 units is just over the waypoints' 4-unit trigger radius set in Scenes.
        if (Vector3.Distance(m_car.position, m_target.Position) < 4.5f)
        {
            m_target = m_target.NextWaypoint;
        }
        // local.x over the distance is the sine of the angle off the car's forward, then doubled
        // and clamped: a target 30 degrees right gives 0.5 × 2 = 1, and one 10 degrees left gives
        // about -0.35.
        Vector3 local = m_car.InverseTransformPoint(m_target.Position);
        Host.SetAxis("Horizontal", Mathf.Clamp(local.x / local.magnitude * 2f, -1f, 1f));
    }
}
