/*
 * Builds a Loading scene and a Game scene on Host, then prints the loader's text every frame until
 * Game is the active scene. After that it reads console lines, and Run turns each one into input
 * or a game call. A rejected line prints Usage and skips the frame. An accepted one runs one more
 * frame and prints the level, state, sprite and replay flag. The Game scene takes its A/B flags
 * from the program's arguments and sets GameManager's private debugLevel to 7 through reflection.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part for the game: builds its two scenes, runs frames and hands the player's
/// input and button presses to the game's classes.
/// </summary>
public static class Program
{
    /// <summary>
    /// Printed whenever Run rejects a line; "quit" is handled by Main's loop, not by Run.
    /// </summary>
    const string Usage = "accepted: frames N | touch X Y [N] | key D | play | next | restart | rv | replay N | shape I | dump NAME | quit";

    /// <summary>
    /// The scenes as the build settings list them; flags name the A/B tests to turn on.
    /// </summary>
    public static void AddScenes(string[] flags)
    {
        // Host keeps the order of registration as the scene index, so Loading is 0 and Game is 1.
        // Calling AddScenes again, as each test does, swaps in new builders under the same names.
        Host.AddScene("Loading", () =>
        {
            var loading = new GameObject("Loading");
            loading.AddComponent<GameplaySceneLoader>().processView = loading.AddComponent<Text>();
        });
        Host.AddScene("Game", () =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var managers = new GameObject("Managers");
            ABTestManager abTests = managers.AddComponent<ABTestManager>();
            // A flag is on only when an argument equals its name exactly, and the lambda reads
            // flags each time Game is built.
            abTests.TestingPatterns = Array.IndexOf(flags, "TestingPatterns") >= 0;
            abTests.TestingTapeStencil = Array.IndexOf(flags, "TestingTapeStencil") >= 0;
            abTests.TestingAlphaTapeStencil = Array.IndexOf(flags, "TestingAlphaTapeStencil") >= 0;
            managers.AddComponent<AnalyticsManager>();
            managers.AddComponent<PaintingManager>();
            managers.AddComponent<ShapeAnalys>();
            managers.AddComponent<StencilTextureManager>();
            managers.AddComponent<BossLevelManager>();
            new GameObject("StartMenu").AddComponent<StartMenu>();
            new GameObject("RVNextLevelButton").AddComponent<RVNextLevelButton>();
            var crossPromo = new GameObject("CanvasCrossPromo");
            // Parenting makes the path "CanvasCrossPromo/PushHotItem" findable with
            // GameObject.Find.
            new GameObject("PushHotItem").transform.parent = crossPromo.transform;
            GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
            game.shapes = new[] { new Sprite("Vase"), new Sprite("Bowl"), new Sprite("Goblet") };
            typeof(GameManager).GetField("debugLevel", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game, 7);
        });
    }

    public static void Main(string[] args)
    {
        AddScenes(args);
        SceneManager.LoadScene("Loading");
        // LoadScene only marks the scene pending; this frame builds it and sends Awake, so the
        // loader exists for the lookup below.
        Host.Frame();
        Text view = GameObject.FindObjectOfType<GameplaySceneLoader>().processView;
        // Each frame runs the loader's Start or Update and advances the load; the loop ends on the
        // frame Host makes Game active.
        while (SceneManager.GetActiveScene().name != "Game")
        {
            Host.Frame();
            Console.WriteLine(view.text);
        }

        // Load sends only Awake, so this frame gives the Game scene's behaviours Start before any
        // command.
        Host.Frame();
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (!Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
            {
                Console.WriteLine(Usage);
                continue;
            }

            Host.Frame();
            // Read again after every command: a reload replaces GameManager, the old one then
            // compares equal to null, and Instance finds the new one.
            GameManager game = Singleton<GameManager>.Instance;
            Console.WriteLine("level " + game.Level + ", " + game.State + ", " + game.CurrentSprite.name + (game.IsReplaying ? ", replaying" : ""));
        }

        Application.Quit();
    }

    static bool Run(string[] words)
    {
        GameManager game = Singleton<GameManager>.Instance;
        // The third number defaults to 1, so "touch X Y" holds the touch for one frame.
        int[] numbers = { 0, 0, 1 };
        KeyCode key;

        // How many numbers follow the command; -1 when a word after it is no number, or more than three.
        int count = words.Length - 1;
        // Example: "touch 3 4" leaves numbers {3, 4, 1} and count 2. "touch 1 2 3 4" reaches i = 4
        // and sets count to -1, and the || stops before numbers[3], which would be out of range.
        for (int i = 1; i < words.Length; i++)
        {
            if (i > 3 || !int.TryParse(words[i], out numbers[i - 1]))
            {
                count = -1;
            }
        }

        switch (words.Length == 0 ? "" : words[0])
        {
            case "frames" when count == 1:
                for (int i = 0; i < numbers[0]; i++)
                {
                    Host.Frame();
                }
                return true;
            case "touch" when count == 2 || count == 3:
                Host.Touch(new Vector2(numbers[0], numbers[1]), numbers[2]);
                return true;
            case "key" when words.Length == 2 && Enum.TryParse(words[1], out key):
                Host.Key(key);
                return true;
            case "replay" when count == 1:
                game.ReplayLevel(numbers[0]);
                return true;
            case "shape" when count == 1 && numbers[0] >= 0 && numbers[0] < game.shapes.Length:
                game.DrawSpecialShape(game.shapes[numbers[0]]);
                return true;
            case "dump" when words.Length == 2 && GameObject.Find(words[1]) != null:
                game.DumpGameObject(GameObject.Find(words[1]).transform);
                return true;
            // Commands without numbers don't check count, so "play 5" still runs.
            case "play":
                GameObject.FindObjectOfType<StartMenu>().Close();
                return true;
            case "next":
                game.CheckFSABTests();
                return true;
            case "restart":
                game.RestartButton();
                return true;
            case "rv":
                GameObject.FindObjectOfType<RVNextLevelButton>().OnClick();
                return true;
        }

        // Reached for unknown words, a blank line, and arguments that fail a case's when clause.
        return false;
    }
}
