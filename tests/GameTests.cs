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
        Application.LoadLevel(track);
        Host.Run(0.1f);
        return InGameGUI.Instance;
    }

    static void RunUntil(System.Func<bool> done, System.Action eachFrame = null)
    {
        for (int frame = 0; frame < 20000 && !done(); frame++)
        {
            eachFrame?.Invoke();
            Host.Frame();
        }
        Assert.True(done());
    }

    static void StartRace(InGameGUI gui) => RunUntil(() => gui.m_acceleratorButton.activeSelf);

    static CarRaceController Player => Object.FindObjectsOfType<CarRaceController>().First(car => car.UserControlled);

    static CarRaceController[] Opponents => Object.FindObjectsOfType<CarRaceController>().Where(car => !car.UserControlled).ToArray();

    static Waypoint Waypoint(int index) => Object.FindObjectsOfType<Waypoint>()[index];

    // Holds the AI cars still and drives the player's car over the line.
    static void Win(InGameGUI gui)
    {
        foreach (CarRaceController car in Opponents)
        {
            car.GetComponent<CarControl>().m_maxSpeed = 0f;
        }
        StartRace(gui);
        gui.SendMessage("acceleratorPressed");
        RunUntil(() => gui.m_gameWonSprite.activeSelf || gui.m_gameLostSprite.activeSelf, new Driver(Player).Steer);
    }

    static Transform[] Thumbnails()
    {
        Transform selection = ((LevelSelection)Object.FindObjectOfType(typeof(LevelSelection))).transform;
        return Enumerable.Range(0, selection.childCount).Select(selection.GetChild).ToArray();
    }

    [Fact]
    public void TitleFadesInThenAClickFadesOutAndLoadsTheLevelSelection()
    {
        Scenes.Register();
        Host.Load("Title");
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
        Host.Frame();
        Transform[] thumbnails = Thumbnails();
        Assert.Equal(new[] { "Level(Clone)" }.Concat(Enumerable.Repeat("Locked(Clone)", 5)), thumbnails.Select(t => t.name));
        Assert.Equal("1", thumbnails[0].GetComponentInChildren<TextMesh>().text);

        // Six levels at four a screen: the camera pans two thumbnails' widths at most.
        PanGesture pan = ((LevelSelection)Object.FindObjectOfType(typeof(LevelSelection))).m_background.GetComponent<PanGesture>();
        float width = 2f * Camera.main.orthographicSize * Screen.width / Screen.height / 4f;
        foreach ((float delta, float x) in new[] { (-1f, 1f), (-100f, 2f * width), (100f, 0f) })
        {
            pan.WorldDeltaPosition = new Vector3(delta, 0f, 0f);
            pan.State = Gesture.GestureState.Changed;
            Assert.Equal(x, Camera.main.transform.position.x, 3);
        }

        thumbnails[0].GetComponent<TapGesture>().State = Gesture.GestureState.Recognized;
        Host.Frame();
        Assert.Equal("Track1", Application.loadedLevelName);
    }

    [Fact]
    public void TheReadySpriteCountsDownThenEveryCarRacesAndTheDrivingButtonsShow()
    {
        InGameGUI gui = StartTrack("Track1");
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
        Host.Run(30f);
        Assert.All(Opponents, car => Assert.True(car.Waypoint > Scenes.Waypoints && car.Lap >= 1));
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
        Assert.Equal((1, 1f, 0f, 0.5f), (car.gearInput, car.motorInput, car.brakeInput, car.steerInput));

        // Braking while moving forward brakes; once stopped it drives in reverse.
        gui.SendMessage("acceleratorReleased");
        gui.SendMessage("brakePressed");
        Host.Frame();
        Assert.Equal((1, 0f, 1f), (car.gearInput, car.motorInput, car.brakeInput));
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
        Assert.Equal("Health 100% - Time Left: 02:05", gui.m_guiLabel.text);

        // With no laps to drive, the race ends at once and is won only in first place. AI 1
        // starts nearer the first waypoint than the player.
        foreach ((bool playerNearer, bool opponentPassesWaypoint, bool won) in new[] { (false, false, false), (true, false, true), (true, true, false) })
        {
            gui = StartTrack("Track1");
            gui.m_totalLaps = 0;
            if (playerNearer)
            {
                Player.transform.position = Scenes.OnLoop(-15f, Scenes.Radius);
            }
            StartRace(gui);
            if (opponentPassesWaypoint)
            {
                Opponents[0].transform.position = Waypoint(0).Position;
            }
            Host.Frame();
            Assert.Equal(won, gui.m_gameWonSprite.activeSelf);
            Assert.Equal(!won, gui.m_gameLostSprite.activeSelf);
        }
    }

    [Fact]
    public void AWinUnlocksAndOffersTheNextLevelThenThePauseMenuOpensButTheLastTrackHasNoNext()
    {
        InGameGUI gui = StartTrack("Track1");
        Win(gui);
        Assert.True(gui.m_gameWonSprite.activeSelf && gui.m_nextLevelButton.activeSelf);
        Assert.True(LevelSelectSettings.Instance.levelSettings[1].unlocked);
        Vector3 camera = Camera.main.transform.position;
        RunUntil(() => gui.m_pauseMenuContainer.activeSelf);
        Assert.Equal(camera, Camera.main.transform.position);
        Assert.Equal(0f, Time.timeScale);

        gui.SendMessage("OnHomeClicked");
        Host.Run(0.1f);
        Assert.Equal(new[] { "Level(Clone)", "Level(Clone)", "Locked(Clone)" }, Thumbnails().Select(t => t.name));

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
            new GameObject("Wall", typeof(SphereCollider)).transform.position = ahead;
        }
        else
        {
            GameObject zone = new GameObject("Zone", typeof(SphereCollider)) { tag = "DeathZone" };
            zone.GetComponent<SphereCollider>().isTrigger = true;
            zone.transform.position = ahead;
            player.rigidbody.velocity = player.transform.forward * 15f;
        }
        Host.Run(0.5f);
        Assert.True(player.Explosion.activeSelf);
        Assert.True(gui.m_gameLostSprite.activeSelf);
    }
}
