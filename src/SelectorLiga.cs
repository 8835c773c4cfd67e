/*
 * Shows a picker for arcade leagues 4, 5 and 6. Awake fills each league block with localized texts
 * and the player's arcade record, and greys out the play button and shield of any league whose
 * rank threshold is not yet met. Clicks arrive as ints through AccionUsuario, which either fades
 * in an alert naming the required rank or calls JugarLiga; JugarLiga may detour through the
 * premium screen before loading the arcade scene. The puedoClickarUnBoton flag blocks clicks while
 * a fade or the premium screen is pending. estadoPantallaParaBack records which overlay is open,
 * so the Android back key, polled in Update, closes the right one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SelectorLiga : MonoBehaviour {

	/// <summary>
	/// Buttons pass these as ints, so the declaration order fixes the mapping: liga4 is 0, cerrar
	/// is 3 and okAlerta is 5. Reordering the values would change what every existing button does.
	/// </summary>
	private enum AccionUI { liga4, liga5, liga6, cerrar, cerrarAlerta, okAlerta}
	public GameObject bloqueLiga4, bloqueLiga5, bloqueLiga6;
	public GameObject canvasAlerta, canvasPremium, canvasLoading;
	/// <summary>
	/// Click gate. AccionUsuario closes it on entry, and it is reopened by a fade callback, by the
	/// premium callback or right after JugarLiga.
	/// </summary>
	bool puedoClickarUnBoton= true;

	private enum EstadoPantallaParaBackAndroid { normal, mostrandoPremium, mostrandoAlerta }
	/// <summary>
	/// Starts as normal, the first enum value, until an alert or the premium screen is shown.
	/// </summary>
	private EstadoPantallaParaBackAndroid estadoPantallaParaBack;

	void Awake () {
		/* - - - - - - - - - - 
		 *  T E X T O S 
		*/
		bloqueLiga4.transform.Find("txtLiga").GetComponent<Text>().text = "#4 " + LanguageManager.instance.DameTexto("liga");
		bloqueLiga4.transform.Find("txtRequired").GetComponent<Text>().text = LanguageManager.instance.DameTexto("requiredRank") + ":";
		bloqueLiga4.transform.Find("txtValueRank").GetComponent<Text>().text = LanguageManager.instance.DameTexto("rank2");
		bloqueLiga4.transform.Find("txtRecord").GetComponent<Text>().text = LanguageManager.instance.DameTexto("yourRecord") + ":";
		// The record is looked up by league number, so the 4 here must match the league of this
		// block.
		bloqueLiga4.transform.Find ("txtValueRecord").GetComponent<Text>().text = GameManager.instance.DameMiRecordArcade(4).ToString();

		bloqueLiga5.transform.Find("txtLiga").GetComponent<Text>().text = "#5 " + LanguageManager.instance.DameTexto("liga");
		bloqueLiga5.transform.Find("txtRequired").GetComponent<Text>().text = LanguageManager.instance.DameTexto("requiredRank") + ":";
		bloqueLiga5.transform.Find("txtValueRank").GetComponent<Text>().text = LanguageManager.instance.DameTexto("rank6");
		bloqueLiga5.transform.Find("txtRecord").GetComponent<Text>().text = LanguageManager.instance.DameTexto("yourRecord") + ":";
		bloqueLiga5.transform.Find ("txtValueRecord").GetComponent<Text>().text = GameManager.instance.DameMiRecordArcade(5).ToString();

		bloqueLiga6.transform.Find("txtLiga").GetComponent<Text>().text = "#6 " + LanguageManager.instance.DameTexto("liga");
		bloqueLiga6.transform.Find("txtRequired").GetComponent<Text>().text = LanguageManager.instance.DameTexto("requiredRank") + ":";
		bloqueLiga6.transform.Find("txtValueRank").GetComponent<Text>().text = LanguageManager.instance.DameTexto("rank10");
		bloqueLiga6.transform.Find("txtRecord").GetComponent<Text>().text = LanguageManager.instance.DameTexto("yourRecord") + ":";
		bloqueLiga6.transform.Find ("txtValueRecord").GetComponent<Text>().text = GameManager.instance.DameMiRecordArcade(6).ToString();

		/* - - - - - - - - - - 
		 *  B L O Q U E O  
		*/
		int miRango = GameManager.instance.CalcularRango12Actual();

		// With the debug switch on, this returns before the lock sprites are set and also before
		// OcultarBannerSiDebo is called.
		if ( Debugs.TodasLasLigasAbiertas )  return;

		// The thresholds 2, 6 and 10 match the rank names shown in Awake. For example, rank 5
		// leaves league 4 open but greys out leagues 5 and 6.
		if ( miRango < 2 )  {
			bloqueLiga4.transform.Find ("play").GetComponent<Image>().sprite = SpritesManager.instance.interfaz["btnPlayArcade_OFF"];	
			bloqueLiga4.transform.Find ("escudo").GetComponent<Image>().sprite = SpritesManager.instance.interfaz["liga4_OFF"];	
		}
		if ( miRango < 6 )  {
			bloqueLiga5.transform.Find ("play").GetComponent<Image>().sprite = SpritesManager.instance.interfaz["btnPlayArcade_OFF"];
			bloqueLiga5.transform.Find ("escudo").GetComponent<Image>().sprite =SpritesManager.instance.interfaz["liga5_OFF"];	
		}
		if ( miRango < 10 )  {
			bloqueLiga6.transform.Find ("play").GetComponent<Image>().sprite = SpritesManager.instance.interfaz["btnPlayArcade_OFF"];
			bloqueLiga6.transform.Find ("escudo").GetComponent<Image>().sprite = SpritesManager.instance.interfaz["liga6_OFF"];	
		}

		GameManager.instance.OcultarBannerSiDebo();
	}

	void Start () {
		canvasLoading.transform.Find("gatosobao/txtAlerta").GetComponent<Text>().text = LanguageManager.instance.DameTexto("loading") + "...";

		// Shrinks the loading graphic to 70% on 3:4 screens.
		if ( GameManager.instance.miAspectRatio == GameManager.AspectRatio.AspectRatio_3_4 ) {
			canvasLoading.transform.Find("gatosobao").localScale = new Vector3(0.7f, 0.7f, 0.7f);
		}
	}
	void Update() {
		// Back de Android
		if (GameManager.instance.heApretadoBackAndroidHacePoco == false) {
			LogicaAndroidBack();
		}
	}

	public void LogicaAndroidBack() {
		if (Input.GetKey(KeyCode.Escape)) {
			GameManager.instance.HeApretadoBackAndroid();

			switch (estadoPantallaParaBack) {
			case EstadoPantallaParaBackAndroid.normal :
				if ( Debugs.Logs )  Debug.Log("ANDROID BACK - LIGA - normal");
				// Routed through AccionUsuario, so a press while the click gate is closed only
				// registers the press.
				AccionUsuario((int)AccionUI.cerrar);
				break;
			case EstadoPantallaParaBackAndroid.mostrandoAlerta:
				if ( Debugs.Logs )  Debug.Log("ANDROID BACK - LIGA - mostrandoAlerta");
				AccionUsuario((int)AccionUI.cerrarAlerta);
				estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
				break;
			case EstadoPantallaParaBackAndroid.mostrandoPremium:
				if ( Debugs.Logs )  Debug.Log("ANDROID BACK - LIGA - mostrandoPremium");
				// The premium screen is closed through its own action handler, and the back state
				// is reset here, not in JugarLiga's callback.
				canvasPremium.GetComponent<PantallaPremium>().AccionUsuario((int)PantallaPremium.AccionUI.cerrar);
				estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
				break;
			}

		}
	}


	void JugarLiga(int liga) {
		
		// Non-premium players who have played 10 or more games without a video go through the
		// premium screen first. At 10 the screen is shown; at 9 the scene loads directly.
		if ( GameManager.instance.JuegoPremium() == false && GameManager.instance.PartidasJugadasSinVerVideo() >= 10 ) {

			estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoPremium;

			// The callback first clears the back state. With ok true it resets the
			// games-without-video counter and loads the scene; otherwise it only reopens the click
			// gate.
			canvasPremium.GetComponent<PantallaPremium>().MostrarPantalla(ok => {
				estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
				if ( ok ) {
					GameManager.instance.ReiniciarPartidasJugadasSinVerVideo();
					// The world and league are set before LoadScene so that the next scene can
					// read them from GameManager.
					GameManager.instance.mundoActual = 0;
					GameManager.instance.ligaArcade = liga;
					if ( GameManager.instance.DeboMostrarTutorialArcade() ) {
						// The loading canvas is shown only when the arcade tutorial is due.
						canvasLoading.SetActive(true);
					}
					SceneManager.LoadScene("GameArcade");
				} else {
					puedoClickarUnBoton = true;
				}

			}, PantallaPremium.TipoPubliPermitida.toda);

		} else {
			// Same setup as the ok branch above, but the video counter is not reset.
			GameManager.instance.mundoActual = 0;
			GameManager.instance.ligaArcade = liga;
			if ( GameManager.instance.DeboMostrarTutorialArcade() ) {
				canvasLoading.SetActive(true);
			}
			SceneManager.LoadScene("GameArcade");
		}

	}

	public void AccionUsuario(int accion) {	
		if ( puedoClickarUnBoton == false )  return;
		puedoClickarUnBoton = false;

		// The rank is recalculated on each click, so the locks here follow the current rank rather
		// than the sprites set in Awake.
		int miRango = GameManager.instance.CalcularRango12Actual();
		
		switch ((AccionUI)accion) {

			case AccionUI.cerrar:
				AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_back", 1f);
				SceneManager.LoadScene("MenuPrincipal");
				break;

			case AccionUI.liga4: 
				AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward", 1f);

				if ( miRango < 2 && ! Debugs.TodasLasLigasAbiertas  ) {
					// The message has '@' replaced by the upper-cased name of the required rank.
					string mensaje = LanguageManager.instance.DameTexto("helpYumiverse-1-Lin2");
					mensaje = mensaje.Replace("@", LanguageManager.instance.DameTexto("rank2").ToUpper());
					canvasAlerta.SetActive(true);
					canvasAlerta.transform.Find("txtAlerta").GetComponent<Text>().text = mensaje;
					// The gate reopens, and back switches to closing the alert, only after the 0.5
					// s fade-in completes.
					GenericEffectHelpers.Instance.FadeCanvas(canvasAlerta, 0f, 1f, 0.5f, ()=> {
						puedoClickarUnBoton = true;
						estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoAlerta;
					});
				} else {
					JugarLiga(4);
					// Resets the gate even though JugarLiga may already have loaded the next
					// scene; while the premium screen is shown it stays closed until that screen
					// reports back.
					puedoClickarUnBoton = estadoPantallaParaBack != EstadoPantallaParaBackAndroid.mostrandoPremium;
				}
				break;

			// Same flow as league 4, with a threshold of rank 6.
			case AccionUI.liga5:
				AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward", 1f);

				if ( miRango < 6 && ! Debugs.TodasLasLigasAbiertas  ) {
					string mensaje = LanguageManager.instance.DameTexto("helpYumiverse-1-Lin2");
					mensaje = mensaje.Replace("@", LanguageManager.instance.DameTexto("rank6").ToUpper());
					canvasAlerta.SetActive(true);
					canvasAlerta.transform.Find("txtAlerta").GetComponent<Text>().text = mensaje;
					GenericEffectHelpers.Instance.FadeCanvas(canvasAlerta, 0f, 1f, 0.5f, ()=> {
						puedoClickarUnBoton = true;
						estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoAlerta;
					});
				} else {
					JugarLiga(5);
					puedoClickarUnBoton = estadoPantallaParaBack != EstadoPantallaParaBackAndroid.mostrandoPremium;
				}
				break;

			// Same flow as league 4, with a threshold of rank 10.
			case AccionUI.liga6:
				AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward", 1f);

				if ( miRango < 10 && ! Debugs.TodasLasLigasAbiertas  ) {
					string mensaje = LanguageManager.instance.DameTexto("helpYumiverse-1-Lin2");
					mensaje = mensaje.Replace("@", LanguageManager.instance.DameTexto("rank10").ToUpper());
					canvasAlerta.SetActive(true);
					canvasAlerta.transform.Find("txtAlerta").GetComponent<Text>().text = mensaje;
					GenericEffectHelpers.Instance.FadeCanvas(canvasAlerta, 0f, 1f, 0.5f, ()=> {
						puedoClickarUnBoton = true;
						estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoAlerta;
					});
				} else {
					JugarLiga(6);
					puedoClickarUnBoton = estadoPantallaParaBack != EstadoPantallaParaBackAndroid.mostrandoPremium;
				}
				break;

			// The back state is reset at once, but clicks stay blocked until the 0.5 s fade-out
			// finishes.
			case AccionUI.cerrarAlerta:
			case AccionUI.okAlerta:
				estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
				GenericEffectHelpers.Instance.FadeCanvas(canvasAlerta, 1f, 0f, 0.5f, ()=> {
					puedoClickarUnBoton = true;
				});
				break;

		}
	}
}
