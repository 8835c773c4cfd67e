/*
 * Keeps the game's persistent player state and shared services on one GameObject that survives
 * scene loads, reached through the static instance. Almost every value lives in PlayerPrefs, under
 * fixed keys or under keys built from the current world and level, so most methods read a key,
 * apply a default, change it and write it back. On Awake the level data is made to exist on disk,
 * parsed and grouped by world. On Start the first level is unlocked, the screen shape is
 * classified, share images are copied and a server reply sets the review state, internal ad and
 * video options. Experience points map to 36 ranks, which fold into 12 rank images and texts with
 * one to three stars.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;
using SimpleJSON;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {

	/// <summary>
	/// Set by HeApretadoBackAndroid and cleared by a coroutine kTiempoMinimoEntreBacksAndroid
	/// seconds later, so callers can ignore back presses that come too close together.
	/// </summary>
	[HideInInspector] public bool heApretadoBackAndroidHacePoco;
	[HideInInspector] public bool heIntentadoConectarConGameCenterEnMenuPrincipal;
	public bool estoyComprando;
	/// <summary>
	/// Length of the back-button lockout in seconds, used only by EsperaParaRePulsarAndroidBack.
	/// </summary>
	private const float kTiempoMinimoEntreBacksAndroid = 0.5f;
	public const float kEsperaBackListoParaEscena = 2f;
	public const int kNivelesPorMundo = 9;
	public const int kMundosPorPagina = 9;
	public const int kMundos = 28;
	public const int kPaginasMundos = 3;
	
	//Constantes no definitivas
	public const int kPosicionesPorDebajoQueIndicaServer = 10;
	
	//keys
	
	private const string keyHeApretadoEnRate = "heapretadorate";
	/// <summary>
	/// PlayerPrefs keys. Level progress is not stored under a constant here: it uses keys of the
	/// form "world-level" built on the fly, such as "1-1", each holding an EstadoNivel value as an
	/// int.
	/// </summary>
	private const string keyVecesQueHePuestoPantallaRate = "vecesquehepuestopantallarate";
	private const string keyMiRango = "miRango";
	private const string keyMisEstrellas = "misEstrellas";
	private const string keyMiXP = "miXP";
	private const string keyPistas = "pistasQueTengo";
	public const string keyBacks = "backs";
	public const string keyPartidasJugadasSinVerVideo = "partidasJugadasSinVerVideo";
	public const string keyTotalPartidasJugadas = "totalpartidasjugadas";
	private const string keyPremium = "premiumjuego";
	private const string keyVecesPulsarBack = "veceshepulsadoback";
	private const string keyMensajeGatoAtascado = "msggatoatascado";
	private const string keyRecord = "keyRecord";
	private const string keyRecord5 = "keyRecord5";
	private const string keyRecord6 = "keyRecord6";
	private const string keyTuto = "tutoMostrado";
	private const string keyTutoArcade = "tutoMostrado-arcade";
	public const string keyNombreUsuario = "username";
	private const string keyIdUsuario = "idusuario";
	//ANÚNCIOS
	public const string keyIdAnuncio = "idanuncio";

	//ANUNCIO FB
	private const string keyAlertaFB = "alertafb";
	/// <summary>
	/// Not read or written by any method in this class.
	/// </summary>
	[HideInInspector] public bool deboMostrarAlertaFB;

	//Miscelánea 
	[HideInInspector] public int backsQueTengo;
	/// <summary>
	/// In-memory copy of the stored hint count. Awake loads it, and PistaUsadaEnNivelActual and
	/// PagarPistaAgrupacionesEnNivelActual decrement this field and persist it without re-reading
	/// PlayerPrefs, so it has to stay in step with the stored value.
	/// </summary>
	[HideInInspector] public int pistasQueTengo;
	/// <summary>
	/// Filled by ActualizaPistasGastadasEnNivelActual from the per-level "pistas-world-level"
	/// counter; it stays 0 while a tutorial is running.
	/// </summary>
	[HideInInspector] public int pistasYaGastadasEnNivelActual;
	[HideInInspector] public bool estoyEnMenuPrincipal;
	[HideInInspector] public bool estoyEnGame;
	[HideInInspector] public bool deboMostrarAnuncioInterno;

	//Variables generales Singleton
	public enum EstadoProcesoRevision
	{
		HePasadoRevision,NoHePasadoRevision,DesconozcoEstado
	}
	#region VARIABLES
	/// <summary>
	/// Singleton reference assigned in Awake; the other methods reach shared state through it or
	/// through the scene singletons GameScene, MenuPrincipalScene and SpritesManager.
	/// </summary>
	public static GameManager instance = null;
	public SocialBaseManager social;
	public LocalNotificationsBaseManager localNotifications;
	public PubliBaseManager publicidad;
	public enum EstadoTutorial
	{
		NoHayTuto,PrimerTableroDoses,PrimerTableroTreses,SegundoTableroSuma,SegundoTableroExplosion
	}
	public EstadoTutorial estadoTuto;
	public int mundoActual;
	public int nivelActual;
	public int ultimaPaginaMundos;
	public int totalNiveles;
	public bool videosActivados = true;
	public enum AspectRatio
	{
		AspectRatio_9_16,AspectRatio_3_4,AspectRatio_2_3
	}
	/// <summary>
	/// Starts as DesconozcoEstado and changes only when the server reply reaches ProcesarGetInfo,
	/// so if the request fails the rate screen and internal ad stay off for the session.
	/// </summary>
	[HideInInspector] public EstadoProcesoRevision estadoProcesoRevision = EstadoProcesoRevision.DesconozcoEstado;
	public AspectRatio miAspectRatio = AspectRatio.AspectRatio_9_16;
	[HideInInspector] public bool deboMostrarNivelesEnPantallaSeleccion;
	
	/// <summary>
	/// Read by the parameterless GuardarIdUsuario, which needs it to be non-null and to hold an
	/// "idUsuario" field.
	/// </summary>
	public JSONNode jsonRanking = null;
	public bool datosRankingDisponibles;
	public int partidasJugadasSinVerVideo;
	public bool deboMostrarMensajeGatoAtascadoPorReinicioDeJuego;

	/// <summary>
	/// Level definitions grouped by the idMundo field of each level, with keys 0 to kMundos-1.
	/// ProcesarDatosJSONNiveles rebuilds it, and both JSON export methods read it.
	/// </summary>
	public Dictionary<int, JSONArray> nivelesParaMundos = new Dictionary<int, JSONArray>();
	/// <summary>
	/// Parsed contents of the Levels file, shared statically and replaced on every
	/// ParsearJSONNiveles call.
	/// </summary>
	public static JSONNode jsonParseado = null;

	/// <summary>
	/// Order in which video providers are tried. Awake sets a default order, and a "sistemaVideos"
	/// value from the server replaces the whole list.
	/// </summary>
	public List<PrioridadVideos> prioridadesVideos;
	public bool envioSoluciones;

	public enum PrioridadVideos
	{
		unityads, tapjoy, chartboost_adcolony
	}
	//LIGA
	[HideInInspector] public int ligaArcade = (int)GeneradorTablero.EscenaJuego.EscenaJuegoHistoria;

	private static Dictionary<string, int> tl;

	//Anuncio interno
	[HideInInspector] public string textoAnuncio = string.Empty;
	[HideInInspector] public string urlAnuncio = string.Empty;
	[HideInInspector] public string idAnuncio = string.Empty;

	#endregion

	#region VIDA_VARIABLE
	/// <summary>
	/// Runs before Start and fixes an order: the Levels file is created if needed, then read, then
	/// split by world, because each step consumes the output of the one before it. Hints are loaded
	/// last so the field matches PlayerPrefs from the first frame.
	/// </summary>
	void Awake()
	{
		//Asignamos las variables del Singleton
		instance = this;
		//Aseguramos la persistencia del GO
		DontDestroyOnLoad (transform.gameObject);

		//Indicamos los sistemas de video que usaremos
		prioridadesVideos = new List<PrioridadVideos> ();
		// Default provider order, used until the server sends its own list.
		prioridadesVideos.Add (PrioridadVideos.tapjoy);
		prioridadesVideos.Add (PrioridadVideos.unityads);
		prioridadesVideos.Add (PrioridadVideos.chartboost_adcolony);

		//Cargamos los niveles
		VerificarEnDiscoJSONNiveles ();
		ParsearJSONNiveles ();
		ProcesarDatosJSONNiveles ();
		pistasQueTengo = DimePistasQueTengo ();

		//Incluimos el DeviceAudioListener
		DeviceAudioListener myDeviceAudioListener = gameObject.AddComponent<DeviceAudioListener> ();
		myDeviceAudioListener.enabled = true;
	}

	/// <summary>
	/// Needs Awake to have run first. The server reply arrives later through the callback, so the
	/// flags it sets are not yet valid while Start is running.
	/// </summary>
	void Start()
	{
		// Ensures that level 1-1 is at least open on a fresh install before any menu reads level
		// states.
		AbrirPrimerNivelSiEsNecesario ();
		CalcularAspectRatio ();
		StartCoroutine (EscribirEnDiscoImagenesParaShare ());
		//Parseamos la info del Server
		ServerManager.SharedInstance.Info ((bool ok, string res) => {
			// A failed request leaves review state, internal ad and video settings at their
			// defaults.
			if(ok)
			{
				//Debug
				if(Debugs.Logs)
				{
					Debug.Log("Rx de servidor *** " + res);
				}

				ProcesarGetInfo(res);
			}
		});
		//DEBUG
		DimeBacksQueMeQuedan ();
	}

	void Update()
	{
	}
	#endregion

	#region VARIABLES_RATE
	
	//Rate
	
	
	public void MarcarRateApretado()
	{
		PlayerPrefs.SetInt(keyHeApretadoEnRate,1);
	}
	
	/// <summary>
	/// Counts how many times the rate screen has been shown. DeboMostrarGatito uses this count to
	/// pick which play-count threshold applies next.
	/// </summary>
	public void HeMostradoRate()
	{
		if(PlayerPrefs.HasKey(keyVecesQueHePuestoPantallaRate))
		{
			int misVecesQueHeMostrado = PlayerPrefs.GetInt(keyVecesQueHePuestoPantallaRate);
			misVecesQueHeMostrado++;
			PlayerPrefs.SetInt(keyVecesQueHePuestoPantallaRate,misVecesQueHeMostrado);
		}
		
		else
		{
			PlayerPrefs.SetInt(keyVecesQueHePuestoPantallaRate,1);
		}
	}
	
	/// <summary>
	/// Decides whether the rate screen should appear. It needs the review to have passed, the
	/// player never to have pressed rate, and the total number of games played to reach the
	/// threshold for the current show count. A debug flag forces true.
	/// </summary>
	public bool DeboMostrarGatito()
	{
		bool deboMostrar = false;
		if(Debugs.MostrarSiempreRate)
		{
			return true;
		}
		bool heApretado = PlayerPrefs.HasKey(keyHeApretadoEnRate);
		bool heRevizado = estadoProcesoRevision == EstadoProcesoRevision.HePasadoRevision;
		bool paso = false;
		// With no game ever recorded, paso stays false and the screen is not shown.
		if(PlayerPrefs.HasKey(keyTotalPartidasJugadas))
		{
			int misVecesQueHeMostrado = 0;
			if(PlayerPrefs.HasKey(keyVecesQueHePuestoPantallaRate))
			{
				misVecesQueHeMostrado = PlayerPrefs.GetInt(keyVecesQueHePuestoPantallaRate);
			}
			int totalPartidas = PlayerPrefs.GetInt(keyTotalPartidasJugadas);
			// Show counts 0, 1 and 2 compare against three increasing thresholds from Environment.
			// At 3 or more no case matches, paso stays false and the screen is never offered
			// again. Example: shown once and 40 games played means it appears only if 40 reaches
			// the second threshold.
			switch (misVecesQueHeMostrado)
			{
			
			case 0:
				if(totalPartidas >= Environment.partidasJugadasParaPonerPrimeraVezPantallaRate)
				{
					paso = true;
				}
				break;
			case 1:
				if(totalPartidas >= Environment.partidasJugadasParaPonerSegundaVezPantallaRate)
				{
					paso = true;
				}
				break;
			case 2:
				if(totalPartidas >= Environment.partidasJugadasParaPonerTerceraVezPantallaRate)
				{
					paso = true;
				}
				break;
			}
		}
			deboMostrar = heRevizado && paso && !heApretado;

		return deboMostrar;
	}

	//Puntos / stats
	
	public int MiXP
	{
		// Experience points are stored directly in PlayerPrefs; a missing key reads as 0, and the
		// setter overwrites without any clamp.
		get
		{
			if (PlayerPrefs.HasKey(keyMiXP))
			{
				return PlayerPrefs.GetInt(keyMiXP);
			}
			else
			{
				return 0;
			}
		}
		set
		{
			PlayerPrefs.SetInt(keyMiXP,value);
		}
	}
	
	public int CalcularMisEstrellas()
	{
		int estrellas = 1;
		int Rango36 = CalcularRango36Actual();

		switch ((RangoJuego)Rango36) 
		{
		case RangoJuego.RangoJuegoNovatoI:
		case RangoJuego.RangoJuegoJuniorI:
		case RangoJuego.RangoJuegoAmateurI:
		case RangoJuego.RangoJuegoProfesionalI:
		case RangoJuego.RangoJuegoExpertoI:
		case RangoJuego.RangoJuegoInstructorI:
		case RangoJuego.RangoJuegoCampeonI:
		case RangoJuego.RangoJuegoSuperEstrellaI:
		case RangoJuego.RangoJuegoLeyendaI:
		case RangoJuego.RangoJuegoJedaiI:
		case RangoJuego.RangoJuegoSenseiI:
		case RangoJuego.RangoJuegoDiosI:
			estrellas = 1;
			break;
		case RangoJuego.RangoJuegoNovatoII:
		case RangoJuego.RangoJuegoJuniorII:
		case RangoJuego.RangoJuegoAmateurII:
		case RangoJuego.RangoJuegoProfesionalII:
		case RangoJuego.RangoJuegoExpertoII:
		case RangoJuego.RangoJuegoInstructorII:
		case RangoJuego.RangoJuegoCampeonII:
		case RangoJuego.RangoJuegoSuperEstrellaII:
		case RangoJuego.RangoJuegoLeyendaII:
		case RangoJuego.RangoJuegoJedaiII:
		case RangoJuego.RangoJuegoSenseiII:
		case RangoJuego.RangoJuegoDiosII:
			estrellas = 2;
			break;
		case RangoJuego.RangoJuegoNovatoIII:
		case RangoJuego.RangoJuegoJuniorIII:
		case RangoJuego.RangoJuegoAmateurIII:
		case RangoJuego.RangoJuegoProfesionalIII:
		case RangoJuego.RangoJuegoExpertoIII:
		case RangoJuego.RangoJuegoInstructorIII:
		case RangoJuego.RangoJuegoCampeonIII:
		case RangoJuego.RangoJuegoSuperEstrellaIII:
		case RangoJuego.RangoJuegoLeyendaIII:
		case RangoJuego.RangoJuegoJedaiIII:
		case RangoJuego.RangoJuegoSenseiIII:
		case RangoJuego.RangoJuegoDiosIII:
			estrellas = 3;
			break;
			
		default:
			break;
		}
		return estrellas;
	}

	/// <summary>
	/// True only once XP reaches the start of rank 36, 250000000 points.
	/// </summary>
	public bool TengoRangoMaximo()
	{
		return CalcularRango36Actual() == 36;
	}

	/// <summary>
	/// Walks the 36 rank thresholds in ascending order and keeps the last one whose start is not
	/// above the XP. Example: 6000 XP passes 0, 1000, 2000, 3500 and 5500, stops at 8500, and
	/// returns 5. The result is always between 1 and 36.
	/// </summary>
	public int CalcularRango36Actual()
	{
		int puntos = MiXP;

		int calculandoRango36 = 1;
		int rangoFinal = 1;
		for (int i = 1; i <= 36; i++) 
		{
			//Mirar lógica antes de cambiar
			//Tenemos la lista de la 1 a la 36 con los principios de cada rango
			//por lo tanto si encontramos el primero solo tenemos que
			// restarle 1 al que está fallando para saber que hemos superado la anterior
			int puntosInicio = DamePuntosInicioRango(calculandoRango36);
			// The thresholds rise strictly, so the first threshold above the XP ends the search.
			if(puntosInicio > puntos)
			{
				//me he pasado
				break;
			}
			rangoFinal = calculandoRango36;
			calculandoRango36++;
		}

		return rangoFinal;
	}

	/// <summary>
	/// Folds the 36 ranks into 12 named ranks, three consecutive ranks to each. Example: rank 5
	/// (JuniorII) falls in ranks 4 to 6 and gives 2.
	/// </summary>
	public int CalcularRango12Actual()
	{
		int rango = 1;
		
		int Rango36 = CalcularRango36Actual();
		
		switch ((RangoJuego)Rango36) 
		{
		case RangoJuego.RangoJuegoNovatoI:
		case RangoJuego.RangoJuegoNovatoII:
		case RangoJuego.RangoJuegoNovatoIII:
			rango = 1;
			break;
		case RangoJuego.RangoJuegoJuniorI:
		case RangoJuego.RangoJuegoJuniorII:
		case RangoJuego.RangoJuegoJuniorIII:
			rango = 2;
			break;
		case RangoJuego.RangoJuegoAmateurI:
		case RangoJuego.RangoJuegoAmateurII:
		case RangoJuego.RangoJuegoAmateurIII:
			rango = 3;
			break;
		case RangoJuego.RangoJuegoProfesionalI:
		case RangoJuego.RangoJuegoProfesionalII:
		case RangoJuego.RangoJuegoProfesionalIII:
			rango = 4;
			break;
		case RangoJuego.RangoJuegoExpertoI:
		case RangoJuego.RangoJuegoExpertoII:
		case RangoJuego.RangoJuegoExpertoIII:
			rango = 5;
			break;
		case RangoJuego.RangoJuegoInstructorI:
		case RangoJuego.RangoJuegoInstructorII:
		case RangoJuego.RangoJuegoInstructorIII:
			rango = 6;
			break;
		case RangoJuego.RangoJuegoCampeonI:
		case RangoJuego.RangoJuegoCampeonII:
		case RangoJuego.RangoJuegoCampeonIII:
			rango = 7;
			break;
		case RangoJuego.RangoJuegoSuperEstrellaI:
		case RangoJuego.RangoJuegoSuperEstrellaII:
		case RangoJuego.RangoJuegoSuperEstrellaIII:
			rango = 8;
			break;
		case RangoJuego.RangoJuegoLeyendaI:
		case RangoJuego.RangoJuegoLeyendaII:
		case RangoJuego.RangoJuegoLeyendaIII:
			rango = 9;
			break;
		case RangoJuego.RangoJuegoJedaiI:
		case RangoJuego.RangoJuegoJedaiII:
		case RangoJuego.RangoJuegoJedaiIII:
			rango = 10;
			break;
		case RangoJuego.RangoJuegoSenseiI:
		case RangoJuego.RangoJuegoSenseiII:
		case RangoJuego.RangoJuegoSenseiIII:
			rango = 11;
			break;
		case RangoJuego.RangoJuegoDiosI:
		case RangoJuego.RangoJuegoDiosII:
		case RangoJuego.RangoJuegoDiosIII:
			rango = 12;
			break;
		default:
			break;
		}
		return rango;
	}

	#endregion

	#region RANGOS
	/// <summary>
	/// Values start at 1 so that a rank number from 1 to 36 casts straight to its member; the order
	/// of members is the order of the thresholds in DamePuntosInicioRango.
	/// </summary>
	private enum RangoJuego
	{
		RangoJuegoNovatoI = 1,RangoJuegoNovatoII,RangoJuegoNovatoIII,
		RangoJuegoJuniorI,RangoJuegoJuniorII,RangoJuegoJuniorIII,
		RangoJuegoAmateurI,RangoJuegoAmateurII,RangoJuegoAmateurIII,
		RangoJuegoProfesionalI,RangoJuegoProfesionalII,RangoJuegoProfesionalIII,
		RangoJuegoExpertoI,RangoJuegoExpertoII,RangoJuegoExpertoIII,
		RangoJuegoInstructorI,RangoJuegoInstructorII,RangoJuegoInstructorIII,
		RangoJuegoCampeonI,RangoJuegoCampeonII,RangoJuegoCampeonIII,
		RangoJuegoSuperEstrellaI,RangoJuegoSuperEstrellaII,RangoJuegoSuperEstrellaIII,
		RangoJuegoLeyendaI,RangoJuegoLeyendaII,RangoJuegoLeyendaIII,
		RangoJuegoJedaiI,RangoJuegoJedaiII,RangoJuegoJedaiIII,
		RangoJuegoSenseiI,RangoJuegoSenseiII,RangoJuegoSenseiIII,
		RangoJuegoDiosI,RangoJuegoDiosII,RangoJuegoDiosIII
	}

	public Sprite DameImagenEstrellitasRangoActual()
	{
		return SpritesManager.instance.interfaz ["rango_star" + CalcularMisEstrellas()];
	}

	/// <summary>
	/// Below 3 stars the next step is only another star inside the same rank, so the current rank
	/// image is reused. At 3 stars the next rank's image is used, capped at 12.
	/// </summary>
	public Sprite DameImagenRangoSiguiente()
	{
		int misEstrellas = CalcularMisEstrellas ();
		if (misEstrellas < 3)
		{
			return DameImagenRangoActual();
		}
		else
		{
			// Example: 3 stars at rank 4 loads the sprite "rango5"; at rank 12 it stays on
			// "rango12".
			int imagenRangoActual = CalcularRango12Actual();
			imagenRangoActual++;
			imagenRangoActual = Mathf.Min(12,imagenRangoActual);
			return SpritesManager.instance.interfaz ["rango" + imagenRangoActual];
		}
	}

	public Sprite DameImagenRangoActual()
	{
		return SpritesManager.instance.interfaz ["rango" + CalcularRango12Actual()];
	}

	

	public int DamePuntosInicioRangoActual()
	{
		return DamePuntosInicioRango(CalcularRango36Actual());
	}
	
	/// <summary>
	/// The next rank is capped at 36, so at the top rank this returns the same start as
	/// DamePuntosInicioRangoActual, 250000000.
	/// </summary>
	public int DamePuntosInicioRangoSiguiente()
	{
		int rango = CalcularRango36Actual();
		rango++;
		rango = Mathf.Min (36, rango);
		return DamePuntosInicioRango (rango);
	}

	/// <summary>
	/// Minimum XP for each of the 36 ranks. Any other number falls to the default and returns 0.
	/// </summary>
	private int DamePuntosInicioRango(int rango)
	{
		int puntos = 0;
		switch ((RangoJuego)rango) 
		{
		case RangoJuego.RangoJuegoNovatoI:
			puntos = 0;
			break;
		case RangoJuego.RangoJuegoNovatoII:
			puntos = 1000;
			break;
		case RangoJuego.RangoJuegoNovatoIII:
			puntos = 2000;
			break;
		case RangoJuego.RangoJuegoJuniorI:
			puntos = 3500;
			break;
		case RangoJuego.RangoJuegoJuniorII:
			puntos = 5500;
			break;
		case RangoJuego.RangoJuegoJuniorIII:
			puntos = 8500;
			break;
		case RangoJuego.RangoJuegoAmateurI:
			puntos = 13000;
			break;
		case RangoJuego.RangoJuegoAmateurII:
			puntos = 20000;
			break;
		case RangoJuego.RangoJuegoAmateurIII:
			puntos = 35000;
			break;
		case RangoJuego.RangoJuegoProfesionalI:
			puntos = 50000;
			break;
		case RangoJuego.RangoJuegoProfesionalII:
			puntos = 70000;
			break;
		case RangoJuego.RangoJuegoProfesionalIII:
			puntos = 98000;
			break;
		case RangoJuego.RangoJuegoExpertoI:
			puntos = 136000;
			break;
		case RangoJuego.RangoJuegoExpertoII:
			puntos = 190000;
			break;
		case RangoJuego.RangoJuegoExpertoIII:
			puntos = 260000;
			break;
		case RangoJuego.RangoJuegoInstructorI:
			puntos = 350000;
			break;
		case RangoJuego.RangoJuegoInstructorII:
			puntos = 475000;
			break;
		case RangoJuego.RangoJuegoInstructorIII:
			puntos = 650000;
			break;
		case RangoJuego.RangoJuegoCampeonI:
			puntos = 890000;
			break;
		case RangoJuego.RangoJuegoCampeonII:
			puntos = 1250000;
			break;
		case RangoJuego.RangoJuegoCampeonIII:
			puntos = 1750000;
			break;
		case RangoJuego.RangoJuegoSuperEstrellaI:
			puntos = 2450000;
			break;
		case RangoJuego.RangoJuegoSuperEstrellaII:
			puntos = 3400000;
			break;
		case RangoJuego.RangoJuegoSuperEstrellaIII:
			puntos = 4750000;
			break;
		case RangoJuego.RangoJuegoLeyendaI:
			puntos = 6600000;
			break;
		case RangoJuego.RangoJuegoLeyendaII:
			puntos = 9150000;
			break;
		case RangoJuego.RangoJuegoLeyendaIII:
			puntos = 12750000;
			break;
		case RangoJuego.RangoJuegoJedaiI:
			puntos = 18000000;
			break;
		case RangoJuego.RangoJuegoJedaiII:
			puntos = 25000000;
			break;
		case RangoJuego.RangoJuegoJedaiIII:
			puntos = 35000000;
			break;
		case RangoJuego.RangoJuegoSenseiI:
			puntos = 50000000;
			break;
		case RangoJuego.RangoJuegoSenseiII:
			puntos = 70000000;
			break;
		case RangoJuego.RangoJuegoSenseiIII:
			puntos = 100000000;
			break;
		case RangoJuego.RangoJuegoDiosI:
			puntos = 140000000;
			break;
		case RangoJuego.RangoJuegoDiosII:
			puntos = 190000000;
			break;
		case RangoJuego.RangoJuegoDiosIII:
			puntos = 250000000;
			break;
			
		default:
			break;
		}
		return puntos;
	}

	/// <summary>
	/// Builds the label for the next step up: the same rank with one more star mark, or the next
	/// rank with a single mark. At rank 12 with 3 stars it returns the current label.
	/// </summary>
	public string DimeTextoRangoSiguiente()
	{
		string texto = string.Empty;

		int misEstrellas = CalcularMisEstrellas ();
		int rangoActual = CalcularRango12Actual ();
		// Example: rank 2 with 2 stars gives the localized "rank2" text followed by three marks;
		// rank 4 with 3 stars gives the "rank5" text followed by one mark.
		if (misEstrellas < 3)
		{
			misEstrellas++;
			string aux = TextoParaRango(rangoActual);
			texto += aux;
			for(int i = 1; i <= misEstrellas; i++)
			{
				texto += "‰"; //Explicado en Tarjeta rango. El # aparece como un cuadrado
			}
		}
		else
		{
			if (rangoActual == 12) {
				return DimeTextoRangoActual();
			}
			rangoActual++;
			string aux = TextoParaRango(rangoActual);
			texto += aux;
			texto += "‰";
		}

		return texto;
	}


	/// <summary>
	/// Localized name of the 12-rank followed by one mark per star, so 1 to 3 marks.
	/// </summary>
	public string DimeTextoRangoActual()
	{
		string texto = string.Empty;
		string aux = TextoParaRango(CalcularRango12Actual());
		texto += aux;
		for(int i = 1; i <= CalcularMisEstrellas(); i++)
		{
			texto += "‰";//Explicado en Tarjeta rango. El # aparece como un cuadrado
		}
		return texto;
	}

	private string TextoParaRango(int rango)
	{
		string texto = string.Empty;
		texto = LanguageManager.instance.DameTexto ("rank" + rango);
		return texto;
	}
	#endregion

	#region PISTAS
	/// <summary>
	/// Starts from the stored count instead of the field, adds the Environment reward and updates
	/// both copies. It then refreshes the game scene's counter, so GameScene.instance must exist
	/// when this is called.
	/// </summary>
	public void HeVistoVideoParaPistas()
	{
		int pistasActuales = DimePistasQueTengo ();
		pistasActuales += Environment.pistasPorVideo;
		instance.pistasQueTengo = pistasActuales;
		PlayerPrefs.SetInt (keyPistas, pistasActuales);
		GameScene.instance.ActualizarNumeroDePistas ();
	}

	/// <summary>
	/// Same flow as HeVistoVideoParaPistas with a fixed 50 hints, and the same need for a live
	/// GameScene.
	/// </summary>
	public void HeCompradoPistas()
	{
		int pistasActuales = DimePistasQueTengo ();
		pistasActuales += 50;
		instance.pistasQueTengo = pistasActuales;
		PlayerPrefs.SetInt (keyPistas, pistasActuales);
		GameScene.instance.ActualizarNumeroDePistas ();
	}

	/// <summary>
	/// Overwrites the count instead of adding to it. The on-screen counter is refreshed only while
	/// the story board is being played.
	/// </summary>
	public void ActualizaPistas(int pistas)
	{
		instance.pistasQueTengo = pistas;
		PlayerPrefs.SetInt (keyPistas, pistas);
		if (estoyEnGame && GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria) {
			GameScene.instance.ActualizarNumeroDePistas ();
		}
	}

	/// <summary>
	/// The first call on a new install seeds the stored count with
	/// Environment.pistasQueDamosIniciales, so later reads never see a missing key.
	/// </summary>
	public int DimePistasQueTengo()
	{
		int pistasActuales = 0;
		if (PlayerPrefs.HasKey (keyPistas)) {
			pistasActuales = PlayerPrefs.GetInt (keyPistas);
		} 
		else
		{
			PlayerPrefs.SetInt (keyPistas, Environment.pistasQueDamosIniciales);
			pistasActuales = Environment.pistasQueDamosIniciales;
		}
		return pistasActuales;
	}

	/// <summary>
	/// Resets to 0 first so that a level with no stored counter, or any tutorial state, shows no
	/// spent hints.
	/// </summary>
	public void ActualizaPistasGastadasEnNivelActual()
	{
		pistasYaGastadasEnNivelActual = 0;
		if (estadoTuto == EstadoTutorial.NoHayTuto) {
			string key = "pistas-" + mundoActual + "-" + nivelActual;
			if (PlayerPrefs.HasKey (key)) {
				pistasYaGastadasEnNivelActual = PlayerPrefs.GetInt (key);
			} 
		}
	}

	/// <summary>
	/// During a tutorial nothing is recorded and no hint is charged. Otherwise the per-level
	/// counter grows by one and the global count drops by one.
	/// </summary>
	public void PistaUsadaEnNivelActual()
	{
		if (estadoTuto == EstadoTutorial.NoHayTuto) {
			string key = "pistas-" + mundoActual + "-" + nivelActual;
			if (PlayerPrefs.HasKey (key)) {
				int valor = PlayerPrefs.GetInt(key);
				valor ++;
				PlayerPrefs.SetInt (key, valor);
			} else {
				PlayerPrefs.SetInt (key, 1);
			}

			// Decrements the cached field with no lower bound and persists it.
			pistasQueTengo--;
			PlayerPrefs.SetInt (keyPistas, pistasQueTengo);
		}

	}


	public bool DimeSiHePagadoPistaAgrupacionesEnNivelActual()
	{
		string key = "pistaAgrupaciones-" + mundoActual + "-" + nivelActual;
		
		return PlayerPrefs.HasKey (key);
	}
	
	/// <summary>
	/// Charges one hint and sets the per-level "pistaAgrupaciones-world-level" marker that
	/// DimeSiHePagadoPistaAgrupacionesEnNivelActual checks. Unlike PistaUsadaEnNivelActual, this
	/// does not depend on the tutorial state.
	/// </summary>
	public void PagarPistaAgrupacionesEnNivelActual()
	{
		pistasQueTengo--;
		PlayerPrefs.SetInt (keyPistas, pistasQueTengo);
		string key = "pistaAgrupaciones-" + mundoActual + "-" + nivelActual;

		PlayerPrefs.SetInt (key, 1);
	}



	/// <summary>
	/// The order matters: MeHePasadoNivel only overwrites a level when the new value is greater, so
	/// a perfect clear is never downgraded to a plain clear or to open.
	/// </summary>
	public enum EstadoNivel
	{
		EstadoNivelNoPasado,EstadoNivelAbierto,EstadoNivelPasadoSinPerfect,EstadoNivelPasadoConPerfect
	}
	#endregion

	#region MUNDOS_NIVELES
	//Reset
	public void Reset()
	{
		// Deletes every "world-level" progress key for worlds 1 to kMundos and levels 1 to
		// kNivelesPorMundo.
		for(int i = 1; i <= kMundos; i++)
		{
			for(int j = 1; j <= kNivelesPorMundo; j++)
			{
				string keyValue = i + "-" + j;
				if(PlayerPrefs.HasKey(keyValue))
				{
					PlayerPrefs.DeleteKey(keyValue);
				}
			}
		}

		// Run after the wipe so that the player can start again from level 1-1.
		AbrirPrimerNivelSiEsNecesario ();

		MiXP = 0;

		if(PlayerPrefs.HasKey(keyRecord))
		{
			PlayerPrefs.DeleteKey(keyRecord);
		}
		
		if(PlayerPrefs.HasKey(keyRecord5))
		{
			PlayerPrefs.DeleteKey(keyRecord5);
		}
		
		if(PlayerPrefs.HasKey(keyRecord6))
		{
			PlayerPrefs.DeleteKey(keyRecord6);
		}

		if(PlayerPrefs.HasKey(keyTuto))
		{
			PlayerPrefs.DeleteKey(keyTuto);
		}
		if(PlayerPrefs.HasKey(keyTutoArcade))
		{
			PlayerPrefs.DeleteKey(keyTutoArcade);
		}
		// Cloud save comes last so that the uploaded data is the reset state.
		CloudManager.instance.GrabarDatosEnCloud ();
	}

	/// <summary>
	/// Looks only at world 1 level 6. It returns false once that key holds any non-zero state,
	/// which MeHePasadoNivel writes as open when level 5 is cleared.
	/// </summary>
	public bool NoMeHePasado5Niveles()
	{
		bool estadoNivel = true;
		if(PlayerPrefs.HasKey(1 + "-" + 6))
		{
			int estado = PlayerPrefs.GetInt(1 + "-" + 6);
			if(estado != 0)
			{
				estadoNivel = false;
			}
		}
		return estadoNivel;
	}

	public void AbrirPrimerNivelSiEsNecesario()
	{
		if(!PlayerPrefs.HasKey(1 + "-" + 1))
		{
			PlayerPrefs.SetInt(1 + "-" + 1,(int)EstadoNivel.EstadoNivelAbierto);
		}
	}

	/// <summary>
	/// Counts pages of worlds whose last world has its final level cleared. Starting at 1, each
	/// cleared page adds one and the result is capped at kPaginasMundos. Example: world 9 level 9
	/// cleared and world 18 level 9 only open gives 2.
	/// </summary>
	public int DimePaginasMundosDesbloqueadas()
	{
		int paginas = 1;
		for (int paginaActual = 0; paginaActual < kPaginasMundos; paginaActual++) 
		{
			// The last world on page p (counting from 0) is kMundosPorPagina*(p+1), that is worlds
			// 9, 18 and 27.
			EstadoNivel est = DimeInfoDelNivel(kMundosPorPagina * (paginaActual+1),kNivelesPorMundo);
			if(est == EstadoNivel.EstadoNivelNoPasado)
			{
				break;
			}
			else if(est == EstadoNivel.EstadoNivelAbierto)
			{
				break;
			}
			else
			{
				paginas++;
			}
		}
		return Mathf.Min(paginas,kPaginasMundos);;
	}

	/// <summary>
	/// Counts consecutive worlds from world 1 whose final level is cleared, stopping at the first
	/// that is not. The loop covers worlds 1 to kMundos-1.
	/// </summary>
	public int DimeUltimoMundoPasado()
	{
		int ultimoMundoPasado = 0;
		for (int mundoActual = 1; mundoActual < kMundos; mundoActual++)
		{
			EstadoNivel est = DimeInfoDelNivel(mundoActual,kNivelesPorMundo);
			if(est == EstadoNivel.EstadoNivelNoPasado)
			{
				break;
			}
			else if(est == EstadoNivel.EstadoNivelAbierto)
			{
				break;
			}
			else
			{
				ultimoMundoPasado++;
			}
		}
		return ultimoMundoPasado;
	}

	/// <summary>
	/// Counts perfect clears among the world's 9 levels, stopping at the first level never opened.
	/// Open but uncleared levels are skipped without ending the count.
	/// </summary>
	public int DimeLosPerfectsDelMundo(int mundo)
	{
		int perfectsMundo = 0;
		for (int nivelActual = 1; nivelActual <= kNivelesPorMundo; nivelActual++) 
		{
			EstadoNivel est = DimeInfoDelNivel(mundo,nivelActual);
			if(est == EstadoNivel.EstadoNivelNoPasado)
			{
				//No ha pasado ni el primer nivel!!
				break;
			}
			else
			{
				if(est == EstadoNivel.EstadoNivelPasadoConPerfect)
				{
					perfectsMundo++;
				}
			}
		}
		return perfectsMundo;
	}

	/// <summary>
	/// Records a clear of the current world and level, then opens the next level, or level 1 of the
	/// next world after the last level. The debug flag that marks the whole game as finished turns
	/// it into a no-op.
	/// </summary>
	public void MeHePasadoNivel(bool perfect)
	{
		if (Debugs.JuegoTerminado) {
			return;
		}
		EstadoNivel nuevoEstado = EstadoNivel.EstadoNivelPasadoSinPerfect;
		if(perfect)
		{
			nuevoEstado = EstadoNivel.EstadoNivelPasadoConPerfect;
		}
		//Comprobamos el state en el que estaba y lo actualizamos
		EstadoNivel estadoViejo = DimeInfoDelNivel(mundoActual,nivelActual);
		// Example: a level stored as plain clear (2) and cleared again with perfect (3) is
		// upgraded; a later plain clear (2) leaves the 3 in place.
		if(nuevoEstado > estadoViejo)
		{
			PlayerPrefs.SetInt(mundoActual + "-" + nivelActual, (int)nuevoEstado);
		}


		// The next level is opened only if it was never opened, so its stored state is never
		// lowered.
		if(nivelActual < kNivelesPorMundo)
		{
			estadoViejo = DimeInfoDelNivel(mundoActual,nivelActual+1);
			if(estadoViejo == EstadoNivel.EstadoNivelNoPasado)
			{
				PlayerPrefs.SetInt(mundoActual + "-" + (nivelActual+1), (int)EstadoNivel.EstadoNivelAbierto);
			}
	
		}
		else if (mundoActual < kMundos-1)
		{
			//Acabamos de completar el último nivel de esta "pantalla"
			estadoViejo = DimeInfoDelNivel(mundoActual+1,1);
			// Runs only when the current world is below kMundos-1; after the last level of a later
			// world nothing new is opened.
			if(estadoViejo == EstadoNivel.EstadoNivelNoPasado)
			{
				PlayerPrefs.SetInt((mundoActual+1) + "-" + 1, (int)EstadoNivel.EstadoNivelAbierto);
			}
			
		}
	}

	/// <summary>
	/// Missing keys read as never opened.
	/// </summary>
	public EstadoNivel DimeInfoDelNivel(int mundo,int nivel)
	{
		// With the debug flag set, every level reports a plain clear.
		if(Debugs.JuegoTerminado)
		{
			return EstadoNivel.EstadoNivelPasadoSinPerfect;
		}
		EstadoNivel estado = EstadoNivel.EstadoNivelNoPasado;
		string keyValue = mundo + "-" + nivel;
		if(PlayerPrefs.HasKey(keyValue))
		{
			estado = (EstadoNivel)PlayerPrefs.GetInt(keyValue);
		}
		return estado; 
	}
	#endregion

	#region BACKS
	/// <summary>
	/// Sets both the field and the stored value back to 100.
	/// </summary>
	public void DevolverBacks()
	{
		backsQueTengo = 100;
		PlayerPrefs.SetInt(keyBacks,backsQueTengo);
	}

	/// <summary>
	/// Clamped at 0, so the stored count never goes negative.
	/// </summary>
	public void BackUsado()
	{
		backsQueTengo--;
		backsQueTengo = Mathf.Max (backsQueTengo, 0);
		PlayerPrefs.SetInt(keyBacks,backsQueTengo);
	}

	/// <summary>
	/// Also syncs backsQueTengo. The first call seeds 100, the same value that DevolverBacks
	/// restores.
	/// </summary>
	public int DimeBacksQueMeQuedan()
	{
		int backsQueMeQuedan = 0;
		if (PlayerPrefs.HasKey (keyBacks)) {
			backsQueMeQuedan = PlayerPrefs.GetInt (keyBacks);
		} else {
			PlayerPrefs.SetInt (keyBacks, 100);
			backsQueMeQuedan = 100;
		}
		backsQueTengo = backsQueMeQuedan;
		return backsQueMeQuedan;
	}
	#endregion

	#region VIDEOS

		/// <summary>
		/// Only the since-video counter is cleared; the total games count is kept.
		/// </summary>
		public void ReiniciarPartidasJugadasSinVerVideo()
		{
			PlayerPrefs.SetInt (keyPartidasJugadasSinVerVideo, 0);
		}

		public int PartidasJugadasSinVerVideo()
		{
			int partidasJugadas = 0;
			if (PlayerPrefs.HasKey (keyPartidasJugadasSinVerVideo)) {
				partidasJugadas = PlayerPrefs.GetInt (keyPartidasJugadasSinVerVideo);
			} 
			return partidasJugadas;
		}

		/// <summary>
		/// Each game increments two counters: the one that a video resets, and the lifetime total
		/// that DeboMostrarGatito compares with its thresholds.
		/// </summary>
		public void HeJugadoUnaPartida()
		{
			int partidaActual = PartidasJugadasSinVerVideo();
			partidaActual ++;
			PlayerPrefs.SetInt (keyPartidasJugadasSinVerVideo, partidaActual);
			int partidasTotales = 0;
			if (PlayerPrefs.HasKey (keyTotalPartidasJugadas)) {
				partidasTotales = PlayerPrefs.GetInt (keyTotalPartidasJugadas);
			} 
			partidasTotales++;

		PlayerPrefs.SetInt (keyTotalPartidasJugadas, partidasTotales);
		}
	#endregion

	#region MANEJO_PREMIUM
	/// <summary>
	/// Premium depends only on the key being present, whatever value it holds.
	/// </summary>
	public bool JuegoPremium()
	{
		bool premium = false;
		if (PlayerPrefs.HasKey (keyPremium)) {
			premium = true;
		}
		return premium;
	}

	/// <summary>
	/// Also used by the promocode path's key. Only the in-game scene is told at once; other scenes
	/// can read JuegoPremium later.
	/// </summary>
	public void HeCompradoPremium()
	{
		PlayerPrefs.SetInt (keyPremium, 1);
		if (estoyEnGame) {
			GameScene.instance.AhoraTengoPremium ();
		} 
	}
	#endregion
	#region SCREEN_SIZE_MANAGEMENT
	/// <summary>
	/// Returns the scale that a CanvasScaler in match-width-or-height mode applies, by blending the
	/// width ratio and the height ratio with matchWidthOrHeight as the weight.
	/// </summary>
	public float CalcularFactorEscala(CanvasScaler miCanvasScaler)
	{
		float m1 = miCanvasScaler.referenceResolution.x/Screen.width;
		float m2 = miCanvasScaler.referenceResolution.y/Screen.height;
		
		
		
		// Example: reference 1080x1920 on a 1080x1080 screen with match 1 gives m1 = 1 and m2 =
		// 1.777, so the result is 1.777. With match 0 it would be 1.
		float result = m1* (1f - miCanvasScaler.matchWidthOrHeight) + m2*miCanvasScaler.matchWidthOrHeight;
		return result;
	}
	#endregion


	#region ADVERTENCIA
	/// <summary>
	/// Adds one to the stored count of times the stuck message has been shown.
	/// </summary>
	public void SumaMensajeGatoAtascadoMostrado()
	{
			int mensajesMostrados = VecesQueHeMostradoMensajeGatoAtascado();
			mensajesMostrados++;
			PlayerPrefs.SetInt (keyMensajeGatoAtascado, mensajesMostrados);
	}

	public int VecesQueHeMostradoMensajeGatoAtascado()
	{
		int veces = 0;
		if (PlayerPrefs.HasKey (keyMensajeGatoAtascado)) {
			veces = PlayerPrefs.GetInt (keyMensajeGatoAtascado);
		} 
		return veces;
	}
	#endregion


	#region BACK_MANAGEMENT

	
	public int VecesQueHeMostradoMensajeBack()
	{
		int veces = 0;
		if (PlayerPrefs.HasKey (keyVecesPulsarBack)) {
			veces = PlayerPrefs.GetInt (keyVecesPulsarBack);
		} 
		return veces;
	}
	
	/// <summary>
	/// Marks the current level so that the back text is shown only once there, and raises the
	/// global count that VecesQueHeMostradoMensajeBack reports.
	/// </summary>
	public void MarcarHePulsadoBackEnNivelActualConGatoRallando()
	{
		string key = "backpulsado-" + mundoActual + "-" + nivelActual;
		PlayerPrefs.SetInt (key, 1);
		int vecesQueHePulsado = VecesQueHeMostradoMensajeBack ();
		vecesQueHePulsado++;
		PlayerPrefs.SetInt (keyVecesPulsarBack, vecesQueHePulsado);
	}
	
	/// <summary>
	/// True once MarcarHePulsadoBackEnNivelActualConGatoRallando has run for this world and level.
	/// </summary>
	public bool HeMostradoTextoBackEnNivelActual()
	{
		bool heMostradoTexto = false;
		string key = "backpulsado-" + mundoActual + "-" + nivelActual;
		if (PlayerPrefs.HasKey (key)) {
			heMostradoTexto = true;
		}
		return heMostradoTexto;
	}

	/// <summary>
	/// Per-level counter under "retries-world-level"; a missing key reads as 0.
	/// </summary>
	public int DimeRetriesDelNivelActual()
	{
		int retries = 0;
		string key = "retries-" + mundoActual + "-" + nivelActual;
		if (PlayerPrefs.HasKey (key)) {
			retries = PlayerPrefs.GetInt(key);
		} 
		return retries;
	}
	
	/// <summary>
	/// Returns the new count, so the first retry on a level returns 1.
	/// </summary>
	public int SumarUnRetryAlNivelActual()
	{
		int retries = DimeRetriesDelNivelActual ();
		retries++;
		string key = "retries-" + mundoActual + "-" + nivelActual;
		PlayerPrefs.SetInt(key, retries);
		return retries;
	}

	
	/// <summary>
	/// Same scheme as retries, under "undos-world-level".
	/// </summary>
	public int DimeUndosDelNivelActual()
	{
		int undos = 0;
		string key = "undos-" + mundoActual + "-" + nivelActual;
		if (PlayerPrefs.HasKey (key)) {
			undos = PlayerPrefs.GetInt(key);
		} 
		return undos;
	}
	
	public int SumarUndoAlNivelActual()
	{
		int undos = DimeUndosDelNivelActual ();
		undos++;
		string key = "undos-" + mundoActual + "-" + nivelActual;
		PlayerPrefs.SetInt(key, undos);
		return undos;
	}

	#endregion


	#region ANDROID_BACK

	/// <summary>
	/// Each press starts its own coroutine, so a second press during the lockout can be cleared by
	/// the first press's timer before its own half second has passed.
	/// </summary>
	public void HeApretadoBackAndroid()
	{
		heApretadoBackAndroidHacePoco = true;
		StartCoroutine (EsperaParaRePulsarAndroidBack ());
	}

	private IEnumerator EsperaParaRePulsarAndroidBack()
	{
		yield return new WaitForSeconds(kTiempoMinimoEntreBacksAndroid);
		heApretadoBackAndroidHacePoco = false;
	}

	#endregion

	#region ANUNCIO FB ALERTA

	/// <summary>
	/// Only the presence of the key is checked.
	/// </summary>
	public bool JugadorHaVistoAlertaPistasEnFB()
	{
		return PlayerPrefs.HasKey (keyAlertaFB);
	}

	public void HeMostradoAlertaPistasEnFB()
	{
		PlayerPrefs.SetInt (keyAlertaFB, 1);
	}

	#endregion

	#region BANNER

	/// <summary>
	/// Keeps the screen awake whenever this is called, even when no banner is shown. The banner
	/// appears only for non-premium players in the game scene, outside tutorials and outside the
	/// home, level-clear and no-hints states.
	/// </summary>
	public void MostrarBannerSiDebo()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		if (!instance.JuegoPremium () && instance.estoyEnGame) {
			// Both story tutorials and the arcade tutorial count as being in a tutorial.
			bool estoyEnTuto = instance.estadoTuto != EstadoTutorial.NoHayTuto || GameScene.instance.estoyMostrandoTutoArcade;
			bool estoyEnLugarCorrecto = GameScene.instance.estadoPartidaActual != GameScene.EstadoPartida.EstadoPartidaMenuHome
					&& GameScene.instance.estadoPartidaActual != GameScene.EstadoPartida.EstadoPartidaLevelClear
					&& GameScene.instance.estadoPartidaActual != GameScene.EstadoPartida.EstadoPartidaNoHayPistas;
			if (!estoyEnTuto && estoyEnLugarCorrecto) {
				instance.publicidad.PonerBanner ();
			}
		}
	}

	/// <summary>
	/// Always hides the banner and hands the sleep timeout back to the system, undoing the first
	/// step of MostrarBannerSiDebo.
	/// </summary>
	public void OcultarBannerSiDebo()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		instance.publicidad.OcultarBanner ();
	}

	#endregion

	#region PROMOCODE
	/// <summary>
	/// Only the first letter picks the reward: A gives premium, B gives 50 hints, Z gives premium
	/// plus 100 hints, U gives 25 hints, and any other letter does nothing. Substring(0, 1) needs
	/// at least one character, so an empty code throws.
	/// </summary>
	public void DarPremioPromocode(string promocode)
	{
		string primeraLetra = promocode.Substring (0, 1);
		
		if (primeraLetra == "A") {
			PlayerPrefs.SetInt (keyPremium, 1);
		} else if (primeraLetra == "B") {
			int pistasActuales = DimePistasQueTengo ();
			pistasActuales += 50;
			instance.pistasQueTengo = pistasActuales;
			PlayerPrefs.SetInt (keyPistas, pistasActuales);
		} else if (primeraLetra == "Z") {
			PlayerPrefs.SetInt (keyPremium, 1);
			int pistasActuales = DimePistasQueTengo ();
			pistasActuales += 100;
			instance.pistasQueTengo = pistasActuales;
			PlayerPrefs.SetInt (keyPistas, pistasActuales);
		} else if (primeraLetra == "U") {
			int pistasActuales = DimePistasQueTengo ();
			pistasActuales += 25;
			instance.pistasQueTengo = pistasActuales;
			PlayerPrefs.SetInt (keyPistas, pistasActuales);
		}
	}
	#endregion

	#region GAME_CENTER_ANDROID
	/// <summary>
	/// Returns a fixed leaderboard identifier string.
	/// </summary>
	public string IdBoardParaModoHistoria()
	{
		string idBoard = string.Empty;		
		idBoard = "LEADERBOARD_ID_HISTORIA";
		return idBoard;
	}

	/// <summary>
	/// Only leagues 4, 5 and 6 have an identifier; any other value returns an empty string.
	/// </summary>
	public string IdBoardParaLigaArcade(int liga)
	{
		string idBoard = string.Empty;		
		switch(liga)
		{
		case 4:
			idBoard = "LEADERBOARD_ID_LIGA_4";
			break;
		case 5:
			idBoard = "LEADERBOARD_ID_LIGA_5";
			break;
		case 6:
			idBoard = "LEADERBOARD_ID_LIGA_6";
			break;
		}

		return idBoard;
	}
	
	/// <summary>
	/// Maps ranks 2 to 12 on the 12-rank scale to achievement identifiers; rank 1 and any other
	/// value return an empty string.
	/// </summary>
	public string IdLogroParaRango(int rango)
	{
		string idLogro = string.Empty;

		switch (rango) {
		case 2:
			idLogro = "ACHIEVEMENT_ID_RANGO_2";
			break;
		case 3:
			idLogro = "ACHIEVEMENT_ID_RANGO_3";
			break;
		case 4:
			idLogro = "ACHIEVEMENT_ID_RANGO_4";
			break;
		case 5:
			idLogro = "ACHIEVEMENT_ID_RANGO_5";
			break;
		case 6:
			idLogro = "ACHIEVEMENT_ID_RANGO_6";
			break;
		case 7:
			idLogro = "ACHIEVEMENT_ID_RANGO_7";
			break;
		case 8:
			idLogro = "ACHIEVEMENT_ID_RANGO_8";
			break;
		case 9:
			idLogro = "ACHIEVEMENT_ID_RANGO_9";
			break;
		case 10:
			idLogro = "ACHIEVEMENT_ID_RANGO_10";
			break;
		case 11:
			idLogro = "ACHIEVEMENT_ID_RANGO_11";
			break;
		case 12:
			idLogro = "ACHIEVEMENT_ID_RANGO_12";
			break;
		}
		return idLogro;
	}
	#endregion

	#region JSON
	/// <summary>
	/// Parses the server's info reply and updates review state, the first internal ad, video
	/// provider order and two feature flags. Fields missing from the reply leave the matching
	/// setting unchanged.
	/// </summary>
	private void ProcesarGetInfo(string info)
	{
		JSONNode datos = JSON.Parse (info);
		//Es el proceso de revision?
		string idReview = "1.0";
		// The review is treated as passed whenever the server's "inReview" value differs from
		// "1.0"; an equal value means still in review.
		string idServer = datos ["inReview"].Value;
		if (!string.Equals (idReview, idServer))
		{
			estadoProcesoRevision = EstadoProcesoRevision.HePasadoRevision;
		} 
		else 
		{
			estadoProcesoRevision = EstadoProcesoRevision.NoHePasadoRevision;
		}

		//Hay anuncios internos?
		if (datos ["anuncios"].Count > 0) 
		{
			// Only the first entry of "anuncios" is used.
			idAnuncio = datos ["anuncios"] [0] ["id_anuncio"].Value;
			textoAnuncio = datos ["anuncios"] [0] ["texto"].Value;
			urlAnuncio = datos ["anuncios"] [0] ["url"].Value;
			// The ad is flagged when its id differs from the one stored under keyIdAnuncio, or
			// when no id is stored, and in both cases only after review has passed. The flag is
			// never set back to false here except for empty text.
			if (PlayerPrefs.HasKey (keyIdAnuncio))
			{
				string idMio = PlayerPrefs.GetString (keyIdAnuncio);
				if(idAnuncio != idMio && estadoProcesoRevision == EstadoProcesoRevision.HePasadoRevision)
				{
					deboMostrarAnuncioInterno = true;
				}
			}
			else if (estadoProcesoRevision == EstadoProcesoRevision.HePasadoRevision)
			{
				deboMostrarAnuncioInterno = true;
			}

			// An ad with empty text is never shown, whatever its id.
			if (textoAnuncio.Length == 0) {
				deboMostrarAnuncioInterno = false;
			}

			// If the main menu is already open the ad is shown at once; otherwise the flag waits
			// for the menu to read it.
			if (deboMostrarAnuncioInterno && estoyEnMenuPrincipal) {
				MenuPrincipalScene.instance.MostrarPubliCruzadaSiDebo ();
			}
		}

		//Sistema de Videos
		if (datos ["sistemaVideos"] != null) 
		{
			// The server list fully replaces the default order. Unknown names are dropped, and a
			// name with spaces around a comma does not match any case.
			prioridadesVideos = new List<PrioridadVideos>();
			string sistemas = datos ["sistemaVideos"];
			// Example: "unityads,tapjoy" gives those two providers in that order, and the third is
			// not used.
			string[] aux = sistemas.Split(new char[]{','});
			foreach(string sistema in aux)
			{
				switch(sistema)
				{
				case "tapjoy":
					prioridadesVideos.Add(PrioridadVideos.tapjoy);
					break;
				case "unityads":
					prioridadesVideos.Add(PrioridadVideos.unityads);
					break;
				case "chartboost+adcolony":
					prioridadesVideos.Add(PrioridadVideos.chartboost_adcolony);
					break;
				}
			}
		}
		//Ponemos videos true/false
		if (datos ["videos"] != null) 
		{
			// Both flags follow the server value only when the field is present; otherwise they
			// keep their current values.
			videosActivados = datos["videos"].AsBool;
		}

		//Ponemos envioSoluciones true/false
		if (datos ["envioSoluciones"] != null) 
		{
			envioSoluciones = datos["envioSoluciones"].AsBool;
		}
		Debug.Log(prioridadesVideos);
	}

	#endregion

	#region UserData
	/// <summary>
	/// Needs jsonRanking to be loaded; with a null ranking this throws.
	/// </summary>
	public void GuardarIdUsuario()
	{
		PlayerPrefs.SetString (keyIdUsuario, jsonRanking ["idUsuario"].Value);
	}
	
	public void GuardarIdUsuario(string idUsuario)
	{
		PlayerPrefs.SetString (keyIdUsuario, idUsuario);
	}
	
	/// <summary>
	/// With no stored id this returns "-1", which MiNombreUsuario treats as having no account yet.
	/// </summary>
	public string MiIdUsuario()
	{
		string idUsuario = string.Empty;
		if (PlayerPrefs.HasKey (keyIdUsuario)) {
			idUsuario = PlayerPrefs.GetString (keyIdUsuario);
		} else {
			//Si no tenemos todavía nuestro id de usuario, mostramos -1
			idUsuario = (-1).ToString();
		}
		return idUsuario;
	}
	
	/// <summary>
	/// Falls back in order: the stored name, then "Player" followed by the id, then the localized
	/// "you" text while the id is still -1.
	/// </summary>
	public string MiNombreUsuario()
	{
		string nombreUsuario = string.Empty;
		if (PlayerPrefs.HasKey (keyNombreUsuario)) {
			nombreUsuario = PlayerPrefs.GetString (keyNombreUsuario);
		} else {
			// int.Parse expects the stored id to be numeric; any other text throws here.
			if(int.Parse(MiIdUsuario()) != -1)
			{
				nombreUsuario = "Player" + MiIdUsuario();
			}
			else
			{
				//No tenemos internet
				nombreUsuario = LanguageManager.instance.DameTexto("you");
			}
			
		}
		return nombreUsuario;
	}
	
	public void CambiarNombreUsuario(string nuevoNombreUsuario)
	{
		PlayerPrefs.SetString (keyNombreUsuario, nuevoNombreUsuario);
	}
	#endregion

	#region SHARE
	/// <summary>
	/// Copies the app icon and the 12 rank images from StreamingAssets to persistentDataPath so
	/// that share features can use ordinary file paths. Files already present are skipped, so only
	/// the first launch pays the cost.
	/// </summary>
	private IEnumerator EscribirEnDiscoImagenesParaShare()
	{
		//Primero el icono y luego las imágenes de los 12 rangos
		List<string> imagenes = new List<string> ();
		imagenes.Add ("Icon.png");
		for (int i = 1; i <= 12; i++) {
			imagenes.Add ("rango" + i + ".png");
		}

		foreach (string nombreImagen in imagenes) {
			string pathImagen = Path.Combine (Application.persistentDataPath, nombreImagen);
			// A file already on disk is never refreshed, even if the bundled image changes.
			if (File.Exists (pathImagen)) {
				continue;
			}
			if(Debugs.Logs)
			{
				Debug.Log ("No existe: " + pathImagen);
			}
			string filePath = Path.Combine (Application.streamingAssetsPath, nombreImagen);
			if(Debugs.Logs)
			{
				Debug.Log ("Mirando en: " + filePath);
			}
			// WWW is used because StreamingAssets may not be reachable through plain file APIs on
			// every platform.
			WWW datos = new WWW (filePath);
			if(Debugs.Logs)
			{
				Debug.Log ("Vamos a leer...");
			}
			// Waits for each load to finish before writing, so the images are copied one at a time
			// across frames.
			yield return datos;
			if(Debugs.Logs)
			{
				Debug.Log ("Vamos a escribir...");
			}
			// Writes whatever bytes the load returned; the error state of the request is not
			// checked.
			File.WriteAllBytes (pathImagen, datos.bytes);
			if(Debugs.Logs)
			{
				Debug.Log ("OK, imagen escrita...");
			}
		}
	}
	#endregion

	#region TUTORIALES
	public void MarcarTutorialMostrado()
	{
		PlayerPrefs.SetInt (keyTuto, 1);
	}

	/// <summary>
	/// The arcade and story tutorials use separate keys, so seeing one does not mark the other.
	/// </summary>
	public bool DeboMostrarTutorialArcade()
	{
		if(Debugs.MostrarSiempreTuto)
		{
			return true;
		}
		bool deboMostrar = false;
		if (!PlayerPrefs.HasKey (keyTutoArcade)) {
			deboMostrar = true;
		} 
		return deboMostrar;
	}
	
	public void MarcarTutorialArcadeMostrado()
	{
		PlayerPrefs.SetInt (keyTutoArcade, 1);
	}


	public bool DeboMostrarTutorial()
	{
		if(Debugs.MostrarSiempreTuto)
		{
			return true;
		}
		bool deboMostrar = false;
		if (!PlayerPrefs.HasKey (keyTuto)) {
			deboMostrar = true;
		} 

		return deboMostrar;
	}

	#endregion

	#region ARCADE
	/// <summary>
	/// Picks the record key for the current ligaArcade: 5 and 6 have their own keys, and every
	/// other value shares keyRecord.
	/// </summary>
	string keyRecordSegunLiga()
	{
		int liga = ligaArcade;
		string key = keyRecord;
		switch (liga) {
		case 5:
			key = keyRecord5;
			break;
		case 6:
			key = keyRecord6;
			break;
		}
		
		return key;
	}

	/// <summary>
	/// Same mapping for an explicit league, so records for leagues other than 5 and 6 all live
	/// under one key.
	/// </summary>
	string keyRecordSegunLiga(int liga)
	{
		string key = keyRecord;
		switch (liga) {
		case 5:
			key = keyRecord5;
			break;
		case 6:
			key = keyRecord6;
			break;
		}
		
		return key;
	}

	
	/// <summary>
	/// Returns true and stores the score only when it is strictly higher than the saved record for
	/// the current league; a tie is not a new record.
	/// </summary>
	public bool FinPartidaArcade(int puntos)
	{
		bool nuevoRecord = false;
		int puntosGuardados = 0;

		string keyRecordActual = keyRecordSegunLiga ();
		if (PlayerPrefs.HasKey (keyRecordActual)) {
			puntosGuardados = PlayerPrefs.GetInt(keyRecordActual);
		} 
		if (puntos > puntosGuardados) {
			nuevoRecord = true;
			PlayerPrefs.SetInt(keyRecordActual,puntos);
		}
		return nuevoRecord;
	}

	/// <summary>
	/// Overwrites the record unconditionally, even with a lower score.
	/// </summary>
	public void ActualizaRecordArcade(int liga, int puntos)
	{
		string key = keyRecordSegunLiga (liga);
		PlayerPrefs.SetInt (key, puntos);
	}

	/// <summary>
	/// Returns 0 when the league has no record yet.
	/// </summary>
	public int DameMiRecordArcade(int liga)
	{
		int puntos = 0;
		string key = keyRecordSegunLiga (liga);
		if (PlayerPrefs.HasKey (key)) {
			puntos = PlayerPrefs.GetInt(key);
		} 

		return puntos;
	}

	public int DameMiRecordArcade()
	{
		int puntos = 0;
		string key = keyRecordSegunLiga ();
		if (PlayerPrefs.HasKey (key)) {
			puntos = PlayerPrefs.GetInt(key);
		} 
		
		return puntos;
	}

	#endregion

	#region ASPECT_RATIO
	/// <summary>
	/// Classifies the main camera's aspect (width over height) as whichever of 3:4, 9:16 or 2:3 is
	/// nearest.
	/// </summary>
	private void CalcularAspectRatio()
	{
		float miAspect = Camera.main.aspect;
		float dif1 = Mathf.Abs (miAspect - 0.75f);//3:4
		float dif2 = Mathf.Abs (miAspect - 0.5625f);//9:16
		float dif3 = Mathf.Abs (miAspect - 0.67f);//2:3
		
		// 9:16 is the starting choice, and a strict < keeps it when a distance ties. Example:
		// aspect 0.7 gives distances 0.05, 0.1375 and 0.03, so 2:3 is chosen.
		float difMenor = dif2;
		if (dif3 < difMenor)
		{
			difMenor = dif3;
			miAspectRatio = AspectRatio.AspectRatio_2_3;
		}
		// Checked after 2:3, so 3:4 wins only when it is strictly closer than the best so far.
		if (dif1 < difMenor)
		{
			difMenor = dif1;
			miAspectRatio = AspectRatio.AspectRatio_3_4;
		}
	}
	#endregion


	#region JSON_MANAGE
	/// <summary>
	/// Reloads from the Levels file and rebuilds the per-world groups, the same sequence Awake uses
	/// without the disk check.
	/// </summary>
	public void RecalcularDatosMundos()
	{
		ParsearJSONNiveles ();
		ProcesarDatosJSONNiveles ();
	}

	/// <summary>
	/// Exports all levels as one array ordered by world, then by idNivel 0 to 9, then by ascending
	/// idGlobal. Example: a world holding (idNivel 1, idGlobal 7), (idNivel 0, idGlobal 12) and
	/// (idNivel 1, idGlobal 3) exports 12, 3, 7.
	/// </summary>
	public string ContenidoJSONActualOrdenaditoParaEnviar()
	{

		JSONArray lvlGrande = new JSONArray ();
		for (int i = 0; i < kMundos; i++) {
			if(Debugs.Logs)
			{
				Debug.Log("*** exportando mundo:" + i);
			}
			Dictionary<int,JSONArray> diccionarioArrays = new Dictionary<int, JSONArray>();
			// One bucket for each idNivel from 0 to 9; a level with any other idNivel makes the
			// lookup below throw.
			for(int j = 0; j < 10; j++)
			{
				diccionarioArrays.Add(j, new JSONArray());
			}


			// Needs ProcesarDatosJSONNiveles to have filled all kMundos groups first.
			JSONArray lvlMundo = nivelesParaMundos[i];
			foreach(JSONNode lvlActual in lvlMundo)
			{
				int idNivel = lvlActual["idNivel"].AsInt;
				JSONArray arrayDelNivel = diccionarioArrays[idNivel];
				arrayDelNivel.Add (lvlActual);
			}

			for(int key = 0; key < 10; key++)
			{
				if(diccionarioArrays.ContainsKey(key))
				{
					JSONArray unArrayLvl = diccionarioArrays[key];
					Dictionary<int,JSONNode> diccionarioLvl = new Dictionary<int, JSONNode>();
					int maxId = 0;
					foreach(JSONNode lvlActual in unArrayLvl)
					{
						int idLvlActual = lvlActual["idGlobal"].AsInt;
						if(idLvlActual > maxId)
						{
							maxId = idLvlActual;
						}
						// Keyed by idGlobal, so two levels with the same idGlobal in one bucket
						// make Add throw.
						diccionarioLvl.Add(idLvlActual,lvlActual);
					}
					// Scanning 0 to maxId and skipping gaps produces ascending idGlobal order
					// without an explicit sort.
					for(int indice = 0; indice <= maxId; indice++)
					{
						if(diccionarioLvl.ContainsKey(indice))
						{

							if(Debugs.Logs)
							{
								Debug.Log("+ ponemos nivel con ID:" + indice);
							}
							lvlGrande.Add(diccionarioLvl[indice]);
						}
					}
				}
			}




		}
		return lvlGrande.ToString ();											

	}

	/// <summary>
	/// Flattens the per-world groups in world order, keeping each world's levels in their original
	/// file order.
	/// </summary>
	public string ContenidoJSONActual()
	{
		JSONArray lvlGrande = new JSONArray ();
		for (int i = 0; i < kMundos; i++) {
			JSONArray lvlMundo = nivelesParaMundos[i];
			foreach(JSONNode lvlActual in lvlMundo)
			{
				lvlGrande.Add (lvlActual);
			}
		}
		return lvlGrande.ToString ();											
	}

	/// <summary>
	/// Writes only when the debug flag is on. The file replaces the one Awake reads, so the change
	/// persists into later launches unless LeerSiempreJSON forces a reload from Resources.
	/// </summary>
	public void GuardarEnDiscoMegaJSON()
	{
		if (Debugs.GrabarMegaJSONSoluciones) {
			string filePath = Application.persistentDataPath + "/Levels";
			string datos = ContenidoJSONActual ();
			File.WriteAllText (filePath, datos);
		}
	}

	/// <summary>
	/// Throws if the Levels file is missing, which is why VerificarEnDiscoJSONNiveles must run
	/// first. totalNiveles is the number of top-level entries.
	/// </summary>
	private void ParsearJSONNiveles()
	{
		string filePath = Application.persistentDataPath + "/Levels";
		string datos = File.ReadAllText (filePath);
		jsonParseado = JSON.Parse (datos);
		totalNiveles = jsonParseado.Count;
	}

	/// <summary>
	/// Writes a normalized copy of the parsed levels to Levels2: idGlobal becomes the array index,
	/// world and level ids are set to 0, and target, gravity, the 6x6 board and any solution are
	/// copied.
	/// </summary>
	private void ReordenarJSONNiveles()
	{
		JSONArray lvlGrande = new JSONArray ();
		int cantidadLvl = jsonParseado.Count;
		if(Debugs.Logs)
		{
			Debug.Log ("TOTAL NIVELES:" + cantidadLvl);
		}
		for (int i = 0; i < cantidadLvl; i++) {
			if(Debugs.Logs)
			{
				Debug.Log("ITERACION i=" + i);
			}
			JSONNode nivelActual = jsonParseado[i];
			JSONNode nuevoNivel = new JSONClass();
			// Example: the fifth entry read becomes idGlobal 4.
			nuevoNivel["idGlobal"].AsInt = i;
			nuevoNivel["idMundo"].AsInt = 0;
			nuevoNivel["idNivel"].AsInt = 0;

			nuevoNivel["numeroObjetivo"].AsInt = nivelActual["numeroObjetivo"].AsInt;
			nuevoNivel["gravedad"].AsBool = nivelActual["gravedad"].AsBool;
			JSONArray fila = new JSONArray();
			// The board is taken as six rows of six cells with keys "1" to "6", and each cell is
			// copied as its string value.
			for(int posFila = 0; posFila < 6;posFila++)
			{
				//Creamos una fila
				JSONClass miFila = new JSONClass();

				miFila["1"] = (nivelActual["tableroData"][posFila]["1"].Value);
				miFila["2"] = (nivelActual["tableroData"][posFila]["2"].Value);
				miFila["3"] = (nivelActual["tableroData"][posFila]["3"].Value);
				miFila["4"] = (nivelActual["tableroData"][posFila]["4"].Value);
				miFila["5"] = (nivelActual["tableroData"][posFila]["5"].Value);
				miFila["6"] = (nivelActual["tableroData"][posFila]["6"].Value);

				fila.Add(miFila);
				if(Debugs.Logs)
				{

					Debug.Log("PONEMOS FILA " + posFila + "NIVEL " + i);
				}
			}
			nuevoNivel["tableroData"] = fila;

			// Levels without a "solucion" field are written without one.
			if(nivelActual["solucion"] != null)
			{
				JSONArray sol = new JSONArray();
				for(int j = 0; j < nivelActual["solucion"].Count;j++)
				{
					sol.Add(nivelActual["solucion"][j]);
				}
				nuevoNivel ["solucion"] = sol;
			}

			lvlGrande.Add(nuevoNivel);



		}

		// Written to a separate file, so the Levels file that the game reads is left untouched.
		string filePath = Application.persistentDataPath + "/Levels2";
		File.WriteAllText (filePath, lvlGrande.ToString ());


	}

	/// <summary>
	/// Ensures that the Levels file exists. With the algorithm flag it is rebuilt from generated
	/// puzzles on every launch; otherwise the bundled text asset is copied when the file is absent
	/// or when a debug flag forces a reload.
	/// </summary>
	private void VerificarEnDiscoJSONNiveles()
	{
		if (Debugs.UsarDatosAlgoritmo)
		{
			LeerDatosAlgoritmo();
			return;
		}
		string filePath = Application.persistentDataPath + "/Levels";
		if (File.Exists (filePath) && !Debugs.LeerSiempreJSON) 
		{
			return;
		}
		// Overwrites any existing Levels file, including one saved by GuardarEnDiscoMegaJSON,
		// whenever the reload flag is on.
		TextAsset lvls = Resources.Load<TextAsset> ("Niveles25");
		string contenido = lvls.text;
		
		
		
		File.WriteAllText (filePath, contenido);
	}

	/// <summary>
	/// Turns a text asset with one puzzle per line into level JSON and writes it as the Levels
	/// file.
	/// </summary>
	private void LeerDatosAlgoritmo()
	{
		JSONArray lista = new JSONArray ();

		TextAsset puzzlesGenerados = Resources.Load<TextAsset> ("puzzlesGenerados");
		StringReader reader = new StringReader (puzzlesGenerados.text);
		string line;

		// The first entry is a board with every cell set to "V" and target 0, placed ahead of the
		// generated puzzles.
		JSONClass unNivel = new JSONClass ();

		unNivel ["numeroObjetivo"].AsInt = 0;
		JSONArray fila = new JSONArray ();
		for (int j = 0; j < 6; j++) {
			JSONClass unaFila = new JSONClass ();
			unaFila ["1"] = "V";
			unaFila ["2"] = "V";
			unaFila ["3"] = "V";
			unaFila ["4"] = "V";
			unaFila ["5"] = "V";
			unaFila ["6"] = "V";
			fila.Add(unaFila);
		}
		unNivel.Add ("tableroData", fila);
		lista.Add (unNivel);

		// Each line must hold at least 37 space-separated tokens: 36 board cells in row order,
		// then the target number. Shorter lines throw, and the target must parse as an int.
		while ((line = reader.ReadLine()) != null) {
			string[] columna = line.Split(new char[]{' '});

			string[,] tablero = new string[6,6];
			int iterador = 0;
			for(int i=0;i<6;i++)
			{
				for(int j=0;j<6;j++)
				{
					tablero[i,j] = columna[iterador];
					iterador++;
				}
			}

			JSONClass nivel = new JSONClass ();

			// iterador is 36 here, the index just past the 36 cells.
			nivel["numeroObjetivo"].AsInt = int.Parse(columna[iterador]);
			JSONArray filas = new JSONArray ();
			for (int i = 0; i < 6; i++) {
				JSONClass miFila = new JSONClass ();
				miFila ["1"] = tablero [i, 0];
				miFila ["2"] = tablero [i, 1];
				miFila ["3"] = tablero [i, 2];
				miFila ["4"] = tablero [i, 3];
				miFila ["5"] = tablero [i, 4];
				miFila ["6"] = tablero [i, 5];

				filas.Add(miFila);
			}
			nivel.Add("tableroData",filas);
			lista.Add(nivel);

			if(Debugs.Logs)
			{
				Debug.Log ("*** Nivel creado:" + nivel.ToString());
			}
		}
		if(Debugs.Logs)
		{
			Debug.Log (lista.ToString ());
		}
		// Replaces the Levels file, which ParsearJSONNiveles then reads in Awake.
		string filePath = Application.persistentDataPath + "/Levels";
		File.WriteAllText (filePath, lista.ToString ());

		reader.Close();
	}


	/// <summary>
	/// Resets all kMundos groups and then places each parsed level by its idMundo. Every idMundo
	/// must be from 0 to kMundos-1, or the dictionary lookup throws.
	/// </summary>
	private void ProcesarDatosJSONNiveles()
	{

		for (int i = 0; i < kMundos; i++) 
		{
			// New arrays replace the old ones, so calling this again through RecalcularDatosMundos
			// does not duplicate levels.
			nivelesParaMundos[i] = new JSONArray();
		}
		int iterador = 0;
		foreach(JSONNode unNivel in jsonParseado.AsArray)
		{
			int mundo = unNivel["idMundo"].AsInt;
			nivelesParaMundos[mundo].Add(unNivel);
			iterador++;
		}

		if(Debugs.Logs)
		{
			Debug.Log("****** TOTAL NIVELES:" + iterador);
		}
	}
	#endregion
}
