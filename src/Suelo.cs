using UnityEngine;

/// <summary>
/// Floor tile that only records its grid position.
/// </summary>
public class Suelo : MonoBehaviour {

	/// <summary>
	/// Public fields are serialized by Unity and editable in the Inspector.
	/// </summary>
	public int fila;
	public int columna;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
