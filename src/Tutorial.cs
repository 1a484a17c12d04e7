using UnityEngine;

/// <summary>
/// Class to set a tutorial at start of game
/// </summary>
public class Tutorial : MonoBehaviour
{
    private bool isTouch;

    void Start()
    {
        // Resets the score to -1, level 1 and the tutorial state at the start of every game scene.
        GameStatus.Reset();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonUp(0) && !isTouch)
        {
            GetComponent<Animation>().Play("tutorial");
            GameStatus.status = GameStatus.StatusGame.StartGame;
            isTouch = true;
            // Play starts on the first release, and the overlay is removed 1 second later, after
            // its animation.
            Destroy(gameObject, 1);
        }
    }
}
