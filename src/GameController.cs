/*
 * Runs a play session. While GameStatus is StartGame, Update places the first point when the score
 * is still -1 and raises the level at each positive multiple of ten. Each time, it calls
 * LevelController, which starts that level's ball pattern as a coroutine. A pattern coroutine
 * draws an exit through GetUniqueRandom, docks new ball copies at exits with Anidar and launches
 * them, then restarts itself while the level still maps to that pattern and play goes on. GameOver
 * ends the run and shows the game-over camera after a delay; the pause button opens the Pause
 * overlay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Class with the main logic for the ball game
/// </summary>
public class GameController : MonoBehaviour
{

    #region Managers

    /// <summary>
    /// Array with the exits will use to start play
    /// </summary>
    public GameObject[] salidas;

    /// <summary>
    /// Original prefab of the ball
    /// </summary>
    public GameObject ball;

    /// <summary>
    /// Reference to the button of pause
    /// </summary>
    public tk2dUIItem pauseBtn;

    /// <summary>
    /// Point that gave points to the player
    /// </summary>
    public GameObject point;

    /// <summary>
    /// The game's board
    /// </summary>
    public GameObject pista;

    /// <summary>
    /// Character in the game board
    /// </summary>
    public GameObject player;
    #endregion

    /// <summary>
    /// Activated by showGameObject once GameOver's delay has passed.
    /// </summary>
    public GameObject goCam;

    /// <summary>
    /// Pause overlay root; Update checks whether it is active to know whether Pause has frozen
    /// time.
    /// </summary>
    public GameObject pauseCam;

    /// <summary>
    /// Needs a TextMesh and an Animation; its text is refreshed and its animation replayed whenever
    /// a level starts.
    /// </summary>
    public GameObject textLevels;

    /// <summary>
    /// Values not yet drawn in the current round of GetUniqueRandom; LevelController replaces it
    /// for every level, sized to that level's array.
    /// </summary>
    private List<int> list;

    /// <summary>
    /// Latch that allows one level-up per multiple of ten: cleared on the level-up, set again when
    /// the score ends in 1.
    /// </summary>
    private bool cambiaNivel;

    private void Start()
    {
        this.cambiaNivel = true;

        this.pauseBtn.OnClick += onClickPauseBtn;
        // Enabled here because onClickPauseBtn and GameOver turn it off and Pause.onCompleteHide
        // turns it back on.
        pauseBtn.gameObject.GetComponent<BoxCollider>().enabled = true;
    }

    private void Update()
    {
        if (GameStatus.status == GameStatus.StatusGame.StartGame)
        {
            // Adds scaled time only, so it stops growing while Pause holds timeScale at 0.
            GameStatus.tiempoPartida += Time.deltaTime;

            //first level
            if (GameStatus.actual_score < 0)
            {
                // Score -1 is what GameStatus.Reset leaves, so this branch runs once per run: it
                // creates the single point, shows the level text and starts the first pattern,
                // then sets the score to 0 so the branch does not repeat.
                GameObject go = Instantiate(point);
                Vector2 pos;
                do
                {
                    // Integer Random.Range excludes its upper bound, so x is a row in
                    // 0..MAX_ROWS-1 and y a column in 0..MAX_COLUMNS-1; the loop redraws while the
                    // cell is the player's own.
                    pos = new Vector2(Random.Range(0, Costantes.MAX_ROWS), Random.Range(0, Costantes.MAX_COLUMNS));

                } while (pos == this.player.gameObject.GetComponent<Player>().GetPosActual());

                Vector3 dest = Costantes.tablero[(int)pos.x, (int)pos.y];

                // Keeps the player's z so the point sits at the character's depth.
                go.transform.position = new Vector3(dest.x, dest.y, player.transform.position.z);

                this.textLevels.gameObject.GetComponent<TextMesh>().text = "Level " + GameStatus.level;
                this.textLevels.gameObject.GetComponent<Animation>().Play();
                this.LevelController();
                GameStatus.actual_score = 0;
            }
            else
            //change level
            if (GameStatus.actual_score % 10 == 0 && GameStatus.actual_score > 0 && this.cambiaNivel == true)
            {
                // Example: score 10 raises the level and clears the flag, so later frames at 10 do
                // nothing more; score 11 sets it again through the next branch, and score 20
                // raises the level once more.
                this.cambiaNivel = false;
                GameStatus.level++;
                this.textLevels.gameObject.GetComponent<TextMesh>().text = "Level " + GameStatus.level;
                this.textLevels.gameObject.GetComponent<Animation>().Play();
                // Stops the previous level's self-restarting coroutines, so the old pattern does
                // not keep firing alongside the new one. Staggered launches run on their balls and
                // go on.
                StopAllCoroutines();
                this.LevelController();
            } else
            //lock to can change level
            if (GameStatus.actual_score % 10 == 1 && GameStatus.actual_score > 0 && this.cambiaNivel == false)
            {
                // Re-arms the level-up once the score has moved one past the multiple of ten that
                // triggered it.
                this.cambiaNivel = true;
            }
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {

            if (pauseCam.activeInHierarchy)
            {
                // Pause sets timeScale to 0 and that value survives the scene load, so it is
                // restored before returning to the menu.
                Time.timeScale = 1;
                SceneManager.LoadSceneAsync("Principal");
            }
            else
            {
                SceneManager.LoadSceneAsync("Principal");
            }
        }
    }

    public void onClickPauseBtn()
    {
        this.pauseCam.SetActive(true);
        // onStart subscribes the overlay's buttons and freezes time; it runs on every opening.
        this.pauseCam.GetComponentInChildren<Pause>().onStart();
        // Disabled so the overlay cannot be opened again while it is showing; Pause.onCompleteHide
        // re-enables it.
        this.pauseBtn.gameObject.GetComponent<BoxCollider>().enabled = false;
    }

    /// <summary>
    /// End the game
    /// </summary>
    public void GameOver()
    {
        // Leaving StartGame stops Update's level logic and makes each pattern coroutine skip its
        // restart; a wave that is already waiting still launches its balls once.
        GameStatus.status = GameStatus.StatusGame.GameOver;
        this.pauseBtn.gameObject.GetComponent<BoxCollider>().enabled = false;


        // Invoke counts scaled time, so goCam appears 3.13 seconds of game time later.
        Invoke("showGameObject", 3.13f);
    }

    private void showGameObject()
    {
        this.goCam.SetActive(true);
    }

    #region Level logic

    /// <summary>
    /// Start the ball pattern of the current level
    /// </summary>
    private void LevelController()
    {
        // Cleared first so the default case leaves no list; every other case builds a fresh one
        // whose capacity matches its array.
        this.list = null;

        // Levels 1 to 7 run seven patterns at speed 3.2, passed on to Ball.Lanzar; levels 8 to 42
        // repeat the same seven in order every seven levels at speed 7.5. For example, level 23
        // shares a case with 9 and runs Level2.
        switch (GameStatus.level)
        {
            case 1:
                this.list = new List<int>(12);
                // The random pattern starts with no delay at levels 1, 8, 15 and so on; the other
                // patterns wait 3 seconds before their first wave.
                StartCoroutine(LanzarPelotaRandom(0, new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, 3.2f));
                break;
            case 2:
                this.list = new List<int>(12);
                StartCoroutine(Level2(3, new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11}, 3.2f));
                break;
            case 3:
                this.list = new List<int>(12);
                StartCoroutine(Level3(3, new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, 3.2f));
                break;
            case 4:
                this.list = new List<int>(12);
                StartCoroutine(Level4(3, new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, 3.2f));
                break;
            case 5:
                this.list = new List<int>(12);
                StartCoroutine(Level5(3, new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, 3.2f));
                break;
            case 6:
                this.list = new List<int>(4);
                // Level6 draws an index into its own four-entry exit table, so its array and list
                // hold only 0 to 3.
                StartCoroutine(Level6(3, new int[] { 0, 1, 2, 3 }, 3.2f));
                break;
            case 7:
                this.list = new List<int>(12);
                StartCoroutine(Level7(3, new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, 3.2f));
                break;
            case 8:
            case 15:
            case 22:
            case 29:
            case 36:
                this.list = new List<int>(12);
                StartCoroutine(LanzarPelotaRandom(0, new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, 7.5f));
                break;
            case 9:
            case 16:
            case 23:
            case 30:
            case 37:
                this.list = new List<int>(12);
                StartCoroutine(Level2(3, new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, 7.5f));
                break;
            case 10:
            case 17:
            case 24:
            case 31:
            case 38:
                this.list = new List<int>(12);
                StartCoroutine(Level3(3, new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, 7.5f));
                break;
            case 11:
            case 18:
            case 25:
            case 32:
            case 39:
                this.list = new List<int>(12);
                StartCoroutine(Level4(3, new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, 7.5f));
                break;
            case 12:
            case 19:
            case 26:
            case 33:
            case 40:
                this.list = new List<int>(12);
                StartCoroutine(Level5(3, new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, 7.5f));
                break;
            case 13:
            case 20:
            case 27:
            case 34:
            case 41:
                this.list = new List<int>(4);
                StartCoroutine(Level6(3, new int[] { 0, 1, 2, 3 }, 7.5f));
                break;
            case 14:
            case 21:
            case 28:
            case 35:
            case 42:
                this.list = new List<int>(12);
                StartCoroutine(Level7(3, new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, 7.5f));
                break;
            default:
                // Beyond level 42 no pattern exists; only the status changes, which halts Update's
                // level logic and every pattern restart.
                GameStatus.status = GameStatus.StatusGame.GameOver;
                break;
        }

    }

    /// <summary>
    /// Fires one ball from an exit drawn without repeats, so all 12 exits fire once before any exit
    /// fires again. It then restarts itself after 2 seconds while the level uses this pattern and
    /// play is running.
    /// </summary>
    private IEnumerator LanzarPelotaRandom(float delay, int[] array, float speed)
    {
        yield return new WaitForSeconds(delay);
        int random = GetUniqueRandom(true, array);

        GameObject go = Instantiate(this.ball);
        GameObject salida = salidas[random];


        //anidar pelota a salida
        GameController.Anidar(go, salida);
        go.GetComponent<Ball>().Lanzar(speed, salida.GetComponent<Salida>().orientacion);

        // These are the levels the switch maps to this pattern, so the chain ends once the level
        // moves on.
        if (GameStatus.level == 1 || GameStatus.level == 8 || GameStatus.level == 15 || GameStatus.level == 22 || GameStatus.level == 29 || GameStatus.level == 36)
        {
            if (GameStatus.status == GameStatus.StatusGame.StartGame)
            {
                StartCoroutine(this.LanzarPelotaRandom(2, array, speed));
            }
        }
    }

    private IEnumerator Level2(float delay, int[] array, float speed)
    {
        yield return new WaitForSeconds(delay);
        int random = GetUniqueRandom(true, array);

        GameObject go = Instantiate(this.ball);
        GameObject go1 = Instantiate(this.ball);
        GameObject salida = salidas[random];
        // Pairs the exit with the one six places on, wrapping within 0..11: 3 gives 9, while 8
        // gives 14, which exceeds 11, so 2.
        GameObject salida1 = salidas[random + 6 > 11 ? random - 6 : random + 6];

        //anidar pelota a salida
        GameController.Anidar(go, salida);
        GameController.Anidar(go1, salida1);
        go.GetComponent<Ball>().Lanzar(speed, salida.GetComponent<Salida>().orientacion);
        go1.GetComponent<Ball>().Lanzar(speed, salida1.GetComponent<Salida>().orientacion);

        if (GameStatus.level == 2 || GameStatus.level == 9 || GameStatus.level == 16 || GameStatus.level == 23 || GameStatus.level == 30 || GameStatus.level == 37)
        {
            if (GameStatus.status == GameStatus.StatusGame.StartGame)
            {
                StartCoroutine(this.Level2(2, array, speed));
            }
        }
    }

    private IEnumerator Level3(float delay, int[] array, float speed)
    {
        yield return new WaitForSeconds(delay);
        int random = GetUniqueRandom(true, array);


        GameObject go = Instantiate(this.ball);
        GameObject go1 = Instantiate(this.ball);
        GameObject salida = salidas[random];
        // The partner is a neighbour in the same group of three exits. The last of a group (index
        // % 3 == 2) pairs with the one before and the others with the one after: 5 gives 4, and 9
        // gives 10.
        GameObject salida1 = salidas[((random % 3) == 2 && random > 0) ? random - 1 : random + 1];

        //anidar pelota a salida
        GameController.Anidar(go, salida);
        GameController.Anidar(go1, salida1);
        go.GetComponent<Ball>().Lanzar(speed, salida.GetComponent<Salida>().orientacion);
        go1.GetComponent<Ball>().Lanzar(speed, salida1.GetComponent<Salida>().orientacion);

        if (GameStatus.level == 3 || GameStatus.level == 10 || GameStatus.level == 17 || GameStatus.level == 24 || GameStatus.level == 31 || GameStatus.level == 38)
        {
            if (GameStatus.status == GameStatus.StatusGame.StartGame)
            {
                StartCoroutine(this.Level3(2, array, speed));
            }
        }
    }

    private IEnumerator Level4(float delay, int[] array, float speed)
    {
        yield return new WaitForSeconds(delay);
        int random = GetUniqueRandom(true, array);

        GameObject go = Instantiate(this.ball);
        GameObject go1 = Instantiate(this.ball);
        GameObject salida = salidas[random];
        // Same groups of three, but the partner cycles forward: 9 gives 10, 10 gives 11, and 11
        // wraps back to 9.
        GameObject salida1 = salidas[((random % 3) == 2 && random > 0) ? random - 2 : random + 1];

        //anidar pelota a salida
        GameController.Anidar(go, salida);
        GameController.Anidar(go1, salida1);
        go.GetComponent<Ball>().Lanzar(speed, salida.GetComponent<Salida>().orientacion);
        go1.GetComponent<Ball>().Lanzar(speed, salida1.GetComponent<Salida>().orientacion);

        if (GameStatus.level == 4 || GameStatus.level == 11 || GameStatus.level == 18 || GameStatus.level == 25 || GameStatus.level == 32 || GameStatus.level == 39)
        {
            if (GameStatus.status == GameStatus.StatusGame.StartGame)
            {
                StartCoroutine(this.Level4(2, array, speed));
            }
        }
    }

    private IEnumerator Level5(float delay, int[] array, float speed)
    {
        yield return new WaitForSeconds(delay);
        int random = GetUniqueRandom(true, array);

        float timeBetweenBalls = .5F;

        // Three balls are docked at once but launched 0, 0.5 and 1 second apart. The first and
        // third leave from the drawn exit, the second from its neighbour, chosen as in Level3.
        GameObject go = Instantiate(this.ball);
        GameObject go1 = Instantiate(this.ball);
        GameObject go2 = Instantiate(this.ball);
        GameObject salida = salidas[random];
        GameObject salida1 = salidas[((random % 3) == 2 && random > 0) ? random - 1 : random + 1];

        //anidar pelota a salida
        GameController.Anidar(go, salida);
        GameController.Anidar(go1, salida1);
        GameController.Anidar(go2, salida);

        go.GetComponent<Ball>().StartCoroutine(this.lanzarBola(go.GetComponent<Ball>(), salida.GetComponent<Salida>(), speed, 0));
        go1.GetComponent<Ball>().StartCoroutine(this.lanzarBola(go1.GetComponent<Ball>(), salida1.GetComponent<Salida>(), speed, (timeBetweenBalls)));
        go2.GetComponent<Ball>().StartCoroutine(this.lanzarBola(go2.GetComponent<Ball>(), salida.GetComponent<Salida>(), speed, (timeBetweenBalls * 2)));

        if (GameStatus.level == 5 || GameStatus.level == 12 || GameStatus.level == 19 || GameStatus.level == 26 || GameStatus.level == 33 || GameStatus.level == 40)
        {
            if (GameStatus.status == GameStatus.StatusGame.StartGame)
            {
                // The next wave is due 2 seconds after this one spawned, after the last staggered
                // launch at 1 second.
                StartCoroutine(this.Level5(2, array, speed));
            }
        }
    }

    private IEnumerator Level6(float delay, int[] array, float speed)
    {
        // The last exit of each group of three; a draw of 1 gives exits 5, 4 and 3.
        int[] arrayValues = { 2, 5, 8, 11 };
        yield return new WaitForSeconds(delay);
        int random = GetUniqueRandom(true, array);

        float timeBetweenBalls = 1;

        GameObject go = Instantiate(this.ball);
        GameObject go1 = Instantiate(this.ball);
        GameObject go2 = Instantiate(this.ball);
        GameObject go3 = Instantiate(this.ball);
        GameObject go4 = Instantiate(this.ball);
        GameObject go5 = Instantiate(this.ball);
        GameObject salida = salidas[arrayValues[random]];
        GameObject salida1 = salidas[arrayValues[random] - 1];
        GameObject salida2 = salidas[arrayValues[random] - 2];

        //anidar pelota a salida
        GameController.Anidar(go, salida);
        GameController.Anidar(go1, salida1);
        GameController.Anidar(go2, salida2);
        GameController.Anidar(go3, salida2);
        GameController.Anidar(go4, salida1);
        GameController.Anidar(go5, salida);

        // Launches sweep across the group and back one second apart. For a draw of 1, exits 5, 4
        // and 3 fire at 0, 1 and 2 seconds, then 3, 4 and 5 at 3, 4 and 5 seconds.
        go.GetComponent<Ball>().StartCoroutine(this.lanzarBola(go.GetComponent<Ball>(), salida.GetComponent<Salida>(), speed, 0));
        go1.GetComponent<Ball>().StartCoroutine(this.lanzarBola(go1.GetComponent<Ball>(), salida1.GetComponent<Salida>(), speed, (timeBetweenBalls)));
        go2.GetComponent<Ball>().StartCoroutine(this.lanzarBola(go2.GetComponent<Ball>(), salida2.GetComponent<Salida>(), speed, (timeBetweenBalls * 2)));
        go3.GetComponent<Ball>().StartCoroutine(this.lanzarBola(go3.GetComponent<Ball>(), salida2.GetComponent<Salida>(), speed, (timeBetweenBalls * 3)));
        go4.GetComponent<Ball>().StartCoroutine(this.lanzarBola(go4.GetComponent<Ball>(), salida1.GetComponent<Salida>(), speed, (timeBetweenBalls * 4)));
        go5.GetComponent<Ball>().StartCoroutine(this.lanzarBola(go5.GetComponent<Ball>(), salida.GetComponent<Salida>(), speed, (timeBetweenBalls * 5)));


        if (GameStatus.level == 6 || GameStatus.level == 13 || GameStatus.level == 20 || GameStatus.level == 27 || GameStatus.level == 34 || GameStatus.level == 41)
        {
            if (GameStatus.status == GameStatus.StatusGame.StartGame)
            {
                // Restarting after 6 seconds lets the launch at 5 seconds go out first.
                StartCoroutine(this.Level6(6, array, speed));
            }
        }
    }

    private IEnumerator Level7(float delay, int[] array, float speed)
    {
        yield return new WaitForSeconds(delay);
        float timeBetweenBalls = .35F;

        int random = GetUniqueRandom(true, array);

        // Three balls leave one exit 0.35 seconds apart. The 1.05 second restart equals three of
        // those gaps, so launches stay evenly spaced from one wave's exit to the next.
        GameObject go = Instantiate(this.ball);
        GameObject go1 = Instantiate(this.ball);
        GameObject go2 = Instantiate(this.ball);
        GameObject salida = salidas[random];

        //anidar pelota a salida
        GameController.Anidar(go, salida);
        GameController.Anidar(go1, salida);
        GameController.Anidar(go2, salida);


        go.GetComponent<Ball>().StartCoroutine(this.lanzarBola(go.GetComponent<Ball>(), salida.GetComponent<Salida>(), speed, 0));
        go1.GetComponent<Ball>().StartCoroutine(this.lanzarBola(go1.GetComponent<Ball>(), salida.GetComponent<Salida>(), speed, (timeBetweenBalls)));
        go2.GetComponent<Ball>().StartCoroutine(this.lanzarBola(go2.GetComponent<Ball>(), salida.GetComponent<Salida>(), speed, (timeBetweenBalls * 2)));

        if (GameStatus.level == 7 || GameStatus.level == 14 || GameStatus.level == 21 || GameStatus.level == 28 || GameStatus.level == 35 || GameStatus.level == 42)
        {
            if (GameStatus.status == GameStatus.StatusGame.StartGame)
            {
                StartCoroutine(this.Level7(1.05f, array, speed));
            }
        }
    }

    /// <summary>
    /// Launches a ball that was already docked at its exit, after the given delay, so balls can
    /// stagger on one exit. It runs on the ball, so a level change does not leave it docked.
    /// </summary>
    private IEnumerator lanzarBola(Ball ball, Salida salida, float speed, float delay)
    {
        yield return new WaitForSeconds(delay);
        ball.Lanzar(speed, salida.orientacion);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Reset parent and position to dock in another object
    /// </summary>
    /// <param name="child">This object get reubicate</param>
    /// <param name="parent">Where the child will be regroup</param>
    public static void Anidar(GameObject child, GameObject parent)
    {
        // Assigning the parent keeps the child's world position, so the next line snaps it onto
        // the parent.
        child.transform.parent = parent.transform;
        child.transform.position = parent.transform.position;
    }

    /// <summary>
    /// Draws without replacement and refills the list from array once it is empty, so every value
    /// in array comes out once per round. Example: list [3, 7] with Random.Range(0, 2) giving 1
    /// returns 7 and leaves [3]; the next call returns 3, and the one after that refills. list must
    /// already be set by LevelController. With reloadEmptyList false, an empty list returns -1.
    /// </summary>
    private int GetUniqueRandom(bool reloadEmptyList, int[] array)
    {
        //check if the list is empty
        if (this.list.Count == 0)
        {
            //reload the list if flag is true and return the random, else return -1
            if (reloadEmptyList)
                this.list.AddRange(array);
            else
                return -1;
        }

        //get a random from 0(including it) to the list count(excluding it)
        int random = Random.Range(0, this.list.Count);

        //take the value at that position and remove it from the list
        int value = this.list[random];
        this.list.RemoveAt(random);
        return value;
    }
    #endregion
}
