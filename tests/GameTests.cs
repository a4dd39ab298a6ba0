/*
 * xUnit tests that drive the game through Program's scene builder and frame helpers. Each test
 * sets states and scores, steps time with Engine.Frame or Program.Run, and then checks the time
 * scale, loaded pieces, spawned elements, input deltas, printed sounds and announced events. xUnit
 * builds a new GameTests instance for each test, so the constructor runs every time. The helpers
 * at the end read a piece's children by container name, which ties the assertions to the layout
 * LoadScene builds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameManager.State;

// Each test runs on a fresh scene from the start's own LoadScene, after its first frame.
public class GameTests
{
    GameManager game;
    ScoreManager score;

    public GameTests()
    {
        // PlayerPrefs, Input, Time and Screen keep their values in static fields that outlive a
        // scene, so whatever an earlier test left there is reset before the scene is built.
        PlayerPrefs.DeleteKey("SoundEnabled");
        PlayerPrefs.DeleteKey("BestScore");
        Input.mouseButtonHeld = false;
        Time.timeScale = 1;
        // Resetting this to 0 means the NeverSleep check in the first test can only pass if the
        // new scene set it.
        Screen.sleepTimeout = 0;
        Program.LoadScene();
        Engine.Frame(Program.FrameTime);
        game = GameManager.Instance;
        score = ScoreManager.Instance;
    }

    [Fact]
    public void StartWaitsPausedOnTheMainScreenAndKeepsTheScreenAwake()
    {
        Assert.Equal(MainScreen, game.GameState);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
    }

    [Fact]
    public void PlayResetsTheScoreResumesAndBuildsTwoEasyPieces()
    {
        score.CurrentScore = 4;

        game.GameState = Playing;

        Assert.Equal(0, score.CurrentScore);
        Assert.Equal(1, Time.timeScale);
        var pieces = Program.LoadedPieces();
        Assert.Equal(2, pieces.Length);
        Assert.All(pieces, p => Assert.True(p.levelPieceModel.IsEasy));
        Assert.Equal(0, pieces[0].transform.position.z);
        // The pieces are contiguous: the second starts at the first one's end border.
        Assert.Equal(pieces[0].levelEndBorder.transform.position.z, pieces[1].transform.position.z);
        Assert.All(pieces, AssertBuiltFromModel);
    }

    [Fact]
    public void PiecesMoveTowardTheBallEveryFrameWhilePlaying()
    {
        game.GameState = Playing;
        var before = Program.LoadedPieces().Select(p => p.transform.position.z).ToList();

        // With timeScale 1, a 0.25 s frame moves each piece by forwardSpeed × 0.25 = 10 × 0.25 =
        // 2.5 toward negative z. The frame run after Failed must move nothing.
        Engine.Frame(0.25f);
        var moved = Program.LoadedPieces().Select(p => p.transform.position.z).ToList();
        game.GameState = Failed;
        Engine.Frame(Program.FrameTime);

        var step = BallController.Instance.forwardSpeed * 0.25f;
        Assert.Equal(before.Select(z => z - step), moved);
        Assert.Equal(moved, Program.LoadedPieces().Select(p => p.transform.position.z));
    }

    [Fact]
    public void APiecePastTheClearTriggerIsRecycledAndAHardPieceAppended()
    {
        game.GameState = Playing;
        var first = Program.LoadedPieces()[0].levelPieceModel;
        var second = Program.LoadedPieces()[1].levelPieceModel;

        // Six seconds is 60 frames, which moves the pieces 60 units at speed 10.
        Program.Run(6);

        var pieces = Program.LoadedPieces();
        Assert.Equal(2, pieces.Length);
        Assert.False(first.IsCurrentlyLoaded);
        // Assert.Same checks object identity, so the old second piece keeps its model as it moves
        // up to index 0.
        Assert.Same(second, pieces[0].levelPieceModel);
        Assert.False(pieces[1].levelPieceModel.IsEasy);
        Assert.Equal(pieces[0].levelEndBorder.transform.position.z, pieces[1].transform.position.z);
        AssertBuiltFromModel(pieces[1]);
    }

    [Fact]
    public void DraggingWhilePlayingSteersUntilRelease()
    {
        var input = InputManager.Instance;
        game.GameState = Playing;

        // First frame: a press at x 100 gives TouchDown with no delta. Second frame: held at x 130
        // gives 130 - 100 = 30. The release frame then resets the delta to 0.
        Press(100);
        Assert.True(input.TouchDown);
        Assert.Equal(0, input.DeltaTouchX);
        Press(130);
        Assert.False(input.TouchDown);
        Assert.Equal(30, input.DeltaTouchX);
        Input.mouseButtonHeld = false;
        Engine.Frame(Program.FrameTime);
        Assert.Equal(0, input.DeltaTouchX);
    }

    [Fact]
    public void InputIsIgnoredOutsidePlayingAndResetOnTheScreens()
    {
        var input = InputManager.Instance;
        // Still on MainScreen, so a drag here must move nothing.
        Press(100);
        Press(130);
        Assert.Equal(0, input.DeltaTouchX);

        // For each screen a 30-pixel drag is made while Playing, and leaving Playing must reset
        // the delta to 0. ContinueAfterFail is included here although ScreensPauseTheGame does not
        // check its time scale.
        foreach (var screen in new[] { MainScreen, RestartScreen, ContinueGameScreen, ContinueAfterFail })
        {
            game.GameState = Playing;
            Press(100);
            Assert.Equal(0, input.DeltaTouchX);
            Press(130);
            Assert.Equal(30, input.DeltaTouchX);
            game.GameState = screen;
            Assert.Equal(0, input.DeltaTouchX);
        }
    }

    [Fact]
    public void ContinueAfterACrashClearsNearObstaclesAndKeepsTheLevelAndScore()
    {
        game.GameState = Playing;
        Program.Run(1);
        score.CurrentScore = 5;
        var pieces = Program.LoadedPieces();
        var obstacles = pieces.SelectMany(Obstacles).ToList();
        // The near window is world z strictly between -5 and 3 at the moment of the crash.
        // NotEmpty below makes sure the test cannot pass with no obstacles in it.
        var near = obstacles.Where(o => o.transform.position.z > -5 && o.transform.position.z < 3).ToList();

        game.GameState = Failed;
        game.GameState = ContinueGameScreen;
        Assert.Equal(0, Time.timeScale);
        game.GameState = ContinueAfterFail;
        game.GameState = Playing;
        // 1.6 s is past the 1.5 s after Failed at which the fail test sees the level emptied, so
        // finding the same pieces here shows that continuing kept the level.
        Program.Run(1.6f);

        Assert.NotEmpty(near);
        Assert.All(near, o => Assert.False(o.gameObject.activeSelf));
        // The surviving obstacles must be exactly the far ones, in their original order.
        Assert.Equal(obstacles.Except(near), pieces.SelectMany(Obstacles));
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(pieces, Program.LoadedPieces());
        Assert.Equal(5, score.CurrentScore);
    }

    [Fact]
    public void FailKeepsABeatenBestScoreAndClearsTheLevelAfterOneAndAHalfSecondsForARestart()
    {
        // A best score of 6 is beaten by the 7 reached before the crash, so Failed must raise it
        // to 7.
        score.BestScore = 6;
        game.GameState = Playing;
        score.CurrentScore = 7;
        var elements = Program.LoadedPieces().SelectMany(p => Obstacles(p).Concat(p.diamonds)).ToList();

        game.GameState = Failed;
        Assert.Equal(7, score.BestScore);
        Program.Run(1.4f);
        Assert.Equal(2, Program.LoadedPieces().Length);
        Program.Run(0.2f);
        Assert.Empty(Program.LoadedPieces());
        // Every element captured before the crash must be deactivated, not just unlisted from its
        // piece.
        Assert.All(elements, e => Assert.False(e.gameObject.activeSelf));

        game.GameState = RestartScreen;
        game.GameState = Playing;
        Assert.Equal(0, score.CurrentScore);
        Assert.Equal(new[] { true, true }, Program.LoadedPieces().Select(p => p.levelPieceModel.IsEasy));

        // Failing again and restarting at once, then running past 1.5 s, checks that clearing
        // after this Failed does not wipe the level that was just rebuilt.
        game.GameState = Failed;
        game.GameState = RestartScreen;
        game.GameState = Playing;
        Program.Run(1.6f);
        Assert.Equal(2, Program.LoadedPieces().Length);
    }

    [Fact]
    public void FailWithALowerScoreKeepsTheBestScore()
    {
        score.BestScore = 10;
        game.GameState = Playing;
        score.CurrentScore = 3;

        game.GameState = Failed;

        Assert.Equal(10, score.BestScore);
    }

    [Fact]
    public void ScreensPauseTheGame()
    {
        // Each screen is entered from Playing, so the time scale has to fall from 1 to 0 each
        // time.
        foreach (var screen in new[] { MainScreen, RestartScreen, ContinueGameScreen })
        {
            game.GameState = Playing;
            game.GameState = screen;
            Assert.Equal(0, Time.timeScale);
        }
    }

    [Fact]
    public void SoundPlaysOnlyWhileOnAndItsSettingIsFlippedStoredAndAnnounced()
    {
        var audio = AudioManager.Instance;
        var announced = new List<bool>();
        audio.soundEnableDisable += announced.Add;
        // AudioSource writes played clip names to Console, so output is captured: only GetDiamond
        // may appear, because Crush plays after the sound has been turned off. Standard output is
        // restored before asserting.
        var stdout = Console.Out;
        var speaker = new StringWriter();
        Console.SetOut(speaker);

        audio.PlaySound(AudioManager.SoundType.GetDiamond);
        audio.EnableDisableSound();
        audio.PlaySound(AudioManager.SoundType.Crush);
        Console.SetOut(stdout);

        Assert.Equal("GetDiamond" + Environment.NewLine, speaker.ToString());
        Assert.False(audio.SoundEnabled);
        audio.EnableDisableSound();
        Assert.True(audio.SoundEnabled);
        Assert.Equal(new[] { false, true }, announced);
    }

    [Fact]
    public void ScoreChangesAreAnnouncedAndTheBestScoreIsForgottenWhenCleared()
    {
        var announced = new List<int>();
        score.scoreChanged += announced.Add;

        score.CurrentScore = 3;
        score.CurrentScore = 3;
        score.CurrentScore = 8;
        score.BestScore = 8;
        score.ClearScorePrefs();

        // The repeated 3 is announced once, and setting BestScore to 8 announces nothing, so the
        // list holds only 3 and 8.
        Assert.Equal(new[] { 3, 8 }, announced);
        Assert.Equal(0, score.BestScore);
    }

    [Fact]
    public void AStateChangeIsAnnouncedWithThePreviousAndNewStateOnce()
    {
        var announced = new List<(GameManager.State, GameManager.State)>();
        game.gameStateChangedEvent += (previous, state) => announced.Add((previous, state));

        game.GameState = RestartScreen;
        game.GameState = RestartScreen;

        // The second RestartScreen equals the current state and must not be announced.
        Assert.Equal(new[] { (MainScreen, RestartScreen) }, announced);
    }

    static IEnumerable<Component> Obstacles(LevelPieceController piece)
    {
        // Cast to Component lets the three differently typed lists join into one sequence.
        // Diamonds are not counted as obstacles.
        return piece.holes.Cast<Component>().Concat(piece.spikes).Concat(piece.portals);
    }

    /// <summary>
    /// Input compares each frame with the previous one, so the first Press after a release reads as
    /// a press and later calls read as held moves.
    /// </summary>
    static void Press(float x)
    {
        Input.mouseButtonHeld = true;
        Input.mousePosition = new Vector3(x, 0, 0);
        Engine.Frame(Program.FrameTime);
    }

    // The piece's borders and elements are the ones its model lists, with one diamond at one of its points.
    static void AssertBuiltFromModel(LevelPieceController piece)
    {
        var model = piece.levelPieceModel;
        Assert.Equal(model.LevelStartZ, piece.levelStartBorder.transform.localPosition.z);
        Assert.Equal(model.LevelEndZ, piece.levelEndBorder.transform.localPosition.z);
        Assert.Equal(model.Spikes, Points(piece, "Spikes", t => t.localPosition));
        Assert.Equal(model.Portals, Points(piece, "Portals", t => t.localPosition));
        Assert.Equal(model.Holes.Select(h => h.position), Points(piece, "Holes", t => t.localPosition));
        Assert.Equal(model.Holes.Select(h => h.scale), Points(piece, "Holes", t => t.localScale));
        // Assert.Single requires exactly one diamond child, whose point must then be one of the
        // model's available points.
        Assert.Contains(Assert.Single(Points(piece, "Diamonds", t => t.localPosition)), model.DiamondAvailablePoints);
    }

    static IEnumerable<Vector2> Points(LevelPieceController piece, string list, Func<Transform, Vector3> value)
    {
        // Reads the children of the named container and keeps local x and z as a Vector2, matching
        // the model's 2D points, whose y holds a z value.
        return piece.transform.Find(list).Cast<Transform>().Select(value).Select(v => new Vector2(v.x, v.z)).ToList();
    }
}
