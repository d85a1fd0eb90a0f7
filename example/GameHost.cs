// The host's part of the game, which the Unity editor and engine hold in a real build: the two
// scenes, built from the scripts' fields and tags, the menu's buttons, and the frame loop over typed
// lines. Sprites and clips are named placeholders; there are no scene files and no art.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registers the scenes, loads MainMenu and runs one frame for each line of standard input.
/// </summary>
public static class GameHost
{
    /// <summary>
    /// Maps each button's name to its text object and click action. AddButton overwrites by name,
    /// so loading the menu again replaces the entries. Entries from an unloaded scene stay in the
    /// map, but Click rejects them because a destroyed object compares equal to null.
    /// </summary>
    private static readonly Dictionary<string, (GameObject Button, Action Click)> Buttons =
        new Dictionary<string, (GameObject Button, Action Click)>();

    /// <summary>
    /// The scenes must be registered before Engine.Start, because loading indexes the registered
    /// builders by name. Start also prints the first screen before any input is read.
    /// </summary>
    public static void Main()
    {
        RegisterScenes();
        Engine.Start("MainMenu");
        string line;
        // IsRunning is tested before reading, so once a click quits, no further line is consumed.
        while (Engine.IsRunning && (line = Console.ReadLine()) != null)
        {
            RunLine(line);
        }
    }

    public static void RegisterScenes()
    {
        Engine.RegisterScene("MainMenu", BuildMainMenu);
        Engine.RegisterScene("GameScene", BuildGameScene);
    }

