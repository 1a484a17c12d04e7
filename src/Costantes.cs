using UnityEngine;

/// <summary>
/// Values shared by the whole game
/// </summary>
public class Costantes
{
    public const int MAX_ROWS = 3;

    public const int MAX_COLUMNS = 3;

    /// <summary>
    /// PlayerPrefs key of the best score
    /// </summary>
    public const string SCORE_SAVED = "score_saved";

    /// <summary>
    /// Centre of each board cell as [row, column]: row 0 at the top, column 0 on the left and the
    /// centre cell at the origin. Cells are 1.5 apart, so the colliders of neighbouring cells do
    /// not touch.
    /// </summary>
    public static readonly Vector3[,] tablero =
    {
        { new Vector3(-1.5f, 1.5f, 0), new Vector3(0, 1.5f, 0), new Vector3(1.5f, 1.5f, 0) },
        { new Vector3(-1.5f, 0, 0), new Vector3(0, 0, 0), new Vector3(1.5f, 0, 0) },
        { new Vector3(-1.5f, -1.5f, 0), new Vector3(0, -1.5f, 0), new Vector3(1.5f, -1.5f, 0) }
    };
}
