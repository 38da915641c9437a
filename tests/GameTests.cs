using System.Collections.Generic;
using System.Linq;
using TouchScript.Gestures;
using UnityEngine;
using VelraVel.Common.Core.Utils;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is one player: tests take turns on it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// This replaces the "Test" builder and loads it. Callers read objects their builder assigned
    /// as soon as this returns, so they rely on the load running the builder first.
    /// </summary>
    static void Scene(System.Action build)
    {
        Host.Scenes["Test"] = build;
        Host.Load("Test");
    }

    // As in the game, a track is reached from the level selection, whose settings stay loaded.
    static InGameGUI StartTrack(string track)
    {
        Scenes.Register();
        Host.Load("LevelSelect");
        // LoadLevel takes effect only after time passes, as the title test shows the old name
        // until then. The short run therefore comes before InGameGUI.Instance is read for the new
        // track.
        Application.LoadLevel(track);
        Host.Run(0.1f);
        return InGameGUI.Instance;
    }

    /// <summary>
    /// Calls eachFrame before each Host.Frame and stops once done holds or after 20000 frames. The
    /// final assert turns a stall into a failure instead of a hang; if done already holds, no frame
    /// runs.
    /// </summary>
    static void RunUntil(System.Func<bool> done, System.Action eachFrame = null)
    {
        for (int frame = 0; frame < 20000 && !done(); frame++)
        {
            eachFrame?.Invoke();
            Host.Frame();
        }
        Assert.True(done());
    }

    /// <summary>
    /// By the countdown test the button is still hidden at 3.5 s and shows by 5 s.
    /// </summary>
    static void StartRace(InGameGUI gui) => RunUntil(() => gui.m_acceleratorButton.activeSelf);

    /// <summary>
    /// First throws when no car is user controlled, so these helpers need a loaded track.
    /// </summary>
    static CarRaceController Player => Object.FindObjectsOfType<CarRaceController>().First(car => car.UserControlled);

    static CarRaceController[] Opponents => Object.FindObjectsOfType<CarRaceController>().Where(car => !car.UserControlled).ToArray();

    /// <summary>
    /// This indexes the order FindObjectsOfType returns; the out-of-order test relies on index 0
    /// being the first waypoint to pass and index 3 a later one.
    /// </summary>
    static Waypoint Waypoint(int index) => Object.FindObjectsOfType<Waypoint>()[index];

    // The player holds the accelerator and steers until the race is over.
    static void DriveToTheEnd(InGameGUI gui)
    {
        gui.SendMessage("acceleratorPressed");
        // The Driver is built once, so Steer runs every frame on the car that was the player when
        // the drive began.
        RunUntil(() => gui.m_gameWonSprite.activeSelf || gui.m_gameLostSprite.activeSelf, new Driver(Player).Steer);
    }

    // Holds the AI cars still and drives the player's car over the line.
    static void Win(InGameGUI gui)
    {
        foreach (CarRaceController car in Opponents)
        {
            // The top speed is zeroed before the countdown ends, so the AI cars never move and the
            // player finishes first.
            car.GetComponent<CarControl>().m_maxSpeed = 0f;
        }
        StartRace(gui);
        DriveToTheEnd(gui);
    }

    static Transform[] Thumbnails()
    {
        Transform selection = ((LevelSelection)Object.FindObjectOfType(typeof(LevelSelection))).transform;
        // The thumbnails are the selection's direct children, in child order.
        return Enumerable.Range(0, selection.childCount).Select(selection.GetChild).ToArray();
    }

    [Fact]
    public void TitleFadesInThenAClickFadesOutAndLoadsTheLevelSelection()
    {
        Scenes.Register();
        Host.Load("Title");
        // FadeIn is still present after 1 s and gone by 2.1 s. After the click the level stays
        // Title through 1.9 s and is LevelSelect by 2.1 s.
        Host.Run(1f);
        Assert.NotNull(Object.FindObjectOfType(typeof(FadeIn)));
        Host.Run(1.1f);
        Assert.Null(Object.FindObjectOfType(typeof(FadeIn)));
        Host.ClickMouse();
        Host.Run(1.9f);
        Assert.Equal("Title", Application.loadedLevelName);
        Host.Run(0.2f);
        Assert.Equal("LevelSelect", Application.loadedLevelName);

        // Without a fade texture a touch loads at once.
        Scene(() => new GameObject("Title").AddComponent<ClickToLoadLevel>().levelName = "LevelSelect");
        Host.Touch(1);
        Host.Frame();
        Assert.Equal("LevelSelect", Application.loadedLevelName);
    }

    [Fact]
    public void TheLevelSelectionNumbersUnlockedLevelsLoadsATappedOneAndPansBetweenItsScreens()
    {
        Scenes.Register();
        Host.Load("LevelSelect");
        LevelSelectSettings.Instance.levelSettings.AddRange(new[] { "A", "B", "C" }.Select(name => new LevelSettings { sceneName = name }));
        // A template that carries its own tap and loader must not pass them on to the thumbnails.
        LevelSelectSettings.Instance.defaultLevel.AddComponent<TapGesture>();
        LevelSelectSettings.Instance.defaultLevel.AddComponent<LoadLevelAction>();
        // The frame lets the selection show thumbnails for the settings, now including A, B and C.
        Host.Frame();
        Transform[] thumbnails = Thumbnails();
        Assert.Equal(new[] { "Level(Clone)" }.Concat(Enumerable.Repeat("Locked(Clone)", 5)), thumbnails.Select(t => t.name));
        Assert.Equal("1", thumbnails[0].GetComponentInChildren<TextMesh>().text);

        // Six levels at four a screen: the camera pans two thumbnails' widths at most.
        PanGesture pan = ((LevelSelection)Object.FindObjectOfType(typeof(LevelSelection))).m_background.GetComponent<PanGesture>();
        // The visible world width is 2 × orthographicSize × aspect, and a quarter of it is one
        // thumbnail's width, four to a screen.
        float width = 2f * Camera.main.orthographicSize * Screen.width / Screen.height / 4f;
        // The deltas add up from x = 0. A drag of −1 moves the camera to +1, against the drag. A
        // drag of −100 would reach 101 but stops at 2 × width, and +100 would pass below 0 and
        // stops at 0.
        foreach ((float delta, float x) in new[] { (-1f, 1f), (-100f, 2f * width), (100f, 0f) })
        {
            pan.WorldDeltaPosition = new Vector3(delta, 0f, 0f);
            // No frame runs between setting State and the assert, so the camera moves as the state
            // is set.
            pan.State = Gesture.GestureState.Changed;
            Assert.Equal(x, Camera.main.transform.position.x, 3);
        }

        // A recognised tap on the first thumbnail loads Track1 on the next frame.
        thumbnails[0].GetComponent<TapGesture>().State = Gesture.GestureState.Recognized;
        // The camera keeps drawing only the selection's layer, the default layer 0.
        Assert.Equal(1, Camera.main.cullingMask);
        Host.Frame();
        Assert.Equal("Track1", Application.loadedLevelName);
    }

    [Fact]
    public void TheReadySpriteCountsDownThenEveryCarRacesAndTheDrivingButtonsShow()
    {
        InGameGUI gui = StartTrack("Track1");
        // At 3.5 s the countdown still shows and every car's distance reads 0; by 5 s each car has
        // a distance above 0.
        Host.Run(3.5f);
        Assert.True(gui.m_readySprite.activeSelf);
        Assert.False(gui.m_acceleratorButton.activeSelf);
        Assert.All(Object.FindObjectsOfType<CarRaceController>(), car => Assert.Equal(0f, car.DistanceToWaypoint));
        Host.Run(1.5f);
        Assert.False(gui.m_readySprite.activeSelf);
        Assert.True(gui.m_acceleratorButton.activeSelf && gui.m_brakeButton.activeSelf);
        Assert.All(Object.FindObjectsOfType<CarRaceController>(), car => Assert.True(car.DistanceToWaypoint > 0f));
    }

    [Fact]
    public void AnAICarDrivesTheLoopByItselfAndCountsItsWaypointsAndLaps()
    {
        InGameGUI gui = StartTrack("Track1");
        StartRace(gui);
        // Thirty seconds let each AI car pass more than one loop's Scenes.Waypoints and finish at
        // least one lap.
        Host.Run(30f);
        Assert.All(Opponents, car => Assert.True(car.WaypointsPassed > Scenes.Waypoints && car.Lap >= 1));
    }

    [Fact]
    public void TheButtonsAndTheHorizontalAxisReachThePlayersCar()
    {
        InGameGUI gui = StartTrack("Track1");
        StartRace(gui);
        CarControl car = Player.GetComponent<CarControl>();
        gui.SendMessage("acceleratorPressed");
        Host.SetAxis("Horizontal", 0.5f);
        Host.Run(1f);
        // Holding the accelerator gives gear 1 and full motor, and the axis value 0.5 passes
        // straight through to steering.
        Assert.Equal((1, 1f, 0f, 0.5f), (car.gearInput, car.motorInput, car.brakeInput, car.steerInput));

        // Braking while moving forward brakes; once stopped it drives in reverse.
        gui.SendMessage("acceleratorReleased");
        gui.SendMessage("brakePressed");
        Host.Frame();
        Assert.Equal((1, 0f, 1f), (car.gearInput, car.motorInput, car.brakeInput));
        // Two seconds of braking bring the car to a stop. After that the same button gives reverse
        // gear with full motor and no brake.
        Host.Run(2f);
        Assert.Equal((-1, 1f, 0f), (car.gearInput, car.motorInput, car.brakeInput));
    }

    [Fact]
    public void CarsRankByWaypointsThenDistanceAndTheLabelShowsHealthAndTimeLeft()
    {
        InGameGUI gui = StartTrack("Track1");
        StartRace(gui);
        Player.m_TimeLimit = 125.7f;
        Host.Frame();
        // 125.7 s shows as 02:05: two whole minutes and five whole seconds, with the fraction
        // dropped.
        Assert.Equal("Health 100% - Time Left: 02:05", gui.m_guiLabel.text);

        // With no laps to drive the race ends at once, won only in first place: AI 1 starts
        // nearer the first waypoint than the player. Given a head start, the AI cars have passed
        // more waypoints when the player's lap ends.
        foreach ((bool playerNearer, float headStart, bool won) in new[] { (false, 0f, false), (true, 0f, true), (true, 15f, false) })
        {
            gui = StartTrack("Track1");
            // With zero laps the race ends as soon as the drive begins. The head-start case needs
            // one lap so the AI cars can gain waypoints during their 15 s.
            gui.m_totalLaps = headStart > 0f ? 1 : 0;
            if (playerNearer)
            {
                Player.transform.position = Scenes.OnLoop(-15f, Scenes.Radius);
            }
            StartRace(gui);
            // Runs for zero seconds in the first two cases.
            Host.Run(headStart);
            DriveToTheEnd(gui);
            Assert.Equal(won, gui.m_gameWonSprite.activeSelf);
        }
    }

    [Fact]
    public void AWinUnlocksAndOffersTheNextLevelThenThePauseMenuOpensButTheLastTrackHasNoNext()
    {
        InGameGUI gui = StartTrack("Track1");
        Win(gui);
        Assert.True(gui.m_gameWonSprite.activeSelf && gui.m_nextLevelButton.activeSelf);
        // The win on Track1 unlocks the second entry of the level list.
        Assert.True(LevelSelectSettings.Instance.levelSettings[1].unlocked);
        Vector3 camera = Camera.main.transform.position;
        // After the win the test waits for the pause menu. The camera must not move meanwhile, and
        // time stands still once the menu shows.
        RunUntil(() => gui.m_pauseMenuContainer.activeSelf);
        Assert.Equal(camera, Camera.main.transform.position);
        Assert.Equal(0f, Time.timeScale);

        // Escape leaves the finished race for the level selection, no longer paused.
        Host.Press(KeyCode.Escape);
        Host.Run(0.1f);
        Assert.Equal((1f, false), (Time.timeScale, AudioListener.pause));
        // Back at the selection the first two levels are unlocked and the third stays locked.
        Assert.Equal(new[] { "Level(Clone)", "Level(Clone)", "Locked(Clone)" }, Thumbnails().Select(t => t.name));

        // Track3 ends the list, so a win there offers no next level.
        gui = StartTrack("Track3");
        Win(gui);
        Assert.True(gui.m_gameWonSprite.activeSelf);
        Assert.False(gui.m_nextLevelButton.activeSelf);
    }

    [Theory]
    [InlineData("time")]
    [InlineData("impact")]
    [InlineData("death zone")]
    public void RunningOutOfTimeOrHealthExplodesTheCarAndLosesTheRace(string cause)
    {
        InGameGUI gui = StartTrack("Track1");
        StartRace(gui);
        CarRaceController player = Player;
        // Both obstacles sit 3 units ahead along the car's forward. At 15 units a second the car
        // covers 7.5 units in the 0.5 s run, enough to reach them.
        Vector3 ahead = player.transform.position + player.transform.forward * 3f;
        if (cause == "time")
        {
            player.m_TimeLimit = 0.1f;
        }
        else if (cause == "impact")
        {
            // A collision at 15 costs more than the 10 health left.
            player.m_Health = 10;
            player.rigidbody.velocity = player.transform.forward * 15f;
            // The wall has no Rigidbody, which the physics accepts because the player's car has
            // one. Its collider is solid, so touching it sends OnCollisionEnter.
            new GameObject("Wall", typeof(SphereCollider)).transform.position = ahead;
        }
        else
        {
            // A trigger tagged DeathZone, reached through OnTriggerEnter rather than through a
            // collision.
            GameObject zone = new GameObject("Zone", typeof(SphereCollider)) { tag = "DeathZone" };
            zone.GetComponent<SphereCollider>().isTrigger = true;
            zone.transform.position = ahead;
            player.rigidbody.velocity = player.transform.forward * 15f;
        }
        Host.Run(0.5f);
        Assert.True(player.Explosion.activeSelf);
        Assert.True(gui.m_gameLostSprite.activeSelf);
    }

    [Fact]
    public void EscapeAndPauseTogglePauseRespawnWaitsHalfASecondAndTheMenuButtonsLoadTheirScenes()
    {
        InGameGUI gui = StartTrack("Track1");
        StartRace(gui);
        Host.Press(KeyCode.Escape);
        Host.Frame();
        Assert.True(gui.m_pauseMenuContainer.activeSelf && AudioListener.pause);
        Assert.Equal(0f, Time.timeScale);
        // The Pause message closes the menu and restarts time at once, with no frame in between.
        gui.SendMessage("Pause");
        Assert.False(gui.m_pauseMenuContainer.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        // Respawn puts the car one unit over the nearest waypoint, and not again within half a second.
        Transform car = Player.transform;
        // The waits add up, giving attempts at 0, 0.2 and 0.8 s. The second comes 0.2 s after the
        // first move and is refused. The third is 0.6 s after the refused try and 0.8 s after the
        // move, so it passes whichever one the half second counts from.
        foreach ((float wait, bool moves) in new[] { (0f, true), (0.2f, false), (0.6f, true) })
        {
            Host.Run(wait);
            // Starting 2 units from waypoint 2 makes a move easy to tell, since only a respawn
            // puts the car within 0.001 of the point one unit above it.
            car.position = Waypoint(2).Position + new Vector3(2f, 0f, 0f);
            gui.SendMessage("OnRespawndClicked");
            Assert.Equal(moves, Vector3.Distance(car.position, Waypoint(2).Position + Vector3.up) < 1e-3f);
        }

        foreach ((string button, string scene) in new[] { ("OnRestartClicked", "Track1"), ("OnNextClicked", "Track2"), ("OnHomeClicked", "LevelSelect") })
        {
            // Instance is read again on each pass because each button loads a new scene. Next from
            // Track1 gives Track2, and home from Track2 gives the selection.
            InGameGUI.Instance.SendMessage(button);
            Host.Run(0.1f);
            Assert.Equal(scene, Application.loadedLevelName);
        }
    }

    [Fact]
    public void ASpeedUpPadPushesACarAlongTheCarsOwnForward()
    {
        Rigidbody car = null;
        Scene(() =>
        {
            car = new GameObject("Car", typeof(Rigidbody), typeof(SphereCollider)).GetComponent<Rigidbody>();
            // Turned 180° about y, the car's forward is −z, the way it already moves at 5 units a
            // second.
            car.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            car.velocity = new Vector3(0f, 0f, -5f);
            GameObject pad = new GameObject("Pad", typeof(SphereCollider));
            // The pad is 1.5 units ahead, and with both radii at 0.5 the spheres touch once the
            // gap closes to 1, within 0.1 s at this speed.
            pad.transform.position = new Vector3(0f, 0f, -1.5f);
            pad.AddComponent<SpeedUp>().speedUpFactor = 5f;
        });
        Host.Run(0.2f);
        // The car ends at −10 along z, faster along its own forward.
        Assert.Equal(-10f, car.velocity.z, 3);
    }

    [Fact]
    public void ATriggerZoneMakesItsColliderATriggerAndPassesOnEnterStayAndExit()
    {
        TriggerZone zone = null;
        Scene(() =>
        {
            GameObject go = new GameObject("Zone", typeof(SphereCollider));
            // The object is inactive while the component is added, so Awake waits until _collider
            // is set, and SetActive(true) then sends Awake and OnEnable.
            go.SetActive(false);
            zone = go.AddComponent<TriggerZone>();
            Scenes.Serialize(zone, "_collider", go.GetComponent<SphereCollider>());
            go.SetActive(true);
            Rigidbody car = new GameObject("Car", typeof(Rigidbody), typeof(SphereCollider)).GetComponent<Rigidbody>();
            // The car starts at z = −2 and moves at 10 units a second. It touches the zone (radius
            // 0.5 each) from z = −1 to z = 1 and ends at z = 3 after 0.5 s, so it enters, stays
            // and exits.
            car.transform.position = new Vector3(0f, 0f, -2f);
            car.velocity = new Vector3(0f, 0f, 10f);
        });
        Assert.True(zone.Collider.isTrigger);
        List<string> events = new List<string>();
        // Each entry ends with True when the sender is the zone itself.
        zone.OnTriggerEntered.AddListener((sender, other) => events.Add("enter " + other.name + (sender == zone)));
        zone.OnTriggerStayed.AddListener((sender, other) => events.Add("stay " + other.name + (sender == zone)));
        zone.OnTriggerExited.AddListener((sender, other) => events.Add("exit " + other.name + (sender == zone)));
        Host.Run(0.5f);
        Assert.Equal("enter CarTrue", events.First());
        Assert.Contains("stay CarTrue", events);
        Assert.Equal("exit CarTrue", events.Last());
    }

    [Fact]
    public void TheBannerSurvivesSceneLoadsTheRaceHidesItAndRestartAndNextShowAnInterstitial()
    {
        Scenes.Register();
        Host.Load("Title");
        Application.LoadLevel("LevelSelect");
        Host.Frame();
        Assert.NotNull(Object.FindObjectOfType(typeof(DontDestroyAd)));
        List<string> log = new List<string>();
        // From here on every logged message is recorded, so the list holds only what the track
        // load and the buttons log.
        Application.RegisterLogCallback((message, stackTrace, type) => log.Add(message));
        Application.LoadLevel("Track1");
        Host.Run(0.1f);
        Assert.Equal(new[] { "Ad: hide banner" }, log);
        foreach (string button in new[] { "OnRestartClicked", "OnNextClicked" })
        {
            log.Clear();
            InGameGUI.Instance.SendMessage(button);
            // The interstitial is logged as soon as the button is pressed, before the run that
            // performs the load.
            Assert.Equal(new[] { "Ad: show interstitial" }, log);
            Host.Run(0.1f);
        }
    }

    [Fact]
    public void TheConsoleCollectsLogsCollapsesOnlyTheSameMessageClearsAndToggles()
    {
        Scene(() => Scenes.Serialize(new GameObject("Console").AddComponent<Helper.Console>(), "m_key", KeyCode.BackQuote));
        // Two different messages whose hashes meet, which must still stay two entries.
        Dictionary<int, string> byHash = new Dictionary<int, string>();
        string[] messages = null;
        // string.GetHashCode is randomised per process in .NET, so the colliding pair differs
        // between runs. With 32-bit hashes the search usually takes some tens of thousands of
        // tries.
        for (int i = 0; messages == null; i++)
        {
            string message = "message " + i;
            if (byHash.TryGetValue(message.GetHashCode(), out string other))
            {
                // other is the earlier string of the pair, so it is logged before message.
                messages = new[] { "repeated", "repeated", other, message };
            }
            byHash[message.GetHashCode()] = message;
        }
        foreach (string message in messages)
        {
            Debug.Log(message);
        }
        Host.Frame();
        // While closed, the console draws only its Open button.
        Assert.Equal(new[] { "Button Open" }, Host.Drawn);
        Host.Press(KeyCode.BackQuote);
        Host.Frame();
        // Once open, the same message logged twice collapses into one entry with count 2. The
        // hash-colliding pair stays two entries with count 1 each, in the order they were logged.
        Assert.Equal(new[] { "Button Close", "Window Console", "Label repeated", "Box 2", "Label " + messages[2], "Box 1", "Label " + messages[3], "Box 1" }, Host.Drawn.Take(8));
        Host.Click("Clear");
        Host.Frame();
        Host.Frame();
        Assert.DoesNotContain("Label repeated", Host.Drawn);
        Host.Click("Close");
        Host.Frame();
        Host.Frame();
        Assert.Equal(new[] { "Button Open" }, Host.Drawn);
    }

    [Fact]
    public void FillScreenSpriteCoversTheViewFaceToCameraTurnsAndTextOutlineKeepsEightCopies()
    {
        GameObject sprite = null, label = null;
        Scene(() =>
        {
            Scenes.MainCamera(new Vector3(0f, 0f, -10f));
            sprite = new GameObject("Sprite", typeof(SpriteRenderer));
            sprite.GetComponent<SpriteRenderer>().size = new Vector2(4f, 4f);
            sprite.AddComponent<FillScreenSprite>();
            label = new GameObject("Label", typeof(TextOutline), typeof(FaceToCamera));
            label.transform.position = new Vector3(3f, 0f, 0f);
            label.GetComponent<TextMesh>().text = "7";
        });
        Host.Frame();
        // The view is 13.3 by 10 units, so a 4-unit sprite is scaled by the larger ratio.
        Assert.Equal(10f / 3f, sprite.transform.localScale.x, 3);
        // FaceToCamera turns the label so its forward points from (3, 0, 0) toward the camera at
        // (0, 0, −10).
        Vector3 toCamera = (Camera.main.transform.position - label.transform.position).normalized;
        Assert.True(Vector3.Distance(toCamera, label.transform.forward) < 1e-3f);
        // TextOutline adds eight copies as children, each with the label's text.
        Assert.Equal(8, label.transform.childCount);
        Assert.All(Enumerable.Range(0, 8).Select(label.transform.GetChild), copy => Assert.Equal("7", copy.GetComponent<TextMesh>().text));
        // The first copy sits one screen pixel straight above the label.
        Vector3 up = Camera.main.WorldToScreenPoint(label.transform.GetChild(0).position) - Camera.main.WorldToScreenPoint(label.transform.position);
        Assert.Equal((0f, 1f), ((float)System.Math.Round(up.x, 3), (float)System.Math.Round(up.y, 3)));
    }

    [Fact]
    public void ImpactCostsTheFlooredSpeedThenIgnoresHitsForOneSecond()
    {
        StartRace(StartTrack("Track1"));
        CarRaceController player = Player;
        // Hits land at 0, 0, 0.9 and 1.1 s. The first costs 7, since 7.9 floors to 7, taking 100
        // to 93. The next two fall within a second of it and are ignored. The last, 1.1 s after
        // the first, costs 7 again: 93 − 7 = 86. Had the ignored hits restarted the second, the
        // last one would be ignored too.
        foreach ((float wait, int health) in new[] { (0f, 93), (0f, 93), (0.9f, 93), (0.2f, 86) })
        {
            Host.Run(wait);
            player.Impact(7.9f);
            Assert.Equal(health, player.m_Health);
        }
    }

    [Fact]
    public void AWaypointTouchedOutOfOrderDoesNotCount()
    {
        StartRace(StartTrack("Track1"));
        Player.transform.position = Waypoint(3).Position;
        Host.Frame();
        Assert.Equal(0, Player.WaypointsPassed);
        Player.transform.position = Waypoint(0).Position;
        Host.Frame();
        Assert.Equal(1, Player.WaypointsPassed);
    }

    [Fact]
    public void AnAICarThatStaysStillRespawnsAtTheNearestWaypoint()
    {
        InGameGUI gui = StartTrack("Track1");
        CarRaceController car = Opponents[0];
        car.GetComponent<CarControl>().m_maxSpeed = 0f;
        StartRace(gui);
        Vector3 start = car.transform.position;
        // Held at zero top speed, the car has not moved 9 s into the race and sits on a waypoint a
        // second later, so the respawn comes between 9 and 10 s.
        Host.Run(9f);
        Assert.Equal(start, car.transform.position);
        Host.Run(1f);
        Assert.Contains(Object.FindObjectsOfType<Waypoint>(), w => Vector3.Distance(w.Position, car.transform.position) < 1e-3f);
    }

    [Fact]
    public void BrakingTriggersActOnlyOnCarsThatUseThem()
    {
        StartRace(StartTrack("Track1"));
        CarRaceController[] cars = Opponents;
        // Only cars[1] opts out, so each zone must change cars[0]'s brake and leave cars[1]'s at
        // 0.
        cars[1].m_useBrakingTriggers = false;
        // BrakeSmall(0.7) gives a brake input of 0.7 by the next frame, and ExitBrakeSmall brings
        // it back to 0.
        foreach ((System.Action<CarRaceController> zone, float brake) in new (System.Action<CarRaceController>, float)[] { (car => car.BrakeSmall(0.7f), 0.7f), (car => car.ExitBrakeSmall(), 0f) })
        {
            zone(cars[0]);
            zone(cars[1]);
            Host.Frame();
            Assert.Equal((brake, 0f), (cars[0].GetComponent<CarControl>().brakeInput, cars[1].GetComponent<CarControl>().brakeInput));
        }
    }

    [Fact]
    public void WhenReverseRequiresAStopTheGearChangesOnlyOnceTheCarHasStopped()
    {
        Scene(() => { });
        // The input processor is driven directly, with no GUI, and each call's returned flag is
        // passed back in as its last argument.
        InputProcessor input = new GameObject("Input").AddComponent<InputProcessor>();
        CarControl car = new GameObject("Car", typeof(Rigidbody), typeof(CarControl)).GetComponent<CarControl>();
        car.gearInput = 1;
        car.rigidbody.velocity = Vector3.forward * 5f;
        input.brakePressed();
        bool brakeRelease = input.processInput(car, true, false);
        // Moving forward at 5, the brake button brakes fully, keeps gear 1 and returns false.
        Assert.Equal((1, 0f, 1f, false), (car.gearInput, car.motorInput, car.brakeInput, brakeRelease));

        // Stopped with no button held, the gear goes to neutral; then the brake button reverses.
        car.rigidbody.velocity = Vector3.zero;
        input.brakeReleased();
        brakeRelease = input.processInput(car, true, brakeRelease);
        // Stopped with nothing held, the gear drops to neutral and the flag turns true, so the
        // next brake press goes straight to reverse.
        Assert.Equal((0, true), (car.gearInput, brakeRelease));
        input.brakePressed();
        brakeRelease = input.processInput(car, true, brakeRelease);
        Assert.Equal((-1, 1f, 0f, true), (car.gearInput, car.motorInput, car.brakeInput, brakeRelease));
    }

    [Fact]
    public void WithoutWaypointsLapIsZeroAndAOneWaypointTrackRaces()
    {
        CarRaceController car = null;
        Scene(() => car = Scenes.Car("Car", false, Scenes.Radius));
        Host.Frame();
        // With no waypoints the lap count stays 0 after a frame.
        Assert.Equal(0, car.Lap);

        Scene(() =>
        {
            car = Scenes.Car("Car", false, Scenes.Radius);
            Waypoint waypoint = new GameObject("Waypoint", typeof(SphereCollider)).AddComponent<Waypoint>();
            // The only waypoint is 20 units ahead and names itself as the next one, making a loop
            // of one.
            waypoint.transform.position = car.transform.position + car.transform.forward * 20f;
            waypoint.m_isStart = true;
            waypoint.NextWaypoint = waypoint;
        });
        Host.Frame();
        // StartRacing is called directly, since this scene has no InGameGUI to count down.
        car.StartRacing();
        Host.Run(5f);
        Assert.True(car.Lap >= 1);
    }
}
