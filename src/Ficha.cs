/*
 * Drives the on-screen life of one board piece in Unity. It holds the piece's cell data in
 * casillica and builds sprite names from that cell's value, looking them up in dictionaries owned
 * by SpritesManager. Update is the central loop: each frame it starts a requested cry, schedules
 * one idle coroutine at a time while the game waits for a move, keeps crush and fusion frames
 * cycling while the piece moves, and animates the breathing scale. Breathing and the plain sprite
 * are shown in turn, never together: MostrarGraficosRespirar hides the main SpriteRenderer and
 * activates bloqueRespirar, and MostrarGraficosFichaNormal does the reverse. The flags
 * deboRespirar, animacionIdleProgramada, estoyHaciendoTonteriaIdle and estoyLlorando are shared
 * between Update and the coroutines, and they gate one another.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ficha : MonoBehaviour{

	/// <summary>
	/// Set through MiEstadoFicha. Only EstadoFichaDefault lets Update schedule idles and run
	/// breathing. The hello coroutine only draws its frames during
	/// EstadoFichaEnAnimacionesFinMovimiento.
	/// </summary>
	public enum EstadoFicha
	{
		EstadoFichaDefault,
		EstadoFichaEnMovimiento,
		EstadoFichaEnAnimacionesFinMovimiento
	}

	/// <summary>
	/// Quieto, Up and Down each last one frame: they record a start time and the scale range, then
	/// hand over to Subiendo or Bajando, which do the interpolation.
	/// </summary>
	private enum EstadoRespiracion
	{
		EstadoRespiracionQuieto,
		EstadoRespiracionSubiendo,
		EstadoRespiracionUp,
		EstadoRespiracionBajando,
		EstadoRespiracionDown
	}

	/// <summary>
	/// With Default, Update picks a random idle (blink or generic). The Suma and Fusion values make
	/// Update run a look-in-a-direction animation instead, through ProgramarAnimacionMiraditasIdle.
	/// </summary>
	public enum TipoIdle
	{
		TipoIdleDefault,
		TipoIdleMiroArribaAbajoEnFusion,
		TipoIdleMiroDerechaIzquierdaEnFusion,
		TipoIdleMiroArribaEnSuma,
		TipoIdleMiroAbajoEnSuma,
		TipoIdleMiroDerechaEnSuma,
		TipoIdleMiroIzquierdaEnSuma,
		TipoIdleMiroArribaEnFusion,
		TipoIdleMiroAbajoEnFusion,
		TipoIdleMiroDerechaEnFusion,
		TipoIdleMiroIzquierdaEnFusion
	}

	private TipoIdle miTipoIdle;

	public TipoIdle MiTipoIdle
	{
		get { return miTipoIdle; }
		// Default is always accepted. Any other value is accepted only while the current value is
		// not one of the six Fusion types, so a Fusion look stays in place until it is reset to
		// Default. Example: while the value is TipoIdleMiroArribaEnFusion, assigning
		// TipoIdleMiroAbajoEnSuma is ignored.
		set 
		{
			if(value == TipoIdle.TipoIdleDefault)
			{
				miTipoIdle = value;
			}
			else 
			{
				bool yoSoyIdleFusion = miTipoIdle == TipoIdle.TipoIdleMiroAbajoEnFusion ||
					miTipoIdle == TipoIdle.TipoIdleMiroArribaEnFusion ||
					miTipoIdle == TipoIdle.TipoIdleMiroDerechaEnFusion ||
					miTipoIdle == TipoIdle.TipoIdleMiroIzquierdaEnFusion ||
					miTipoIdle == TipoIdle.TipoIdleMiroArribaAbajoEnFusion ||
					miTipoIdle == TipoIdle.TipoIdleMiroDerechaIzquierdaEnFusion;

				if(!yoSoyIdleFusion)
				{
					miTipoIdle = value;
				}
			}
		}
	}

	/// <summary>
	/// Update sets this to true when it starts SufrirAplastamiento, and that coroutine clears it,
	/// so at most one crush-frame step is pending at a time.
	/// </summary>
	public bool animacionAplastamientoProgramada = false;
	/// <summary>
	/// Frame counter shared by both crush families. It wraps 1..2 for "aplastamiento" sprites and
	/// 1..3 for "fusion" sprites.
	/// </summary>
	private int frameAplastamientoActual = 1;
	private bool deboRespirarUp = true;

	/// <summary>
	/// Handle kept so that entering EstadoFichaEnMovimiento can stop an ongoing hello animation.
	/// </summary>
	private Coroutine coRutinaHello;
	/// <summary>
	/// Holds the most recent link of the self-restarting cry coroutine, so that DejarDeLlorar stops
	/// the live one.
	/// </summary>
	private Coroutine coRutinaLlorar;

	private EstadoFicha estadoFicha;

	public EstadoFicha MiEstadoFicha
	{
		get 
		{ 
			return estadoFicha; 
		}
		// Setting Default leaves the graphics alone; Update restarts breathing later if the game
		// is waiting for a move. Any other state puts the plain sprite back and stops breathing
		// first. Only EnMovimiento also stops the hello coroutine.
		set
		{
			if(value == EstadoFicha.EstadoFichaDefault)
			{
				if(estadoFicha != EstadoFicha.EstadoFichaDefault)
				{
					estadoFicha = value;
				}
			}
			else 
			{
				if(value == EstadoFicha.EstadoFichaEnMovimiento)
				{
					if(coRutinaHello != null)
					{
						StopCoroutine(coRutinaHello);
						coRutinaHello = null;
					}
				}

				MostrarGraficosFichaNormal();
				deboRespirar = false;
				estadoFicha = value;
			}
		}
	}

	/// <summary>
	/// The piece's cell data. valor is -1 for an empty cell and 0 for zero pieces and walls. Most
	/// sprite and animation methods return early when valor is 0 or less.
	/// </summary>
	public Casilla casillica = new Casilla();

	/// <summary>
	/// Sprites keyed by names built from valor, for example "num3", "3-idle-2_1" or
	/// "3-respira-cuerpo".
	/// </summary>
	private Dictionary<string, Sprite> juegoBase;

	/// <summary>
	/// True from the moment Update starts an idle coroutine until that coroutine ends or is
	/// stopped. It stops Update from scheduling a second one.
	/// </summary>
	private bool animacionIdleProgramada = false;
	/// <summary>
	/// The first blink or generic idle waits within the initial window (0 to 30 s) rather than the
	/// regular one (8 to 40 s).
	/// </summary>
	public bool esMiPrimeraAnimacion = true;
	private Coroutine corutinaAnimacion;

	/// <summary>
	/// Alternates between 0 and 1. CoLlorar adds 1 to it, so the cry sprites used are "N-llora_1"
	/// and "N-llora_2".
	/// </summary>
	private int frameLlorar = 1;

	private const int minimoTiempoEntreAnimacionesInicial = 0;	//LA PRIMERA ANIMACION POSIBLE EN LOS 30 SEGUNDOS AL PRINCIPIO
	private const int maximoTiempoEntreAnimacionesInicial = 30000;	//LA PRIMERA ANIMACION POSIBLE EN LOS 30 SEGUNDOS AL PRINCIPIO
	/// <summary>
	/// These waits are drawn with Random.Range over ints, so the maximum is excluded. The result is
	/// divided by 1000 before it reaches WaitForSeconds.
	/// </summary>
	private const int minimoTiempoEntreAnmaciones = 8000;//EN MILESIMAS//TIEMPO MÍNIMO ENTRE ANIMACIONES//8 SEGUNDOS
	private const int maximoTiempoEntreAnimaciones = 40000;//EN MILESIMAS//TIEMPO MÁXIMO ENTRE ANIMACIONES//40 SEGUNDOS

	/// <summary>
	/// FrameAnimacionComerSegunDelta uses this as the end of its rising segment, and
	/// inicioTercerTramoComer as the start of its last segment.
	/// </summary>
	public const float finTramoPegarse = 0.4f;//PRIMER TRAMO DE LA ANIMACION DE A COMER//PEGARSE CON
	public const float finPrimerTramoComer = 0.4f;//PRIMER TRAMO DE LA ANIMACION DE A COMER
	public const float inicioTercerTramoComer = 0.6f;//TERCER TRAMO DE LA ANIMACION COMER
	public const float reduccionFinTramo = 0.5f;//// REDUCCION AL FINAL DE CADA TRAMO

	public const float pendienteScaleZero = -2.4999998f;//PENDIENTE PARA EL SCALE DE LA ANIMACION COMER

	public const float movimientoAbsorcionH = 0.4f;//MOVIMIENTO ABSORCION HORIZONTAL
	public const float pendienteMovimientoAbsorcionH = 1.9999999f;//PENDIENTE MOVIMIENTO ABSORCION HORIZONTAL

	public const float movimientoAbsorcionV = 0.4f;//MOVIMIENTO ABSORCION VERTICAL
	public const float pendienteMovimientoAbsorcionV = 1.9999999f;//PENDIENTE MOVIMIENTO ABSORCION VERTICAL

	/// <summary>
	/// For Suma idles this toggles on each scheduling, so the fixed stare alternates with a random
	/// idle.
	/// </summary>
	private bool estoyMirandoFijamente= false;

	/// <summary>
	/// One cached wait object, reused for every hello frame (0.05 s each).
	/// </summary>
	private WaitForSeconds esperaHello = new WaitForSeconds(0.05f);
	public int identificadorFicha;

	/// <summary>
	/// The breathing layer. Awake expects it to have the children "auxiliar", "auxiliar/cuerpo" and
	/// "patas". Only "auxiliar" is scaled, and the cry sprites go onto "cuerpo".
	/// </summary>
	public GameObject bloqueRespirar;
	private GameObject cuerpoRespirar;
	private GameObject patasRespirar;
	private GameObject auxiliarEscalarCuerpo;

	private float tiempoInicioRespirarUp;
	private float tiempoInicioRespirarDown;

	/// <summary>
	/// True while the breathing layer is shown and Update animates its scale. Anything that clears
	/// it should also call MostrarGraficosFichaNormal so the plain sprite comes back.
	/// </summary>
	private bool deboRespirar = false;

	/// <summary>
	/// Bounds of the current breathing lerp, rewritten at each phase change.
	/// </summary>
	private float escaladoInicial;
	private float escaladoFinal;

	private EstadoRespiracion estadoRespiracion = EstadoRespiracion.EstadoRespiracionQuieto;

	/// <summary>
	/// True while an idle animation is actually drawing frames, that is, after its initial wait.
	/// While it is true, Update does not restart breathing.
	/// </summary>
	public bool estoyHaciendoTonteriaIdle = false;

	/// <summary>
	/// Needs SpritesManager.instance to exist already, because the sprite dictionary is captured
	/// here once.
	/// </summary>
	private void Awake()
	{
		juegoBase = SpritesManager.instance.juegoBase;

		cuerpoRespirar = bloqueRespirar.transform.Find("auxiliar/cuerpo").gameObject;
		patasRespirar = bloqueRespirar.transform.Find("patas").gameObject;
		auxiliarEscalarCuerpo = bloqueRespirar.transform.Find("auxiliar").gameObject;

		// Delays the first breathing by a random 0.2 to 0.4 s per piece.
		StartCoroutine(ArranqueRespirarAleatorio());
	}

	private void Update()
	{
		// Nothing animates in the level editor scene.
		if(GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoLevelEditor)
		{
			return;
		}

		// Empty cells, zero pieces and walls get no idle, cry, crush or breathing handling.
		if(casillica.valor <= 0)
		{
			return;
		}

		// Takes the request made by LlorarSiPuedo. Any idle coroutine is stopped and its flags
		// cleared. estoyLlorando then keeps new idles from being scheduled until the cry ends.
		if(deboLlorar)
		{
			deboLlorar = false;

			if(corutinaAnimacion != null)
			{
				StopCoroutine(corutinaAnimacion);
				animacionIdleProgramada = false;
				estoyHaciendoTonteriaIdle = false;
			}

			estoyLlorando = true;

			coRutinaLlorar = StartCoroutine(CoLlorar());
		}

		bool scenaEstadoPartidaEsperandoMovimiento = GameScene.instance.estadoPartidaActual == GameScene.EstadoPartida.EstadoPartidaEsperandoMovimiento;

		//PROGRAMAR ANIMACION IDLE
		if(!animacionIdleProgramada && estadoFicha == EstadoFicha.EstadoFichaDefault && scenaEstadoPartidaEsperandoMovimiento && !estoyLlorando)
		{
			if(miTipoIdle == TipoIdle.TipoIdleDefault)
			{
				ProgramarAnimacionRandomIdle();
			}
			else 
			{
				ProgramarAnimacionMiraditasIdle();
			}
			animacionIdleProgramada = true;
		}
		// While moving, if the sprite already belongs to a crush or fusion family (set by
		// PonerSpriteAplastadoSegunFicha), a new frame step is queued as soon as the previous one
		// clears the flag. The frames therefore advance about every 0.05 s.
		if(estadoFicha == EstadoFicha.EstadoFichaEnMovimiento)
		{
			if(!animacionAplastamientoProgramada)
			{
				var myRenderer = gameObject.GetComponent<SpriteRenderer>();
				if(myRenderer.sprite != null)
				{
					if(myRenderer.sprite.name.Contains("aplastamiento") || myRenderer.sprite.name.Contains("fusion"))
					{
						animacionAplastamientoProgramada = true;
						StartCoroutine(SufrirAplastamiento());
					}
				}
			}
		}

		// Breathing resumes once an idle has finished, under the same conditions the idle
		// scheduler uses.
		if(!deboRespirar)
		{
			if(scenaEstadoPartidaEsperandoMovimiento && estadoFicha == EstadoFicha.EstadoFichaDefault && !estoyHaciendoTonteriaIdle && casillica.valor > 0)
			{
				MostrarGraficosRespirar();
				estadoRespiracion = EstadoRespiracion.EstadoRespiracionQuieto;
				deboRespirar = true;
			}
		}

		if(estadoFicha == EstadoFicha.EstadoFichaDefault)
		{
			if(deboRespirar)
			{
				if(casillica.valor <= 0)
				{
					return;
				}

				// Speed is 0.05 scale units per second. The first rise, from 1 to 1.025, takes 0.5
				// s. Each later swing between 0.975 and 1.025 covers 0.05 and so takes 1 s.
				// Mathf.Lerp clamps its t, so overshooting holds the end value. Only the Y scale
				// of "auxiliar" changes.
				switch (estadoRespiracion) 
				{
				case EstadoRespiracion.EstadoRespiracionQuieto:
					tiempoInicioRespirarUp = Time.time;
					escaladoInicial = 1f;
					escaladoFinal = 1.025f;
					estadoRespiracion = EstadoRespiracion.EstadoRespiracionSubiendo;
					break;
				case EstadoRespiracion.EstadoRespiracionSubiendo:
					// Example: 0.25 s into the first rise, the distance is 0.0125, which gives t =
					// 0.5 and a scale of 1.0125.
					float distanciaCubierta = (Time.time - tiempoInicioRespirarUp) * 0.05f;
					float porcentajeCompletado = distanciaCubierta / Mathf.Abs(escaladoFinal - escaladoInicial);
					float nuevascalado = Mathf.Lerp(escaladoInicial, escaladoFinal, porcentajeCompletado);
					Vector3 miEscalado = auxiliarEscalarCuerpo.transform.localScale;
					auxiliarEscalarCuerpo.transform.localScale = new Vector3(miEscalado.x, nuevascalado, miEscalado.z);
					if(porcentajeCompletado >= 1.0f)
					{
						estadoRespiracion = EstadoRespiracion.EstadoRespiracionUp;
					}
					break;
				case EstadoRespiracion.EstadoRespiracionUp:
					tiempoInicioRespirarDown = Time.time;
					escaladoInicial = 1.025f;
					escaladoFinal = 0.975f;
					estadoRespiracion = EstadoRespiracion.EstadoRespiracionBajando;
					break;
				case EstadoRespiracion.EstadoRespiracionBajando:
					distanciaCubierta = (Time.time - tiempoInicioRespirarDown) * 0.05f;
					porcentajeCompletado = distanciaCubierta / Mathf.Abs(escaladoFinal - escaladoInicial);
					nuevascalado = Mathf.Lerp(escaladoInicial, escaladoFinal, porcentajeCompletado);
					miEscalado = auxiliarEscalarCuerpo.transform.localScale;
					auxiliarEscalarCuerpo.transform.localScale = new Vector3(miEscalado.x, nuevascalado, miEscalado.z);
					if(porcentajeCompletado >= 1.0f)
					{
						estadoRespiracion = EstadoRespiracion.EstadoRespiracionDown;
					}
					break;
				case EstadoRespiracion.EstadoRespiracionDown:
					tiempoInicioRespirarUp = Time.time;
					escaladoInicial = 0.975f;
					escaladoFinal = 1.025f;
					estadoRespiracion = EstadoRespiracion.EstadoRespiracionSubiendo;
					break;
				default:
					break;
				}    
			}
		}
	}

	/// <summary>
	/// Sets the main renderer's sprite; passing null leaves the piece blank.
	/// </summary>
	public void PonerSprite(Sprite nuevoSprite)
	{
		SpriteRenderer miRenderer = gameObject.GetComponent<SpriteRenderer>();
		miRenderer.sprite = nuevoSprite;
	}

	/// <summary>
	/// Maps fusion values 2..6 to a texture name. Any other value returns string.Empty.
	/// </summary>
	public static string DameNombraTexturaTextoFusion(int valorFusion)
	{
		string nombre = string.Empty;
		switch (valorFusion) 
		{
		case 2:
			nombre = "croa";
			break;
		case 3:
			nombre = "meow";
			break;
		case 4:
			nombre = "grrr";
			break;
		case 5:
			nombre = "brah";
			break;
		case 6:
			nombre = "splash";
			break;
		default:
			break;
		}
		return nombre;
	}

	#region ESTOY COMIENDO Y SIENDOLO******************************************
	/// <summary>
	/// Returns 1 for values one to three and for anything unlisted. Values four, five and six grow
	/// to 1.2, 1.3 and 1.4.
	/// </summary>
	public float MiMultiplicadorEscalaChafar()
	{
		float multi = 1;
		switch (casillica.miTipoCasilla) 
		{
		case Casilla.TipoCasilla.uno:
			break;
		case Casilla.TipoCasilla.dos:
			break;
		case Casilla.TipoCasilla.tres:
			break;
		case Casilla.TipoCasilla.cuatro:
			multi = 1.2f;
			break;
		case Casilla.TipoCasilla.cinco:
			multi = 1.3f;
			break;
		case Casilla.TipoCasilla.seis:
			multi = 1.4f;
			break;
		default:
			break;
		}
		return multi;
	}
	#endregion//*****************************************************************

	/// <summary>
	/// Resets animacionIdleProgramada so that Update can schedule a fresh idle. Nothing happens if
	/// no idle coroutine was ever started.
	/// </summary>
	public void DetenerIdleActual()
	{
		if(corutinaAnimacion != null)
		{
			StopCoroutine(corutinaAnimacion);
			this.animacionIdleProgramada = false;
		}
	}

	/// <summary>
	/// After 0.05 s, moves to the next frame of whichever family the current sprite belongs to.
	/// Example: valor 3 on "aplastamiento" frame 2 wraps to 1, giving "3-aplastamiento_1". The
	/// dictionary indexer throws if the key is absent. Clearing the flag at the end lets Update
	/// queue the next step.
	/// </summary>
	private IEnumerator SufrirAplastamiento()
	{
		yield return new WaitForSeconds(0.05f);

		var myRenderer = gameObject.GetComponent<SpriteRenderer>();
		if(myRenderer != null)
		{
			if(myRenderer.sprite != null)
			{
				if(myRenderer.sprite.name.Contains("aplastamiento"))
				{
					frameAplastamientoActual ++;
					if(frameAplastamientoActual > 2)
					{
						frameAplastamientoActual = 1;
					}

					string nombreSprite = casillica.valor + "-aplastamiento_" + frameAplastamientoActual;
					PonerSprite(juegoBase[nombreSprite]);
				}

				if(myRenderer.sprite.name.Contains("fusion"))
				{
					frameAplastamientoActual ++;
					if(frameAplastamientoActual > 3)
					{
						frameAplastamientoActual = 1;
					}

					string nombreSprite = casillica.valor + "-fusion_" + frameAplastamientoActual;
					PonerSprite(juegoBase[nombreSprite]);
				}
			}
		}

		animacionAplastamientoProgramada = false;
	}

	/// <summary>
	/// Starts frame 1 of the fusion or crush family, but returns early if the sprite is already in
	/// that family, so a running cycle is not reset. The current sprite must be non-null because
	/// its name is read.
	/// </summary>
	public void PonerSpriteAplastadoSegunFicha(bool meEstoyFusionando = false)
	{
		if(casillica.valor <= 0)
		{
			return;
		}

		SpriteRenderer imagen = gameObject.GetComponent<SpriteRenderer>();

		if(meEstoyFusionando) 
		{
			if(imagen.sprite.name.Contains("fusion"))
			{
				return;
			}
			string nombreSprite = casillica.valor + "-fusion_" + 1;
			PonerSprite(juegoBase[nombreSprite]);
		}
		else 
		{
			if(imagen.sprite.name.Contains("aplastamiento"))
			{
				return;
			}
			string nombreSprite = casillica.valor + "-aplastamiento_" + 1;
			PonerSprite(juegoBase[nombreSprite]);		
		}
	}

	/// <summary>
	/// Example: valor 4 selects "num4". The indexer throws if the key is missing.
	/// </summary>
	public void PonerSpriteBasicoSegunFicha()
	{
		if(casillica.valor <= 0)
		{
			return;
		}
		string nombreSprite = "num" + casillica.valor;

		PonerSprite(juegoBase[nombreSprite]);
	}

	/// <summary>
	/// Maps a one-character level code to a cell type. "_" and any unrecognised code become vacio.
	/// </summary>
	public void DefinirTipo(string sTipo) 
	{
		var miTipo = Casilla.TipoCasilla.vacio;
		switch (sTipo) 
		{
		case "_":
			break;
		case "X":
			miTipo = Casilla.TipoCasilla.pared;
			break;
		case "0":
			miTipo = Casilla.TipoCasilla.zero;
			break;
		case "1":
			miTipo = Casilla.TipoCasilla.uno;
			break;
		case "2":
			miTipo = Casilla.TipoCasilla.dos;
			break;
		case "3":
			miTipo = Casilla.TipoCasilla.tres;
			break;
		case "4":
			miTipo = Casilla.TipoCasilla.cuatro;
			break;
		case "5":
			miTipo = Casilla.TipoCasilla.cinco;
			break;
		case "6":
			miTipo = Casilla.TipoCasilla.seis;
			break;
		default:
			break;
		}
		DefinirTipo(miTipo);
	}

	/// <summary>
	/// Unlike DefinirTipo(pared), this also sets the stone sprite, taken from SpritesManager's
	/// "central" entry.
	/// </summary>
	public void DefinirPiedraParaEditor()
	{
		casillica.miTipoCasilla = Casilla.TipoCasilla.pared;
		casillica.tipo = "X";
		casillica.valor = 0;
		casillica.piedra = true;
		casillica.vacia = false;
		var miImagen = gameObject.GetComponent<SpriteRenderer>();
		miImagen.sprite = SpritesManager.instance.piedras["central"];

		//Respirar
		if(deboRespirar)
		{
			deboRespirar = false;
			MostrarGraficosFichaNormal();
		}
	}

	//ESTA FUNCION SOLO **********SE DEBE******** USARSE PARA PONER LAS FICHAS EN SU ESTADO INICIAL
	//OJO CON LOS SPRITES ESPECIALES, QUE ESAS ANIMACIONES NO PUEDEN SER INTERRUMPIDAS, BASICAMENTE ME REFIERO A ANIMACION DE LA FICHA COMIENDO
	public void DefinirTipo(Casilla.TipoCasilla pTipo)
	{
		casillica.miTipoCasilla = pTipo;
		var miImagen = gameObject.GetComponent<SpriteRenderer>();

		switch (pTipo) 
		{
		case Casilla.TipoCasilla.vacio:
			casillica.tipo = "_";
			casillica.valor = -1;
			casillica.piedra = false;
			casillica.vacia = true;
			PonerSprite(null);
			break;
		case Casilla.TipoCasilla.zero:
			casillica.tipo = "0";
			casillica.valor = 0;
			casillica.piedra = false;
			casillica.vacia = false;

			// Zero pieces have a separate sprite when the board uses gravity.
			if(GeneradorTablero.instance.gravedad)
			{
				PonerSprite(juegoBase["num0_gravity"]);
			}
			else 
			{
				PonerSprite(juegoBase["num0"]);
			}

			//Respirar
			if(deboRespirar)
			{
				deboRespirar = false;
				MostrarGraficosFichaNormal();
			}
			break;

		case Casilla.TipoCasilla.uno:
			casillica.tipo = "1";
			casillica.valor = 1;
			casillica.piedra = false;
			casillica.vacia = false;
			PonerSprite(juegoBase["num1"]);
			break;
		case Casilla.TipoCasilla.dos:
			casillica.tipo = "2";
			casillica.valor = 2;
			casillica.piedra = false;
			casillica.vacia = false;
			PonerSprite(juegoBase["num2"]);
			break;
		case Casilla.TipoCasilla.tres:
			casillica.tipo = "3";
			casillica.valor = 3;
			casillica.piedra = false;
			casillica.vacia = false;
			PonerSprite(juegoBase["num3"]);
			break;
		case Casilla.TipoCasilla.cuatro:
			casillica.tipo = "4";
			casillica.valor = 4;
			casillica.piedra = false;
			casillica.vacia = false;
			PonerSprite(juegoBase["num4"]);
			break;
		case Casilla.TipoCasilla.cinco:
			casillica.tipo = "5";
			casillica.valor = 5;
			casillica.piedra = false;
			casillica.vacia = false;
			PonerSprite(juegoBase["num5"]);
			break;
		case Casilla.TipoCasilla.seis:
			casillica.tipo = "6";
			casillica.valor = 6;
			casillica.piedra = false;
			casillica.vacia = false;
			PonerSprite(juegoBase["num6"]);
			break;
		case Casilla.TipoCasilla.pared:
			casillica.tipo = "X";
			casillica.valor = 0;
			casillica.piedra = true;
			casillica.vacia = false;
			break;
		default:
			break;
		}

		// Walls are skipped here, so their breathing sprites are left untouched.
		if(!casillica.piedra)
		{
			if(casillica.vacia || casillica.valor == 0)
			{
				cuerpoRespirar.GetComponent<SpriteRenderer>().sprite = null;
				patasRespirar.GetComponent<SpriteRenderer>().sprite = null;
			}
			else 
			{
				string nombreSpriteCuerpo = casillica.valor + "-respira-cuerpo";
				if(juegoBase.ContainsKey(nombreSpriteCuerpo))
				{
					cuerpoRespirar.GetComponent<SpriteRenderer>().sprite = juegoBase[nombreSpriteCuerpo];
				}
				else if(Debugs.Logs)
				{
					Debug.LogError("Sprite '" + nombreSpriteCuerpo + "' no encontrado :(");
				}

				string nombreSpritePatas= casillica.valor + "-respira-patas";
				if(juegoBase.ContainsKey(nombreSpritePatas))
				{
					patasRespirar.GetComponent<SpriteRenderer>().sprite = juegoBase[nombreSpritePatas];
				}
				else if(Debugs.Logs)
				{
					Debug.LogError("Sprite '" + nombreSpritePatas + "' no encontrado :(");
				}
			}
		}
	}

	#region MI ANIMACION HELLO*******************************************
	/// <summary>
	/// Random.Range over ints excludes 13, so the clip index runs from 1 to 12. Example: valor 3
	/// with index 7 plays "Audio/saludo_3_7".
	/// </summary>
	public void PonerHello()
	{
		coRutinaHello = StartCoroutine(MiAnimacionHello());

		int rand = UnityEngine.Random.Range(1, 13);
		AudioManager.SharedInstance.PonerAudio("Audio/" + "saludo_" + casillica.valor + "_" + rand, 1f);
	}

	/// <summary>
	/// Hello frame count per piece type. Unlisted types get 1 frame.
	/// </summary>
	private int MisCuadrosParaHello()
	{
		var cuadros = 1;

		switch (casillica.miTipoCasilla) 
		{
		case Casilla.TipoCasilla.uno:
			cuadros = 1;
			break;
		case Casilla.TipoCasilla.dos:
		case Casilla.TipoCasilla.tres:
		case Casilla.TipoCasilla.cuatro:
			cuadros = 3;
			break;
		case Casilla.TipoCasilla.cinco:
			cuadros = 7;
			break;
		case Casilla.TipoCasilla.seis:
			cuadros = 5;
			break;
		default:
			break;
		}
		return cuadros;
	}

	/// <summary>
	/// Plays frames 1..n at 0.05 s each. Example: cinco has 7 frames, which takes about 0.35 s.
	/// Frames are drawn only while the state is EstadoFichaEnAnimacionesFinMovimiento. If that
	/// state still holds at the end, the plain sprite returns and the field is set straight to
	/// Default; the property's setter would have done the same for Default.
	/// </summary>
	private IEnumerator MiAnimacionHello()
	{
		int cuadrosParaHello = MisCuadrosParaHello();

		for (int i = 0; i < cuadrosParaHello; i++) 
		{
			int cuadroHello = i + 1;
			if(estadoFicha == EstadoFicha.EstadoFichaEnAnimacionesFinMovimiento)
			{
				PonerSpriteHelloSegunFicha(cuadroHello);
			}
			yield return esperaHello;
		}

		if(estadoFicha == EstadoFicha.EstadoFichaEnAnimacionesFinMovimiento)
		{
			PonerSpriteBasicoSegunFicha();
		}

		if(estadoFicha == EstadoFicha.EstadoFichaEnAnimacionesFinMovimiento)
		{
			estadoFicha = EstadoFicha.EstadoFichaDefault;
		}
	}

	/// <summary>
	/// If the frame sprite is missing, the error is logged (when logging is on) and the plain
	/// sprite is shown instead.
	/// </summary>
	private void PonerSpriteHelloSegunFicha(int cuadroHello)
	{
		if(casillica.valor <= 0)
		{
			return;
		}

		SpriteRenderer imagen = gameObject.GetComponent<SpriteRenderer>();
		string nombreSprite = casillica.valor + "-hello_" + cuadroHello;

		if(juegoBase.ContainsKey(nombreSprite))
		{
			PonerSprite(juegoBase[nombreSprite]);
		}
		else 
		{
			if(Debugs.Logs)
			{
				Debug.LogError("Falta el sprite:" + nombreSprite);
			}
			PonerSpriteBasicoSegunFicha();
		}
	}
	#endregion**********************************************************+

	#region ANIMACION IDLE DE BLINK
	/// <summary>
	/// Waits a random number of milliseconds first: 8000 to 39999, or 0 to 29999 the first time.
	/// Suma idles use a quarter of that; for example 20000 ms becomes 5 s.
	/// </summary>
	private IEnumerator MiAnimacionIdleDeBlink()
	{
		int minTiempo = minimoTiempoEntreAnmaciones;		//TIEMPO MÍNIMO ENTRE ANIMACIONES
		int maxTiempo = maximoTiempoEntreAnimaciones;		//TIEMPO MÁXIMO ENTRE ANIMACIONES

		//Esto es porque me conviene hacer la primera animacion antes y asi le voy dando vida de una a todo el tablero
		if(esMiPrimeraAnimacion)
		{
			esMiPrimeraAnimacion = false;
			minTiempo = minimoTiempoEntreAnimacionesInicial;
			maxTiempo = maximoTiempoEntreAnimacionesInicial;
		}

		float segundosEspera = UnityEngine.Random.Range(minTiempo, maxTiempo);

		bool estoyEnIdleSuma = miTipoIdle == Ficha.TipoIdle.TipoIdleMiroAbajoEnSuma ||
			miTipoIdle == Ficha.TipoIdle.TipoIdleMiroArribaEnSuma ||
			miTipoIdle == Ficha.TipoIdle.TipoIdleMiroDerechaEnSuma ||
			miTipoIdle == Ficha.TipoIdle.TipoIdleMiroIzquierdaEnSuma;

		if(estoyEnIdleSuma)
		{
			segundosEspera *= 0.25f;
		}

		yield return new WaitForSeconds( segundosEspera/1000 );

		// From here on the idle owns the visuals, so breathing is switched off and the plain
		// sprite is shown.
		estoyHaciendoTonteriaIdle = true;

		deboRespirar = false;
		MostrarGraficosFichaNormal();

		int totalParpadeos = 1;

		// Range(1,100) yields 1..99, so 24 of the 99 outcomes (76..99) add a second blink.
		int chance = UnityEngine.Random.Range(1,100);
		if(chance > 75)
		{
			totalParpadeos++;
		}

		//BLINK
		for (int i = 0; i < totalParpadeos; i++) 
		{
			if(estadoFicha == EstadoFicha.EstadoFichaDefault)
			{
				PonerSpriteDormilonSegunFicha();
			}
			yield return new WaitForSeconds(0.1f);

			if(estadoFicha == EstadoFicha.EstadoFichaDefault)
			{
				PonerSpriteBasicoSegunFicha();
			}
			yield return new WaitForSeconds(0.2f);
		}

		animacionIdleProgramada = false;
		estoyHaciendoTonteriaIdle = false;
	}
	#endregion**************************

	#region ANIMACION IDLE MIRADITA
	/// <summary>
	/// Each look sprite is frame 1 of its family, for example "2-miraUp_1". If the sprite is
	/// missing, the error is only logged and the current sprite stays.
	/// </summary>
	private void PonerSpriteMirarArriba()
	{
		if(casillica.valor <= 0)
		{
			return;
		}

		SpriteRenderer imagen = gameObject.GetComponent<SpriteRenderer>();
		string nombreSprite = casillica.valor + "-miraUp_" + 1;

		if(juegoBase.ContainsKey(nombreSprite))
		{
			PonerSprite(juegoBase[nombreSprite]);
		}
		else 
		{
			if(Debugs.Logs)
			{
				Debug.LogError("Falta el sprite:" + nombreSprite);
			}
		}
	}

	private void PonerSpriteMirarAbajo()
	{
		if(casillica.valor <= 0)
		{
			return;
		}

		SpriteRenderer imagen = gameObject.GetComponent<SpriteRenderer>();
		string nombreSprite = casillica.valor + "-miraDown_" + 1;

		if(juegoBase.ContainsKey(nombreSprite))
		{
			PonerSprite(juegoBase[nombreSprite]);
		}
		else 
		{
			if(Debugs.Logs)
			{
				Debug.LogError("Falta el sprite:" + nombreSprite);
			}
		}
	}

	private void PonerSpriteMirarDerecha()
	{
		if(casillica.valor <= 0)
		{
			return;
		}

		SpriteRenderer imagen = gameObject.GetComponent<SpriteRenderer>();
		string nombreSprite = casillica.valor + "-miraRight_" + 1;

		if(juegoBase.ContainsKey(nombreSprite))
		{
			PonerSprite(juegoBase[nombreSprite]);
		}
		else 
		{
			if(Debugs.Logs)
			{
				Debug.LogError("Falta el sprite:" + nombreSprite);
			}
		}
	}

	private void PonerSpriteMirarIzquierda()
	{
		if(casillica.valor <= 0)
		{
			return;
		}

		SpriteRenderer imagen = gameObject.GetComponent<SpriteRenderer>();
		string nombreSprite = casillica.valor + "-miraLeft_" + 1;

		if(juegoBase.ContainsKey(nombreSprite))
		{
			PonerSprite(juegoBase[nombreSprite]);
		}
		else 
		{
			if(Debugs.Logs)
			{
				Debug.LogError("Falta el sprite:" + nombreSprite);
			}
		}
	}

	/// <summary>
	/// Suma types alternate between a fixed stare and a random idle, using estoyMirandoFijamente.
	/// Fusion types and the two-way looks always stare.
	/// </summary>
	private void ProgramarAnimacionMiraditasIdle()
	{
		bool estoyEnIdleSuma = miTipoIdle == Ficha.TipoIdle.TipoIdleMiroAbajoEnSuma ||
			miTipoIdle == Ficha.TipoIdle.TipoIdleMiroArribaEnSuma ||
			miTipoIdle == Ficha.TipoIdle.TipoIdleMiroDerechaEnSuma ||
			miTipoIdle == Ficha.TipoIdle.TipoIdleMiroIzquierdaEnSuma;

		if(estoyEnIdleSuma)
		{
			if(estoyMirandoFijamente)
			{
				estoyMirandoFijamente = false;
				ProgramarAnimacionRandomIdle();
			}
			else 
			{
				estoyMirandoFijamente = true;
				corutinaAnimacion = StartCoroutine(MiAnimacionMiraditas());
			}
		}
		else 
		{
			corutinaAnimacion = StartCoroutine(MiAnimacionMiraditas());
		}
	}

	/// <summary>
	/// Picks a blink or one of the generic idles. Debugs.ForzarAnimacionIdle, when positive,
	/// overrides the pick.
	/// </summary>
	private void ProgramarAnimacionRandomIdle()
	{
		int totalAnimacionesEspeciales = TotalIdlesDistintos();
		int idleEscogido;

		// Range(1,100) gives 1..99, so 50 of the 99 outcomes (50..99) choose blink. Otherwise the
		// generic idle index runs from 2 up to TotalIdlesDistintos; for mosca that is 2, 3 or 4.
		int porcentajeBlink = UnityEngine.Random.Range(1,100);
		if(porcentajeBlink >= 50)
		{
			idleEscogido = 1;
		}
		else 
		{
			// Range with an int upper bound excludes that bound, so this picks from 2 to total.
			idleEscogido = UnityEngine.Random.Range(2,totalAnimacionesEspeciales + 1);
		}

		if(Debugs.ForzarAnimacionIdle > 0)
		{
			idleEscogido = Debugs.ForzarAnimacionIdle;
		}

		if(idleEscogido == 1)
		{
			corutinaAnimacion = StartCoroutine(MiAnimacionIdleDeBlink());
		}
		else 
		{
			corutinaAnimacion = StartCoroutine(MiAnimacionIdleGenerica(idleEscogido));
		}
	}

	/// <summary>
	/// Unlike blink and generic idles, this has no long initial wait. A single-direction look is
	/// set at once and held. The two-way looks first wait 0.2 to 0.599 s, then show plain, one
	/// side, the other side and plain again, 0.2 s apart.
	/// </summary>
	private IEnumerator MiAnimacionMiraditas()
	{
		estoyHaciendoTonteriaIdle = true;

		deboRespirar = false;
		MostrarGraficosFichaNormal();

		int esperaInicial = UnityEngine.Random.Range(200,600);
		float fEsperaInicial = esperaInicial/1000f;
		float fTiempoEntreMiraditas = 4f;

		//MIRADITA
		switch (miTipoIdle) 
		{
		case TipoIdle.TipoIdleMiroAbajoEnSuma:
		case TipoIdle.TipoIdleMiroAbajoEnFusion:
			if(estadoFicha == EstadoFicha.EstadoFichaDefault)
			{
				PonerSpriteMirarAbajo();
			}
			break;
		case TipoIdle.TipoIdleMiroArribaEnSuma:
		case TipoIdle.TipoIdleMiroArribaEnFusion:
			if(estadoFicha == EstadoFicha.EstadoFichaDefault)
			{
				PonerSpriteMirarArriba();
			}
			break;
		case TipoIdle.TipoIdleMiroDerechaEnSuma:
		case TipoIdle.TipoIdleMiroDerechaEnFusion:
			if(estadoFicha == EstadoFicha.EstadoFichaDefault)
			{
				PonerSpriteMirarDerecha();
			}
			break;
		case TipoIdle.TipoIdleMiroIzquierdaEnSuma:
		case TipoIdle.TipoIdleMiroIzquierdaEnFusion:
			if(estadoFicha == EstadoFicha.EstadoFichaDefault)
			{
				PonerSpriteMirarIzquierda();
			}
			break;
		case TipoIdle.TipoIdleMiroArribaAbajoEnFusion:
			yield return new WaitForSeconds(fEsperaInicial);

			if(estadoFicha == EstadoFicha.EstadoFichaDefault)
			{
				PonerSpriteBasicoSegunFicha();
			}
			yield return new WaitForSeconds(0.2f);

			if(estadoFicha == EstadoFicha.EstadoFichaDefault)
			{
				PonerSpriteMirarArriba();
			}
			yield return new WaitForSeconds(0.2f);

			if(estadoFicha == EstadoFicha.EstadoFichaDefault)
			{
				PonerSpriteMirarAbajo();
			}
			yield return new WaitForSeconds(0.2f);

			if(estadoFicha == EstadoFicha.EstadoFichaDefault)
			{
				PonerSpriteBasicoSegunFicha();
			}
			break;
		case TipoIdle.TipoIdleMiroDerechaIzquierdaEnFusion:
			yield return new WaitForSeconds(fEsperaInicial);

			if(estadoFicha == EstadoFicha.EstadoFichaDefault)
			{
				PonerSpriteBasicoSegunFicha();
			}
			yield return new WaitForSeconds(0.2f);

			if(estadoFicha == EstadoFicha.EstadoFichaDefault)
			{
				PonerSpriteMirarDerecha();
			}
			yield return new WaitForSeconds(0.2f);

			if(estadoFicha == EstadoFicha.EstadoFichaDefault)
			{
				PonerSpriteMirarIzquierda();
			}
			yield return new WaitForSeconds(0.2f);

			if(estadoFicha == EstadoFicha.EstadoFichaDefault)
			{
				PonerSpriteBasicoSegunFicha();
			}
			break;
		default:
			break;
		}

		// The final 4 s hold keeps a single-direction look on screen before the flags are cleared
		// and breathing can resume.
		yield return new WaitForSeconds(fTiempoEntreMiraditas);

		animacionIdleProgramada = false;
		estoyHaciendoTonteriaIdle = false;
	}
	#endregion*****************************************

	#region ANIMACION IDLE GENERICA
	/// <summary>
	/// Uses the same initial wait rules as the blink idle, then plays the chosen idle's frames at
	/// 0.1 s each and finishes on the plain sprite. Example: gato (tres) idle 3 has 3 frames,
	/// "3-idle-3_1" to "3-idle-3_3".
	/// </summary>
	private IEnumerator MiAnimacionIdleGenerica(int idleIdx)
	{
		int minTiempo = minimoTiempoEntreAnmaciones;		//TIEMPO MÍNIMO ENTRE ANIMACIONES
		int maxTiempo = maximoTiempoEntreAnimaciones;		//TIEMPO MÁXIMO ENTRE ANIMACIONES

		//Esto es porque me conviene hacer la primera animacion antes y asi le voy dando vida de una a todo el tablero
		if(esMiPrimeraAnimacion)
		{
			esMiPrimeraAnimacion = false;
			minTiempo = minimoTiempoEntreAnimacionesInicial;
			maxTiempo = maximoTiempoEntreAnimacionesInicial;
		}

		float segundosEspera = UnityEngine.Random.Range(minTiempo, maxTiempo);

		bool estoyEnIdleSuma = miTipoIdle == Ficha.TipoIdle.TipoIdleMiroAbajoEnSuma ||
			miTipoIdle == Ficha.TipoIdle.TipoIdleMiroArribaEnSuma ||
			miTipoIdle == Ficha.TipoIdle.TipoIdleMiroDerechaEnSuma ||
			miTipoIdle == Ficha.TipoIdle.TipoIdleMiroIzquierdaEnSuma;

		if(estoyEnIdleSuma)
		{
			segundosEspera *= 0.25f;
		}

		yield return new WaitForSeconds( segundosEspera/1000 );

		estoyHaciendoTonteriaIdle = true;

		deboRespirar = false;
		MostrarGraficosFichaNormal();

		int cuadrosParaIdle = CuadrosParaIdle(idleIdx);

		//idle
		for (int i = 0; i < cuadrosParaIdle; i++) 
		{
			if(estadoFicha == EstadoFicha.EstadoFichaDefault)
			{
				int cuadroIdle = i + 1;

				if(estadoFicha == EstadoFicha.EstadoFichaDefault)
				{
					PonerSpriteIdleGenericoSegunFicha(idleIdx, cuadroIdle);
				}
			}
			yield return new WaitForSeconds(0.1f);
		}

		if(estadoFicha == EstadoFicha.EstadoFichaDefault)
		{
			PonerSpriteBasicoSegunFicha();
		}

		animacionIdleProgramada = false;
		estoyHaciendoTonteriaIdle = false;
	}

	/// <summary>
	/// Example: valor 5, idle 2, frame 1 gives "5-idle-2_1". A missing frame is logged and replaced
	/// by the plain sprite.
	/// </summary>
	private void PonerSpriteIdleGenericoSegunFicha(int idleIdx, int cuadroIdle)
	{
		if(casillica.valor <= 0)
		{
			return;
		}

		SpriteRenderer imagen = gameObject.GetComponent<SpriteRenderer>();
		string nombreSprite = casillica.valor + "-idle-" + idleIdx + "_" + cuadroIdle;

		if(juegoBase.ContainsKey(nombreSprite))
		{
			PonerSprite(juegoBase[nombreSprite]);
		}
		else 
		{
			if(Debugs.Logs)
			{
				Debug.LogError("Falta el sprite:" + nombreSprite);
			}
			PonerSpriteBasicoSegunFicha();
		}
	}

	/// <summary>
	/// The closed-eye frame is frame 1 of idle 1. The indexer throws if that sprite is missing.
	/// </summary>
	private void PonerSpriteDormilonSegunFicha()
	{
		if(casillica.valor <= 0)
		{
			return;
		}

		SpriteRenderer imagen = gameObject.GetComponent<SpriteRenderer>();
		string nombreSprite = casillica.valor + "-idle-" + 1 + "_" + 1;
		PonerSprite(juegoBase[nombreSprite]);
	}

	/// <summary>
	/// In this and the following per-type tables, any idle index not listed gets 1 frame.
	/// </summary>
	private int CuadrosParaIdleMosca(int idle)
	{
		var cuadros = 1;
		switch (idle) 
		{
		case 1:
			cuadros = 1;
			break;
		case 2:
			cuadros = 1;
			break;
		case 3:
			cuadros = 1;
			break;
		case 4:
			cuadros = 2;
			break;
		default:
			break;
		}
		return cuadros;
	}

	private int CuadrosParaIdleRana(int idle)
	{
		var cuadros = 1;
		switch (idle) 
		{
		case 1:
			cuadros = 1;
			break;
		case 2:
			cuadros = 7;
			break;
		case 3:
			cuadros = 2;
			break;
		default:
			break;
		}
		return cuadros;
	}

	private int CuadrosParaIdleGato(int idle)
	{
		var cuadros = 1;
		switch (idle) 
		{
		case 1:
			cuadros = 1;
			break;
		case 2:
			cuadros = 2;
			break;
		case 3:
			cuadros = 3;
			break;
		case 4:
			cuadros = 2;
			break;
		default:
			break;
		}
		return cuadros;
	}

	private int CuadrosParaIdleLeon(int idle)
	{
		var cuadros = 1;
		switch (idle) 
		{
		case 1:
			cuadros = 1;
			break;
		case 2:
			cuadros = 2;
			break;
		case 3:
			cuadros = 3;
			break;
		case 4:
			cuadros = 2;
			break;
		default:
			break;
		}
		return cuadros;
	}

	private int CuadrosParaIdleElefante(int idle)
	{
		var cuadros = 1;
		switch (idle) 
		{
		case 1:
			cuadros = 1;
			break;
		case 2:
			cuadros = 3;
			break;
		case 3:
			cuadros = 2;
			break;
		case 4:
			cuadros = 7;
			break;
		default:
			break;
		}
		return cuadros;
	}

	private int CuadrosParaIdleBallena(int idle)
	{
		var cuadros = 1;
		switch (idle) 
		{
		case 1:
			cuadros = 1;
			break;
		case 2:
			cuadros = 3;
			break;
		case 3:
			cuadros = 3;
			break;
		default:
			break;
		}
		return cuadros;
	}

	/// <summary>
	/// Routes to the frame table for the piece type. Empty cells, zero pieces and walls get 1
	/// frame.
	/// </summary>
	public int CuadrosParaIdle(int idle)
	{
		var cuadros = 1;
		switch (casillica.miTipoCasilla) 
		{
		case Casilla.TipoCasilla.uno:
			cuadros = CuadrosParaIdleMosca(idle);
			break;
		case Casilla.TipoCasilla.dos:
			cuadros = CuadrosParaIdleRana(idle);
			break;
		case Casilla.TipoCasilla.tres:
			cuadros = CuadrosParaIdleGato(idle);
			break;
		case Casilla.TipoCasilla.cuatro:
			cuadros = CuadrosParaIdleLeon(idle);
			break;
		case Casilla.TipoCasilla.cinco:
			cuadros = CuadrosParaIdleElefante(idle);
			break;
		case Casilla.TipoCasilla.seis:
			cuadros = CuadrosParaIdleBallena(idle);
			break;
		default:
			break;
		}
		return cuadros;
	}

	/// <summary>
	/// Sets the top of the random generic-idle range in ProgramarAnimacionRandomIdle. Types with no
	/// table return 1, which leaves Range(2,2); with an int range that returns 2.
	/// </summary>
	public int TotalIdlesDistintos()
	{
		var total = 1;
		switch (casillica.miTipoCasilla) 
		{
		case Casilla.TipoCasilla.uno:
			total = 4;
			break;
		case Casilla.TipoCasilla.dos:
			total = 3;
			break;
		case Casilla.TipoCasilla.tres:
			total = 4;
			break;
		case Casilla.TipoCasilla.cuatro:
			total = 4;
			break;
		case Casilla.TipoCasilla.cinco:
			total = 4;
			break;
		case Casilla.TipoCasilla.seis:
			total = 3;
			break;
		default:
			break;
		}
		return total;
	}
	#endregion

	#region ESTADO COMER
	private Dictionary<string, Sprite> DameDiccionarioAnimacionComer()
	{
		return SpritesManager.instance.comer;
	}

	/// <summary>
	/// Builds the eating sprite name from the base name plus the frame number and looks it up in
	/// the eating dictionary. A missing name is only logged, so the previous sprite stays.
	/// </summary>
	public void PonerFrameAnimacionComerSegunDelta(float deltaNormalizado, FuturoCasillas.DireccionMovimiento direccion)
	{
		SpriteRenderer renderer = gameObject.GetComponent<SpriteRenderer>();

		string baseComerSegunCasilla = NombreBaseAnimacionComer(direccion);
		string nuevaAnimComer = baseComerSegunCasilla + FrameAnimacionComerSegunDelta(deltaNormalizado, direccion);

		var spritesComer = DameDiccionarioAnimacionComer();
		if(spritesComer.ContainsKey(nuevaAnimComer))
		{
			PonerSprite(spritesComer[nuevaAnimComer]);
		}
		else 
		{
			if(Debugs.Logs)
			{
				Debug.LogError("No tenemos sprite:" + nuevaAnimComer);
			}
		}
	}

	public int IndiceUltimoFrameComer(FuturoCasillas.DireccionMovimiento direccion) 
	{ 
		return IndiceUltimoFrameComer(casillica.miTipoCasilla, direccion);
	}

	/// <summary>
	/// Returns the zero-based index of the last eating frame. It is 0 for seis and for any unlisted
	/// type, because those cases set nothing.
	/// </summary>
	public int IndiceUltimoFrameComer(Casilla.TipoCasilla tipo, FuturoCasillas.DireccionMovimiento direccion) 
	{ 
		int indice = 0;
		switch (tipo) 
		{
		case Casilla.TipoCasilla.uno:
			indice = IndiceUltimoFrameComerMosca(direccion);
			break;
		case Casilla.TipoCasilla.dos:
			indice = IndiceUltimoFrameComerRana(direccion);
			break;
		case Casilla.TipoCasilla.tres:
			indice = IndiceUltimoFrameComerGato(direccion);
			break;
		case Casilla.TipoCasilla.cuatro:
			indice = IndiceUltimoFrameComerLeon(direccion);
			break;
		case Casilla.TipoCasilla.cinco:
			indice = IndiceUltimoFrameComerElefante(direccion);
			break;
		case Casilla.TipoCasilla.seis:
			break;
		default:
			break;
		}
		return indice;
	}

	public string NombreBaseAnimacionComer(Casilla.TipoCasilla tipoCasilla, FuturoCasillas.DireccionMovimiento direccion)
	{
		string nombre= null;
		switch (tipoCasilla) 
		{
		case Casilla.TipoCasilla.uno:
			nombre = NombreBaseComerMosca(direccion);
			break;
		case Casilla.TipoCasilla.dos:
			nombre = NombreBaseComerRana(direccion);
			break;
		case Casilla.TipoCasilla.tres:
			nombre = NombreBaseComerGato(direccion);
			break;
		case Casilla.TipoCasilla.cuatro:
			nombre = NombreBaseComerLeon(direccion);
			break;
		case Casilla.TipoCasilla.cinco:
			nombre = NombreBaseComerElefante(direccion);
			break;
		case Casilla.TipoCasilla.seis:
			break;
		default:
			break;
		}
		return nombre;
	}

	public string NombreBaseAnimacionComer(FuturoCasillas.DireccionMovimiento direccion) { return NombreBaseAnimacionComer(casillica.miTipoCasilla, direccion);}

	/// <summary>
	/// deltaNormalizado is progress through the eat, from 0 to 1. In [0, 0.4) the frame rises from
	/// 0 to the last index. In [0.4, 0.6) it holds at the last index. From 0.6 on, horizontal moves
	/// ramp back down while vertical moves keep holding. Adding 1 makes the result match the
	/// 1-based sprite names.
	/// </summary>
	public int FrameAnimacionComerSegunDelta(float deltaNormalizado, FuturoCasillas.DireccionMovimiento direccion)
	{
		var maxSpriteComer = IndiceUltimoFrameComer(direccion);
		var esDireccionPositiva = (direccion == FuturoCasillas.DireccionMovimiento.derecha || direccion == FuturoCasillas.DireccionMovimiento.izquierda);

		int frameActual = 0;
		float pendientePrimerTramoY = maxSpriteComer/ (finTramoPegarse);
		float pendienteTercerTramoY = maxSpriteComer / (1 - inicioTercerTramoComer);

		if(deltaNormalizado < finTramoPegarse)
		{
			// Example: mosca horizontal with last index 18 has slope 45, so delta 0.2 gives 9 and
			// frame 10.
			frameActual = (int)(deltaNormalizado * pendientePrimerTramoY);
			frameActual = Mathf.Max(frameActual, 0);
		}
		else if(deltaNormalizado >= finTramoPegarse && deltaNormalizado < inicioTercerTramoComer)
		{
			frameActual = maxSpriteComer;
		}
		else 
		{
			if(esDireccionPositiva)
			{
				// Example: mosca horizontal with slope about 45: delta 0.8 gives about 9, so frame
				// about 10, and delta 1 gives 0, so frame 1.
				frameActual = (int)(deltaNormalizado * -pendienteTercerTramoY + pendienteTercerTramoY);
			}
			else 
			{
				frameActual = maxSpriteComer;
			}
		}

		frameActual += 1;

		return frameActual;
	}

	/// <summary>
	/// Shows the sprite that the per-delta calculation reaches at delta 1: frame 1 for horizontal
	/// moves, and last index + 1 for vertical ones. A missing sprite leaves the current one
	/// unchanged.
	/// </summary>
	public void PonerUltimoFrameAnimacionComer(Casilla.TipoCasilla tipoCasilla, FuturoCasillas.DireccionMovimiento tipoMov)
	{
		var esDireccionPositiva = (tipoMov == FuturoCasillas.DireccionMovimiento.derecha || tipoMov == FuturoCasillas.DireccionMovimiento.izquierda);

		var nuevoSpriteComer = NombreBaseAnimacionComer(tipoCasilla, tipoMov);
		int ultimoFrame = 1;
		if(!esDireccionPositiva)
		{
			ultimoFrame = IndiceUltimoFrameComer(tipoCasilla, tipoMov);
		}
		ultimoFrame += 1;
		nuevoSpriteComer += ultimoFrame;

		var renderer = gameObject.GetComponent<SpriteRenderer>();
		var spritesComer = DameDiccionarioAnimacionComer();

		if(spritesComer.ContainsKey(nuevoSpriteComer))
		{
			PonerSprite(spritesComer[nuevoSpriteComer]);
		}
	}

	/// <summary>
	/// In this and the following base-name methods, left and right share one prefix. Any other
	/// direction returns null.
	/// </summary>
	public string NombreBaseComerMosca(FuturoCasillas.DireccionMovimiento direccion)
	{
		string nombre = null;
		switch (direccion) 
		{
		case FuturoCasillas.DireccionMovimiento.derecha:
		case FuturoCasillas.DireccionMovimiento.izquierda:
			nombre = "MoscaCome_";
			break;
		case FuturoCasillas.DireccionMovimiento.arriba:
			nombre = "MoscaComeUp_";
			break;
		case FuturoCasillas.DireccionMovimiento.abajo:
			nombre = "MoscaComeDown_";
			break;
		default:
			break;
		}
		return nombre;
	}

	public string NombreBaseComerRana(FuturoCasillas.DireccionMovimiento direccion)
	{
		string nombre = null;
		switch (direccion) 
		{
		case FuturoCasillas.DireccionMovimiento.derecha:
		case FuturoCasillas.DireccionMovimiento.izquierda:
			nombre = "ranaCome_";
			break;
		case FuturoCasillas.DireccionMovimiento.arriba:
			nombre = "RANA_comeArriba_";
			break;
		case FuturoCasillas.DireccionMovimiento.abajo:
			nombre = "RANA_comeAbajo_";
			break;
		default:
			break;
		}
		return nombre;
	}

	public string NombreBaseComerGato(FuturoCasillas.DireccionMovimiento direccion)
	{
		string nombre = null;
		switch (direccion) 
		{
		case FuturoCasillas.DireccionMovimiento.derecha:
		case FuturoCasillas.DireccionMovimiento.izquierda:
			nombre = "gatoCome_";
			break;
		case FuturoCasillas.DireccionMovimiento.arriba:
			nombre = "gatoComeUp_";
			break;
		case FuturoCasillas.DireccionMovimiento.abajo:
			nombre = "gatoComeDown_";
			break;
		default:
			break;
		}
		return nombre;
	}

	public string NombreBaseComerLeon(FuturoCasillas.DireccionMovimiento direccion)
	{
		string nombre = null;
		switch (direccion) 
		{
		case FuturoCasillas.DireccionMovimiento.derecha:
		case FuturoCasillas.DireccionMovimiento.izquierda:
			nombre = "leonCome_";
			break;
		case FuturoCasillas.DireccionMovimiento.arriba:
			nombre = "leonComeUp_";
			break;
		case FuturoCasillas.DireccionMovimiento.abajo:
			nombre = "leonComeDown_";
			break;
		default:
			break;
		}
		return nombre;
	}

	public string NombreBaseComerElefante(FuturoCasillas.DireccionMovimiento direccion)
	{
		string nombre = null;
		switch (direccion) 
		{
		case FuturoCasillas.DireccionMovimiento.derecha:
		case FuturoCasillas.DireccionMovimiento.izquierda:
			nombre = "ElefanteCome_";
			break;
		case FuturoCasillas.DireccionMovimiento.arriba:
			nombre = "ElefanteComeUp_";
			break;
		case FuturoCasillas.DireccionMovimiento.abajo:
			nombre = "ElefantComeDown_";
			break;
		default:
			break;
		}
		return nombre;
	}

	/// <summary>
	/// These values are zero-based last indices. Example: 20 upward means the final sprite is
	/// "MoscaComeUp_21".
	/// </summary>
	public int IndiceUltimoFrameComerMosca(FuturoCasillas.DireccionMovimiento direccion)
	{
		int indice = 0;
		switch (direccion) 
		{
		case FuturoCasillas.DireccionMovimiento.derecha:
		case FuturoCasillas.DireccionMovimiento.izquierda:
			indice = 18;
			break;
		case FuturoCasillas.DireccionMovimiento.arriba:
			indice = 20;
			break;
		case FuturoCasillas.DireccionMovimiento.abajo:
			indice = 12;
			break;
		default:
			break;
		}
		return indice;
	}

	public int IndiceUltimoFrameComerRana(FuturoCasillas.DireccionMovimiento direccion)
	{
		int indice = 0;
		switch (direccion) 
		{
		case FuturoCasillas.DireccionMovimiento.derecha:
		case FuturoCasillas.DireccionMovimiento.izquierda:
			indice = 22;
			break;
		case FuturoCasillas.DireccionMovimiento.arriba:
			indice = 7;
			break;
		case FuturoCasillas.DireccionMovimiento.abajo:
			indice = 15;
			break;
		default:
			break;
		}
		return indice;
	}

	public int IndiceUltimoFrameComerGato(FuturoCasillas.DireccionMovimiento direccion)
	{
		int indice = 0;
		switch (direccion) 
		{
		case FuturoCasillas.DireccionMovimiento.derecha:
		case FuturoCasillas.DireccionMovimiento.izquierda:
			indice = 21;
			break;
		case FuturoCasillas.DireccionMovimiento.arriba:
			indice = 26;
			break;
		case FuturoCasillas.DireccionMovimiento.abajo:
			indice = 14;
			break;
		default:
			break;
		}
		return indice;
	}

	public int IndiceUltimoFrameComerLeon(FuturoCasillas.DireccionMovimiento direccion)
	{
		int indice = 0;
		switch (direccion) 
		{
		case FuturoCasillas.DireccionMovimiento.derecha:
		case FuturoCasillas.DireccionMovimiento.izquierda:
			indice = 21;
			break;
		case FuturoCasillas.DireccionMovimiento.arriba:
			indice = 24;
			break;
		case FuturoCasillas.DireccionMovimiento.abajo:
			indice = 15;
			break;
		default:
			break;
		}
		return indice;
	}

	public int IndiceUltimoFrameComerElefante(FuturoCasillas.DireccionMovimiento direccion)
	{
		int indice = 0;
		switch (direccion) 
		{
		case FuturoCasillas.DireccionMovimiento.derecha:
		case FuturoCasillas.DireccionMovimiento.izquierda:
			indice = 9;
			break;
		case FuturoCasillas.DireccionMovimiento.arriba:
			indice = 8;
			break;
		case FuturoCasillas.DireccionMovimiento.abajo:
			indice = 18;
			break;
		default:
			break;
		}
		return indice;
	}
	#endregion******************************************

	#region RESPIRAR
	/// <summary>
	/// Hides the main sprite and shows the breathing layer. Nothing changes if there is no
	/// SpriteRenderer.
	/// </summary>
	private void MostrarGraficosRespirar()
	{
		SpriteRenderer miRenderer = gameObject.GetComponent<SpriteRenderer>();
		if(miRenderer != null)
		{
			miRenderer.enabled = false;
			bloqueRespirar.SetActive(true);
		}
	}

	private void MostrarGraficosFichaNormal()
	{
		SpriteRenderer miRenderer = gameObject.GetComponent<SpriteRenderer>();
		if(miRenderer != null)
		{
			miRenderer.enabled = true;
			bloqueRespirar.SetActive(false);
		}
	}

	/// <summary>
	/// Breathing starts only if, by the end of the 0.2 to 0.399 s wait, the piece still has a
	/// positive value, is in its default state and is not running an idle.
	/// </summary>
	private IEnumerator ArranqueRespirarAleatorio()
	{
		int randomcito= UnityEngine.Random.Range(200,400);
		float tiempoRandom = randomcito/1000f;
		yield return new WaitForSeconds(tiempoRandom);
		if(casillica.valor > 0 && estadoFicha == EstadoFicha.EstadoFichaDefault && !estoyHaciendoTonteriaIdle)
		{
			MostrarGraficosRespirar();
			estadoRespiracion = EstadoRespiracion.EstadoRespiracionQuieto;
			deboRespirar = true;
		}
	}
	#endregion

	#region REGION LLORAR***************************************************

	private bool deboLlorar = false;

	private float tiempoInicioLloro;

	private bool estoyLlorando = false;

	/// <summary>
	/// The start time is refreshed on every call, even while crying, so repeated calls keep a cry
	/// going. A new request is made only when none is running or pending and valor is positive.
	/// </summary>
	public void LlorarSiPuedo()
	{
		tiempoInicioLloro = Time.time;
		if(!estoyLlorando && !deboLlorar)
		{
			if(casillica.valor > 0)
			{
				deboLlorar = true;
			}
		}
	}

	/// <summary>
	/// Stops the current cry link and puts the breathing body sprite back. It does nothing when the
	/// piece is not crying.
	/// </summary>
	public void DejarDeLlorar()
	{
		if(estoyLlorando)
		{
			if(coRutinaLlorar != null)
			{
				StopCoroutine(coRutinaLlorar);
				coRutinaLlorar = null;
			}

			if(casillica.valor > 0)
			{
				string nombreSpriteCuerpo = casillica.valor + "-respira-cuerpo";
				if(juegoBase.ContainsKey(nombreSpriteCuerpo))
				{
					cuerpoRespirar.GetComponent<SpriteRenderer>().sprite = juegoBase[nombreSpriteCuerpo];
				}
				else if(Debugs.Logs)
				{
					Debug.LogError("Sprite '" + nombreSpriteCuerpo + "' no encontrado :(");
				}
			}

			estoyLlorando = false;
		}
	}

	/// <summary>
	/// Each link waits 0.2 s and swaps the breathing body sprite between the two cry frames. It
	/// then either finishes, restoring the body sprite and clearing estoyLlorando, or starts the
	/// next link. The 3 to 5 s limit is drawn again in each link and compared with the total time
	/// since tiempoInicioLloro.
	/// </summary>
	private IEnumerator CoLlorar()
	{
		float fDuracionLlorar = 3f + UnityEngine.Random.Range(0f, 2f);

		yield return new WaitForSeconds(0.2f);

		string keyLloro = casillica.valor + "-llora_" + (frameLlorar + 1);
		if(juegoBase.ContainsKey(keyLloro))
		{
			cuerpoRespirar.GetComponent<SpriteRenderer>().sprite = juegoBase[keyLloro];
		}
		else if(Debugs.Logs)
		{
			Debug.LogError("Sprite '" + keyLloro + "' no encontrado :(");
		}

		frameLlorar += 1;
		frameLlorar = frameLlorar % 2;

		if(Time.time - tiempoInicioLloro > fDuracionLlorar)
		{
			string keyCuerpo = casillica.valor + "-respira-cuerpo";
			if(juegoBase.ContainsKey(keyCuerpo))
			{
				cuerpoRespirar.GetComponent<SpriteRenderer>().sprite = juegoBase[keyCuerpo];
			}
			else if(Debugs.Logs)
			{
				Debug.LogError("Sprite '" + keyCuerpo + "' no encontrado :(");
			}

			estoyLlorando = false;
		}
		else 
		{
			// The handle is replaced so that DejarDeLlorar always stops the link that is currently
			// running.
			coRutinaLlorar = StartCoroutine(CoLlorar());
		}
	}
	#endregion*************************************************************
}