    /// <summary>
    /// Runs one frame; the line's words are the KeyCode names pressed in it, or "click NAME" for a
    /// menu button.
    /// </summary>
    public static void RunLine(string line)
    {
        // Keys are collected for the whole line, so every key on one line is pressed in the same
        // frame.
        var keys = new List<KeyCode>();
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < words.Length; i++)
        {
            // The name after "click" is consumed by the pre-increment. For "click Credits Space",
            // Credits is clicked and Space becomes the frame's only key.
            if (words[i] == "click" && i + 1 < words.Length)
            {
                // Clicks run at once, before the frame. So a scene load requested by a click is
                // carried out at the end of the frame that this line runs.
                Click(words[++i]);
            }
            else if (Enum.GetNames<KeyCode>().Contains(words[i]))
            {
                // The match is exact and case-sensitive against the KeyCode names.
                keys.Add(Enum.Parse<KeyCode>(words[i]));
            }
            else
            {
                // An unknown word is reported and dropped; the frame still runs with the remaining
                // keys.
                Console.WriteLine("Unknown key: " + words[i]);
            }
        }
        // An empty line still runs a frame with no keys, which is how idle time passes.
        Engine.RunFrame(keys);
    }

    private static void Click(string name)
    {
        // A button hidden through its parent fails the activeInHierarchy test; for example, Back
        // cannot be clicked while the Credits object is inactive.
        if (Buttons.TryGetValue(name, out var button) && button.Button != null && button.Button.activeInHierarchy)
        {
            button.Click();
        }
        else
        {
            Console.WriteLine("No button to click: " + name);
        }
    }

    private static void BuildMainMenu()
    {
        var menu = Create("Menu").AddComponent<MainMenuActionScript>();
        menu.ClickSound = new AudioClip { name = "Click" };
        // Credits starts inactive, so its text and its Back button neither render nor accept
        // clicks until the object is shown.
        menu.CreditsGameObject = Create("Credits", active: false);
        AddText(Create("CreditsText", menu.CreditsGameObject, y: 1), "Two players, one takes apart, one rebuilds");
        AddButton("Back", menu.CreditsGameObject, -1, menu.CloseCredits);
        // "GameScene" must match a registered name; otherwise LoadScene prints an error and loads
        // nothing.
        AddButton("NewGame", null, 2, () => menu.NewGameButtonChangeScene("GameScene"));
        AddButton("Credits", null, 0, menu.OpenCredits);
        AddButton("Exit", null, -2, menu.ExitGame);

        // The inactive Prefabs parent keeps its children out of rendering and out of
        // FindObjectsOfType. Its rigid bodies are therefore not stepped; only clones made from
        // them are.
        var prefabs = Create("Prefabs", active: false);
        var items = Create("MenuItems").AddComponent<MenuItemForceScript>();
        items.SpawnList = new List<GameObject>();
        foreach (var type in new[] { AssembleObjectType.Chair, AssembleObjectType.Car, AssembleObjectType.Heart })
        {
            // Each menu item uses the type's stage-3 sprite, the finished one in the naming that
            // Sprites uses; for example, "Car 3".
            var item = AddSprite(Create(type.ToString(), prefabs), type + " 3").gameObject;
            item.AddComponent<Rigidbody2D>();
            items.SpawnList.Add(item);
        }
        AddMusic();
    }

    /// <summary>
    /// Both players' controllers come before the GameController, and player two's first, because
    /// Start and Update run in creation order.
    /// </summary>
    private static void BuildGameScene()
    {
        // The same list, in enum order, is handed to player two and to the GameController, so an
        // index means the same type in both. In the flattened sprite list, the type at index k
        // owns entries 4k to 4k+3; for example, the second type owns entries 4 to 7.
        var types = Enum.GetValues<AssembleObjectType>().ToList();
        var prefabs = Create("Prefabs", active: false);
        // A null sprite makes the renderer show nothing, so these objects print nothing until a
        // script assigns a sprite.
        AddSprite(Create("PlayerOne", tag: "PlayerOne"), null);
        AddSprite(Create("PlayerTwo", tag: "PlayerTwo"), null);

        var playerTwo = Create("PlayerTwoController", tag: "PlayerTwoController").AddComponent<PlayerTwoController>();
        playerTwo.PlayerTwoSpritesListTypes = types;
        playerTwo.PlayerTwoSpritesList = types.SelectMany(type => Sprites(type.ToString())).ToList();
        playerTwo.PlayerTwoSpaceReady = AddText(Create("PlayerTwoSpaceReady", x: 9, y: -3, active: false), "Press Space").gameObject;

        var playerOne = Create("PlayerOneController", x: -9, tag: "PlayerOneController").AddComponent<PlayerOneController>();
        playerOne.PlayerOneSpritesList = Sprites("Dismantling").ToList();
        // Each arrow template is tagged with its direction, and Clone copies the tag; the tests
        // read an arrow's tag to pick a key.
        GameObject Arrow(string direction) => AddSprite(Create(direction, prefabs, tag: direction), direction).gameObject;
        playerOne.PlayerOneUpArrowPrefab = Arrow("UpArrow");
        playerOne.PlayerOneDownArrowPrefab = Arrow("DownArrow");
        playerOne.PlayerOneRightArrowPrefab = Arrow("RightArrow");
        playerOne.PlayerOneLeftArrowPrefab = Arrow("LeftArrow");
        playerOne.PlayerOneSpaceReady = AddText(Create("PlayerOneSpaceReady", x: -9, y: -3, active: false), "Press Space").gameObject;

        var game = Create("GameController").AddComponent<GameController>();
        game.MissingPiecePrefabTypes = types;
        // One piece template is made for each type, in the same order as MissingPiecePrefabTypes.
        game.MissingPiecePrefabs = types.Select(type => AddSprite(Create(type + "Piece", prefabs), type + " piece").gameObject).ToList();
        game.PlayerOneInputs = new List<KeyCode>();
        game.PlayerOnePanel = Create("PlayerOnePanel", x: -9, y: 4).AddComponent<Animator>();
        game.PlayerTwoPanel = Create("PlayerTwoPanel", x: 9, y: 4).AddComponent<Animator>();
        game.GameOverScreen = Create("GameOverScreen");
        game.GameOverScreenLostPlayer = AddText(Create("GameOverScreenLostPlayer", game.GameOverScreen, y: 1), "");
        game.GameOverScreenScore = AddText(Create("GameOverScreenScore", game.GameOverScreen), "");
        game.RoundEndSound = new AudioClip { name = "RoundEnd" };
        game.TimeSlider = Create("TimeSlider", y: 5).AddComponent<Slider>();
        game.TimeSlider.value = 100;
        // Both player controllers hold the single GameController built just above.
        playerOne.GameController = game;
        playerTwo.GameController = game;
        AddMusic();
    }

    private static void AddMusic()
    {
        var music = Create("Music");
        music.AddComponent<AudioSource>().clip = new AudioClip { name = "Music" };
        music.AddComponent<MusicController>();
    }

    /// <summary>
    /// The parent is set before the position, so x and y are world coordinates. For example, a
    /// child at y 1 under an object at (0, 0) stores a local (0, 1). Creation also appends the
    /// object to the engine's list, so objects print in creation order.
    /// </summary>
    private static GameObject Create(string name, GameObject parent = null, float x = 0, float y = 0,
        string tag = "Untagged", bool active = true)
    {
        var gameObject = new GameObject(name) { tag = tag };
        gameObject.transform.parent = parent?.transform;
        gameObject.transform.position = new Vector2(x, y);
        gameObject.SetActive(active);
        return gameObject;
    }

    private static void AddButton(string name, GameObject parent, float y, Action click)
    {
        // The label text is the button's name, and it is also the word that follows "click".
        Buttons[name] = (AddText(Create(name, parent, y: y), name).gameObject, click);
    }

    private static Text AddText(GameObject gameObject, string text)
    {
        var component = gameObject.AddComponent<Text>();
        component.text = text;
        return component;
    }

    private static SpriteRenderer AddSprite(GameObject gameObject, string sprite)
    {
        var renderer = gameObject.AddComponent<SpriteRenderer>();
        // Passing null gives a renderer that shows nothing.
        renderer.sprite = sprite == null ? null : new Sprite { name = sprite };
        return renderer;
    }

    /// <summary>
    /// Four stages of one object: three in progress, then the finished one.
    /// </summary>
    private static IEnumerable<Sprite> Sprites(string name)
    {
        // The sequence is lazy, so each enumeration makes new Sprite objects; callers materialise
        // it once with ToList. Sprites("Car") yields "Car 0" through "Car 3".
        return Enumerable.Range(0, 4).Select(i => new Sprite { name = name + " " + i });
    }
}
