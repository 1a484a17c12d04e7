/*
 * Moves the character one cell at a time on a MAX_ROWS by MAX_COLUMNS grid. posActual names the
 * cell, and every frame the transform glides toward that cell's world position in
 * Costantes.tablero at speed units per second. During StartGame, a swipe of at least 25 pixels
 * along its main axis moves it one cell, with a step sound and an animator trigger. Touching a
 * ball ends the game through GameController.
 */
using UnityEngine;

/// <summary>
/// Character has sometimes to take the points
/// </summary>
public class Player : MonoBehaviour
{

    /// <summary>
    /// Speed of the movement
    /// </summary>
	public float speed;

    /// <summary>
    /// Audio source to be played 
    /// </summary>
    public AudioSource audioSource;

    /// <summary>
    /// Row in x, column in y; starts at cell (1, 1), which GameController's first point avoids.
    /// </summary>
    private Vector2 posActual = new Vector2(1, 1);

    private Vector2 posSiguiente;

    private Animator animator;

    private Vector3 touchInit;

    /// <summary>
    /// Set once a swipe has been acted on, so one press moves at most one cell; a new press clears
    /// it.
    /// </summary>
    private bool isMoved;

    void Start()
    {
        this.animator = this.GetComponent<Animator>();
    }

    public Vector2 GetPosActual()
    {
        return this.posActual;
    }

    void Update()
    {
        // Runs in every status, so the character still finishes a step after play stops.
        transform.position = Vector3.MoveTowards(transform.position, Costantes.tablero[(int)posActual.x, (int)posActual.y], speed * Time.deltaTime);

        if (GameStatus.status == GameStatus.StatusGame.StartGame)
        {
            if (Input.GetMouseButtonDown(0))
            {
                touchInit = Input.mousePosition;
                isMoved = false;
            }

            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                if (!this.isMoved)
                {
                    // Start minus current, so a finger moving up or right gives a negative
                    // component. Example: start (100, 100) and now (100, 140) give (0, -40), a
                    // vertical swipe that lowers the row index.
                    var diff = touchInit - Input.mousePosition;

                    // The larger component picks the axis; a tie goes to the horizontal branch.
                    if (Mathf.Abs(diff.x) < Mathf.Abs(diff.y))
                    {
                        if (Mathf.Abs(diff.y) >= 25f)
                        {
                            if (diff.y < 0)
                            {
                                if ((posActual.x - 1) >= 0)
                                {
                                    this.repetirAudio();
                                    posActual += new Vector2(-1, 0);
                                    this.animator.SetTrigger("Vertical");
                                }

                                // Set even when the edge blocks the move, so the rest of that
                                // swipe is ignored.
                                isMoved = true;
                            }
                            else
                            {
                                if ((posActual.x + 1) < Costantes.MAX_ROWS)
                                {
                                    this.repetirAudio();
                                    posActual += new Vector2(1, 0);
                                    this.animator.SetTrigger("Vertical");
                                }

                                isMoved = true;
                            }
                        }
                    }
                    else {
                        if (Mathf.Abs(diff.x) >= 25f)
                        {
                            if (diff.x < 0)
                            {
                                if ((posActual.y + 1) < Costantes.MAX_COLUMNS)
                                {
                                    this.repetirAudio();
                                    posActual += new Vector2(0, 1);
                                    this.animator.SetTrigger("Izquierda");
                                }

                                isMoved = true;
                            }
                            else
                            {
                                if ((posActual.y - 1) >= 0)
                                {
                                    this.repetirAudio();
                                    posActual += new Vector2(0, -1);
                                    this.animator.SetTrigger("Derecha");
                                }

                                isMoved = true;
                            }
                        }

                    }
                }
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag.Equals("Pelotas"))
        {
            // Looked up by name on each hit, so the scene object must be called GameController.
            GameObject.Find("GameController").GetComponent<GameController>().GameOver();
        }
    }


    public void repetirAudio()
    {
        if (GameStatus.isSound)
        {
            // Rewinds to the start; a clip still playing continues from there, otherwise it is
            // started.
            this.audioSource.time = 0;
            if (!audioSource.isPlaying)
            {
                this.audioSource.Play();
            }
        }
    }
}
