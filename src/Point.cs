using System.Collections;
using System.Collections.Generic;
using GAF.Core;
using UnityEngine;


/// <summary>
/// Class for the point that will give points to the player
/// </summary>
public class Point : MonoBehaviour
{

    #region Objects
    
    /// <summary>
    /// Type of the point, give more or less points
    /// </summary>
    private GameStatus.ObjectsPoints typepoint;

    /// <summary>
    /// Save the current position in the game board
    /// </summary>
    private Vector2 position;

    /// <summary>
    /// Contains all the animation to update the point
    /// </summary>
    private Animation PointAnimation;

    /// <summary>
    /// Contains the sprite of the point eg: normal,golden,vegetal
    /// </summary>
    private tk2dSprite imagen;

    /// <summary>
    /// Will say the score in the game
    /// </summary>
    private TextMesh puntuacionMarcador;

    #region +1 and +5

    /// <summary>
    /// Animation that show a +1
    /// </summary>
    public GameObject mas1;


    /// <summary>
    /// Animation that show a +5
    /// </summary>
    public GameObject mas5;

    #endregion

    #region Audios

    public AudioClip audioPiruleta;
    
    public AudioClip audioBrocoli;
    #endregion

    /// <summary>
    /// get the position if the player
    /// </summary>
    public Player player;

    #endregion

    void Start()
    {
        this.typepoint = GameStatus.ObjectsPoints.Normal;

        this.PointAnimation = this.GetComponent<Animation>();

        this.imagen = this.GetComponent<tk2dSprite>();

        this.puntuacionMarcador = GameObject.Find("Puntuacion").GetComponent<TextMesh>();

        this.player = GameObject.Find("Player").GetComponent<Player>();
    }

    void Update()
    {
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag.Equals("Player"))
        {
            GameStatus.SetPuntuacion(this.typepoint);
            this.puntuacionMarcador.text = GameStatus.actual_score.ToString();

            // Sweets score, respawn and play a sound. Broccoli plays its own sound and ends the
            // run.
            if (this.typepoint != GameStatus.ObjectsPoints.Vegetal)
            {
                GameObject obMas = Instantiate(this.mas1);


                obMas.transform.parent = this.transform.parent;
                obMas.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, -7);

                // Each +1 effect removes itself when its animation stops.
                obMas.GetComponent<GAFMovieClip>().on_stop_play +=
                    (GAFInternal.Core.IGAFMovieClip a) => { Destroy(obMas); };

                // Below level 5 the roll is 0 to 6, which always gives a sweet. From level 5 it is
                // 0 to 9, so 8 and 9 give broccoli, 2 times in 10.
                if (GameStatus.level < 5)
                {
                    StartCoroutine(reloadPoint(.1F, Random.Range(0, 7)));
                }
                else
                {
                    StartCoroutine(reloadPoint(.1F, Random.Range(0, 10)));
                }


                this.GetComponent<AudioSource>().clip = this.audioPiruleta;
                this.repetirAudio();

            }
            else
            {
                this.GetComponent<AudioSource>().clip = this.audioBrocoli;
                this.repetirAudio();

                GameObject.Find("GameController").GetComponent<GameController>().GameOver();

                this.StopCoroutine(reloadPoint(3, Random.Range(0, 10)));
                Destroy(this.gameObject, 1);
            }
        }
    }

    /// <summary>
    /// Rolls the next type after a delay, then moves the point to a new cell. A roll of 7 or less
    /// gives a sweet.
    /// </summary>
    private IEnumerator reloadPoint(float delay, int valueVegetal)
    {
        yield return new WaitForSeconds(delay);
        if (valueVegetal <= 7)
        {
            // A sweet worth the next multiple of ten shows golden. For example, at a score of 9
            // the next one is golden.
            if (((GameStatus.actual_score + 1) % 10) == 0)
            {
                this.imagen.SetSprite("piruleta_dorada");
                this.typepoint = GameStatus.ObjectsPoints.Golden;
            }
            else
            {
                this.imagen.SetSprite("piruleta_normal");
                this.typepoint = GameStatus.ObjectsPoints.Normal;
            }
        }
        else
        {
            this.imagen.SetSprite("brocoli");
            this.typepoint = GameStatus.ObjectsPoints.Vegetal;
            // Broccoli only lasts 3 seconds. Then it rerolls with 0 to 6, which is always a sweet,
            // and moves.
            StartCoroutine(reloadPoint(3, Random.Range(0, 7)));
        }

        Vector2 aux;
        bool nextToCharacter;
        do
        {
            do
            {
                aux = new Vector2(Random.Range(0, Costantes.MAX_ROWS), Random.Range(0, Costantes.MAX_COLUMNS));
            } while (aux == this.position || aux == this.player.GetPosActual());


            // This check is skipped when the player is in the centre, because every other cell
            // there is adjacent. All four diagonals count as adjacent.
            nextToCharacter = this.player.GetPosActual() != new Vector2(1, 1) ?
                this.player.GetPosActual() + new Vector2(1, 0) == aux || this.player.GetPosActual() + new Vector2(0, 1) == aux || this.player.GetPosActual() + new Vector2(1, 1) == aux ||
                    this.player.GetPosActual() + new Vector2(-1, 0) == aux || this.player.GetPosActual() + new Vector2(0, -1) == aux || this.player.GetPosActual() + new Vector2(-1, -1) == aux ||
                    this.player.GetPosActual() + new Vector2(1, -1) == aux || this.player.GetPosActual() + new Vector2(-1, 1) == aux :
                    false;

        } while (nextToCharacter);
        this.position = aux;

        Vector3 v3 = Costantes.tablero[(int)position.x, (int)position.y];
        this.transform.position = new Vector3(v3.x, v3.y, this.transform.position.z);

        this.PointAnimation.Play("PointIn");

    }

    /// <summary>
    /// Modify the point type
    /// </summary>
    /// <param name="type">New type</param>
    public void SetTypePoint(GameStatus.ObjectsPoints type)
    {
        this.typepoint = type;
    }

    #region Methods
    public void repetirAudio()
    {
        if (GameStatus.isSound)
        {
            this.GetComponent<AudioSource>().time = 0;
            if (!GetComponent<AudioSource>().isPlaying)
            {
                this.GetComponent<AudioSource>().Play();
            }
        }
    }

    #endregion
}
