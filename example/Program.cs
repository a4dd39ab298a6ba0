/*
 * Builds the game's scene through Engine.LoadScene and then drives it from Main: Main switches
 * game states, sets scores, steps fixed frames, feeds mouse presses and prints what changes.
 * LoadScene gives the level manager inactive prefab templates, and after it Main runs one frame so
 * Start methods have run before any manager is read. Run and LoadedPieces are shared with the
 * tests, which step time and inspect the level in the same way. PrintLevel takes the active
 * pieces, lowest z first, and formats each piece's model and spawned elements through Points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

// The start: does the engine's part (the scene and its frames) and stands in for the player and the game's screens.
public static class Program
{
    /// <summary>
    /// Seconds of unscaled time per simulated frame. Engine.Frame multiplies it by Time.timeScale,
    /// so while the scale is 0 a frame moves no game time and no Invoke becomes due.
    /// </summary>
    public const float FrameTime = 0.1f;

    // The scene as the game's Unity scene holds it; prefabs are inactive templates.
    public static void LoadScene()
    {
        // Engine.LoadScene marks the previous scene's objects destroyed and holds back Awake until
        // this builder returns, so every field set below is in place before any component's Awake
        // runs.
        Engine.LoadScene(() =>
        {
            new GameObject("GameManager").AddComponent<GameManager>();
            var audio = new GameObject("AudioManager");
            audio.AddComponent<AudioSource>();
            var audioManager = audio.AddComponent<AudioManager>();
            // AudioSource.PlayOneShot writes the clip's name to standard output, so Main's output
            // and the sound test identify each sound by these names.
            audioManager.uiTapSound = new AudioClip { name = "UiTap" };
            audioManager.ballMoveSound = new AudioClip { name = "BallMove" };
            audioManager.passPortalSound = new AudioClip { name = "PassPortal" };
            audioManager.getDiamondSound = new AudioClip { name = "GetDiamond" };
            audioManager.crushSound = new AudioClip { name = "Crush" };
            new GameObject("InputManager").AddComponent<InputManager>();
            new GameObject("ScoreManager").AddComponent<ScoreManager>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("Ball").AddComponent<BallController>().forwardSpeed = 10;
            // A plain object with no component of its own, so only its position of z -10 matters.
            new GameObject("ClearTrigger").transform.position = new Vector3(0, 0, -10);

            var levelManager = new GameObject("LevelManager").AddComponent<LevelManager>();
            // The piece template gets six children that are looked up by name. LevelStart and
            // LevelEnd become its borders, and the tests read the element containers through
            // transform.Find with these same names.
            var piece = Prefab<LevelPieceController>("LevelPiece");
            foreach (var child in new[] { "LevelStart", "LevelEnd", "Spikes", "Holes", "Portals", "Diamonds" })
                new GameObject(child).transform.parent = piece.transform;
            piece.levelStartBorder = piece.transform.Find("LevelStart").gameObject;
            piece.levelEndBorder = piece.transform.Find("LevelEnd").gameObject;
            levelManager.levelPieceContainer = piece;
            levelManager.spikePrefab = Prefab<SpikeController>("Spike");
            levelManager.holePrefab = Prefab<HoleController>("Hole");
            levelManager.portalPrefab = Prefab<PortalController>("Portal");
            levelManager.diamondPrefab = Prefab<DiamondController>("Diamond");
            levelManager.textMessagePrefab = Prefab<TextMessageController>("TextMessage");
        });
    }

    /// <summary>
    /// The object is deactivated before AddComponent, so the Awaken call inside AddComponent finds
    /// it inactive and the template's Awake never runs. Active copies made from it do wake.
    /// </summary>
    static T Prefab<T>(string name) where T : Component, new()
    {
        var prefab = new GameObject(name);
        prefab.SetActive(false);
        return prefab.AddComponent<T>();
    }

    public static LevelPieceController[] LoadedPieces()
    {
        // Walks a snapshot of the level manager's direct children and keeps those that have a
        // LevelPieceController on an active object. It sorts them by world z, so index 0 is the
        // lowest z.
        return LevelManager.Instance.transform.Cast<Transform>().Select(t => t.GetComponent<LevelPieceController>())
            .Where(p => p != null && p.gameObject.activeSelf).OrderBy(p => p.transform.position.z).ToArray();
    }

    public static void Run(float seconds)
    {
        // The frame count is the rounded quotient. For example, 4.5 s gives 45 frames and 1.4 s
        // gives 14, even if the float division lands a hair below the whole number.
        for (int i = 0; i < Math.Round(seconds / FrameTime); i++)
            Engine.Frame(FrameTime);
    }

    static void Main()
    {
        LoadScene();
        // This first frame calls Start on every active behaviour, as the tests' constructor also
        // does, so the start state printed below is the state after Start.
        Engine.Frame(FrameTime);
        var game = GameManager.Instance;
        var score = ScoreManager.Instance;
        var input = InputManager.Instance;
        var audio = AudioManager.Instance;
        game.gameStateChangedEvent += (previous, state) => Console.WriteLine($"   state {previous} -> {state}, time scale {Time.timeScale}");
        score.scoreChanged += value => Console.WriteLine($"   score {value}");
        audio.soundEnableDisable += enabled => Console.WriteLine($"   sound enabled {enabled}");

        Console.WriteLine($"Start: state {game.GameState}, time scale {Time.timeScale}, sleep timeout {Screen.sleepTimeout}");
        Console.WriteLine("Play:");
        score.CurrentScore = 3;
        game.GameState = GameManager.State.Playing;
        PrintLevel();
        Console.WriteLine("Run 1 s:");
        Run(1);
        PrintLevel();
        Console.WriteLine("Endless level, run 4.5 s more:");
        Run(4.5f);
        PrintLevel();
        Console.WriteLine("Steer: press at x 100, drag to 130, release");
        // Input.NextFrame samples these fields at the start of each frame, so they must be set
        // before the frame. The first frame reads as a press, the second as a held move to x 130,
        // and the third as a release.
        Input.mouseButtonHeld = true;
        Input.mousePosition = new Vector3(100, 0, 0);
        Engine.Frame(FrameTime);
        Console.WriteLine($"   TouchDown {input.TouchDown}, DeltaTouchX {input.DeltaTouchX}");
        Input.mousePosition = new Vector3(130, 0, 0);
        Engine.Frame(FrameTime);
        Console.WriteLine($"   TouchDown {input.TouchDown}, DeltaTouchX {input.DeltaTouchX}");
        Input.mouseButtonHeld = false;
        Engine.Frame(FrameTime);
        Console.WriteLine($"   DeltaTouchX {input.DeltaTouchX}");
        Console.WriteLine("Continue after a crash:");
        Run(0.5f);
        score.CurrentScore = 5;
        // The same state order the continue test uses: crash, continue screen, ContinueAfterFail,
        // then Playing again.
        game.GameState = GameManager.State.Failed;
        game.GameState = GameManager.State.ContinueGameScreen;
        PrintLevel();
        game.GameState = GameManager.State.ContinueAfterFail;
        PrintLevel();
        game.GameState = GameManager.State.Playing;
        Console.WriteLine($"   score {score.CurrentScore}, run 2 s:");
        Run(2);
        PrintLevel();
        Console.WriteLine("Fail:");
        score.CurrentScore = 7;
        game.GameState = GameManager.State.Failed;
        Console.WriteLine($"   best score {score.BestScore}");
        // These 1.4 s and then 0.2 s more straddle the one and a half seconds after Failed at
        // which the fail test expects the level to be emptied.
        Run(1.4f);
        Console.WriteLine($"   loaded pieces after 1.4 s: {LoadedPieces().Length}");
        Run(0.2f);
        Console.WriteLine($"   loaded pieces after 1.6 s: {LoadedPieces().Length}");
        Console.WriteLine("Screens:");
        game.GameState = GameManager.State.MainScreen;
        game.GameState = GameManager.State.RestartScreen;
        game.GameState = GameManager.State.ContinueGameScreen;
        Console.WriteLine("Sound: play UiTap, turn sound off, play UiTap, turn it on");
        audio.PlaySound(AudioManager.SoundType.UiTap);
        audio.EnableDisableSound();
        audio.PlaySound(AudioManager.SoundType.UiTap);
        audio.EnableDisableSound();
        Console.WriteLine("Score: the best score is kept, then forgotten");
        Console.WriteLine($"   best score {score.BestScore}");
        score.ClearScorePrefs();
        Console.WriteLine($"   best score {score.BestScore}");
        Console.WriteLine("Game state: setting ContinueGameScreen again announces nothing");
        game.GameState = GameManager.State.ContinueGameScreen;
    }

    static void PrintLevel()
    {
        foreach (var piece in LoadedPieces())
        {
            var model = piece.levelPieceModel;
            // The format 0.# prints each z with at most one decimal, for example 12.5 or 30.
            Console.WriteLine($"   piece {model.LevelPieceIndex} ({(model.IsEasy ? "easy" : "hard")}) at z {piece.transform.position.z:0.#}, end {piece.levelEndBorder.transform.position.z:0.#}:"
                + $" spikes {Points(piece.spikes)}, holes {Points(piece.holes)} scaled {Points(piece.holes, t => t.localScale)},"
                + $" portals {Points(piece.portals)}, diamond {Points(piece.diamonds)}");
        }
    }

    static string Points<T>(IEnumerable<T> elements, Func<Transform, Vector3> value = null) where T : Component
    {
        // By default each element's localPosition is used, and the optional selector picks another
        // vector, such as localScale for holes. Only x and z are printed, so a hole at local (1,
        // 0, 4) prints as (1, 4).
        return string.Join(" ", elements.Select(e => value?.Invoke(e.transform) ?? e.transform.localPosition).Select(v => $"({v.x}, {v.z})"));
    }
}
