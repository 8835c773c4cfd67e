/*
 * Loads every sprite from several Resources sheets in Awake and indexes them by sprite name in
 * four public dictionaries: the comer sheets, the juegoBase sheets, the piedras sheet and four
 * interface sheets. The static instance is set in the same Awake, so scripts in the same scene can
 * read the dictionaries from their own Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpritesManager : MonoBehaviour 
{
	public static SpritesManager instance;

	public Dictionary<string, Sprite> comer = new Dictionary<string, Sprite>();
	public Dictionary<string, Sprite> juegoBase = new Dictionary<string, Sprite>();
	public Dictionary<string, Sprite> piedras = new Dictionary<string, Sprite>();
	public Dictionary<string, Sprite> interfaz = new Dictionary<string, Sprite>();

	void Awake()
	{
		instance = this;

		Sprite[] comer0 = Resources.LoadAll<Sprite>("Sprites/comer_0");
		Sprite[] comer1 = Resources.LoadAll<Sprite>("Sprites/comer_1");
		Sprite[] comer2 = Resources.LoadAll<Sprite>("Sprites/comer_2");
		foreach (Sprite s in comer0) 
		{
			// Dictionary.Add throws ArgumentException on a repeated key, so sprite names must be
			// unique across all three comer sheets; a duplicate stops Awake there and leaves the
			// remaining sprites unloaded.
			comer.Add(s.name, s);
		}
		foreach (Sprite s in comer1) 
		{
			comer.Add(s.name, s);
		}
		foreach (Sprite s in comer2) 
		{
			comer.Add(s.name, s);
		}

		Sprite[] juegoBase0 = Resources.LoadAll<Sprite>("Sprites/juegoBase_0");
		Sprite[] juegoBase1 = Resources.LoadAll<Sprite>("Sprites/juegoBase_1");
		Sprite[] juegoBase2 = Resources.LoadAll<Sprite>("Sprites/juegoBase_2");
		foreach (Sprite s in juegoBase0) 
		{
			juegoBase.Add(s.name, s);
		}
		foreach (Sprite s in juegoBase1) 
		{
			juegoBase.Add(s.name, s);
		}
		foreach (Sprite s in juegoBase2) 
		{
			juegoBase.Add(s.name, s);
		}

		Sprite[] piedrasT = Resources.LoadAll<Sprite>("Sprites/piedras");
		foreach (Sprite s in piedrasT) 
		{
			piedras.Add(s.name, s);
		}

		// These four sheets share the interfaz dictionary under the same unique-name rule, so a
		// name repeated between any two of them throws.
		Sprite[] inicio = Resources.LoadAll<Sprite>("Sprites/ui_corbata_inicio");
		Sprite[] home = Resources.LoadAll<Sprite>("Sprites/ui_home_niveles");
		Sprite[] tienda_extra = Resources.LoadAll<Sprite>("Sprites/ui_pack_3");
		Sprite[] tienda_booster = Resources.LoadAll<Sprite>("Sprites/ui_pack_4");
		foreach (Sprite s in inicio) 
		{
			interfaz.Add(s.name, s);
		}
		foreach (Sprite s in home) 
		{
			interfaz.Add(s.name, s);
		}
		foreach (Sprite s in tienda_extra) 
		{
			interfaz.Add(s.name, s);
		}
		foreach (Sprite s in tienda_booster) 
		{
			interfaz.Add(s.name, s);
		}
	}

	// Use this for initialization
	void Start () 
	{	
	}
	
	// Update is called once per frame
	void Update () 
	{	
	}
}
