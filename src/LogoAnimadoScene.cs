/*
 * Plays the animated intro as a state machine advanced each frame in Update: after a short wait
 * the letters drop in while the camera zooms out, then the camera travels up and callbacks from
 * GaticoIntro move the sequence from pushing to eating to complaining. While eating, three letters
 * rotate one after another and an exclamation mark drops, each step starting when the previous one
 * reaches t of 1. The complaint callback starts a coroutine that waits, records in PlayerPrefs
 * that the intro was seen and loads the main menu. A tap skips straight to the menu only once that
 * record exists.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class LogoAnimadoScene : MonoBehaviour {

	/// <summary>
	/// Phases in playing order; estado starts at esperaInicial, the enum's default value.
	/// </summary>
	enum Estado
	{
		esperaInicial,
		letrasLlegan,
		balanceoGato,
		comerLetra,
		quejaGato
	}

	/// <summary>
	/// Durations in seconds of each timed step; kEsperaInicial is also the delay before the menu
	/// loads.
	/// </summary>
	private const float kTiempoLlegadaLetras = 0.5f;
	private const float kTiempoGiroLetras = 0.2f;
	private const float kTiempoCaidaExclamacion = 0.4f;
	private const float kTiempoZoomOutCamara = 1.4f;
	private const float kTiempoTraveling = 0.3f;
	private const float kEsperaInicial = 0.5f;

	private const string keyHeVistoIntro = "hevistointro";

	/// <summary>
	/// Maps zoom-out progress to the blend between minimoZoom and maximoZoom.
	/// </summary>
	public AnimationCurve curvitaZoom = null;

	/// <summary>
	/// Intro sprites by asset name, filled in Start; the letter steps swap sprites by these names.
	/// </summary>
	public Dictionary<string,Sprite> spritesIntro = new Dictionary<string, Sprite>();

	public GaticoIntro gatico;

	private Estado estado;

	private float tiempoInicioPasito;
	private float tiempoInicioGiroLetra;
	private float tiempoInicioCaidaExclamacion;
	private float tiempoInicioZoomOutCamara;
	private float tiempoInicioTravelingCamara;
	private float tiempoEsperaInicial;

	public GameObject letras;
	private Vector3 vLetrasOut = new Vector3 (0f,10f,0f);
	private Vector3 vLetrasIn = new Vector3(0f,1f,0f);

	private Vector3 vExclamacionOut = new Vector3 (-0.205f,8f,0f);
	private Vector3 vExclamacionIn = new Vector3 (-0.205f,0.309f,0f);

	private Vector3 vPosicionGato = new Vector3 (0f,-2.7f,0f);
	private Vector3 vPosicionGatoCabreado = new Vector3 (0f,-3.05f,0f);

	private Vector3 vCamaraStart = new Vector3 (0f,-3.16f,-10f);
	private Vector3 vCamaraFinish = new Vector3 (0f,0.4f,-10f);

	private Vector3 vRotacionLetra = new Vector3 (0f,0f,-10f);

	/// <summary>
	/// Orthographic sizes for the zoom-out, replaced per screen ratio in Start.
	/// </summary>
	private int minimoZoom = 3;
	private int maximoZoom = 6;

	/// <summary>
	/// One-shot flags so each GaticoIntro animation starts only once although Update runs every
	/// frame.
	/// </summary>
	private bool empujonPuesto = false;
	private bool comerPuesto = false;
	private bool quejaPuesto = false;

	/// <summary>
	/// Chained flags: each letter's rotation sets the next one when it finishes.
	/// </summary>
	private bool animacionN = false;
	private bool animacionU = false;
	private bool animacionM = false;
	private bool animacionExclamacion = false;

	private Transform letraN;
	private Transform letraU;
	private Transform letraM;
	private Transform letraB;
	private Transform exclamacion;

	private bool traveling = false;
	private bool zoomout = false;

	/// <summary>
	/// Set by the first tap, so later taps are ignored even when that first tap did not skip.
	/// </summary>
	private bool cortandoIntro = false;

	void Start () {

		CalidadManager.CalidadSegunDispositivo ();

		// Dictionary.Add throws if two sprites in the folder share a name.
		Sprite[] SpritesIntro = Resources.LoadAll<Sprite> ("Sprites/intro");
		foreach (Sprite spriteNuevo in SpritesIntro) {

			spritesIntro.Add (spriteNuevo.name, spriteNuevo);
		}

		letraN = letras.transform.Find ("Y");
		letraU = letras.transform.Find ("U");
		letraM = letras.transform.Find ("M");
		letraB = letras.transform.Find ("B");

		exclamacion = letraB.transform.Find ("exclamacion");

		tiempoEsperaInicial = Time.time;

		// The camera starts at the smaller size of the pair chosen here: 3 to 6 for 3:4, 4 to 7
		// for 2:3, 5 to 8 for 9:16.
		GameManager.AspectRatio miAspectRatio = CalcularAspectRatio();

		if (miAspectRatio == GameManager.AspectRatio.AspectRatio_3_4) {
			minimoZoom = 3;
			maximoZoom = 6;
		} else if (miAspectRatio == GameManager.AspectRatio.AspectRatio_2_3) {
			minimoZoom = 4;
			maximoZoom = 7;
		} else if (miAspectRatio == GameManager.AspectRatio.AspectRatio_9_16) {
			minimoZoom = 5;
			maximoZoom = 8;
		}

		Camera.main.orthographicSize = minimoZoom;
	}

	void Update () {

		if (!cortandoIntro) {
			if (Input.GetMouseButtonUp (0)) {
				cortandoIntro = true;

				if (DimeSiHeVistoIntro ()) {
					SceneManager.LoadScene ("MenuPrincipal");
				}
			}
		}

		if (zoomout) 
		{
			// zoomout is never cleared, so this runs every frame for the rest of the scene.
			float t = (Time.time - tiempoInicioZoomOutCamara) / kTiempoZoomOutCamara;

			float valorCurva = curvitaZoom.Evaluate (t);

			float miOrto = Mathf.Lerp (minimoZoom , maximoZoom, valorCurva);

			Camera.main.orthographicSize= miOrto;
		}

		if (traveling) 
		{
			// Vector3.Slerp clamps t to 0..1, so after 0.3 s the camera is set to vCamaraFinish on
			// every frame.
			float t = (Time.time - tiempoInicioTravelingCamara) / kTiempoTraveling;

			Vector3 nuevaPosicion = Vector3.Slerp (vCamaraStart, vCamaraFinish, t);

			Camera.main.transform.position = nuevaPosicion;
		}

		switch (estado) 
		{
		case Estado.esperaInicial: 
			{
				// Once kEsperaInicial has passed since Start, the zoom-out and the letter drop
				// begin on the same frame.
				if (Time.time - tiempoEsperaInicial >= kEsperaInicial) 
				{
					estado = Estado.letrasLlegan;
					tiempoInicioZoomOutCamara = Time.time;
					zoomout = true;

					tiempoInicioPasito = Time.time ;
					AudioManager.SharedInstance.PonerAudio ("Audio/desplazamiento_long2", 1f);
				}
			}
			break;
		case Estado.letrasLlegan:
			{
				// The letters move from y 10 to y 1 over 0.5 s; at t of 1 the camera travel
				// begins.
				float t = (Time.time - tiempoInicioPasito) / kTiempoLlegadaLetras;

				Vector3 nuevaPosicion = Vector3.Slerp (vLetrasOut, vLetrasIn, t);

				letras.transform.position = nuevaPosicion;

				if (t >= 1f) 
				{
					estado = Estado.balanceoGato;

					tiempoInicioTravelingCamara = Time.time;
					traveling = true;
				}
			}
			break;
		case Estado.balanceoGato:
			{
				if (!empujonPuesto) 
				{
					AudioManager.SharedInstance.PonerAudio ("Audio/boing", 1f);
					empujonPuesto = true;

					// The state advances only when GaticoIntro invokes this callback.
					gatico.PonerEmpujon (delegate 
						{
							estado = Estado.comerLetra;
						});
				}
			}
			break;
		case Estado.comerLetra:
			{
				if (!comerPuesto) 
				{
					comerPuesto = true;
					// The eat callback enlarges N, swaps its sprite and starts its rotation; the
					// cat is moved to vPosicionGato in the same frame the animation is requested.
					gatico.PonerCome (delegate 
						{
							letraN.transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);
							letraN.GetComponent<SpriteRenderer>().sprite = spritesIntro ["Letra_N_Comida"];
							animacionN = true;
							tiempoInicioGiroLetra = Time.time;

							AudioManager.SharedInstance.PonerAudio ("Audio/mordisco2", 1f);
						});

					gatico.transform.position = vPosicionGato;
						
				}

				if (animacionN) 
				{
					// Each letter turns from 0 to -10 degrees about z in 0.2 s, then switches to
					// its red sprite and hands off: N to U, U to M, M to the exclamation mark.
					float t = (Time.time - tiempoInicioGiroLetra) / kTiempoGiroLetras;

					Vector3 rotActual = Vector3.Slerp (Vector3.zero, vRotacionLetra, t);

					letraN.transform.localRotation = Quaternion.Euler (rotActual);

					if (t >= 1f) {
						animacionN = false;

						letraN.GetComponent<SpriteRenderer>().sprite = spritesIntro ["Letra_N_Comida_Roja"];

						animacionU = true;
						tiempoInicioGiroLetra = Time.time;

						AudioManager.SharedInstance.PonerAudio ("Audio/desplazamiento_short1", 1f);
					}
				}

				if (animacionU) 
				{
					float t = (Time.time - tiempoInicioGiroLetra) / kTiempoGiroLetras;
					
					Vector3 rotActual = Vector3.Slerp (Vector3.zero, vRotacionLetra, t);
					
					letraU.transform.localRotation = Quaternion.Euler (rotActual);
					
					if (t >= 1f) {
						animacionU = false;

						letraU.GetComponent<SpriteRenderer>().sprite = spritesIntro ["Letra_U_Roja"];
						
						animacionM = true;
						tiempoInicioGiroLetra = Time.time;

						AudioManager.SharedInstance.PonerAudio ("Audio/desplazamiento_short1", 1f);
					}
				}

				if (animacionM) 
				{
					float t = (Time.time - tiempoInicioGiroLetra) / kTiempoGiroLetras;
					
					Vector3 rotActual = Vector3.Slerp (Vector3.zero, vRotacionLetra, t);
					
					letraM.transform.localRotation = Quaternion.Euler (rotActual);
					
					if (t >= 1f) {
						animacionM = false;

						letraM.GetComponent<SpriteRenderer>().sprite = spritesIntro ["Letra_M_Roja"];
						
						animacionExclamacion = true;
						tiempoInicioCaidaExclamacion = Time.time;

						AudioManager.SharedInstance.PonerAudio ("Audio/desplazamiento_short1", 1f);
					}
				}

				if (animacionExclamacion) 
				{
					// The exclamation mark drops in local space from y 8 to y 0.309 over 0.4 s;
					// reaching the end moves to quejaGato, so this block stops running.
					float t = (Time.time - tiempoInicioCaidaExclamacion) / kTiempoCaidaExclamacion;
					
					Vector3 posActual = Vector3.Lerp (vExclamacionOut, vExclamacionIn, t);
					
					exclamacion.transform.localPosition = posActual;
					
					if (t >= 1f) {

						AudioManager.SharedInstance.PonerAudio ("Audio/desplazamiento_short4", 1f);

						estado = Estado.quejaGato;
					}
				}
					
			}
			break;
		case Estado.quejaGato:
			{
				if (!quejaPuesto) 
				{
					quejaPuesto = true;

					// The wait for the menu starts only after the complaint animation calls back.
					gatico.PonerQueja (delegate { 
						StartCoroutine (CargarMenuPrincipal ());	
					});

					gatico.transform.position = vPosicionGatoCabreado;

					AudioManager.SharedInstance.PonerAudio ("Audio/saludo_6_11", 1f);
				}
			}
			break;
		}

	}  // Update

	/// <summary>
	/// Waits kEsperaInicial (0.5 s), marks the intro as seen and loads the menu, so later runs let
	/// a tap skip the intro.
	/// </summary>
	IEnumerator CargarMenuPrincipal()
	{
		yield return new WaitForSeconds (kEsperaInicial);

		MarcarQueHeVistoIntro ();

		SceneManager.LoadScene("MenuPrincipal");
	}

	/// <summary>
	/// Picks the closest of three ratios to Camera.aspect (width over height). Later candidates
	/// need a strictly smaller difference, so 9:16 wins ties, then 2:3. For aspect 0.7 the
	/// differences are 0.1375 from 9:16, 0.03 from 0.67 and 0.05 from 3:4, so 2:3 is returned.
	/// </summary>
	GameManager.AspectRatio CalcularAspectRatio()
	{
		// calculo que ratio tiene la pantalla, me quedo con 9:16, 2:3 o 3:4
		GameManager.AspectRatio miAspectRatio = GameManager.AspectRatio.AspectRatio_9_16;
		float mMinima, mActual;
		float myAspect = Camera.main.aspect;
		float restaRatioBase = Mathf.Abs(myAspect - 3.0f / 4.0f);
		float restaRatio16_9 = Mathf.Abs(myAspect - 9.0f / 16.0f);
		float restaRatio3_2 = Mathf.Abs(myAspect - 0.67f);

		mMinima = restaRatio16_9;

		mActual = restaRatio3_2;

		if (mActual < mMinima) {
			mMinima = mActual;
			miAspectRatio = GameManager.AspectRatio.AspectRatio_2_3;
		}

		mActual = restaRatioBase;

		if (mActual < mMinima) {
			mMinima = mActual;
			miAspectRatio = GameManager.AspectRatio.AspectRatio_3_4;
		}

		return miAspectRatio;
	}

	/// <summary>
	/// Only the key's presence matters, not its value.
	/// </summary>
	public bool DimeSiHeVistoIntro()
	{
		return PlayerPrefs.HasKey(keyHeVistoIntro);
	}

	/// <summary>
	/// Writes 1 the first time; later calls leave the key unchanged.
	/// </summary>
	public void MarcarQueHeVistoIntro()
	{
		if (!PlayerPrefs.HasKey(keyHeVistoIntro))
			PlayerPrefs.SetInt(keyHeVistoIntro,1);
	}

}  // LogoAnimadoScene
