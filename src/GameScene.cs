/*
 * GameScene is a partial MonoBehaviour. This part holds its tuning constants, the state fields the
 * rest of the class shares, and the Unity lifecycle callbacks that prepare the scene. Awake sets
 * the frame rate, publishes the static instance and allocates fusionesIndicadas, so it must run
 * before anything reads GameScene.instance. Start then configures the UI for the aspect ratio and
 * for the story or arcade scene, hides the hanging cat above the screen, may launch the two arcade
 * tutorial coroutines, reads the solution and picks frame-skip and leaf settings from device
 * quality. OnApplicationPause opens the home menu on pause and restores the frame rate on resume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class GameScene : MonoBehaviour
{
	private const float kDeltaMinimo = 0.1f;
		
	public const float kProporcionParaAvanzar = 0.25f;

	/// <summary>
	/// Both axes use the same 0.7 squash factor; the X compensation below adds to it for horizontal
	/// fusions.
	/// </summary>
	private const float factorEscalaChafarX = 0.7f;
	private const float factorEscalaChafarY = 0.7f;
	// en x le falta un poco mas de escala para que siga chafando en el caso de fusion horizontal
	private const float deltaCompensarEscaladoChafarEnPuntoFusionH = 0.12f;
	// con esto recularemos un poco mas en el punto de chafado final para que no parezca que quedan huecos entre fichas
	private const float deltaCompensarEscaladoChafarEnPuntoFusionV = 0.2f;
	private const float deltaParaSerEscaladoACeroCuandoNosComen = 0.85f; 
	
	// Velocidad en la que viajan los mundos
	private const float multiplicadorDistancia = 1.0f;


	// ARCADE ---------------------------------------------------------------------------------------------------------
	private const float kTiempoMovimientoArcade = 6f;
	private const float kMargenTiempoParaTerminarMovimientoConSumaOFusion = 1f;
	private const int kBonusPorLimpiarTableroEnArcade = 100;
	// ----------------------------------------------------------------------------------------------------------------

	private const float kEsperaBailePosiciones = 1f;
	private const float kDuracionMoverUnaPosicion = 0.15f;
	/// <summary>
	/// The fake move duration ranges between these two values; duracionMoverUnaPosicionFake starts
	/// at the maximum.
	/// </summary>
	private const float kDuracionMoverUnaPosicionFakeMax = 0.1f;
	private const float kDuracionMoverUnaPosicionFakeMin = 0.05f;
	private const int kTotalPosicionesAvanzarParaActivarModoRapido = 20;
	private const float kDuracionPasePosicionesFake = 1f;

	/// <summary>
	/// Base fall speed; VelocidadCaida adds kIncrementoBaseVelocidadCaida for each piece counted in
	/// piezasQueHanCaido.
	/// </summary>
	private const float velocidadCaida = 2f;
	private const float kIncrementoBaseVelocidadCaida = 0.2f;
	/// <summary>
	/// Base speed for the end-of-move fall; only the arcade scene adds the per-piece increment to
	/// it.
	/// </summary>
	private const float velocidadCaidaFinMovimiento = 10f;
    private const float tiempoEntreCaidasDeFicha = 0f;
    private const float kPuntosPorPerfect = 150;
	private const float kPuntosPorClear = 200;

	private const int kPuntosPorSuma = 1;
    
	/// <summary>
	/// Start passes this resource path to AudioManager.DuracionAudio to fill duracionAudioRewind.
	/// </summary>
	private const string kPathAudioRewind = "Audio/rewind1";
	GameScene.EstadoPantallaParaBackAndroid estadoPantallaParaBack = GameScene.EstadoPantallaParaBackAndroid.normal;

	/// <summary>
	/// Start sets this to 0 on high quality devices and to 5 on every other quality level.
	/// </summary>
	private int framesUINoCalculados = 0;
	private int frameUIActual = 0;
	private bool heMejoradoSolucion = false;

	private bool puedoPulsarBackAndroid = true;
			
	private bool deboInterrumpirPlayDeBack = false;
	private bool deboInterrumpirPlayDePista = false;

	/// <summary>
	/// Holds the rewind clip length read in Start; it stays 0 until Start has run.
	/// </summary>
	private float duracionAudioRewind = 0f;	
	
	/// <summary>
	/// Defaults to true; Start clears it on low quality devices.
	/// </summary>
	private bool caidaHojitas = true;

	private string idGlobalNivelActual = "0";

	public Camera camaraPrincipal;
	private GameScene.TipoAlertaActual tipoAlertaActual = GameScene.TipoAlertaActual.ninguna;
	private int pistasGastadasEnPartidaActual = 0;
	private GameScene.EstadoTutoArcadeParteDos estadoTutoArcadeParteDos = GameScene.EstadoTutoArcadeParteDos.idle;

	public bool estoyMostrandoTutoArcade = false;
	public GameObject bocataTutoArcade;
	public GameObject mascaraGatoExtraTime;

	/// <summary>
	/// Filled only in the arcade scene. The final position is where the cat sits in the layout, and
	/// the start position is the same point raised by the cat's height.
	/// </summary>
	private Vector3 posicionFinalGatoTutoBaja, posicionInicioGatoTutoBaja;
	private GameObject gatoColgado;
	private float tiempoInicioEstadoActualTutoArcadeParteDos = 0f;

    private Vector3 ultimaPosicionRaton = Vector3.zero;

	// En el arcade, todas las posiciones posibles que puede tener el tablero son conocidas, guardaremos aqui todas ellas
	// El indice 0 es el estado inicial
	private Vector3[] posicionesIniciales; 
	private Vector3[] posicionesImanSiVolvemos; 
	private Vector3[] posicionesImanSiAvanzamos;
	private bool imanCambiaraTablero = false;
	private FuturoCasillas futuroIman; // Solo se usa una vez empezado el magneteo
    
    private float velocidadIman = 10f;
    
    private bool heReiniciadoAnimacionesAlEmpezarAMover;
    
	private float deltaXDeseado;
	private float deltaYDeseado;

	private float deltaObjetivoX;
	private float deltaObjetivoY;

	private FuturoCasillas futuroActual;

	/// <summary>
	/// This initializer reads GameManager.instance when the component is created, so
	/// GameManager.instance must already exist by then; Start reads the aspect ratio from
	/// GameManager directly rather than from this copy.
	/// </summary>
	private GameManager.AspectRatio miAspectRatio = GameManager.instance.miAspectRatio;

	/// <summary>
	/// Assigned in Awake, so other scripts should read it only after this component has awoken.
	/// </summary>
	public static GameScene instance;

	private Vector3 escaladoInicialFichasFusionadas;
	private float tiempoInicialEscaladoFusion = 0f;
	private float distanciaTotalEscalado = 0f;
	private List<Ficha> fichasQueSeFusionanEnElFuturoActual;
	private bool fichasQueSeFusionanEnFuturoActualCalculadas;

	private bool heActualizadoTableroConFuturoDejandoPiezasBien;
	private bool turnoDeSumasEnAnimacionesMolonas;

	float deltaTime = 0.0f;
	public Text textoFPS;
	public GameObject top;
	private int movimientos = 0;
	private Text textoScore;
	private Text textoMovimientos;

	public AudioManager audioManager;

	/// <summary>
	/// Awake allocates this as a two-element array with both entries false.
	/// </summary>
	private bool[] fusionesIndicadas;	// array usado para los tonos de fusion

	/// <summary>
	/// Fixed at six entries; libertadesMovimientoCalculadas records whether they have been filled.
	/// </summary>
	private int[] libertadesMovimiento = new int[6]; // array usado para los tonos de movimiento (se calcula solo en el primer moviemiento)	
	private bool libertadesMovimientoCalculadas = false;
	private int posicionClaveLibertadesMovimiento = -1;
	private List<FuturoCasillas> futurosHastaSumaOFin;
	private int ultimoAvanzeCasillasMovimientoLibre = 0;

	private int idDedoGanador = -1;
	private List<Dedo> dedos = new List<Dedo>();
	private bool deboIntentarActualizarHistorial = true;

	public Text textoContinue;
	public Text textoMenu;
	public Text textoRetry;
	public Text textoHelp;
	public GameObject canvasGatito;
	public GameObject canvasHome;
	public GameObject canvasInGame;
	public GameObject canvasHelp;

	float distanciaAnimacionBotonesCentralesHome = 0.0f;
	float distanciaAnimacionBotonesIzdaHome = 0.0f;

	bool entradaHome = false;
	bool entradaGatitoHome = false;

	/// <summary>
	/// Start clears this while the arcade tutorial bubble shows, and it is cleared on pause before
	/// the home menu opens; CoEsperarGatoTutoArcade1 sets it back to true.
	/// </summary>
	public bool puedoClickarUnBoton = true;
	public GameObject botonSonido;
	public GameObject botonMusica;

	public GameScene.ModoDeJuego modoJuego = GameScene.ModoDeJuego.Clasico;

	bool hojitaProgramada = false;
	
	public GameObject bloqueContinue;
	public GameObject bloqueRetry;
	public GameObject bloqueMenu;
	public GameObject bloqueHelp;

	GameObject gatitoHome;
	Vector3 posicionGatitoInicial;
	Vector3 posicionGatitoEscondido;
	Vector3 posicionInicialContinue, posicionInicialRetry, posicionInicialMenu, posicionInicialHelp, posicionInicialAudio, posicionInicialMusica;
	Vector3 posicionOutContinue, posicionOutRetry, posicionOutMenu, posicionOutHelp, posicionOutAudio, posicionOutMusica;

	float distanciaSalidaGatito;

	float tiempoInicialSalirContinue, tiempoInicialSalirRetry, tiempoInicialSalirMenu, tiempoInicialSalirHelp, tiempoInicialSalirAudio, tiempoInicialSalirMusica, tiempoInicialSalirGatito;

	Dedo dedoGanador = default(Dedo);

	private bool moviendoRaton = false;
	private bool nuevoDedoMeHaCanceladoMovimiento = false;
	private Dedo dedoQueHaCanceladoMovimiento = default(Dedo);

	GameObject seleccionActual = null;
	
	public EstadoPartida estadoPartidaActual = EstadoPartida.EstadoPartidaGravedadFinMovimiento;
	
	private SubestadoPlayPista subestadoPlayPista = GameScene.SubestadoPlayPista.dedo;
	
	private int ultimaFila = -1;
	private int ultimaColumna = -1;

	public System.Collections.Generic.List<GameScene.Historialete> historial = new System.Collections.Generic.List<GameScene.Historialete>();

	/// <summary>
	/// Defaults to a straight line from (0,0) to (1,1), so movement is linear unless the inspector
	/// assigns another curve.
	/// </summary>
	public AnimationCurve curvaMovimientoRanking = AnimationCurve.Linear(0,0,1,1);
	
	private bool logsDedos = false;

	private bool deboIntentarDetectarFinTuto = false;
	private bool sonidoFlipIndicado = false;
	private bool seleccionMarcada = false;
	
	//LevelClear

	GameObject fondoGrisPistas, fondoGrisHome, fondoGrisLevelClear;

	Vector3 posicionInicialBloquePuntos, posicionInicialTextoClear, posicionInicialTextoPerfect, posicionInicialBloqueRango, posicionInicialRetryClear, posicionInicialContinueClear, posicionInicialTextoXP, posicionInicialLabelXP, posicionInicialBloquePosicion;
	Vector3 posicionOutBloquePuntos, posicionOut2BloquePuntos, posicionOutTextoClear, posicionOutTextoPerfect, posicionOutBloqueRango, posicionOutRetryClear, posicionOutContinueClear, posicionOutBloquePosicion;
	Vector3 posicionBarraXPLlena, posicionBarraXPVacia, posicionActualBarraXP, posicionFinalSegunPuntosBarraXP;

	public GameObject bloquePuntos;
	public GameObject bloqueRanking;
	public GameObject bloquePosicion;           
	public GameObject canvasClear;

	private Text txtClearPuntos;
	private Text txtPerfectPuntos;
	private Text txtLabelClearXP;
	private Text txtClearXP;
	private Text txtCurrentXP;
	private Text txtNextXP;
	private Text txtCurrentRank;

	private Text txtNextRank;
	private GameObject barraXP;
	private GameObject txtClear;
	private GameObject txtPerfect;
	private GameObject retryClear;
	private GameObject continueClear;

	float tiempoInicialLevelClearInicio;
	float tiempoInicialLevelClearPrteDos;
	float tiempoInicialFinalLevelClear;
	float tiempoInicialScale;
	float tiempoInicialScaleExtra;

	float tiempoInicialEstadoBloquePosiciones;

	float distanciaAnimacionLevelClearClear;	
	float distanciaAnimacionLevelClearPerfect;
	float distanciaAnimacionLevelClearBloquePuntos;
	float distanciaAnimacionLevelClearBloqueRanking;	
	float distanciaAnimacionLevelClearRetry;	
	float distanciaAnimacionLevelClearContinue;
	float distanciaAnimacionBloquePosicion;
	
	GameScene.TipoAnimacionLevelClear tipoAnimacionLevelClear = GameScene.TipoAnimacionLevelClear.Default;
	GameScene.EstadoLevelClear estadoLevelClear = GameScene.EstadoLevelClear.Default;
	
	float tiempoInicioRellenoBarraXP;
	
	int xpAntesClear = 0, puntosInicioRangoActual = 0, puntosInicioRangoSiguiente = 0;
	
	bool heHechoPerfect;
	
	//Arcade

	List<GameScene.ColumnaConLerps> columnasConLerpsGravedad;
	bool tengoCurroGravedad;
	bool tableroLleno;
	
	// utilizaremos esto para eliminar fichas de una en una
	float tiempoUltimoCheckTableroLleno = 0f;
	
	// usado en caso de que haya ficha en la siguiente posicion a la final y que por tanto es necesario recularla un poco
	int numeroPiezaQueCae = 0;	
	bool fichaQueCaeDebeRecularPorCoincidirConFilaMovida = false;
	Casilla.TipoCasilla tipoCasillaFichaQueCaeYDebeRecular;	
	int piezasQueHanCaido = 0;

	bool estoyEnCuentaAtrasArcade = false;
	float tiempoInicioCuentaAtras = 0f;
	public Image imagenCierreRelojArcade;
	
	bool deboDetectarDatosInconsistentes = false;

	bool heCopiadoDatosAntesGravedad = false;
	
	bool mirarSiTableroEstaLimpio = false; // solo lo ponemos a true cuando se ha hechoFinMovimiento, para no perder tiempo mirándolo innecesariamente en otros estados al principio del framde del update
	public Casilla[,] datosTablero;

	GameObject nuevaPieza;
	Vector3 pDestinoCaidaPieza;
	Vector3 pInicioCaidaPieza;
	float distanciaCaida;

	// Si volvemos a intentar llenar el tablero de nuevo no podemos poner piezas verdes. Nos recordaremos del último tipo que pusimos
	// para saber cual ponernos en la bolsa
	int ultimoValorFusion = 2;

	bool heSuperadoMiRecord = false;

	bool fondoTableroAGris = false;
	float tiempoInicioTableroAGris = 0f;

	// Tutos varios

	GameObject ultimaMano;

	private Destellico destello;
	
	NumeritoSube textoBonusClearArcade;
	
	private float tiempoInicialCaidaPieza;
	private float tiempoFinCaidaPieza;
	private int tramoCaidaPiezaActual;
	private int columnaCaidaActual;

	int puntosArcade = 0;	// cargado de los player prefs
	int puntosBonusArcade = 0; // los puntos que conseguiremos por %, por ejemplo.
	int porcentajeBonusArcade = 0; // % del bonus

	float tiempoInicioParadaCaidaPieza = -1f;
	float tiempoEntreChecksTableroLleno = 1f; 
	int piezasSobrantes = 36;

	// SUBESTADO MOSTRAR POSICIÓN

	GameScene.SubestadoMostrarPosicion subestadoMostrarPos; 

	UnityEngine.UI.Text textoMiPosicion;

	GameObject bloqueFakePos; 
	Text posFakeLin1;
	Text posFakeLin2;	
	Text posFakeLin3;
	Text posFakeLin4;
	GameObject bloqueOtros;
	
	Vector3 posicionInicialScoreOtros;
	Vector3 posicionFinalScoreOtros;
	Vector3 posicionInicialBloqueFake;
	Vector3 posicionFinalBloqueFake;
	
	float tiempoInicialMovimientoFake = 0f;
	
	float duracionAnimacionBloqueOtros = 0f;
	/// <summary>
	/// Starts at the slowest fake step, kDuracionMoverUnaPosicionFakeMax.
	/// </summary>
	float duracionMoverUnaPosicionFake = kDuracionMoverUnaPosicionFakeMax; 

	int posicionMiaActual, nuevaPosicion, posicionAnterior;
	
	// CANVAS CONGRATULATIONS
	
	public GameObject canvasCongratulations;
	
	bool estoyEnPlayDeBack = false;	
	Casilla[] estadoInicialMovimiento; 
	
	int futuricosProcesados;

	Solucion solucion;
	public Solucion solucionDePistas;
	Movimiento movimientoActual;
	Movimiento.FuturoGuardado futuricoActual;
	
	/// <summary>
	/// Keeps the Coroutine returned for CoEsperarGatoTutoArcade1; it stays null unless Start
	/// launches the arcade tutorial.
	/// </summary>
	Coroutine corutinaEsperarGatoHabla;
	/// <summary>
	/// Stays false for the first second of the tutorial, becomes true when
	/// CoEsperaParaDejarCancelarTutoArcade1 finishes, and goes back to false when the eight-second
	/// wait ends.
	/// </summary>
	private bool dejoCancelarTutoArcade1 = false;
	
	public GameObject canvasAlerta, canvasTienda, canvasPremium;

	bool deboMostrarCongratulations = false;
	
	public GameObject canvasAgrupaciones;
	
	bool heMostradoAgrupaciones = false;
	bool deboMostrarSegundoMensajeGatoDespuesPlayPista = false;
	bool estoyMostrandoSegundoMensajeGatoDespuesPlayPista = false;

	public GameObject oscuritoGatoHabla;
	public GameObject manoLatirBack;
	/// <summary>
	/// Start sets this only when the back message has been shown fewer than two times overall and
	/// not yet in the current level.
	/// </summary>
	bool puedoPonerMensajeGatoRallaPorBack = false;

	int framesSaltadosRelojitoArcade;
	/// <summary>
	/// Stays 0 on high quality devices; Start sets 11 for normal quality and 5 for low.
	/// </summary>
	int framesQueMeDeboSaltarDeRelojitoArcade = 0;

	/// <summary>
	/// Fall speed grows linearly with the pieces that have fallen. For example, after 5 pieces it
	/// is 2 + 5 × 0.2 = 3.
	/// </summary>
	private float VelocidadCaida {
		get {
			float velocidad = velocidadCaida;
			velocidad += piezasQueHanCaido * kIncrementoBaseVelocidadCaida;
			return velocidad;
		}
	}

	/// <summary>
	/// In the arcade scene the end-of-move speed also grows per piece: after 5 pieces it is 10 + 5
	/// × 0.2 = 11. Every other scene always gets the flat 10.
	/// </summary>
	private float VelocidadCaidaFinMovimiento {
		get {
			if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade) {
				float velocidad = velocidadCaidaFinMovimiento;
				velocidad += piezasQueHanCaido * kIncrementoBaseVelocidadCaida;
				return velocidad;
			}
			return velocidadCaidaFinMovimiento;
		}
	}

/// <summary>
/// On pause, the home menu opens with buttons disabled, except during a purchase or while the
/// no-hints state is active. On resume, the frame rate is applied again and the banner may be
/// hidden if the home menu is showing.
/// </summary>
void OnApplicationPause (bool pauseStatus){
	if (pauseStatus) {
		if (!GameManager.instance.estoyComprando && estadoPartidaActual != EstadoPartida.EstadoPartidaNoHayPistas) {
			puedoClickarUnBoton = false;
			MostrarMenuHome ();
		}
	} else {
		// Uses the same rule as Awake: 30 fps on low quality devices and 60 on all others.
		if (CalidadManager.CalidadSegunDispositivo () == CalidadManager.Calidad.baja) {
			Application.targetFrameRate = 30;
		} else {
			Application.targetFrameRate = 60;
		}

		if (estadoPartidaActual == EstadoPartida.EstadoPartidaMenuHome) {
			GameManager.instance.OcultarBannerSiDebo ();
		}
	}
}

	//Inicio

void Start (){
	// Only high quality gets 0; normal and low quality both get 5.
	if (CalidadManager.CalidadSegunDispositivo() == CalidadManager.Calidad.alta) {
		framesUINoCalculados = 0;
	} else {
		framesUINoCalculados = 5;
	}

	GameManager.instance.estoyEnGame = true;

	// SetupHome runs for every scene type before any scene-specific setup.
	SetupHome ();
	
	if(GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria) {
		// La escena del randkcing de los mundos tiene un shop raro, hacemos que el contenido de alertas lo tenga como si fuera el pista
		// pero en realidad no usa nada de esto
		SetupCanvasPistas (); 
		// Premium players and world 1 get the backs counter hidden. Otherwise both aspect-ratio
		// variants of the text receive the count, and the 9:16 branch below switches which variant
		// is visible.
		if (GameManager.instance.JuegoPremium () || GameManager.instance.mundoActual == 1) {
			canvasInGame.transform.Find ("txtNumBacks").gameObject.SetActive (false);
		} else {
			canvasInGame.transform.Find ("txtNumBacks/txtNumBacks_3_4_and_2_3").GetComponent<Text> ().text = GameManager.instance.backsQueTengo.ToString ();
			canvasInGame.transform.Find ("txtNumBacks/txtNumBacks_9_16").GetComponent<Text> ().text = GameManager.instance.backsQueTengo.ToString ();
		
		}
	}

	// On 3:4 screens the ranking and points containers are shrunk to 0.9 and 0.8 so the level
	// clear panel fits.
	if (GameManager.instance.miAspectRatio == GameManager.AspectRatio.AspectRatio_3_4) {
		bloqueRanking.transform.Find("contenedor").localScale = new Vector3(0.9f, 0.9f, 0.9f);
		bloquePuntos.transform.Find("contenedor").localScale = new Vector3(0.8f, 0.8f, 0.8f);
	}

	if(GameManager.instance.miAspectRatio == GameManager.AspectRatio.AspectRatio_9_16) {
		top.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
		top.transform.Find("labelMax/labelMax_9_16").gameObject.SetActive(true);
		top.transform.Find("labelMax/labelMax_3_4_and_2_3").gameObject.SetActive(false);

		if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria) {
			canvasInGame.transform.Find ("txtNumBacks/txtNumBacks_3_4_and_2_3").gameObject.SetActive (false);
			canvasInGame.transform.Find ("txtNumBacks/txtNumBacks_9_16").gameObject.SetActive (true);
			top.transform.Find ("bocataTutorial").localScale = new Vector3 (0.9f, 0.9f, 0.9f);

			// The close button moves to the x of valueBestMoves, and btnBack is mirrored to the
			// other side at the same height. For example, with a 1080-pixel-wide screen and the
			// text at x = 900, btnBack lands at x = 180.
			Vector3 dondeEstaTextoMaximo = top.transform.Find ("valueBestMoves").position;

			Transform botonCerrarCanvasPista = canvasInGame.transform.Find ("btnCruz");
			botonCerrarCanvasPista.position = new Vector3 (dondeEstaTextoMaximo.x, botonCerrarCanvasPista.position.y, botonCerrarCanvasPista.position.z);
			float x = Screen.width - dondeEstaTextoMaximo.x;
			canvasInGame.transform.Find ("btnBack").position = new Vector3 (x, botonCerrarCanvasPista.position.y, botonCerrarCanvasPista.position.z);
		} else {
			// In the arcade scene on 9:16 screens, the hanging cat inside the mask is lined up
			// horizontally with the clock.
			Transform gatoColgadoComoMascara = mascaraGatoExtraTime.transform.Find("tuto-extratime");
			Transform reloj = top.transform.Find("reloj");
			gatoColgadoComoMascara.position = new Vector3(reloj.position.x, gatoColgadoComoMascara.position.y, gatoColgadoComoMascara.position.z);
		
			bocataTutoArcade.transform.localScale = new Vector3 (0.9f, 0.9f, 0.9f);
		}
	}

	// SetupLevelClear runs after the aspect-ratio scaling above has been applied to the ranking
	// and points blocks.
	SetupLevelClear ();

	if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria) {
		if (Debugs.IndicarBotonesDebug) {
			canvasInGame.transform.Find ("debug").gameObject.SetActive (true);
		}
	}

	// destello is looked up in every scene, not only in arcade.
	destello = canvasInGame.transform.Find ("destelloBlanco").GetComponent<Destellico> ();
	
	if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade) {
										
		textoBonusClearArcade = canvasInGame.transform.Find ("txtBonusClear").GetComponent<NumeritoSube> ();
		
		gatoColgado = mascaraGatoExtraTime.transform.Find ("tuto-extratime").gameObject;
		posicionFinalGatoTutoBaja = gatoColgado.transform.position;		
		
		// Escondo al gato colgado bien escondido, por arriba de la pantalla		
		float factorEscala = GameManager.instance.CalcularFactorEscala(canvasInGame.GetComponent<CanvasScaler>());
		float alturaGato = gatoColgado.transform.Find("gato").GetComponent<RectTransform>().rect.height;
		posicionInicioGatoTutoBaja = new Vector3(posicionFinalGatoTutoBaja.x, posicionFinalGatoTutoBaja.y + alturaGato / factorEscala, posicionFinalGatoTutoBaja.z);
		// The final position is captured before the cat is moved, so the later drop animation
		// knows where to stop.
		gatoColgado.transform.position = posicionInicioGatoTutoBaja;
		
		// The mask is switched off only after both positions are recorded.
		mascaraGatoExtraTime.SetActive(false);
	} 

	if (GameManager.instance.deboMostrarAlertaFB) {
		// The flag is cleared and the alert is registered as shown before it is displayed, so the
		// alert appears once per request.
		GameManager.instance.deboMostrarAlertaFB = false;
		GameManager.instance.HeMostradoAlertaPistasEnFB ();		
		MostrarAlerta (LanguageManager.instance.DameTexto ("consiguePistasEnFB"), TipoAlertaActual.alertaFB);		
	}

	if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade) {
		if (GameManager.instance.DeboMostrarTutorialArcade ()) {

			Text textoTuto = bocataTutoArcade.transform.Find ("txtTuto").GetComponent<Text> ();
			
			// For Japanese, Chinese and Korean, best fit is turned off and the size is fixed at
			// 20.
			if(LanguageManager.instance.idiomaActual == "Japanese" || LanguageManager.instance.idiomaActual == "Chinese" || LanguageManager.instance.idiomaActual == "Korean") {
				textoTuto.resizeTextForBestFit = false;
				textoTuto.fontSize = 20;
			}

			// The three help lines are joined with newlines into one bubble text.
			textoTuto.text = LanguageManager.instance.DameTexto ("helpArcadeLin1") + "\n" + LanguageManager.instance.DameTexto ("helpArcadeLin2") + "\n" + LanguageManager.instance.DameTexto ("helpArcadeLin3");

			// The tutorial flags are set and buttons disabled before the coroutines start.
			// Cancelling becomes possible only after the one-second coroutine finishes, and the
			// bubble closes by itself after eight seconds.
			estoyMostrandoTutoArcade = true;
			puedoClickarUnBoton = false;
		
			bocataTutoArcade.SetActive (true);
			corutinaEsperarGatoHabla = StartCoroutine(CoEsperarGatoTutoArcade1 ());
			StartCoroutine (CoEsperaParaDejarCancelarTutoArcade1 ());
		}
	}
	
	// A fresh Solucion is created on every Start, in every scene.
	solucion = new Solucion();

	duracionAudioRewind = AudioManager.SharedInstance.DuracionAudio(kPathAudioRewind);

	if(GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria) {
		// Only the story scene reads the animated solution. The debug block below also requires
		// solucionDePistas to be non-null before it calls CalculaAgrupaciones.
		LeerSolucionAnimada();
	}

	if (Debugs.TextosFusiones && GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria && solucionDePistas != null) {
		canvasInGame.transform.Find ("txtAgrupaciones").gameObject.SetActive (true);
		Solucion.Agrupaciones agrupaciones = solucionDePistas.CalculaAgrupaciones ();

		canvasInGame.transform.Find ("txtAgrupaciones").GetComponent<Text> ().text = "F.- {2} => " + agrupaciones.totalFusionesDos + ", {3} => " + agrupaciones.totalFusionesDeTres + ", {4} => " + agrupaciones.totalFusionesDeCuatro + ", {5} => " + agrupaciones.totalFusionesDeCinco + ", {6} => " + agrupaciones.totalFusionesDeSeis;
	}
	
	// The request flag is cleared and the shown-counter increased before the stuck-cat message is
	// displayed.
	if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria && GameManager.instance.deboMostrarMensajeGatoAtascadoPorReinicioDeJuego) {
		GameManager.instance.deboMostrarMensajeGatoAtascadoPorReinicioDeJuego = false;
		GameManager.instance.SumaMensajeGatoAtascadoMostrado ();
		MostrarMensajeGatoAtascado ();
	}
	
	int vecesQueHeMostradoMensajeBack = GameManager.instance.VecesQueHeMostradoMensajeBack ();
	
	// The back hint is armed only if it has been shown fewer than two times overall and not yet in
	// this level.
	if (vecesQueHeMostradoMensajeBack < 2) {
		bool heMostradoTextoBackEnNivelActual = GameManager.instance.HeMostradoTextoBackEnNivelActual ();

		if(!heMostradoTextoBackEnNivelActual) {
			puedoPonerMensajeGatoRallaPorBack = true;
		}
	}

	// High quality matches neither branch, so framesQueMeDeboSaltarDeRelojitoArcade stays 0 there.
	CalidadManager.Calidad calidadActual = CalidadManager.CalidadSegunDispositivo();

	if (calidadActual == CalidadManager.Calidad.normal) {
		framesQueMeDeboSaltarDeRelojitoArcade = 11; // quiero que haga 5 checkeos por segundo
	} else if (calidadActual == CalidadManager.Calidad.baja) {
		framesQueMeDeboSaltarDeRelojitoArcade = 5;
	}

	// Falling leaves stay enabled on every quality level except low.
	if (CalidadManager.CalidadSegunDispositivo () == CalidadManager.Calidad.baja) {
		caidaHojitas = false;
	}
}
// El bocata del gato se queda mientras habla; luego se esconde y devuelve los botones. Un toque lo
// corta antes en cuanto CoEsperaParaDejarCancelarTutoArcade1 lo deja (Update en GameScene.UpdateYGravedad).
IEnumerator CoEsperarGatoTutoArcade1 (){
	// The tutorial is marked as shown before the wait, so it counts even if the player cancels it
	// early.
	GameManager.instance.MarcarTutorialArcadeMostrado ();
	// After eight seconds, cancelling is blocked again, the bubble is hidden and button clicks are
	// allowed again.
	yield return new WaitForSeconds (8f);
	dejoCancelarTutoArcade1 = false;
	bocataTutoArcade.SetActive (false);
	estoyMostrandoTutoArcade = false;
	puedoClickarUnBoton = true;
}
/// <summary>
/// Waits one second and then sets dejoCancelarTutoArcade1, so a tap in the first second cannot
/// close the bubble.
/// </summary>
IEnumerator CoEsperaParaDejarCancelarTutoArcade1 (){
	yield return new WaitForSeconds (1f);
	dejoCancelarTutoArcade1 = true;
}
/// <summary>
/// Sets the frame rate with the same quality rule used on resume, publishes the static instance and
/// prepares the fusion flags before any Start runs.
/// </summary>
void Awake (){
	if (CalidadManager.CalidadSegunDispositivo () == CalidadManager.Calidad.baja) {
		Application.targetFrameRate = 30;
	} else {
		Application.targetFrameRate = 60;
	}

	instance = this;
	// The two flags are cleared explicitly; they are read as the fusion sound markers.
	fusionesIndicadas = new bool[2];
	fusionesIndicadas[0] = false;
	fusionesIndicadas[1] = false;
}
}
