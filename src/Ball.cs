using UnityEngine;

/// <summary>
/// Ball fired from an exit across the board
/// </summary>
public class Ball : MonoBehaviour
{
    /// <summary>
    /// Direction a ball flies from its exit
    /// </summary>
    public enum Orientacion
    {
        Arriba, Abajo, Izquierda, Derecha
    }

    /// <summary>
    /// Distance from an exit to the one facing it, one cell spacing outside each side of the board
    /// </summary>
    private static readonly float recorridoTotal = 2 * (Costantes.tablero[0, 2].x - Costantes.tablero[0, 0].x);

    private float speed;

    private Vector3 direccion;

    private float recorrido;

    /// <summary>
    /// Starts the flight. Until then the ball stays docked at its exit.
    /// </summary>
    public void Lanzar(float speed, Orientacion orientacion)
    {
        this.speed = speed;
        switch (orientacion)
        {
            case Orientacion.Arriba:
                this.direccion = new Vector3(0, 1, 0);
                break;
            case Orientacion.Abajo:
                this.direccion = new Vector3(0, -1, 0);
                break;
            case Orientacion.Izquierda:
                this.direccion = new Vector3(-1, 0, 0);
                break;
            case Orientacion.Derecha:
                this.direccion = new Vector3(1, 0, 0);
                break;
        }
    }

    void Update()
    {
        // Game time, so a pause freezes the ball. Once it has crossed the whole board it is removed.
        float paso = this.speed * Time.deltaTime;
        this.transform.position += this.direccion * paso;
        this.recorrido += paso;
        if (this.recorrido >= recorridoTotal)
        {
            Destroy(this.gameObject);
        }
    }
}
