/*
 * Drives the level editor scene: releasing the mouse over a board tile advances that tile's type
 * through a cycle limited by the current target number, and UI buttons call AccionUsuario to
 * change level, toggle gravity, change the target, save, duplicate or start play. Board tiles come
 * from GeneradorTablero.instance.casillas. Levels are JSON nodes in
 * GameManager.instance.nivelesParaMundos, which GuardarEnDiscoMegaJSON writes to disk. The world-0
 * level index lives in the PlayerPrefs key "nivel", so most actions store state there or in
 * GameManager and then reload the "LevelEditor" scene, whose Start reads that key back into nivel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;
using SimpleJSON;

public class LevelEditorScene : MonoBehaviour {

	/// <summary>
	/// Button codes that arrive as ints in AccionUsuario; AccionUIEditorMax selects rotating the
	/// target number, not an upper bound on the codes.
	/// </summary>
	public enum AccionUIEditor
	{
		AccionUIEditorGuardar = 0,
		AccionUIEditorReset = 1,
		AccionUIEditorSiguienteNivel = 2,
		AccionUIEditorAnteriorNivel = 3,
		AccionUIEditorJugar = 4,
		AccionUIEditorMax = 5,

		AccionUIGravedadOK = 7,
		AccionUIDuplicar = 9,
		AccionUIMundoCero = 10
	}

	private const float kProporcionParaAvanzar = 0.25f;

	/// <summary>
	/// PlayerPrefs key for the world-0 level index; Start, DameUltimoIndiceNivelMundoCero and the
	/// level-changing and saving methods all read or write it.
	/// </summary>
	public const string kPlayerPrefNivelEditor = "nivel";

	/// <summary>
	/// World-0 level index loaded in Start; GuardarNivel treats 0 in world 0 as a request to append
	/// a new level instead of overwriting one.
	/// </summary>
	public int nivel = 0;

	/// <summary>
	/// Object hit by the raycast of the last mouse release; cleared on each release before the new
	/// raycast.
	/// </summary>
	private GameObject      casillaPulsada = null;

    // instancia singleton de esta clase
    public static LevelEditorScene instance;

	public Text textoBotonObjetivo;
	public Text textoNivel;
	public Text textoEstadoNivel;
	public Text textoGravedad;

	/// <summary>
	/// Gravity flag written into saved levels; ActualizarCampoGravedad copies it from the loaded
	/// board and CambiarGravedad flips it.
	/// </summary>
	private bool quieroGravedad = false;

	/// <summary>
	/// Guard checked and cleared by AccionUsuario while an action runs, and set back afterwards.
	/// </summary>
	private bool puedoClickarUnBoton = true;

	/// <summary>
	/// Target number 0..6 that limits which tile types rotarPositivo cycles through and is saved as
	/// numeroObjetivo.
	/// </summary>
	private int numObjetivo = 2;

	/// <summary>
	/// Loads the editor's level index, creating the key with 0 on first run so later reads find it.
	/// </summary>
	void Start () {

		if (PlayerPrefs.HasKey(kPlayerPrefNivelEditor)) {
			nivel = PlayerPrefs.GetInt(kPlayerPrefNivelEditor);
		} else {
			nivel = 0;
			PlayerPrefs.SetInt(kPlayerPrefNivelEditor, 0);
		}

	}

	// Awake is called before any update methods and before all other Starts
	void Awake() { 	

		// Low-quality devices are capped at 30 frames per second, all others at 60.
		if (CalidadManager.CalidadSegunDispositivo() == CalidadManager.Calidad.baja)
		{
			Application.targetFrameRate = 30;	
		}
		else
		{
			Application.targetFrameRate = 60;	
		}
		
		// guardamos esta instancia
		instance = this;

		AudioManager.SharedInstance.PonerMusica ("Audio/Matti_Paalanen_Jazz");

		GameManager.instance.OcultarBannerSiDebo ();
    }

	// Update is called once per frame
	// es llamado en cada frame
	void Update() 
	{
		// boton izq del raton pulsado.
		if (Input.GetMouseButtonDown(0)) 
		{

		} // if(Input.GetMouseButtonDown(0)) 

		// el boton del raton ha dejado de estar pulsado.
		if (Input.GetMouseButtonUp(0)) 
		{
			// Tiles are edited on release, not on press; the press branch above does nothing.
			casillaPulsada = null;

			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			
			// A tile is edited only when the pointer is not over a UI element, so clicks on editor
			// buttons do not also change the board under them.
			if(Physics.Raycast(ray,out hit)) 
			{
				if (hit.collider != null)
				{
					// miro si tocamos sobre un objeto de tipo UI
					if(!(UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()))
					{
						casillaPulsada = hit.transform.gameObject;

						Ficha[,] casillas = GeneradorTablero.instance.casillas;
						
						// The hit object must carry a Suelo component whose fila and columna index
						// the casillas grid.
						Suelo scCasilla = casillaPulsada.GetComponent<Suelo>();
						int fila = scCasilla.fila;
						int columna = scCasilla.columna;
						
						// The tile's current type is advanced one step; if the result is pared it
						// goes through DefinirPiedraParaEditor instead of DefinirTipo.
						Casilla.TipoCasilla miTipoRotado = rotarPositivo(casillas[fila,columna].casillica.miTipoCasilla);
						
						if (miTipoRotado == Casilla.TipoCasilla.pared)
						{
							casillas[fila,columna].DefinirPiedraParaEditor();
						}
						else
						{
							casillas[fila,columna].DefinirTipo(miTipoRotado);
						}
					}
				}
				else
				{
					return;
				}
			}
			
		}  // if (Input.GetMouseButtonUp(0)) Boton del raton levantado

	}  // Update()

	/// <summary>
	/// Returns the stored world-0 editor index, or 0 when the key has never been written.
	/// </summary>
	public static int DameUltimoIndiceNivelMundoCero()
	{
		int mundoZeroHastaAqui = 0;

		if (PlayerPrefs.HasKey(kPlayerPrefNivelEditor))
		{
			mundoZeroHastaAqui = PlayerPrefs.GetInt(kPlayerPrefNivelEditor);
		}

		return mundoZeroHastaAqui;
	}

	/// <summary>
	/// World 0 shows GeneradorTablero's nivel and other worlds GameManager's nivelActual, each
	/// followed by the global id; world 2 level 5 gives "Level 2-5 (id:" plus idGlobalNivel and
	/// ")".
	/// </summary>
	public void PonmeTextoNivel()
	{
		if (GameManager.instance.mundoActual == 0) {
			textoNivel.text = "Level " + GameManager.instance.mundoActual + "-" + GeneradorTablero.instance.nivel.ToString ()+ " (id:" + GeneradorTablero.instance.idGlobalNivel +")";
		} else {
			textoNivel.text = "Level " + GameManager.instance.mundoActual + "-" + GameManager.instance.nivelActual.ToString () + " (id:" + GeneradorTablero.instance.idGlobalNivel +")";
		}
	}

	/// <summary>
	/// Copies gravity from the loaded board so a later save keeps it unless toggled.
	/// </summary>
	public void ActualizarCampoGravedad()
	{
		quieroGravedad = GeneradorTablero.instance.gravedad;

		if (quieroGravedad) {
			textoGravedad.text = "G:OK";
		} else {
			textoGravedad.text = "G:KO";
		}
	}

	/// <summary>
	/// Stores the new target and shows it on the button as "MAX:" followed by the number.
	/// </summary>
	public void ActualizarNumObjetivo(int numObjetivo)
	{
		this.numObjetivo = numObjetivo;

		textoBotonObjetivo.text = "MAX:" + numObjetivo;
	}

	/// <summary>
	/// Cycles the target 0, 1, … 6 and back to 0 after 6.
	/// </summary>
	int DevuelveSiguienteNumeroObjetivo()
	{
		int posibleNuevo = numObjetivo + 1;

		if (posibleNuevo > 6) posibleNuevo = 0;

		return posibleNuevo;
	}

	/// <summary>
	/// Returns the next tile type for the current target. With target 0 a tile toggles between
	/// vacio and pared, with target 1 between vacio and zero. Otherwise the cycle is vacio, pared,
	/// zero, uno, dos and onward up to the type matching the target, then back to vacio: with
	/// target 3, dos goes to tres and tres goes to vacio.
	/// </summary>
	Casilla.TipoCasilla rotarPositivo(Casilla.TipoCasilla tipo) 
	{
		// In both small-target cases any type other than vacio, including pared, returns to vacio.
		if (numObjetivo == 0) {
			if (tipo == Casilla.TipoCasilla.vacio)
				return Casilla.TipoCasilla.pared;
			else
				return Casilla.TipoCasilla.vacio;
		}

		if (numObjetivo == 1) {
			if (tipo == Casilla.TipoCasilla.vacio)
				return Casilla.TipoCasilla.zero;
			else
				return Casilla.TipoCasilla.vacio;
		}
			
		
		switch (tipo)
		{
		case Casilla.TipoCasilla.pared:
			return Casilla.TipoCasilla.zero;
		case Casilla.TipoCasilla.zero:
			return Casilla.TipoCasilla.uno;
		case Casilla.TipoCasilla.uno:
			return Casilla.TipoCasilla.dos;
		case Casilla.TipoCasilla.dos:
			if (numObjetivo > 2)
				return Casilla.TipoCasilla.tres;
			else return Casilla.TipoCasilla.vacio;
		case Casilla.TipoCasilla.tres:
			if (numObjetivo > 3)
				return Casilla.TipoCasilla.cuatro;
			else return Casilla.TipoCasilla.vacio;
		case Casilla.TipoCasilla.cuatro:
			if (numObjetivo > 4)
				return Casilla.TipoCasilla.cinco;
			else return Casilla.TipoCasilla.vacio;
		case Casilla.TipoCasilla.cinco:
			if (numObjetivo > 5)
				return Casilla.TipoCasilla.seis;
			else return Casilla.TipoCasilla.vacio;
		case Casilla.TipoCasilla.seis:
			return Casilla.TipoCasilla.vacio;
		case Casilla.TipoCasilla.vacio:
			return Casilla.TipoCasilla.pared;
		}

		// nunca debería llegar aquí.
		return Casilla.TipoCasilla.vacio;
	}

	/// <summary>
	/// Builds the sorted JSON of all levels and, depending on Debugs flags, logs it and writes it
	/// to a file named "email" under persistentDataPath.
	/// </summary>
	public void EnviarEmailDatos()
	{
		string body = DatosParaEmail ();

		if (Debugs.Logs)
			Debug.Log ("******" + body);

		if (Debugs.EscribirDatosEmailEnDisco) {
			File.WriteAllText (Application.persistentDataPath + "/email", body);
		}
	}

	string DatosParaEmail()
	{
		return GameManager.instance.ContenidoJSONActualOrdenaditoParaEnviar ();
	}

	/// <summary>
	/// Dispatches a button code to its action; codes not in the switch do nothing. The guard flag
	/// is false while the action runs and true again once it returns.
	/// </summary>
	public void AccionUsuario(int accion)
	{
		if (!puedoClickarUnBoton) return;

		puedoClickarUnBoton = false;

		switch (accion) 
		{
		case (int)AccionUIEditor.AccionUIEditorAnteriorNivel:
			AnteriorNivel();
			break;
		case (int)AccionUIEditor.AccionUIEditorSiguienteNivel:
			SiguienteNivel();
			break;
		case (int)AccionUIEditor.AccionUIEditorReset:
			ResetearNivel();
			break;
		case (int)AccionUIEditor.AccionUIEditorGuardar:
			GuardarNivel();
			break;
		case (int)AccionUIEditor.AccionUIEditorJugar:
			Jugar();
			break;
		case (int)AccionUIEditor.AccionUIEditorMax:
			RotarNumeroObjetivo();
			break;
		case (int)AccionUIEditor.AccionUIGravedadOK:
			CambiarGravedad();
			break;
		case (int)AccionUIEditor.AccionUIDuplicar:
			Duplicar();
			break;
		case (int)AccionUIEditor.AccionUIMundoCero:
			MundoCero();
			break;
		}

		puedoClickarUnBoton = true;
	}

	/// <summary>
	/// Switches GameManager to world 0 and reloads the editor scene.
	/// </summary>
	void MundoCero()
	{
		GameManager.instance.mundoActual = 0;

		SceneManager.LoadScene("LevelEditor");
	}

	/// <summary>
	/// Appends the board on screen to world 0 as a new level with idGlobal equal to
	/// GameManager.totalNiveles and idMundo and idNivel 0, saves all levels to disk, recalculates
	/// world data, then stores nivelMaximo + 1 as the editor index and reloads.
	/// </summary>
	void Duplicar()
	{
		Ficha[,] casillas = GeneradorTablero.instance.casillas;

		JSONArray mundoZero = GameManager.instance.nivelesParaMundos [0];

		JSONClass nuevoNivel = new JSONClass ();
		nuevoNivel ["idGlobal"].AsInt = GameManager.instance.totalNiveles;
		nuevoNivel ["idMundo"].AsInt = 0;
		nuevoNivel ["idNivel"].AsInt = 0;
		nuevoNivel ["numeroObjetivo"].AsInt = numObjetivo;
		nuevoNivel ["gravedad"].AsBool = quieroGravedad;

		JSONArray arrayDatosJSON = new JSONArray ();

		// tableroData holds six JSON objects, one per first index of casillas, each keyed "1" to
		// "6" for the second index 0 to 5.
		for (int columna = 0; columna < 6; columna++) 
		{
			JSONClass datosColumnaN = new JSONClass ();
			datosColumnaN ["1"] = casillas [columna, 0].casillica.tipo;
			datosColumnaN ["2"] = casillas [columna, 1].casillica.tipo;
			datosColumnaN ["3"] = casillas [columna, 2].casillica.tipo;
			datosColumnaN ["4"] = casillas [columna, 3].casillica.tipo;
			datosColumnaN ["5"] = casillas [columna, 4].casillica.tipo;
			datosColumnaN ["6"] = casillas [columna, 5].casillica.tipo;

			arrayDatosJSON.Add (datosColumnaN);
		}

		nuevoNivel.Add("tableroData",arrayDatosJSON);

		GameManager.instance.nivelesParaMundos [0].Add (nuevoNivel);

		if (Debugs.Logs)
			Debug.Log ("*** Nivel creado:" + nuevoNivel.ToString ());

		GameManager.instance.GuardarEnDiscoMegaJSON ();

		GameManager.instance.RecalcularDatosMundos ();

		// The reloaded scene's Start reads this index back into nivel.
		int siguienteEnElEditor = GeneradorTablero.instance.nivelMaximo + 1;

		PlayerPrefs.SetInt (kPlayerPrefNivelEditor, siguienteEnElEditor);

		// recargo esta escena.
		SceneManager.LoadScene("LevelEditor");	
	}

	/// <summary>
	/// Flips gravity in memory and updates the label; level data changes only when saved or
	/// duplicated.
	/// </summary>
	void CambiarGravedad()
	{
		quieroGravedad = !quieroGravedad;

		if (quieroGravedad) {
			textoGravedad.text = "G:OK";
		} else {
			textoGravedad.text = "G:KO";
		}
	}

	/// <summary>
	/// In world 0 the index wraps from nivelMaximo to 0 and is persisted; in other worlds
	/// nivelActual runs 1 to 9, so 9 becomes 10 and wraps to 1, kept only in GameManager. Both
	/// paths reload the scene.
	/// </summary>
	void SiguienteNivel()
	{
		if (GameManager.instance.mundoActual == 0) {
			GeneradorTablero.instance.nivel++;
			
			if (GeneradorTablero.instance.nivel > GeneradorTablero.instance.nivelMaximo) 
			{
				GeneradorTablero.instance.nivel = 0;
			}

			PlayerPrefs.SetInt (kPlayerPrefNivelEditor, GeneradorTablero.instance.nivel);
		} else {
			GameManager.instance.nivelActual++;

			if (GameManager.instance.nivelActual > 9) 
			{
				GameManager.instance.nivelActual = 1;
			}
		}

		// recargo esta escena.
		SceneManager.LoadScene("LevelEditor");
	}

	/// <summary>
	/// Mirror of SiguienteNivel: world 0 wraps below 0 to nivelMaximo, other worlds wrap from 1
	/// back to 9.
	/// </summary>
	void AnteriorNivel()
	{
		if (GameManager.instance.mundoActual == 0) {
			GeneradorTablero.instance.nivel--;

			if (GeneradorTablero.instance.nivel < 0) {
				GeneradorTablero.instance.nivel = GeneradorTablero.instance.nivelMaximo;
			}

			PlayerPrefs.SetInt (kPlayerPrefNivelEditor, GeneradorTablero.instance.nivel);
		} else {
			GameManager.instance.nivelActual--;

			if (GameManager.instance.nivelActual < 1) 
			{
				GameManager.instance.nivelActual = 9;
			}
		}
		
		// recargo esta escena.
		SceneManager.LoadScene("LevelEditor");
	}

	/// <summary>
	/// Discards unsaved edits by reloading the scene.
	/// </summary>
	void ResetearNivel()
	{
		// recargo esta escena.
		SceneManager.LoadScene("LevelEditor");
	}

	/// <summary>
	/// In world 0 with nivel 0 appends a new level exactly as Duplicar does and reloads. Otherwise
	/// overwrites an existing level's target, gravity and tiles, empties its solucion array and
	/// saves to disk without reloading.
	/// </summary>
	void GuardarNivel()
	{
		Ficha[,] casillas = GeneradorTablero.instance.casillas;

		if (GameManager.instance.mundoActual == 0 
			&& nivel == 0) 
		{

			JSONClass nuevoNivel = new JSONClass();
			nuevoNivel["idGlobal"].AsInt = GameManager.instance.totalNiveles;
			nuevoNivel["idMundo"].AsInt = 0;
			nuevoNivel["idNivel"].AsInt = 0;
			nuevoNivel["numeroObjetivo"].AsInt = numObjetivo;
			nuevoNivel["gravedad"].AsBool = quieroGravedad;

			JSONArray arrayDatosJSON = new JSONArray ();

			// Same six-by-six layout as in Duplicar.
			for (int columna = 0; columna < 6; columna++) 
			{
				JSONClass datosColumnaN = new JSONClass ();
				datosColumnaN ["1"] = casillas [columna, 0].casillica.tipo;
				datosColumnaN ["2"] = casillas [columna, 1].casillica.tipo;
				datosColumnaN ["3"] = casillas [columna, 2].casillica.tipo;
				datosColumnaN ["4"] = casillas [columna, 3].casillica.tipo;
				datosColumnaN ["5"] = casillas [columna, 4].casillica.tipo;
				datosColumnaN ["6"] = casillas [columna, 5].casillica.tipo;

				arrayDatosJSON.Add (datosColumnaN);
			}

			nuevoNivel.Add("tableroData",arrayDatosJSON);

			GameManager.instance.nivelesParaMundos [0].Add (nuevoNivel);

			if (Debugs.Logs)
				Debug.Log ("*** Nivel creado:" + nuevoNivel.ToString ());

			GameManager.instance.GuardarEnDiscoMegaJSON ();

			GameManager.instance.RecalcularDatosMundos ();

			int siguienteEnElEditor = GeneradorTablero.instance.nivelMaximo + 1;

			PlayerPrefs.SetInt (kPlayerPrefNivelEditor, siguienteEnElEditor);

			// recargo esta escena.
			SceneManager.LoadScene("LevelEditor");	
		}
		else
		{

			// World-0 levels are addressed by their position nivel in the array.
			if (GameManager.instance.mundoActual == 0) 
			{
				JSONArray mundoZero = GameManager.instance.nivelesParaMundos [0];
				mundoZero [nivel] ["numeroObjetivo"].AsInt = numObjetivo;
				mundoZero [nivel] ["gravedad"].AsBool = quieroGravedad;

				for (int i = 0; i < 6; i++)
				{
					for (int j = 0; j < 6; j++)
					{
						mundoZero [nivel] ["tableroData"] [i] [(j + 1).ToString ()].Value = casillas [i, j].casillica.tipo;
					}
				}

				// The stored solution is replaced by an empty array whenever the tiles are
				// overwritten.
				mundoZero [nivel] ["solucion"] = new JSONArray ();

				GameManager.instance.GuardarEnDiscoMegaJSON ();
			}
			else
			{
				JSONNode nodoCambiar = null;
				// Other worlds are searched for the first level whose idNivel equals nivelActual;
				// if none matches, nothing is saved and an error is logged when logging is on.
				JSONArray nivelesMundo = GameManager.instance.nivelesParaMundos[GameManager.instance.mundoActual];

				bool encontramosNivel = false;

				foreach(JSONNode nivelEnMemoria in nivelesMundo)
				{
					if ( nivelEnMemoria["idNivel"].AsInt == GameManager.instance.nivelActual)
					{
						encontramosNivel = true;
						nodoCambiar = nivelEnMemoria;
						break;
					}
				}

				if (encontramosNivel) 
				{
					nodoCambiar ["numeroObjetivo"].AsInt = numObjetivo;
					nodoCambiar ["gravedad"].AsBool = quieroGravedad;

					for (int i = 0; i < 6; i++)
					{
						for (int j = 0; j < 6; j++)
						{
							nodoCambiar ["tableroData"] [i] [(j + 1).ToString ()].Value = casillas [i, j].casillica.tipo;
						}
					}

					nodoCambiar ["solucion"] = new JSONArray ();

					GameManager.instance.GuardarEnDiscoMegaJSON ();
				}
				else
				{
					if (Debugs.Logs)
						Debug.LogError ("No hemos encontrado el nivel que estaba cambiando? WTF?!");
				}

			}
		}

	}

	/// <summary>
	/// Loads the Game scene.
	/// </summary>
	void Jugar()
	{
		SceneManager.LoadScene ("Game");
	}

	/// <summary>
	/// Advances the target and refreshes the button text.
	/// </summary>
	void RotarNumeroObjetivo()
	{
		// rotamos y actualizamos UI
		numObjetivo = DevuelveSiguienteNumeroObjetivo();

		ActualizarNumObjetivo (numObjetivo);
	}

}  // LevelEditorScene
