/*
 * Builds and sets up the 6x6 play board for the story, arcade and level-editor scenes. `Start`
 * first chooses either a tutorial board or a level, then reads that level's JSON into
 * `nivelActual`. It then instantiates a framed 8x8 grid in which the outer ring is wall and the
 * inner 6x6 cells get floor sprites and pieces stored in `casillas`. After that it places the
 * camera and records each piece's home position. The static `instance` is set in `Awake`, and
 * other scripts, including `FuturoCasillas`, read `casillas` through it. Once the board exists,
 * `Start` adds the background stars and nebulas, the music and the tutorial hand.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class GeneradorTablero : MonoBehaviour {
	public enum EscenaJuego
	{
		EscenaJuegoHistoria,
		EscenaJuegoLevelEditor,
		EscenaJuegoArcade
	}
	/// <summary>
	/// Assigned in `Awake`, which Unity runs before any `Start`, so other scripts can use it from
	/// their own `Start`.
	/// </summary>
	public static GeneradorTablero instance;
	public EscenaJuego miEscenaJuego;
	public TextAsset jsonTablero;
	[HideInInspector]
	public int numeroObjetivo;
	// Esto define si hay gravedad o no, durante los niveles de desarrollo va a ser on/off
	public bool gravedad;
	public const float aireEntreFichasH = 0.13f;
	public const float aireEntreFichasV = 0.13f;
	public const float casillaOffsetH = 0.86205f;
	public const float casillaOffsetV = 1.0806515f;
	[HideInInspector]
	public GameObject iTablero;
	[HideInInspector]
	public int tableroX;
	[HideInInspector]
	public int tableroY;
	/// <summary>
	/// The interior pieces, indexed [row, column] from 0 to 5. Frame walls are not stored here.
	/// </summary>
	public Ficha[,] casillas;
	public SpriteRenderer[,] suelos;
	public int nivel;
	public int  nivelMaximo;
	/// <summary>
	/// Each interior piece's world position, captured right after the board is built, before any
	/// piece moves.
	/// </summary>
	public Vector3[,] posicionesFichasBienCentraditas;

	// Movimientos que hay que hacer para resolver el tablero, para los tuts
	public int movimientosSolucion;
	/// <summary>
	/// The JSON node of the board being played, set by one of the two `DefinirNivelActual…` methods
	/// before the board is generated.
	/// </summary>
	public JSONNode nivelActual;
	public int idGlobalNivel;

	void Awake (){
		instance = this;
	}

	void Start () {

		// Moves the tutorial state to its first step before the load branch below. Because of
		// this, a first-time story player gets the tutorial board instead of a level.
		if (miEscenaJuego == EscenaJuego.EscenaJuegoHistoria && GameManager.instance.estadoTuto == GameManager.EstadoTutorial.NoHayTuto && GameManager.instance.DeboMostrarTutorial()){

			GameManager.instance.estadoTuto = GameManager.EstadoTutorial.PrimerTableroDoses;
			GameScene.instance.MostrarBocadilloTuto();
			string strTexto = LanguageManager.instance.DameTexto("tuto1_line1") + "<br><br>☐ " + LanguageManager.instance.DameTexto("tuto1_line2") + "<br>☐ " + LanguageManager.instance.DameTexto("tuto1_line3");
			GameScene.instance.CambiarTextoTuto(strTexto);

		}

		// `LeeJsonTablero` and `LeeJsonTuto` both build the board, so everything after this point
		// can rely on `casillas` being filled.
		if (GameManager.instance.estadoTuto == GameManager.EstadoTutorial.NoHayTuto){
			LeeJsonTablero();
		}else{
			GameScene.instance.EsconderControlesTopParaTuto();
			LeeJsonTuto();
		}
		if (miEscenaJuego == EscenaJuego.EscenaJuegoHistoria || miEscenaJuego == EscenaJuego.EscenaJuegoArcade){
			GameScene.instance.InicializarTextosTop();
		}

		if (miEscenaJuego == EscenaJuego.EscenaJuegoLevelEditor){
			LevelEditorScene.instance.PonmeTextoNivel();
		}

		// `gravedad` here is still the value the loader read from the level JSON.
		if (miEscenaJuego == EscenaJuego.EscenaJuegoArcade || (gravedad && miEscenaJuego != EscenaJuego.EscenaJuegoLevelEditor )){
			GameScene.instance.CopiarDatosDelTablero();
		}


		if (this.miEscenaJuego == EscenaJuego.EscenaJuegoArcade){
				this.gravedad = true;
		}

		// This block reads piece positions, so it needs the board built above.
		if (!gravedad){
			int numEstrellitas = 0;

			if (CalidadManager.CalidadSegunDispositivo() == CalidadManager.Calidad.baja){
						// The integer `Random.Range` excludes its upper bound, so the star counts
						// are 5–14, 15–24 and 30–50.
						numEstrellitas = Random.Range(5, 15);
			}else if (CalidadManager.CalidadSegunDispositivo() == CalidadManager.Calidad.normal){
						numEstrellitas = Random.Range(15, 25);
			}else{
					numEstrellitas = Random.Range(30, 51);
			}

			float minX = casillas[0, 0].transform.position.x;
			float maxX = casillas[0, 5].transform.position.x;
			float minY =  casillas[0, 0].transform.position.y;
			// Rows are placed at negative y, growing downward, so `minY`, taken from row 0, is the
			// top and larger than `maxY`. The stars therefore span the board's central area.
			float maxY =  casillas[5, 0].transform.position.y;




			for (int i = 0; i < numEstrellitas; i++){
				float valorX = Random.Range(minX, maxX);
				float valorY = Random.Range(maxY, minY);
				GameObject.Instantiate(Resources.Load("Prefabs/espacio/estrellita"), new Vector3(valorX, valorY, 2), new Quaternion(0,0,0,0));
			}

			GameObject.Instantiate(Resources.Load("Prefabs/espacio/nebulosaVerde"), new Vector3(0, 0, 2), new Quaternion(0,0,0,0));
			GameObject.Instantiate(Resources.Load("Prefabs/espacio/nebulosaRoja"), new Vector3(0, 0, 2), new Quaternion(0,0,0,0));
		}


        if (miEscenaJuego == EscenaJuego.EscenaJuegoArcade){
            AudioManager.SharedInstance.PonerMusica("Audio/JazzCuts-100");
        }else{
			AudioManager.SharedInstance.PonerMusica("Audio/Jazz2B-122");
        }

		// Positions the tutorial hand over piece [3,3] on the first tutorial board and over [5,1]
		// on the second.
		if (GameManager.instance.estadoTuto == GameManager.EstadoTutorial.PrimerTableroDoses){
			Vector3 pos = Camera.main.WorldToScreenPoint(GeneradorTablero.instance.posicionesFichasBienCentraditas[3,3]);
			GameScene.instance.MostrarManoEn(pos);
		}
		if (GameManager.instance.estadoTuto == GameManager.EstadoTutorial.SegundoTableroSuma){
			Vector3 pos = Camera.main.WorldToScreenPoint(GeneradorTablero.instance.posicionesFichasBienCentraditas[5,1]);
			GameScene.instance.MostrarManoEn(pos);
			GameScene.instance.MostrarBocadilloTuto();
			string strTexto = LanguageManager.instance.DameTexto("tuto2_line1");
			GameScene.instance.CambiarTextoTuto(strTexto);
		}

		GameManager.instance.MostrarBannerSiDebo();
	}

	/// <summary>
	/// Concatenates the `tipo` of all 36 cells row by row, each followed by a space.
	/// </summary>
	public string RepresentacionTablero(){
		string strTablero = string.Empty;
		for (int i = 0; i < 6; i++) {
			for (int j = 0; j < 6; j++) {
				 strTablero += casillas[i,j].casillica.tipo ;
				 strTablero += " ";
			}
		}
		return strTablero;
	}
	private string NombreSueloParaPosicion(int fila, int columna){
		string strNombreSuelo = "suelo";

		if (fila == 0){
			strNombreSuelo = "suelo_I_top";
			if (columna == 0){
				strNombreSuelo = "suelo_L_topLeft";
			}
			if (columna == 5){
				strNombreSuelo = "suelo_L_topRight";
			}
		}else if (fila == 5){
			strNombreSuelo = "suelo_I_bot";
			if (columna == 0){
				strNombreSuelo = "suelo_L_botLeft";
			}
			if (columna == 5){
				strNombreSuelo = "suelo_L_botRight";
			}
		}else if (columna == 0){
			strNombreSuelo = "suelo_I_left";
		}else if (columna == 5){
			strNombreSuelo = "suelo_I_right";
		}
		return strNombreSuelo;
	}

	/// <summary>
	/// Loops over an 8x8 grid in which row and column 0 and 7 are the wall frame. Interior grid
	/// cell (i, j) becomes `casillas[i-1, j-1]`, placed at x = j·casillaOffsetH and y =
	/// −i·casillaOffsetV.
	/// </summary>
	private void GenerarTablero(){
		// With a size of 6, the board is centred at (7·0.86205/2, −7·1.0806515/2) ≈ (3.017,
		// −3.782), the midpoint between frame cells 0 and 7.
		iTablero = (GameObject)Instantiate(Resources.Load("Prefabs/Tablero"), new Vector3( ((tableroX + 1) * casillaOffsetH) / 2, ((tableroY + 1) * casillaOffsetV) / 2 * -1, 0), new Quaternion(0,0,0,0));
		int identificador = 0;
		for (int i = 0; i < tableroY + 2; i++) {
			// Interior rows get their `Fila_i` object before the column loop, because floors and
			// pieces are parented under its "colliders" and "fichas" children.
			if (i != 0 && i != (tableroY + 1) ) {
				GameObject iFila = (GameObject)Instantiate(Resources.Load("Prefabs/Fila"), new Vector3(((tableroX + 1) * casillaOffsetH) / 2, ((tableroY + 1) * casillaOffsetV) / 2 * -1, 0), new Quaternion(0,0,0,0));
				iFila.transform.name = "Fila_" + i;
				iFila.transform.SetParent(iTablero.transform);
			}
			for (int j = 0; j < tableroX + 2; j++) {
				int tamanyoY = tableroY + 1;
				int tamanyoX = tableroX + 1;
				if (i == 0 || i == (tamanyoY) ) {
					InstanciarPieza(i, j, Casilla.TipoCasilla.pared);
				}else if (j == 0 || j == (tamanyoX) ) {
					InstanciarPieza(i, j, Casilla.TipoCasilla.pared);
				}else{
					GameObject g;
					string nombreSuelo = NombreSueloParaPosicion(i - 1, j - 1);
					g = (GameObject)Instantiate(Resources.Load("Prefabs/suelos/" + nombreSuelo), new Vector3(j * casillaOffsetH, i * casillaOffsetV * -1, 2), new Quaternion(0,0,0,0));
					Suelo iSuelo = g.GetComponent<Suelo>();
					iSuelo.fila = i - 1;
					iSuelo.columna = j - 1;
					suelos[i - 1, j - 1] = g.GetComponent<SpriteRenderer>();
					// With gravity the floor uses the "fondoCasilla" sprite, and without it
					// "g-FondoCasilla".
					if (gravedad){
						iSuelo.GetComponent<SpriteRenderer>().sprite = SpritesManager.instance.juegoBase["fondoCasilla"];
					}else{
						iSuelo.GetComponent<SpriteRenderer>().sprite = SpritesManager.instance.juegoBase["g-FondoCasilla"];
					}

					g.transform.name = "Suelo_" + j;
					g.transform.SetParent(iTablero.transform.Find("Fila_" + i + "/colliders"));
					// The piece type comes from the level JSON. The identifier counts the interior
					// cells row by row, from 0 to 35.
					casillas[i - 1, j - 1] = InstanciarPieza(i,j , DatoTableroSegunJSon(i,j));
					casillas[i - 1, j - 1].identificadorFicha = identificador;
					identificador++;
				}
			}
		}
		RecolocarCamara();
		if (miEscenaJuego == EscenaJuego.EscenaJuegoHistoria || miEscenaJuego == EscenaJuego.EscenaJuegoArcade){
			GameScene.instance.ActualizarTipoIdlesDelTablero();
		}


		// Filled after the camera move, but these are world positions, so the camera does not
		// change them.
		posicionesFichasBienCentraditas = new Vector3[6,6];
		for (int i = 0; i < 6; i++) {
			for (int j = 0; j < 6; j++) {
				posicionesFichasBienCentraditas[i,j] = casillas[i,j].transform.position;
			}
		}


		if (miEscenaJuego == EscenaJuego.EscenaJuegoArcade){
			 GameScene.instance.CrearDropPiezasInicial();
		}


	}

	/// <summary>
	/// Reads the "tutos" resource. The first-board tutorial step uses entry 1, and any other step
	/// uses entry 0.
	/// </summary>
	private void DefinirNivelActualSegunTuto(){
		string strNiveles = Resources.Load<TextAsset>("tutos").text;
		JSONNode jNiveles = JSON.Parse(strNiveles);

		if (GameManager.instance.estadoTuto == GameManager.EstadoTutorial.PrimerTableroDoses){
				nivelActual = jNiveles[1];
		}else{
			 nivelActual = jNiveles[0];
		}
	}

	/// <summary>
	/// Runs for world 0 and for the other worlds; both branches must end with `nivelActual` set.
	/// </summary>
	private void DefinirNivelActualSegunMundo(){
		// En el modo de niveles normales, el nivel actual viene derminado por el PlayerPrefs
		if (GameManager.instance.mundoActual == 0){
					if (miEscenaJuego == EscenaJuego.EscenaJuegoArcade){
							nivelActual = GameManager.instance.nivelesParaMundos[0][0];
					}else{
							string PREF_NIVEL = "nivel";
							// A nonzero debug override is written into the preference before it is
							// read, so it wins over the stored level.
							if (Debugs.ForzarNivel != 0){
								PlayerPrefs.SetInt(PREF_NIVEL, Debugs.ForzarNivel);
							}

							// A player with no stored level starts at level 1, or at 0 in the
							// editor, and that default is saved.
							int NIVEL_POR_DEFECTO = 1;
							if (miEscenaJuego == EscenaJuego.EscenaJuegoLevelEditor){
							 NIVEL_POR_DEFECTO = 0;
							}

							if (PlayerPrefs.HasKey(PREF_NIVEL)) {
																	this.nivel = PlayerPrefs.GetInt(PREF_NIVEL);
																}else{
																	this.nivel = NIVEL_POR_DEFECTO;
																	PlayerPrefs.SetInt(PREF_NIVEL, NIVEL_POR_DEFECTO);
																}
																JSONArray jNiveles = GameManager.instance.nivelesParaMundos[GameManager.instance.mundoActual];
																// Caps the stored level at the last one in the list.
																// For example, with 40 levels a stored 55 becomes
																// 39; `RecolocarCamara` later writes the capped
																// value back.
																if (this.nivel > jNiveles.Count - 1){
																	this.nivel = jNiveles.Count - 1;
																}
																nivelActual = jNiveles[this.nivel];
				}
		}else{
			// En el modo de niveles de mundos especiales, hay que comprobar con cual concide, no esta ordenado
			JSONArray jNiveles = GameManager.instance.nivelesParaMundos[GameManager.instance.mundoActual];
			bool encontrado = false;

			// Levels of other worlds are looked up by their "idNivel" field rather than by list
			// position.
			foreach (JSONNode nivel in jNiveles) {
				if (nivel["idNivel"].AsInt == GameManager.instance.nivelActual){
					encontrado = true;
					nivelActual = nivel;
					break;
				}
			}
			// If no level matches, the first level of world 0 is used; the error is logged only
			// when debug logs are on.
			if (!encontrado){
				if (Debugs.Logs) { 	Debug.LogError("No se ha encontrado el nivel " + GameManager.instance.nivelActual + " del mundo " + GameManager.instance.mundoActual);}
				nivelActual = GameManager.instance.nivelesParaMundos[0][0];
			}

		}

	}

	/// <summary>
	/// Same setup as `LeeJsonTablero` without the arcade and editor handling.
	/// </summary>
	private void LeeJsonTuto(){
		DefinirNivelActualSegunTuto();

		tableroX = 6;
		tableroY = 6;
		numeroObjetivo = nivelActual["numeroObjetivo"].AsInt;
		idGlobalNivel = nivelActual["idGlobal"].AsInt;
		gravedad = nivelActual["gravedad"].AsBool;

		JSONNode jArraySolucion = nivelActual["solucion"];
		// Set to 2 whatever the tutorial's "solucion" entry holds.
		movimientosSolucion = 2;

		casillas = new Ficha[tableroX, tableroY];
		suelos = new SpriteRenderer[tableroX, tableroY];
		GenerarTablero();
	}

	private void LeeJsonTablero(){

		DefinirNivelActualSegunMundo();
		tableroX = 6;
		tableroY = 6;
		numeroObjetivo = nivelActual["numeroObjetivo"].AsInt;
		idGlobalNivel = nivelActual["idGlobal"].AsInt;
		gravedad = nivelActual["gravedad"].AsBool;
		// Arcade replaces the level's target with the current arcade league and always turns
		// gravity on.
		if (miEscenaJuego == EscenaJuego.EscenaJuegoArcade){
			numeroObjetivo = GameManager.instance.ligaArcade;
			gravedad = true;
		}

		if (miEscenaJuego == EscenaJuego.EscenaJuegoLevelEditor){
			LevelEditorScene.instance.ActualizarNumObjetivo(numeroObjetivo);
			LevelEditorScene.instance.ActualizarCampoGravedad();
		}

		JSONNode jArraySolucion = nivelActual["solucion"];
		// A solution with 5 entries gives 4 moves; a missing or empty solution gives 99.
		if (jArraySolucion != null && jArraySolucion.Count > 0){
			  movimientosSolucion = ((JSONArray)jArraySolucion).Count - 1;
		}else{
			movimientosSolucion = 99;
		}


		JSONArray jNiveles = GameManager.instance.nivelesParaMundos[GameManager.instance.mundoActual];
		// The highest level index in the current world.
		this.nivelMaximo = jNiveles.Count - 1;

		casillas = new Ficha[tableroX, tableroY];
		suelos = new SpriteRenderer[tableroX, tableroY];
		GenerarTablero();
	}

	/// <summary>
	/// `fila` and `columna` are grid coordinates in 1..6. The row is turned into a zero-based array
	/// index, but the column is looked up as the string key, so grid cell (2,3) reads
	/// `tableroData[1]["3"]`. Any value not listed, including a missing key, gives `vacio`.
	/// </summary>
	private Casilla.TipoCasilla DatoTableroSegunJSon(int fila, int columna){

		switch (nivelActual["tableroData"][fila-1][columna.ToString()].Value) {
				case "1" :
							return Casilla.TipoCasilla.uno;
				case "2":
							return Casilla.TipoCasilla.dos;
				case "3" :
							return Casilla.TipoCasilla.tres;
				case "4":
							return Casilla.TipoCasilla.cuatro;
				case "5" :
							return Casilla.TipoCasilla.cinco;
				case "6":
							return Casilla.TipoCasilla.seis;
				case "0":
							return Casilla.TipoCasilla.zero;
				case "X":
							return Casilla.TipoCasilla.pared;
				default:
							return Casilla.TipoCasilla.vacio;
		}
	}

	/// <summary>
	/// Centres the camera on the board, then raises it by half of the view's top edge. For example,
	/// with a centre y of −3.782 and an orthographic size of 5, the top edge is 1.218 and the
	/// camera ends at about −3.173. The aspect ratio only affects the width of the bounds, not this
	/// shift.
	/// </summary>
	private void RecolocarCamara(){
		float posCentroTablaX = ((tableroX + 1) * casillaOffsetH) / 2;
		float posCentroTablaY = ((tableroY + 1) * casillaOffsetV) / 2 * -1;
		Vector3 v3NuevaPosCam = new Vector3(posCentroTablaX, posCentroTablaY, -1);
		Camera.main.transform.position = v3NuevaPosCam;
		float aspecto =  (float)Screen.width / (float)Screen.height;
		float altoVista = Camera.main.orthographicSize * 2;
		Bounds bounds = new Bounds(Camera.main.transform.position, new Vector3(altoVista * aspecto, altoVista, 0));
		float topEspacioDeseado = 0;
		float lastCameraTopY = bounds.max.y - topEspacioDeseado;
		Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y + lastCameraTopY / 2, Camera.main.transform.position.z);
	 	// Storing the level here keeps the clamped or default value; only world 0 boards, which
	 	// read it, write it.
	 	if (miEscenaJuego != EscenaJuego.EscenaJuegoArcade && GameManager.instance.mundoActual == 0 && GameManager.instance.estadoTuto == GameManager.EstadoTutorial.NoHayTuto){
			PlayerPrefs.SetInt("nivel", this.nivel);
	 	}
	}

	/// <summary>
	/// Frame cells go under "Marco" and interior cells go under their row's "fichas" child, so the
	/// `Fila_` object must already exist.
	/// </summary>
	private void AsignarParentSegunFilaColumna(GameObject miObjeto, int fila, int columna){
		int tamanyoY = tableroY + 1;
		int tamanyoX = tableroX + 1;
		if (columna == 0 || columna == (tamanyoX) ) {
			miObjeto.transform.SetParent(iTablero.transform.Find("Marco"));
		}else if (fila == 0 || fila == (tamanyoY) ) {
			miObjeto.transform.SetParent(iTablero.transform.Find("Marco"));
		}else{
			miObjeto.transform.SetParent(iTablero.transform.Find("Fila_" + fila + "/fichas"));
		}
	}

	/// <summary>
	/// True for the outer ring of the 8x8 grid: row or column 0, or the board size plus 1.
	/// </summary>
	private bool CoordenadasSonDeMarco(int fila, int columna){
		bool esDeMarco = false;
		int tamanyoY = tableroY + 1;
		int tamanyoX = tableroX + 1;
		if (fila == 0 || fila == (tamanyoY) ) {
			esDeMarco = true;
		}else if (columna == 0 || columna == (tamanyoX) ) {
			esDeMarco = true;
		}
		return esDeMarco;
	}

	/// <summary>
	/// Walls from the frame or from an "X" in the level data use the "wall" prefab, which gets its
	/// type and its stone built from the level JSON; any other type becomes a "ficha" piece of that
	/// type.
	/// </summary>
	private Ficha InstanciarPieza(int fila, int columna, Casilla.TipoCasilla pTipo){

		GameObject nuevoPrefab;

		if (pTipo == Casilla.TipoCasilla.pared){
			// In the editor only the frame stays a wall; interior walls become pieces set up by
			// `DefinirPiedraParaEditor`.
			if (this.miEscenaJuego == EscenaJuego.EscenaJuegoLevelEditor){
				if (CoordenadasSonDeMarco(fila, columna)){
					nuevoPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/wall"), new Vector3(columna * casillaOffsetH, fila * casillaOffsetV * -1, 2), new Quaternion(0,0,0,0));
					Pared nuevaCasilla = nuevoPrefab.GetComponent<Pared>();
					nuevaCasilla.DefinirTipo(pTipo);
					nuevaCasilla.ConstruirPiedra(fila, columna, nivelActual);
				}else{
					 nuevoPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/ficha"), new Vector3(columna * casillaOffsetH, fila * casillaOffsetV * -1, 2), new Quaternion(0,0,0,0));
					 Ficha nuevaCasilla = nuevoPrefab.GetComponent<Ficha>();
					 nuevaCasilla.DefinirPiedraParaEditor();
				}
			}else{
				nuevoPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/wall"), new Vector3(columna * casillaOffsetH, fila * casillaOffsetV * -1, 2), new Quaternion(0,0,0,0));
				Pared nuevaCasilla = nuevoPrefab.GetComponent<Pared>();
				nuevaCasilla.DefinirTipo(pTipo);
				nuevaCasilla.ConstruirPiedra(fila, columna, nivelActual);

			}
		}else{
			nuevoPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/ficha"), new Vector3(columna * casillaOffsetH, fila * casillaOffsetV * -1, 2), new Quaternion(0,0,0,0));
			Ficha nuevaCasilla = nuevoPrefab.GetComponent<Ficha>();
			nuevaCasilla.DefinirTipo(pTipo);
		}

		// Every object, wall or piece, is named after its column and parented by its position.
		nuevoPrefab.transform.name = "Col_" + columna;
		AsignarParentSegunFilaColumna(nuevoPrefab, fila, columna);
		return nuevoPrefab.GetComponent<Ficha>();
	}
}
