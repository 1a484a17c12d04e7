// The start: does the engine's part for the game's scripts. It builds the Game scene as the engine
// would load it, runs frames, feeds typed commands as input and prints what the screen would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GAF.Core;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

/// <summary>
/// A static host whose methods share no fields of their own: scene, input, time and scores all live
/// in the engine's statics, so each command acts on whatever state the previous ones left.
/// </summary>
public static class Example
{
    /// <summary>
    /// Every command advances the engine in frames of this length, so "wait 1" runs 60 frames.
    /// </summary>
    public const float FrameLength = 1f / 60;

    public static void Main(string[] args)
    {
        // The optional first argument seeds UnityEngine.Random, so the same seed and commands
        // replay the same game; a non-number makes int.Parse throw.
        if (args.Length > 0)
        {
            UnityEngine.Random.InitState(int.Parse(args[0]));
        }
        // The scene must exist before the first Screen, which reads GameController and Puntuacion
        // from it.
        Start();
        Console.WriteLine(Screen());
        string line;
        // ReadLine gives null at end of input, which ends the program; each command prints exactly
        // one line.
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Execute(line));
        }
    }

    /// <summary>
    /// Registers the Game scene and loads it, as the engine does when the game opens.
    /// </summary>
    public static void Start()
    {
        // Registering comes first because Engine.Load builds only registered scenes; it also lets
        // the game's own LoadSceneAsync("Game") rebuild this scene later.
        SceneManager.scenes["Game"] = BuildGame;
        Engine.Load("Game");
    }

    private static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    private static void BuildGame()
    {
        var tutorial = new GameObject("Tutorial");
        tutorial.AddComponent<Tutorial>();
        tutorial.AddComponent<Animation>();

        // The controller's fields are all set below, before any frame runs, so its Start, called
        // in the first Frame, finds them filled.
        var controller = new GameObject("GameController").AddComponent<GameController>();

        var player = new GameObject("Player") { tag = "Player" };
        var playerScript = player.AddComponent<Player>();
        playerScript.speed = 10;
        playerScript.audioSource = player.AddComponent<AudioSource>();
        playerScript.audioSource.clip = new AudioClip { length = .2f };
        player.AddComponent<Animator>();
        player.AddComponent<Collider2D>();
        controller.player = player;

        // Screen looks this object up by name with GameObject.Find, so the name must stay
        // "Puntuacion".
        new GameObject("Puntuacion").AddComponent<TextMesh>().text = "0";
        var pauseBtn = new GameObject("PauseBtn");
        // The BoxCollider gives tk2dUIItem.Click an enabled flag to check, so game code can switch
        // this button off.
        pauseBtn.AddComponent<BoxCollider>();
        controller.pauseBtn = pauseBtn.AddComponent<tk2dUIItem>();
        controller.pista = new GameObject("Pista");
        controller.textLevels = new GameObject("TextLevels");
        controller.textLevels.AddComponent<TextMesh>();
        controller.textLevels.AddComponent<Animation>();

        // Exits 0-2 above the board, 3-5 to its right, 6-8 below and 9-11 to its left, one cell
        // spacing outside it, each firing across the board.
        float spacing = Costantes.tablero[0, 1].x - Costantes.tablero[0, 0].x;
        var outward = new[] { new Vector3(0, spacing, 0), new Vector3(spacing, 0, 0), new Vector3(0, -spacing, 0), new Vector3(-spacing, 0, 0) };
        var firing = new[] { Ball.Orientacion.Abajo, Ball.Orientacion.Izquierda, Ball.Orientacion.Arriba, Ball.Orientacion.Derecha };
        controller.salidas = new GameObject[12];
        for (int i = 0; i < 12; i++)
        {
            int side = i / 3, k = i % 3;
            // side picks the board edge and k runs along it: side 0 uses row 0, side 1 column 2,
            // side 2 row 2, side 3 column 0. For i = 4: side 1, k 1, so cell (1,2) at (1.5,0),
            // plus outward (1.5,0), gives an exit at (3,0) that fires Izquierda.
            int row = side == 0 ? 0 : side == 2 ? 2 : k, column = side == 1 ? 2 : side == 3 ? 0 : k;
            controller.salidas[i] = Child("Salida" + i, controller.pista);
            controller.salidas[i].transform.position = Costantes.tablero[row, column] + outward[side];
            controller.salidas[i].AddComponent<Salida>().orientacion = firing[side];
        }

        // The second argument makes a prefab, never updated or collided, only cloned; clones keep
        // the "Pelotas" tag, which is what Balls counts.
        controller.ball = new GameObject("Ball", true) { tag = "Pelotas" };
        controller.ball.AddComponent<Ball>();
        // With the default radius .5 of the other colliders, a ball triggers when the centres come
        // closer than .8, less than the 1.5 between cells.
        controller.ball.AddComponent<Collider2D>().radius = .3f;

        // Point, mas1 and mas5 are prefabs too, so Sweet sees only clones that game code
        // instantiates.
        controller.point = new GameObject("Point", true);
        var point = controller.point.AddComponent<Point>();
        controller.point.AddComponent<Animation>();
        controller.point.AddComponent<tk2dSprite>().spriteName = "piruleta_normal";
        controller.point.AddComponent<AudioSource>();
        controller.point.AddComponent<Collider2D>();
        point.mas1 = new GameObject("mas1", true);
        point.mas1.AddComponent<GAFMovieClip>();
        point.mas5 = new GameObject("mas5", true);
        point.mas5.AddComponent<GAFMovieClip>();
        point.audioPiruleta = new AudioClip { length = .3f };
        point.audioBrocoli = new AudioClip { length = .3f };

        controller.pauseCam = new GameObject("pauseCam");
        // Pause and its buttons sit under pauseCam, so hiding pauseCam makes them inactive in the
        // hierarchy and Click refuses them until it is shown.
        var pause = Child("Pause", controller.pauseCam).AddComponent<Pause>();
        pause.resume = Child("resume", pause.gameObject).AddComponent<tk2dUIItem>();
        pause.resume.gameObject.AddComponent<iTweenEvent>().tweenName = "ShowPause";
        // GetEvent picks an event by tweenName, so the two on resume stay apart; when "HidePause"
        // ends, .4 s of real time after Play, it sends onCompleteHide to the Pause object.
        var hide = pause.resume.gameObject.AddComponent<iTweenEvent>();
        hide.tweenName = "HidePause";
        hide.onCompleteTarget = pause.gameObject;
        hide.onComplete = "onCompleteHide";
        pause.btnSound = Child("btnSound", pause.gameObject).AddComponent<tk2dUIItem>();
        pause.btnSound.gameObject.AddComponent<tk2dSprite>().spriteName = "sound_on";
        pause.btnExit = Child("btnExit", pause.gameObject).AddComponent<tk2dUIItem>();
        // This runs while the object is still active, so OnDisable is sent to pauseCam's
        // components and its children before any Start.
        controller.pauseCam.SetActive(false);

        controller.goCam = new GameObject("goCam");
        var gameOver = controller.goCam.AddComponent<GameOver>();
        gameOver.playAgain = Child("playAgain", controller.goCam).AddComponent<tk2dUIItem>();
        gameOver.exit = Child("exit", controller.goCam).AddComponent<tk2dUIItem>();
        gameOver.score = Child("score", controller.goCam).AddComponent<TextMesh>();
        gameOver.best = Child("best", controller.goCam).AddComponent<TextMesh>();
        controller.goCam.SetActive(false);
    }

    /// <summary>
    /// Runs one typed command and returns the line to print: what the screen shows, or why the
    /// command was refused.
    /// </summary>
    public static string Execute(string line)
    {
        // Empty entries are dropped, so extra spaces are harmless; a blank line leaves no first
        // word and falls to the unknown-command case.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string argument = words.Length > 1 ? words[1] : null;
        switch (words.FirstOrDefault())
        {
            case "tap":
                Tap();
                break;
            case "swipe":
                if (!Swipe(argument))
                {
                    return "swipe takes up, down, left or right";
                }
                break;
            case "wait":
                // The invariant culture makes "0.5" parse the same in every locale; negative
                // values are refused.
                if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) || seconds < 0)
                {
                    return "wait takes a number of seconds";
                }
                Wait(seconds);
                break;
            case "click":
                string refused = Click(argument);
                if (refused != null)
                {
                    return refused;
                }
                break;
            case "escape":
                // The flag lasts one frame, because Input.Clear runs at the end of Frame.
                Input.escapeUp = true;
                Engine.Frame(FrameLength);
                break;
            default:
                return "unknown command: " + line.Trim() + " (tap, swipe DIRECTION, wait SECONDS, click NAME, escape)";
        }
        // Refused commands return above, before their frames run.
        return Screen();
    }

    public static void Tap()
    {
        // Press and release come in separate frames, so a script sees GetMouseButtonDown and
        // GetMouseButtonUp on different frames.
        Input.mouseDown = true;
        Engine.Frame(FrameLength);
        Input.mouseUp = true;
        Engine.Frame(FrameLength);
    }

    /// <summary>
    /// Press, a touch that moves that many pixels with the mouse position following it, release.
    /// </summary>
    public static bool Swipe(string direction, float pixels = 100)
    {
        // A missing argument is null, which IndexOf does not find, so Swipe refuses it.
        int index = Array.IndexOf(new[] { "up", "down", "left", "right" }, direction);
        if (index < 0)
        {
            return false;
        }
        var start = new Vector3(300, 500, 0);
        var moves = new[] { new Vector3(0, pixels, 0), new Vector3(0, -pixels, 0), new Vector3(-pixels, 0, 0), new Vector3(pixels, 0, 0) };
        Input.mousePosition = start;
        Input.mouseDown = true;
        Engine.Frame(FrameLength);
        Input.mousePosition = start + moves[index];
        // The touch is reported only in this middle frame; Clear resets touchCount to 0 after it.
        Input.touchCount = 1;
        Input.touchPhase = TouchPhase.Moved;
        Engine.Frame(FrameLength);
        Input.mouseUp = true;
        Engine.Frame(FrameLength);
        return true;
    }

    public static void Wait(float seconds)
    {
        // Rounding to whole frames: 0.5 s gives 30 frames and 0.001 s gives none.
        for (int i = 0; i < Math.Round(seconds / FrameLength); i++)
        {
            Engine.Frame(FrameLength);
        }
    }

    /// <summary>
    /// Clicks the UI item of that object name; returns why, when the item does not take the click.
    /// </summary>
    public static string Click(string name)
    {
        // This searches the whole scene, inactive objects included, unlike GameObject.Find, so a
        // hidden button is found and then refused by Click with the second message.
        var item = Engine.scene.FirstOrDefault(g => g.name == name)?.GetComponent<tk2dUIItem>();
        if (item == null)
        {
            return "no button named " + name + " in this scene";
        }
        if (!item.Click())
        {
            return name + " is not shown or not enabled now";
        }
        // The click's frame, and the next one, in which a scene that it loads has started.
        Engine.Frame(FrameLength);
        Engine.Frame(FrameLength);
        return null;
    }

    /// <summary>
    /// The board cell (row, column) that the object stands on, or (-1,-1) between cells.
    /// </summary>
    public static Vector2 CellOf(Component component)
    {
        // Exact float equality, with z ignored: a sweet part way between cells matches none and
        // gives (-1,-1).
        for (int row = 0; row < 3; row++)
        {
            for (int column = 0; column < 3; column++)
            {
                if (Costantes.tablero[row, column].x == component.transform.position.x && Costantes.tablero[row, column].y == component.transform.position.y)
                {
                    return new Vector2(row, column);
                }
            }
        }
        return new Vector2(-1, -1);
    }

    public static Point Sweet => Engine.scene.Select(g => g.GetComponent<Point>()).FirstOrDefault(p => p != null);

    public static List<GameObject> Balls => Engine.scene.Where(g => g.tag == "Pelotas").ToList();

    /// <summary>
    /// One line of what the screen shows.
    /// </summary>
    public static string Screen()
    {
        string common = $"timeScale {Time.timeScale} | sound {(GameStatus.isSound ? "on" : "off")} | ads {Advertisement.shown}";
        // GameObject.Find skips inactive objects; after loading a scene with no registered builder
        // the scene is empty, so this finds nothing.
        var controller = GameObject.Find("GameController")?.GetComponent<GameController>();
        if (controller == null)
        {
            return $"scene {SceneManager.loaded}: the menu, which this game's code does not hold | {common}";
        }
        var point = Sweet;
        // A row of -1 from CellOf is shown as "(moving)".
        var cell = point == null ? new Vector2(-1, -1) : CellOf(point);
        var gameOver = controller.goCam.GetComponent<GameOver>();
        // GetComponentInChildren searches pauseCam and then its children, finding Pause even while
        // it is hidden; the sound sprite name shows whether sound is on.
        string sprite = controller.pauseCam.GetComponentInChildren<Pause>().btnSound.GetComponent<tk2dSprite>().spriteName;
        return $"scene {SceneManager.loaded} | {GameStatus.status} | level {GameStatus.level} | score {GameObject.Find("Puntuacion").GetComponent<TextMesh>().text}"
            + $" | player {controller.player.GetComponent<Player>().GetPosActual()}"
            + $" | sweet {(point == null ? "none" : (cell.x < 0 ? "(moving)" : cell.ToString()) + " " + point.GetComponent<tk2dSprite>().spriteName)}"
            + $" | balls {Balls.Count}"
            + $" | pause {(controller.pauseCam.activeSelf ? "shown" : "hidden")}"
            + $" | game over {(controller.goCam.activeSelf ? $"shown, score {gameOver.score.text}, best {gameOver.best.text}" : "hidden")}"
            + $" | {common} ({sprite})";
    }
}
