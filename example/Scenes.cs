// Does Unity's part for the game's scenes: what the scene files would hold, set up in code on the
// engine stand-in.
using System.Reflection;
using UnityEngine;
using VelraVel.Common.Core.Utils;

public static class Scenes
{
    /// <summary>
    /// Every name shares the Track builder, so the three levels are the same loop; only the first
    /// starts unlocked.
    /// </summary>
    public static readonly string[] Tracks = { "Track1", "Track2", "Track3" };
    public const int Waypoints = 8;
    public const float Radius = 30f;

    public static void Register()
    {
        // Host.Load and each level load run the builder stored under the scene's name.
        Host.Scenes["Title"] = Title;
        Host.Scenes["LevelSelect"] = LevelSelect;
        foreach (string track in Tracks)
        {
            Host.Scenes[track] = Track;
        }
    }

    /// <summary>Sets a private [SerializeField] value the way Unity's serializer does.</summary>
    public static void Serialize(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>A new object placed at the parent's origin.</summary>
    public static GameObject Child(string name, Transform parent, params System.Type[] components)
    {
        GameObject go = new GameObject(name);
        // Position and rotation are zeroed after parenting, so the child sits exactly on its
        // parent whatever the parent's pose.
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        foreach (System.Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    public static Camera MainCamera(Vector3 position)
    {
        // The MainCamera tag is what Camera.main looks for.
        GameObject go = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        go.transform.position = position;
        return go.GetComponent<Camera>();
    }

    static void Title()
    {
        MainCamera(new Vector3(0, 0, -10));
        GameObject background = new GameObject("Background", typeof(SpriteRenderer));
        background.GetComponent<SpriteRenderer>().size = new Vector2(16, 9);
        background.AddComponent<FillScreenSprite>();
        Texture2D fade = new Texture2D(1, 1); // a blank placeholder for the fade art
        GameObject title = new GameObject("Title");
        title.AddComponent<FadeIn>().fadeTexture = fade;
        ClickToLoadLevel click = title.AddComponent<ClickToLoadLevel>();
        click.levelName = "LevelSelect";
        click.fadeTexture = fade;
        new GameObject("Ads", typeof(DontDestroyAd));
        // The console's private key field is set to the back quote key.
        Serialize(new GameObject("Console").AddComponent<Helper.Console>(), "m_key", KeyCode.BackQuote);
    }

    static void LevelSelect()
    {
        MainCamera(new Vector3(0, 0, -10));
        // Per LevelSelectSettings.Awake, this copy becomes Instance only on the first visit. On
        // later visits it removes itself, and the kept copy, with its unlocks, is the one used.
        LevelSelectSettings settings = new GameObject("LevelSelectSettings").AddComponent<LevelSelectSettings>();
        foreach (string track in Tracks)
        {
            // Only Track1 starts unlocked.
            settings.levelSettings.Add(new LevelSettings { sceneName = track, unlocked = track == Tracks[0] });
        }
        // The thumbnail templates, kept out of play as prefabs are.
        GameObject templates = Child("Templates", settings.transform);
        // Inactive, so behaviours on the templates get no messages. As children of the kept
        // settings object, they also survive scene loads with it.
        templates.SetActive(false);
        settings.defaultLevel = Child("Level", templates.transform);
        Child("Number", settings.defaultLevel.transform, typeof(TextOutline));
        settings.defaultLockedLevel = Child("Locked", templates.transform);

        LevelSelection selection = new GameObject("LevelSelection").AddComponent<LevelSelection>();
        selection.m_background = new GameObject("Background");
        selection.m_loadingTween = new GameObject("Loading", typeof(UISprite), typeof(TweenAlpha)).GetComponent<TweenAlpha>();
        // The loading sprite starts transparent; the tween's default 0 to 1 fades it in once
        // played.
        selection.m_loadingTween.GetComponent<UISprite>().alpha = 0f;
    }

    static void Track()
    {
        // A closed loop of waypoints clockwise around a circle, each facing the next.
        Waypoint[] waypoints = new Waypoint[Waypoints];
        for (int i = 0; i < Waypoints; i++)
        {
            waypoints[i] = new GameObject("Waypoint" + i, typeof(SphereCollider)).AddComponent<Waypoint>();
            // Waypoint i sits at i × 45 degrees and faces 90 degrees further, along the loop:
            // waypoint 0 is at (0, 0, 30) facing +x, and waypoint 2 is at (30, 0, 0) facing -z.
            waypoints[i].transform.position = OnLoop(i * 360f / Waypoints, Radius);
            waypoints[i].transform.rotation = Quaternion.Euler(0, i * 360f / Waypoints + 90f, 0);
            waypoints[i].GetComponent<SphereCollider>().radius = 4f;
            waypoints[i].GetComponent<SphereCollider>().isTrigger = true;
        }
        waypoints[0].m_isStart = true;
        for (int i = 0; i < Waypoints; i++)
        {
            // The modulo closes the loop: waypoint 7 links back to waypoint 0.
            waypoints[i].NextWaypoint = waypoints[(i + 1) % Waypoints];
        }

        // The player drives the 30-unit circle; the AI cars start on 27 and 33, inside and outside
        // it.
        CarRaceController player = Car("Player", true, Radius);
        CarRaceController[] opponents = { Car("AI 1", false, Radius - 3f), Car("AI 2", false, Radius + 3f) };
        Child("PlayerLabel", player.transform, typeof(TextMesh), typeof(FaceToCamera)).transform.localPosition = Vector3.up * 2f;
        // The camera starts 10 units behind the player, which is SmoothFollow's distance, and
        // damps up to its 5-unit height from there.
        MainCamera(player.transform.position - player.transform.forward * 10f).gameObject.AddComponent<SmoothFollow>().m_target = player.transform;

        GameObject hud = new GameObject("HUD");
        InGameGUI gui = hud.AddComponent<InGameGUI>();
        hud.AddComponent<InputProcessor>();
        gui.m_homeLevel = "LevelSelect";
        gui.m_totalLaps = 1;
        gui.m_guiLabel = Child("Label", hud.transform, typeof(UILabel)).GetComponent<UILabel>();
        gui.m_pauseMenuContainer = Child("PauseMenu", hud.transform);
        Child("Restart", gui.m_pauseMenuContainer.transform);
        Child("Home", gui.m_pauseMenuContainer.transform);
        gui.m_nextLevelButton = Child("Next", gui.m_pauseMenuContainer.transform);
        gui.m_gameWonSprite = Child("Won", hud.transform, typeof(UISprite));
        gui.m_gameLostSprite = Child("Lost", hud.transform, typeof(UISprite));
        gui.m_readySprite = Child("Ready", hud.transform, typeof(UISprite));
        gui.m_acceleratorButton = Child("Accelerator", hud.transform);
        gui.m_brakeButton = Child("Brake", hud.transform);
        // These start hidden; Program waits for the accelerator, won, lost and pause objects to
        // turn active.
        foreach (GameObject hidden in new[] { gui.m_pauseMenuContainer, gui.m_nextLevelButton, gui.m_gameWonSprite, gui.m_gameLostSprite, gui.m_acceleratorButton, gui.m_brakeButton })
        {
            hidden.SetActive(false);
        }

        GameObject pad = new GameObject("SpeedUp", typeof(SphereCollider));
        // At 2 × 45 - 20 = 70 degrees, between waypoints 1 and 2.
        pad.transform.position = OnLoop(2 * 360f / Waypoints - 20f, Radius);
        pad.AddComponent<SpeedUp>().speedUpFactor = 5f;

        // A braking zone before the turn at the fifth waypoint, wired to the AI cars as the
        // scene's events would be.
        GameObject zone = new GameObject("BrakeZone", typeof(SphereCollider));
        // At 5 × 45 - 20 = 205 degrees, between waypoints 4 and 5, with a 5-unit trigger radius.
        zone.transform.position = OnLoop(5 * 360f / Waypoints - 20f, Radius);
        zone.GetComponent<SphereCollider>().radius = 5f;
        zone.GetComponent<SphereCollider>().isTrigger = true;
        // The object is inactive while TriggerZone is added and its private _collider is set. In
        // Unity, Awake and OnEnable wait for activation, so they run with the collider already
        // given.
        zone.SetActive(false);
        TriggerZone trigger = zone.AddComponent<TriggerZone>();
        Serialize(trigger, "_collider", zone.GetComponent<SphereCollider>());
        zone.SetActive(true);
        foreach (CarRaceController car in opponents)
        {
            // Each loop pass captures its own car, so each listener brakes the AI car it was made
            // for; the player's car is not wired.
            trigger.OnTriggerEntered.AddListener((sender, other) => car.BrakeSmall(0.5f));
            trigger.OnTriggerExited.AddListener((sender, other) => car.ExitBrakeSmall());
        }
    }

    /// <summary>A point on the loop's circle, at an angle clockwise from its start.</summary>
    public static Vector3 OnLoop(float angle, float radius) => Quaternion.Euler(0, angle, 0) * new Vector3(0, 0, radius);

    /// <summary>A car on the start line, 25 degrees before the first waypoint, facing along the loop.</summary>
    public static CarRaceController Car(string name, bool user, float radius)
    {
        GameObject car = new GameObject(name, typeof(Rigidbody), typeof(SphereCollider));
        // At -25 degrees on the circle, e.g. about (-12.7, 0, 27.2) at radius 30, facing 65
        // degrees, which is along the loop.
        car.transform.position = OnLoop(-25f, radius);
        car.transform.rotation = Quaternion.Euler(0, 65f, 0);
        car.GetComponent<SphereCollider>().radius = 1f;
        Child("WheelsMiddle", car.transform);
        GameObject explosion = Child("Explosion", car.transform);
        explosion.SetActive(false);
        CarRaceController controller = car.AddComponent<CarRaceController>();
        controller.m_isUserControlled = user;
        // Only AI cars may respawn.
        controller.m_allowRespawn = !user;
        controller.m_useBrakingTriggers = true;
        controller.m_TimeLimit = 120f;
        controller.m_Health = 100;
        // Layer 8 as a bit mask: 1 << 8 = 256.
        controller.m_obstaclesLayer = 1 << 8;
        controller.Explosion = explosion;
        return controller;
    }
}
