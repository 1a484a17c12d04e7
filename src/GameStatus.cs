/// <summary>
/// Holds the static state shared across classes: status, score, level, elapsed time, and the sound
/// and ad flags. Reset returns a run to its start, with score -1 so GameController places the first
/// point. SetPuntuacion adds one for Golden or Normal.
/// </summary>
public class GameStatus
{
    public enum StatusGame
    {
        GameOver,StartGame,Tutorial
    }

    public enum ObjectsPoints
    {
        Golden,
        Normal,
        Vegetal
    }

    public static StatusGame status = StatusGame.Tutorial;

    public static int actual_score = -1;

    public static int level = 1;

    public static float tiempoPartida;

    public static bool isSound = true;

    public static bool showPub = true;
    public static int contPub;
    public static void Reset()
    {
        GameStatus.actual_score = -1;
        GameStatus.status = StatusGame.Tutorial;
        tiempoPartida = 0;
        level = 1;
    }

    public static void SetPuntuacion(ObjectsPoints ob){
        switch(ob){
            case ObjectsPoints.Golden:
                GameStatus.actual_score += 1;
                break;
            case ObjectsPoints.Normal:
                GameStatus.actual_score += 1;
                break;
            case ObjectsPoints.Vegetal:
                // Vegetal lowers only a positive score: 3 becomes 2, while 0 stays 0.
                if (GameStatus.actual_score - 1 >= 0)
                {
                    GameStatus.actual_score -= 1;
                }
            break;
        }
    }
}
