using UnityEngine;

/// <summary>
/// Exit point on the board edge from which balls are launched
/// </summary>
public class Salida : MonoBehaviour {

	/// <summary>
	/// Direction given to each ball launched from this exit.
	/// </summary>
	public Ball.Orientacion orientacion;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}
}
