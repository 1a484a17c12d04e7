/*
 * Plays the Game scene through the Example harness and checks its rules. Each test starts from
 * Open, then sends commands such as tap, swipe, wait, click and escape through Run. It checks the
 * static GameStatus fields and the scene objects found by name. GoTo, Quiet, Watch and Level are
 * built from Run and Engine.Frame. GameStatus, Time.timeScale and PlayerPrefs.path are static and
 * shared by every test, so the assembly turns off parallel test runs and each test resets them
 * first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;
using static Example;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What the game does, played through the example program's Game scene, frames, input and clicks.
/// </summary>
public class GameTests
{
    /// <summary>
    /// xUnit makes a new instance for each Fact, so every test begins from a reset program.
    /// </summary>
    public GameTests() => Open();

    /// <summary>
    /// A fresh start of the program with a fresh PlayerPrefs file.
    /// </summary>
    private static void Open()
    {
        // The pause test leaves timeScale at 0, and the value would carry into the next test
        // without this reset.
        Time.timeScale = 1;
        GameStatus.isSound = true;
        // A new temporary file keeps a best score saved by an earlier test out of this run.
        PlayerPrefs.path = Path.GetTempFileName();
        // A fixed seed makes sweet cells, broccoli rolls and ball exits repeat from run to run.
        UnityEngine.Random.InitState(1);
        Example.Start();
    }

    private static GameController Controller => GameObject.Find("GameController").GetComponent<GameController>();

    private static Player Player => Controller.player.GetComponent<Player>();

    private static void Run(params string[] commands)
    {
        foreach (var command in commands) Example.Execute(command);
    }

    private static void GoTo(Vector2 cell)
    {
        // x is the row, which swipe up lowers and swipe down raises; y is the column, which left
        // lowers and right raises. For example, going from (1,1) to (0,2) takes one swipe up and
        // then one swipe right.
        var from = Player.GetPosActual();
        for (int i = 0; i < Math.Abs(cell.x - from.x); i++) Run(cell.x < from.x ? "swipe up" : "swipe down");
        for (int i = 0; i < Math.Abs(cell.y - from.y); i++) Run(cell.y < from.y ? "swipe left" : "swipe right");
        // The wait lets the last move animation end before the caller reads positions.
        Run("wait 0.5");
    }

    /// <summary>
    /// Stops the ball pattern and removes the balls in flight, so that a run lasts.
    /// </summary>
    private static void Quiet()
    {
        // Stopping the controller's coroutines halts the ball pattern, so no new balls appear.
        Controller.StopAllCoroutines();
        Balls.ForEach(b => UnityEngine.Object.Destroy(b));
        // The wait lets the destroyed balls leave the scene before the test goes on.
        Run("wait 0.1");
    }

    private static void RunUntilGameOver()
    {
        // At most 300 steps of 0.1 s, so the assert fails after 30 seconds of game time without a
        // game over.
        for (int i = 0; i < 300 && GameStatus.status != GameStatus.StatusGame.GameOver; i++) Run("wait 0.1");
        Assert.Equal(GameStatus.StatusGame.GameOver, GameStatus.status);
    }

    [Fact]
    public void FirstTapStartsTheRun()
    {
        Run("wait 1");
        // Before any tap the status is Tutorial, with score -1 and level 1.
        Assert.Equal((GameStatus.StatusGame.Tutorial, -1, 1), (GameStatus.status, GameStatus.actual_score, GameStatus.level));
        Assert.Null(Sweet);
        Assert.Empty(Balls);

        Run("tap", "wait 0.1");
        var levels = Controller.textLevels;
        Assert.Equal((GameStatus.StatusGame.StartGame, 0), (GameStatus.status, GameStatus.actual_score));
        // The first tap shows the level text and plays its animation once.
        Assert.Equal(("Level 1", 1), (levels.GetComponent<TextMesh>().text, levels.GetComponent<Animation>().plays));
        Assert.Equal("tutorial", GameObject.Find("Tutorial").GetComponent<Animation>().played);
        // The first sweet is not placed on the player's cell.
        Assert.NotEqual(Player.GetPosActual(), CellOf(Sweet));
        Assert.NotEmpty(Balls);
        Run("wait 1");
        Assert.Null(GameObject.Find("Tutorial"));
    }

    [Fact]
    public void SwipesMoveOneCell()
    {
        // The first swipe's release is the first tap: nothing moves before it.
        Run("swipe up");
        // The player starts at (1,1) and stays there, because this swipe only starts the run.
        Assert.Equal(new Vector2(1, 1), Player.GetPosActual());
        Quiet();
        var sound = Player.audioSource;

        Run("swipe up");
        Assert.Equal(new Vector2(0, 1), Player.GetPosActual());
        // The move is animated, so right after the swipe the y position lies between the old cell
        // and the new one.
        Assert.InRange(Player.transform.position.y, 0.01f, 1.49f);
        Assert.Equal(1, sound.plays);
        Run("wait 0.3");
        Assert.Equal(Costantes.tablero[0, 1].y, Player.transform.position.y);

        // After a 20-unit right swipe and an up swipe from row 0, the player stays at (0,1) and no
        // new sound plays.
        Example.Swipe("right", 20);
        Run("swipe up");
        Assert.Equal((new Vector2(0, 1), 1), (Player.GetPosActual(), sound.plays));
        // The route is (0,1) to (0,2) to (1,2) to (1,1) to (1,0).
        Run("swipe right", "swipe down", "swipe left", "swipe left");
        Assert.Equal(new Vector2(1, 0), Player.GetPosActual());
    }

    [Fact]
    public void TouchingASweetScoresAndMovesIt()
    {
        Run("tap");
        Quiet();
        var sweet = Sweet;
        var cell = CellOf(sweet);
        GoTo(cell);
        Assert.Equal((1, "1"), (GameStatus.actual_score, GameObject.Find("Puntuacion").GetComponent<TextMesh>().text));
        Assert.Equal(sweet.audioPiruleta, sweet.GetComponent<AudioSource>().clip);
        Assert.Equal(1, sweet.GetComponent<AudioSource>().plays);
        // The sweet moves to a new cell that is neither its old cell nor the player's cell.
        Assert.NotEqual(cell, CellOf(sweet));
        Assert.NotEqual(Player.GetPosActual(), CellOf(sweet));
        Assert.NotNull(GameObject.Find("mas1"));
        Run("wait 0.5");
        // The mas1 popup disappears within half a second.
        Assert.Null(GameObject.Find("mas1"));
    }

    [Fact]
    public void SweetRules()
    {
        Run("tap");
        bool broccoli = false;
        for (int score = 1; score <= 30; score++)
        {
            Quiet();
            var sprite = Sweet.GetComponent<tk2dSprite>();
            if (sprite.spriteName == "brocoli")
            {
                broccoli = true;
                var at = CellOf(Sweet);
                Run("wait 3.1");
                Assert.StartsWith("piruleta", sprite.spriteName);
                Assert.NotEqual(at, CellOf(Sweet));
            }
            // From level 5 a roll may give broccoli; below it every roll is a sweet, so the sweet
            // after a score ending in 9 shows golden.
            GameStatus.level = score % 10 == 9 ? 1 : 5;
            GoTo(CellOf(Sweet));
            Assert.Equal(score, GameStatus.actual_score);
            // The sweet placed after the score reaches 9, 19 or 29 is golden, and no other sweet
            // is.
            Assert.Equal(score % 10 == 9, sprite.spriteName == "piruleta_dorada");
            Vector2 player = Player.GetPosActual(), sweet = CellOf(Sweet);
            Assert.NotEqual(player, sweet);
            // The next sweet must be more than one step away in both row and column, unless the
            // player is at the centre. For example, player (0,0) and sweet (2,1) give max(2,1) =
            // 2, which passes.
            if (player != new Vector2(1, 1))
                Assert.True(Math.Max(Math.Abs(player.x - sweet.x), Math.Abs(player.y - sweet.y)) > 1, $"sweet {sweet} next to the player at {player}");
        }
        // Under seed 1, the level-5 rolls give at least one broccoli in 30 sweets.
        Assert.True(broccoli);
    }

    [Fact]
    public void BroccoliEndsTheRun()
    {
        Run("tap");
        Quiet();
        var sweet = Sweet;
        // Forcing the Vegetal type makes this sweet a broccoli without waiting for a roll.
        sweet.SetTypePoint(GameStatus.ObjectsPoints.Vegetal);
        GoTo(CellOf(sweet));
        Assert.Equal((GameStatus.StatusGame.GameOver, 0), (GameStatus.status, GameStatus.actual_score));
        Assert.Equal((sweet.audioBrocoli, 1), (sweet.GetComponent<AudioSource>().clip, sweet.GetComponent<AudioSource>().plays));
        Run("wait 1");
        Assert.Null(Sweet);
    }

    [Fact]
    public void TenthPointRaisesTheLevel()
    {
        Run("tap");
        // One more point makes the score 10, which raises the level to 2.
        GameStatus.actual_score = 9;
        GoTo(CellOf(Sweet));
        // With the player inactive, balls cannot end the run while Watch counts them.
        Controller.player.SetActive(false);
        var levels = Controller.textLevels;
        Assert.Equal((2, "Level 2", 2), (GameStatus.level, levels.GetComponent<TextMesh>().text, levels.GetComponent<Animation>().plays));
        var shots = Watch(3.2f);
        Assert.Equal(2, shots.Count);
        // At level 2, the balls of a wave are made at the same moment.
        Assert.Equal(shots[0].made, shots[1].made);
    }

    /// <summary>
    /// exit indexes Controller.salidas; launched stays -1 until the ball first leaves its exit;
    /// speed is the latest average since launch.
    /// </summary>
    private class Shot
    {
        public int exit;
        public float made, launched = -1, speed;
    }

    /// <summary>
    /// Every ball that appears while the frames run, in the order they were made.
    /// </summary>
    private static List<Shot> Watch(float seconds)
    {
        var before = Balls;
        var shots = new Dictionary<GameObject, Shot>();
        // The frame count is the rounded value of seconds divided by FrameLength.
        for (int i = 0; i < Math.Round(seconds / Example.FrameLength); i++)
        {
            Engine.Frame(Example.FrameLength);
            // Only balls that were not present before Watch started are recorded.
            foreach (var ball in Balls.Except(before))
            {
                if (!shots.TryGetValue(ball, out var shot))
                    shots[ball] = shot = new Shot { exit = Array.IndexOf(Controller.salidas, ball.transform.parent.gameObject), made = Time.time };
                var d = ball.transform.position - Controller.salidas[shot.exit].transform.position;
                float distance = MathF.Sqrt(d.x * d.x + d.y * d.y);
                if (distance > 0 && shot.launched < 0) shot.launched = Time.time;
                // One frame length is added to the time because the ball has already moved one
                // frame's worth on the frame it is first seen away from its exit.
                if (distance > 0) shot.speed = distance / (Time.time - shot.launched + Example.FrameLength);
            }
        }
        return shots.Values.ToList();
    }

    private static List<Shot> Level(int level, float seconds)
    {
        Open();
        Run("tap");
        Quiet();
        Controller.player.SetActive(false);
        // Score 10 raises the level by one on the next frame, so setting level - 1 runs the
        // requested level. For example, Level(5, ...) sets level 4, and the level becomes 5.
        GameStatus.level = level - 1;
        GameStatus.actual_score = 10;
        return Watch(seconds);
    }

    private static void Launches(List<Shot> shots, params float[] after)
    {
        // Each listed launch must fall within 0.05 s of its offset from the first launch.
        for (int i = 0; i < after.Length; i++) Assert.InRange(shots[i].launched - shots[0].launched - after[i], -0.05f, 0.05f);
    }

    [Fact]
    public void EachLevelFiresItsOwnPattern()
    {
        var single = Level(1, 24.5f);
        // Level 1 fires single balls: 13 in 24.5 s, the first 12 from 12 different exits, at a
        // speed near 3.2.
        Assert.Equal(13, single.Count);
        Assert.Equal(12, single.Take(12).Select(s => s.exit).Distinct().Count());
        Assert.All(single, s => Assert.InRange(s.speed, 3.1f, 3.3f));

        // These map each wave's first exit to its second for levels 2 to 4. Level 2 uses the
        // opposite exit (3 gives 9, 8 gives 2). Level 3 uses the neighbour within the group of
        // three (4 gives 5, 5 gives 4). Level 4 steps forward or wraps to the group's start (3
        // gives 4, 5 gives 3).
        var pairs = new Func<int, int>[] { a => a + 6 > 11 ? a - 6 : a + 6, a => a % 3 == 2 ? a - 1 : a + 1, a => a % 3 == 2 ? a - 2 : a + 1 };
        for (int level = 2; level <= 4; level++)
        {
            var shots = Level(level, 25.5f);
            Assert.Equal(24, shots.Count);
            for (int wave = 0; wave < 12; wave++) Assert.Equal(pairs[level - 2](shots[2 * wave].exit), shots[2 * wave + 1].exit);
            // Across the 12 waves, the first balls use all 12 exits.
            Assert.Equal(12, shots.Where((s, i) => i % 2 == 0).Select(s => s.exit).Distinct().Count());
        }

        var five = Level(5, 4.5f);
        // Level 5 fires the first exit, its level-3 neighbour, then the first exit again, at 0,
        // 0.5 and 1 s.
        Assert.Equal(new[] { five[0].exit, pairs[1](five[0].exit), five[0].exit }, five.Select(s => s.exit));
        Launches(five, 0, .5f, 1);
        Level(5, 3.2f);
        GameStatus.actual_score = 11;
        Run("wait 0.1");
        GameStatus.actual_score = 20;
        Run("wait 1.5");
        // After the score changes to 11 and then to 20 during a level-5 pattern, no remaining ball
        // still sits at its exit.
        Assert.DoesNotContain(Balls, b => b.transform.position.Equals(b.transform.parent.position));

        var six = Level(6, 8.5f);
        int last = six[0].exit;
        Assert.Equal(2, last % 3);
        // Level 6 starts at the last exit of a group, sweeps down the group and back, one ball per
        // second; for example 5, 4, 3, 3, 4, 5.
        Assert.Equal(new[] { last, last - 1, last - 2, last - 2, last - 1, last }, six.Select(s => s.exit));
        Launches(six, 0, 1, 2, 3, 4, 5);

        var seven = Level(7, 4);
        Assert.Equal(3, seven.Count);
        Assert.Single(seven.Select(s => s.exit).Distinct());
        // Level 7 fires three balls from one exit, 0.35 s apart.
        Launches(seven, 0, .35f, .7f);

        var fast = Level(8, 1);
        Assert.Single(fast);
        // Level 8 fires one ball in its first second, at a speed near 7.5.
        Assert.InRange(fast[0].speed, 7.4f, 7.6f);
    }

    [Fact]
    public void LevelRisesOnceUntilTheScoreEndsInOne()
    {
        Run("tap");
        Quiet();
        Controller.player.SetActive(false);
        // The second 10 and the 20 do not raise the level again. Only after the score passes
        // through 21 does 30 raise it to 3.
        foreach (var (score, level) in new[] { (10, 2), (10, 2), (20, 2), (21, 2), (30, 3) })
        {
            GameStatus.actual_score = score;
            Run("wait 0.1");
            Assert.Equal(level, GameStatus.level);
        }
    }

    [Fact]
    public void ABallEndsTheRun()
    {
        Run("tap");
        RunUntilGameOver();
        // Click returns a message when the button cannot be used, and null when the click works.
        Assert.Equal("PauseBtn is not shown or not enabled now", Example.Click("PauseBtn"));
        Run("wait 3");
        Assert.False(Controller.goCam.activeSelf);
        Run("wait 0.2");
        // The game-over camera appears between 3 and 3.2 s after the game over.
        Assert.True(Controller.goCam.activeSelf);
        Run("wait 3");
        Assert.Empty(Balls);
    }

    [Fact]
    public void PauseStopsTimeUntilResumed()
    {
        Run("tap", "wait 0.5");
        var ball = Balls.Single().transform;
        var at = ball.position;
        float clock = GameStatus.tiempoPartida;
        Run("click PauseBtn", "wait 1");
        Assert.Equal((0f, true), (Time.timeScale, Controller.pauseCam.activeSelf));
        // While paused, both the ball and tiempoPartida stay frozen.
        Assert.Equal((at.x, at.y, clock), (ball.position.x, ball.position.y, GameStatus.tiempoPartida));
        Assert.NotNull(Example.Click("PauseBtn"));
        Quiet();
        var sprite = Controller.pauseCam.GetComponentInChildren<Pause>().btnSound.GetComponent<tk2dSprite>();
        Run("click btnSound", "click resume", "wait 0.5");
        Assert.Equal((1f, false, true), (Time.timeScale, Controller.pauseCam.activeSelf, Example.Click("PauseBtn") == null));
        Assert.Equal((false, "sound_off"), (GameStatus.isSound, sprite.spriteName));
        Run("click resume", "wait 0.5");
        var sweet = Sweet;
        GoTo(CellOf(sweet));
        Assert.Equal(1, GameStatus.actual_score);
        // With sound off, neither the player's sound nor the sweet's sound plays.
        Assert.Equal((0, 0), (Player.audioSource.plays, sweet.GetComponent<AudioSource>().plays));

        Run("click PauseBtn", "click btnSound", "click resume", "wait 0.5");
        Assert.Equal((true, "sound_on", false), (GameStatus.isSound, sprite.spriteName, Controller.pauseCam.activeSelf));
        Run("click PauseBtn", "click btnExit");
        // Exiting from the pause menu sets timeScale back to 1 before Principal loads.
        Assert.Equal((1f, "Principal"), (Time.timeScale, SceneManager.loaded));
    }

    [Fact]
    public void GameOverScreenKeepsTheBest()
    {
        // The ad count is read first so that the asserts can compare against it.
        int ads = Advertisement.shown;
        Run("tap");
        GoTo(CellOf(Sweet));
        RunUntilGameOver();
        Run("wait 3.2");
        var screen = Controller.goCam.GetComponent<GameOver>();
        // The first run scores 1, saves it as the best score and shows one ad.
        Assert.Equal(("1", "1", ads + 1), (screen.score.text, screen.best.text, Advertisement.shown));
        PlayerPrefs.path = PlayerPrefs.path; // read back from the file
        Assert.Equal(1, PlayerPrefs.GetInt(Costantes.SCORE_SAVED));

        var old = Controller;
        Run("click playAgain", "wait 0.1");
        Assert.NotSame(old, Controller);
        Assert.Equal((GameStatus.StatusGame.Tutorial, -1, 1, false), (GameStatus.status, GameStatus.actual_score, GameStatus.level, Controller.goCam.activeSelf));
        Run("tap");
        RunUntilGameOver();
        Run("wait 3.2");
        screen = Controller.goCam.GetComponent<GameOver>();
        // The second run scores 0, the best score stays 1, and another ad is shown.
        Assert.Equal(("0", "1", ads + 2), (screen.score.text, screen.best.text, Advertisement.shown));
        Run("click exit");
        Assert.Equal("Principal", SceneManager.loaded);
        // Leaving through the game-over screen empties the engine's scene.
        Assert.Empty(Engine.scene);
    }

    [Fact]
    public void EscapeGoesToTheMenu()
    {
        Run("tap", "escape");
        Assert.Equal("Principal", SceneManager.loaded);
        // The program is restarted so that escape can also be tested from the pause menu, where it
        // must reset timeScale to 1.
        Example.Start();
        Run("tap", "click PauseBtn", "escape");
        Assert.Equal((1f, "Principal"), (Time.timeScale, SceneManager.loaded));
    }
}
