/*
 * Plays the registered scenes through GameHost.RunLine, as Main does, capturing console output so
 * that printed sounds can be counted. Each test begins with Engine.Start, which clears the
 * engine's static world. Helpers translate between the arrow tags that player one sees, player
 * one's letter keys, and the arrow keys that player two presses in reverse order. Components are
 * found with FindObjectsOfType, which sees only objects active in the hierarchy. Single throws
 * when there are none or more than one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's stand-in keeps its scene in static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the scenes that the host registers, one typed line a frame, as the players do.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Keyed by arrow tag, valued by player one's key. Player two presses the tag's own name, as
    /// ArrowKeys does.
    /// </summary>
    private static readonly Dictionary<string, string> PlayerOneKeys = new Dictionary<string, string>
    {
        ["UpArrow"] = "W", ["DownArrow"] = "S", ["RightArrow"] = "D", ["LeftArrow"] = "A"
    };

    private readonly StringWriter _output = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets a fresh writer. Re-registering
    /// overwrites the same two scene entries.
    /// </summary>
    public GameTests()
    {
        GameHost.RegisterScenes();
        Console.SetOut(_output);
    }

    /// <summary>
    /// Looked up on every use, so after a reload it returns the new scene's controller.
    /// </summary>
    private static GameController Game
    {
        get { return FindOne<GameController>(); }
    }

    private static T FindOne<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().Single();
    }

    private static void Play(params string[] lines)
    {
        foreach (var line in lines)
        {
            GameHost.RunLine(line);
        }
    }

    private static void Idle(int frames)
    {
        // Each empty line is one frame of 0.02 s of game time; for example, Idle(50) is one
        // second.
        Play(Enumerable.Repeat("", frames).ToArray());
    }

    /// <summary>
    /// Starts a round and waits until player two's copies of the arrows show.
    /// </summary>
    private static void StartGame()
    {
        Engine.Start("GameScene");
        // Twenty-five frames are half a second of game time.
        Idle(25);
    }

    private static GameObject PlayerOne
    {
        get { return FindOne<PlayerOneController>().PlayerOneGameObject; }
    }

    private static List<GameObject> Arrows(GameObject player)
    {
        return Enumerable.Range(0, player.transform.childCount).Select(i => player.transform.GetChild(i).gameObject).ToList();
    }

    /// <summary>
    /// Player one presses the key of each shown arrow, grouped by key; returns the keys in the order
    /// pressed.
    /// </summary>
    private static List<string> TakeApart()
    {
        // Sorting groups identical keys; for example, tags RightArrow, UpArrow, RightArrow give D,
        // D, W. Each key is then played on its own line, one frame apiece.
        var keys = Arrows(PlayerOne).Select(arrow => PlayerOneKeys[arrow.tag]).OrderBy(key => key).ToList();
        Play(keys.ToArray());
        return keys;
    }

    /// <summary>
    /// Player two's arrow keys for player one's keys, in the same order.
    /// </summary>
    private static string[] ArrowKeys(IEnumerable<string> playerOneKeys)
    {
        // Single throws unless exactly one tag maps to the key.
        return playerOneKeys.Select(key => PlayerOneKeys.Single(pair => pair.Value == key).Key).ToArray();
    }

    private static void Rebuild(List<string> playerOneKeys)
    {
        // Reversed, D, D, W becomes W, D, D, which is played as UpArrow, RightArrow, RightArrow.
        Play(ArrowKeys(Enumerable.Reverse(playerOneKeys)));
    }

    private static void PlayRound()
    {
        var keys = TakeApart();
        // The first Space hands over to player two; the one after the rebuild ends the round.
        Play("Space");
        Rebuild(keys);
        Play("Space");
    }

    private static void AssertGameOver(string lostPlayer, string score)
    {
        Assert.True(Game.GameOverScreen.activeSelf);
        Assert.Equal(lostPlayer, Game.GameOverScreenLostPlayer.text);
        Assert.Equal(score, Game.GameOverScreenScore.text);
    }

    [Fact]
    public void NewGamePlaysTheClickAndLoadsTheGame()
    {
        Engine.Start("MainMenu");
        // The load requested by the click is carried out at the end of this one frame, so the menu
        // script is already gone when the assertions run.
        Play("click NewGame");
        Assert.Contains("Sound: Click", _output.ToString());
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<MainMenuActionScript>());
        Assert.NotNull(Game);
    }

    [Fact]
    public void CreditsShowAndBackHidesThem()
    {
        Engine.Start("MainMenu");
        var credits = FindOne<MainMenuActionScript>().CreditsGameObject;
        Play("click Credits");
        Assert.True(credits.activeSelf);
        Play("click Back");
        Assert.False(credits.activeSelf);
    }

    [Fact]
    public void ExitEndsTheFrameLoop()
    {
        Engine.Start("MainMenu");
        Play("click Exit");
        Assert.False(Engine.IsRunning);
    }

    [Fact]
    public void MenuItemsAreScatteredAndPushed()
    {
        Engine.Start("MainMenu");
        // One frame runs Start, which creates the clones whose names are checked.
        Play("");
        var prefabs = FindOne<MenuItemForceScript>().SpawnList;
        var items = UnityEngine.Object.FindObjectsOfType<Rigidbody2D>().Select(body => body.transform).ToList();
        Assert.Equal(prefabs.Select(prefab => prefab.name + "(Clone)"), items.Select(item => item.gameObject.name));
        var placed = items.Select(item => item.position).ToList();
        Assert.All(placed, position => Assert.InRange(Math.Round(position.x), -10, 9));
        Assert.All(placed, position => Assert.InRange(Math.Round(position.y), -5, 4));
        Idle(50);
        // Fifty frames, one second, must have moved at least one item from where it was placed.
        Assert.Contains(items, item => !item.position.Equals(placed[items.IndexOf(item)]));
    }

    [Fact]
    public void MusicKeepsTheFirstControllerThroughTheLoad()
    {
        Engine.Start("MainMenu");
        var music = FindOne<MusicController>();
        // The second frame runs Start in the loaded scene. The test expects the first music
        // controller to survive, and only one audio source to remain.
        Play("click NewGame", "");
        Assert.Same(music, FindOne<MusicController>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<AudioSource>());
    }

    [Fact]
    public void PlayerOneTakesTheObjectApartAndHandsOver()
    {
        StartGame();
        var playerOne = FindOne<PlayerOneController>();
        var keys = TakeApart();
        Assert.Empty(Arrows(PlayerOne));
        Assert.Equal(keys, Game.PlayerOneInputs.Select(key => key.ToString()));
        Assert.False(playerOne.PlayerOneGameObject.activeSelf);
        Assert.True(playerOne.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(playerOne.PlayerOneSpaceReady.activeSelf);
        Play("Space");
        Assert.False(Game.PlayerOnePanel.GetBool("active"));
        Assert.True(Game.PlayerTwoPanel.GetBool("active"));
    }

    [Fact]
    public void PlayerTwoRebuildsInReverseAndTwoRoundsEnd()
    {
        // StartGame is not used because each round, the second too, needs its own 25 idle frames.
        Engine.Start("GameScene");
        for (int round = 1; round <= 2; round++)
        {
            Idle(25);
            var keys = TakeApart();
            Play("Space");
            Rebuild(keys);
            var playerTwo = FindOne<PlayerTwoController>().PlayerTwoGameObject;
            var alphas = Arrows(playerTwo).Select(arrow => arrow.GetComponent<SpriteRenderer>().color.a);
            Assert.Equal(Enumerable.Repeat(1f, keys.Count), alphas);
            Assert.EndsWith(" 3", playerTwo.GetComponent<SpriteRenderer>().sprite.name);
            Play("Space");
            // Splitting on the sound's name yields one more piece than it has occurrences; after
            // round 2 there are three pieces, so the count is 2.
            Assert.Equal(round, _output.ToString().Split("Sound: RoundEnd").Length - 1);
            Assert.NotEmpty(Arrows(PlayerOne));
            Assert.True(Game.PlayerOnePanel.GetBool("active"));
            Assert.False(Game.GameOverScreen.activeSelf);
        }
    }

    [Fact]
    public void FiveRepairsRaiseTheArrowCount()
    {
        StartGame();
        for (int round = 0; round < 5; round++)
        {
            PlayRound();
        }
        Assert.InRange(Arrows(PlayerOne).Count, 2, 4);
        Assert.Equal(2, Game.Difficulty);
    }

    [Fact]
    public void AKeyWithNoArrowLosesTheGameForPlayerOne()
    {
        StartGame();
        PlayRound();
        // Picks the first tag, in dictionary order, that no shown arrow has, and presses its key.
        // First throws if all four tags are shown.
        Play(PlayerOneKeys[PlayerOneKeys.Keys.Except(Arrows(PlayerOne).Select(arrow => arrow.tag)).First()]);
        AssertGameOver("Player One Lost!", "You repaired 1 objects.");
    }

    [Fact]
    public void AWrongOrderLosesTheGameForPlayerTwo()
    {
        // Repeats until at least two distinct tags appear. After sorting, the first key taken
        // apart then differs from the last, which is the one a reverse rebuild needs first.
        do
        {
            StartGame();
        }
        while (Arrows(PlayerOne).Select(arrow => arrow.tag).Distinct().Count() < 2);
        var keys = TakeApart();
        // For keys D, W, the rebuild must begin with UpArrow, but RightArrow is pressed.
        Play("Space", ArrowKeys(keys).First());
        AssertGameOver("Player Two Lost!", "You repaired 0 objects.");
    }

    [Fact]
    public void TheTimerRunsOutAndReturnStartsAnew()
    {
        StartGame();
        // Eight hundred frames are 16 s of game time, on top of the half second from StartGame.
        Idle(800);
        AssertGameOver("Time run out!", "You repaired 0 objects.");
        var ended = Game;
        // Return must bring a new GameController, with the game-over screen hidden.
        Play("Return");
        Assert.NotSame(ended, Game);
        Assert.False(Game.GameOverScreen.activeSelf);
    }

    [Fact]
    public void EachRoundResetsTheTimer()
    {
        StartGame();
        // Idles close to the limit, then plays a round and 60 more frames. The test expects no
        // game over, which holds only if the round restarted the timer.
        Idle(675);
        PlayRound();
        Idle(60);
        Assert.False(Game.GameOverScreen.activeSelf);
    }

    [Fact]
    public void ASecondSpaceBeforeThePromptLosesTheGame()
    {
        StartGame();
        // The second Space comes in the very next frame, before player one's prompt.
        Play("Space", "Space");
        AssertGameOver("Player One Lost!", "You repaired 0 objects.");
        PlayRound();
        // The test expects the same texts again after another round of input.
        Play("Space", "Space");
        AssertGameOver("Player One Lost!", "You repaired 0 objects.");
    }
}
