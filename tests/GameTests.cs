/*
 * Each test starts with no saved PlayerPrefs and with console output captured, so log holds the
 * Debug.Log and ad-call lines. Open builds the Game scene and runs it to its first Update. It also
 * subscribes to every GameManager event and records the names in firing order in events. The tests
 * then press the game's buttons and touch through Host, and check the events fired, Level, State
 * and log text. Host's state is static, so each Open clears whatever objects an earlier test left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Drives the example's scenes as the host does; one class, so the tests run one after another.
/// </summary>
public class GameTests
{
    readonly StringWriter log = new StringWriter();
    readonly List<string> events = new List<string>();

    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        Console.SetOut(log);
    }

    GameManager Open(params string[] flags)
    {
        Program.AddScenes(flags);
        SceneManager.LoadScene("Game");
        // The first frame builds Game and sends Awake; the second runs Start and then the first
        // Update.
        Host.Frame();
        Host.Frame();
        foreach (EventInfo gameEvent in typeof(GameManager).GetEvents())
        {
            // AddEventHandler with a null target works only for static events, and the Action
            // handler requires each event's type to be Action.
            gameEvent.AddEventHandler(null, new Action(() => events.Add(gameEvent.Name)));
        }

        return Singleton<GameManager>.Instance;
    }

    // Shapes a little, smooths, paints when asked, and presses Next up to FINAL.
    static void PlayLevel(GameManager game, bool paint)
    {
        // Five touched frames during SHAPING add 5 to the cut, well under MaxCut 30, so the wood
        // is not lost.
        Host.Touch(new Vector2(0, 0), 5);
        game.CheckFSABTests();
        game.CheckFSABTests();
        // With paint false, zero frames pass and no touch reaches PaintingManager, so the next
        // press finds nothing painted.
        Host.Touch(new Vector2(0, 0), paint ? 1 : 0);
        game.CheckFSABTests();
        if (paint)
        {
            game.CheckFSABTests();
        }
    }

    static int Shown(GameplaySceneLoader loader)
    {
        // Drops the first five characters and the trailing % to read the shown percent; null text,
        // before the loader writes, counts as 0.
        return loader.processView.text == null ? 0 : int.Parse(loader.processView.text.Substring(5).TrimEnd('%'));
    }

    [Fact]
    public void LoadingCounterFollowsTheLoadThenOpensTheGame()
    {
        Program.AddScenes(new string[0]);
        SceneManager.LoadScene("Loading");
        Host.Frame();
        Host.Frame();
        var loader = GameObject.FindObjectOfType<GameplaySceneLoader>();
        // The private op field gives the real load progress to compare with the counter.
        var op = (AsyncOperation)typeof(GameplaySceneLoader).GetField("op", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loader);
        int shown = Shown(loader);
        while (SceneManager.GetActiveScene().name == "Loading")
        {
            float progress = op.progress;
            Host.Frame();
            // The counter may rise by at most one a frame, and below 0.9 it may not pass the
            // progress read before the frame: at 0.3 it shows at most 30.
            Assert.InRange(Shown(loader) - shown, 0, 1);
            shown = Shown(loader);
            Assert.True(progress >= 0.9f || shown <= progress * 100);
        }

        Assert.Equal(100, shown);
    }

    [Fact]
    public void WholeLevelSavesOneAndNextLevelOnlyTwo()
    {
        GameManager game = Open();
        PlayLevel(game, true);
        Assert.Equal(new[] { "EventOnSmooting", "EventOnPainting", "EventOnPaintingEnd", "EventOnStencil", "EventOnFinal" }, events);
        Assert.Equal(1, game.Level);
        game.CheckFSABTests();
        Assert.Contains("EventOnNextLevel", events);
        // The reload asked for at FINAL happens on this frame, giving a new GameManager whose
        // level 1 draws shapes[1].
        Host.Frame();
        GameManager next = Singleton<GameManager>.Instance;
        Assert.NotSame(game, next);
        Assert.Same(next.shapes[1], next.CurrentSprite);
        PlayLevel(next, true);
        Assert.Equal(2, next.Level);
    }

    [Fact]
    public void NothingPaintedSkipsTheStencil()
    {
        GameManager game = Open();
        PlayLevel(game, false);
        Assert.Equal(GameState.FINAL, game.State);
    }

    [Fact]
    public void TooMuchWoodCutForcesFinalAndTheRewardedVideoAdvances()
    {
        GameManager game = Open();
        // 31 frames cut 31, one over MaxCut, so the next press forces FINAL without completing the
        // level.
        Host.Touch(new Vector2(0, 0), 31);
        game.CheckFSABTests();
        Assert.True(game.WasFinalForced);
        Assert.Equal(new[] { "EventOnFinalForced", "EventOnFinal" }, events);
        Assert.Equal(0, game.Level);
        // The rewarded video counts as watched at once, so the level advances inside OnClick.
        GameObject.FindObjectOfType<RVNextLevelButton>().OnClick();
        Assert.Equal(1, game.Level);
    }

    [Fact]
    public void InterstitialsByLevelAndState()
    {
        PlayLevel(Open(), true);
        Assert.Contains("interstitial game_win", log.ToString());
        Assert.Contains("interstitial activity_win", log.ToString());
        Assert.DoesNotContain("level_win", log.ToString());
        PlayerPrefs.SetInt(GameManager.LevelStr, 3);
        Open().CheckFSABTests();
        Assert.Contains("interstitial level_win", log.ToString());
    }

    [Fact]
    public void RestartAfterCompletedLevelGoesBack()
    {
        GameManager game = Open();
        PlayLevel(game, true);
        game.RestartButton();
        Assert.Equal(0, game.Level);
        Assert.Contains("RestartButtonClicked [RestartOnCompleted, True]", log.ToString());
    }

    [Fact]
    public void ReplayLeavesTheSavedLevelAlone()
    {
        PlayerPrefs.SetInt(GameManager.LevelStr, 2);
        GameManager game = Open();
        game.ReplayLevel(0);
        Assert.Equal(0, game.Level);
        PlayLevel(game, true);
        Assert.Equal(2, PlayerPrefs.GetInt(GameManager.LevelStr, 0));
        game.ReplayLevel(2);
        Assert.False(game.IsReplaying);
    }

    [Fact]
    public void ChosenShapeIsDrawnAndSavesNothing()
    {
        GameManager game = Open();
        game.DrawSpecialShape(game.shapes[2]);
        Assert.Same(game.shapes[2], game.CurrentSprite);
        PlayLevel(game, true);
        Assert.Equal(0, game.Level);
    }

    [Fact]
    public void BossStepComesBeforeTheStateMoves()
    {
        PlayerPrefs.SetInt(GameManager.LevelStr, 4);
        GameManager game = Open();
        game.CheckFSABTests();
        // A saved level of 4 is a boss level, since (4 + 1) % 5 == 0. BossStepSeconds 2 at 1/60 s
        // a frame is about 120 Updates, so the state must stay SHAPING through frame 114 and be
        // SMOOTHING by frame 125.
        for (int i = 1; i <= 125; i++)
        {
            Host.Frame();
            Assert.True(i < 115 ? game.State == GameState.SHAPING : i < 125 || game.State == GameState.SMOOTHING);
        }
    }

    [Fact]
    public void TapeStencilStepsComeBeforeThePaintingEnds()
    {
        GameManager game = Open("TestingTapeStencil");
        PlayLevel(game, true);
        Assert.Equal(GameState.PAINTING, game.State);
        game.CheckFSABTests();
        Assert.Equal(GameState.STENCIL, game.State);
    }

    [Fact]
    public void PatternTestNextDoesNotReload()
    {
        GameManager game = Open("TestingPatterns");
        PlayLevel(game, true);
        game.CheckFSABTests();
        // The frame on which a reload would happen passes, yet the same GameManager stays.
        Host.Frame();
        Assert.Contains("EventOnNextLevel", events);
        Assert.Same(game, Singleton<GameManager>.Instance);
    }

    [Fact]
    public void StartMenuCloseStartsTheGame()
    {
        Open();
        GameObject.FindObjectOfType<StartMenu>().Close();
        Assert.Equal(new[] { "EventOnStartGame" }, events);
    }

    [Fact]
    public void DebugKeySetsTheDebugLevelAndReloads()
    {
        GameManager game = Open();
        Host.Key(KeyCode.D);
        // 7 is the debugLevel that Program sets on the scene's GameManager.
        Assert.Equal(7, game.Level);
        Assert.NotSame(game, Singleton<GameManager>.Instance);
    }

    [Fact]
    public void QuitSendsTheState()
    {
        Open();
        Application.Quit();
        Assert.Contains("OnQuit [OnQuitPlayerState, SHAPING]", log.ToString());
    }

    [Fact]
    public void StartMovesTheCrossPromoAway()
    {
        Open();
        Assert.Equal(new Vector3(1000, 1000, 0), GameObject.Find("CanvasCrossPromo/PushHotItem").transform.localPosition);
    }

    [Fact]
    public void TouchAfterDumpLogsWhatItHits()
    {
        GameManager game = Open();
        game.DumpGameObject(GameObject.Find("CanvasCrossPromo").transform);
        // The touch lands on PushHotItem at (1000, 1000), inside the 1×1 box each collider gets.
        Host.Touch(new Vector2(1000, 1000), 1);
        Assert.Equal(4, Regex.Matches(log.ToString(), "/CanvasCrossPromo/PushHotItem\nUnityEngine.Transform\nUnityEngine.BoxCollider2D").Count);
    }
}
