using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Progreso del jugador en la nube: niveles, XP, records arcade, pistas, backs y nombre de usuario
/// (las claves de PlayerPrefs que lleva GameManager). Al leer la nube se queda con el progreso más avanzado
/// de los dos. Es un objeto de la escena Comienzo que se mantiene entre escenas.
/// </summary>
public class CloudManager : MonoBehaviour
{
	// Las mismas claves que usa GameManager
	private const string keyMiXP = "miXP";
	private const string keyPistas = "pistasQueTengo";
	private static readonly string[] keysRecords = { "keyRecord", "keyRecord5", "keyRecord6" };

	public static CloudManager instance = null;
	public CloudAndroid cloudAndroid;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad (transform.gameObject);
	}

	public void InitCloudAndroid()
	{
		cloudAndroid.DatosDelCloudRx = DatosRecibidos;
	}

	public void GrabarDatosEnCloud()
	{
		cloudAndroid.GrabarDatosEnCloud ();
	}

	public void ObtenerDatosDeCloud()
	{
		cloudAndroid.CargarDatosDeCloud ();
	}

	// Claves que solo crecen: estado de cada nivel, XP y records
	private List<string> KeysDeProgreso()
	{
		List<string> keys = new List<string> ();
		for (int i = 1; i <= GameManager.kMundos; i++) {
			for (int j = 1; j <= GameManager.kNivelesPorMundo; j++) {
				keys.Add (i + "-" + j);
			}
		}
		keys.Add (keyMiXP);
		keys.AddRange (keysRecords);
		return keys;
	}

	public string DatosParaCloud()
	{
		JSONClass datos = new JSONClass ();
		List<string> keys = KeysDeProgreso ();
		keys.Add (keyPistas);
		keys.Add (GameManager.keyBacks);
		foreach (string key in keys) {
			if (PlayerPrefs.HasKey (key)) {
				datos [key].AsInt = PlayerPrefs.GetInt (key);
			}
		}
		if (PlayerPrefs.HasKey (GameManager.keyNombreUsuario)) {
			datos [GameManager.keyNombreUsuario] = PlayerPrefs.GetString (GameManager.keyNombreUsuario);
		}
		return datos.ToString ();
	}

	private void DatosRecibidos(string texto)
	{
		JSONNode nube = JSON.Parse (texto);
		// Pistas y backs se gastan: valen los de la nube solo si la nube va más avanzada (más XP)
		bool nubeMasAvanzada = nube [keyMiXP].AsInt > GameManager.instance.MiXP;

		foreach (string key in KeysDeProgreso ()) {
			if (nube [key] != null && (!PlayerPrefs.HasKey (key) || nube [key].AsInt > PlayerPrefs.GetInt (key))) {
				PlayerPrefs.SetInt (key, nube [key].AsInt);
			}
		}
		if (nubeMasAvanzada) {
			if (nube [keyPistas] != null) {
				PlayerPrefs.SetInt (keyPistas, nube [keyPistas].AsInt);
			}
			if (nube [GameManager.keyBacks] != null) {
				PlayerPrefs.SetInt (GameManager.keyBacks, nube [GameManager.keyBacks].AsInt);
			}
		}
		if (!PlayerPrefs.HasKey (GameManager.keyNombreUsuario) && nube [GameManager.keyNombreUsuario] != null) {
			PlayerPrefs.SetString (GameManager.keyNombreUsuario, nube [GameManager.keyNombreUsuario].Value);
		}

		// GameManager lleva copia de las pistas y los backs
		GameManager.instance.pistasQueTengo = GameManager.instance.DimePistasQueTengo ();
		GameManager.instance.DimeBacksQueMeQuedan ();
	}
}
