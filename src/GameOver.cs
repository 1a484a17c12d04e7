/*
 * Shows the final score and the best score kept in PlayerPrefs, storing the new best when this run
 * beat it, and routes its two buttons to reload the game scene or the main menu.
 */
using UnityEngine;

/// <summary>
/// Class to let the player try again or get out of game
/// </summary>
public class GameOver : MonoBehaviour
{
    public tk2dUIItem playAgain;
    public tk2dUIItem exit;

    public TextMesh score;
    public TextMesh best;

    private void Start()
    {
        UnityManager.GetActiveUnityManager.ForcePub();
        
        int scoreSaved = PlayerPrefs.GetInt(Costantes.SCORE_SAVED, 0);
        // Only a higher score replaces the stored best; with nothing saved the default is 0, so
        // any positive score is stored.
        if (scoreSaved < GameStatus.actual_score)
        {
            PlayerPrefs.SetInt(Costantes.SCORE_SAVED, GameStatus.actual_score);
            PlayerPrefs.Save();
        }

        this.playAgain.OnClick += this.onClickPlayAgain;
        this.exit.OnClick += this.onClickExit;
        this.score.text = GameStatus.actual_score.ToString();
        this.best.text = PlayerPrefs.GetInt(Costantes.SCORE_SAVED, 0).ToString();

    }

    private void OnDisable()
    {
        this.playAgain.OnClick -= this.onClickPlayAgain;
    }

    private void Update()
    {
        
    }

    private void onClickPlayAgain()
    {
        UnityManager.GetActiveUnityManager.LoadSceneMute("Game");
    }

    private void onClickExit()
    {
        UnityManager.GetActiveUnityManager.LoadSceneMute("Principal");
    }
}
