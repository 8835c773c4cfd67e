/*
 * Offers a premium purchase: the text lists the features and, when known, the price, and there is
 * a restore option. MostrarPantalla stores the result delegate and the allowed ad type, hides the
 * banner and fades in. For the in-game variant the close button is hidden, and after the fade a
 * coroutine waits and then plays an ad, closing with the ad result. Buying, restoring or closing
 * stops that coroutine before acting. Every path leaves through OcultarPantalla, which fades out,
 * deactivates the object, restores the banner and then runs a continuation that usually reports to
 * delegado.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PantallaPremium : MonoBehaviour
{
	public enum AccionUI {
		restore = 0,
		comprar = 1,
		cerrar = 2
	}

	/// <summary>
	/// Set per instance. ingame hides the close button in Start and schedules the automatic ad
	/// after each fade-in.
	/// </summary>
	public enum TipoPantallaPremium{
		menuPrincipal,
		ingame
	}

	/// <summary>
	/// toda lets LanzarAd use a rewarded video when one is available; soloInterstitial always uses
	/// an interstitial.
	/// </summary>
	public enum TipoPubliPermitida{
		toda,
		soloInterstitial
	}

	private static Action uk;

	/// <summary>
	/// PlayerPrefs flag recording that the longer first-time wait has already been used.
	/// </summary>
	const string keyEsperaPrimeraVez = "esperaprimeravezpremium";

	private bool puedoClickarUnBoton = false;
	public Text textoPremium;
	public Text textoRestore;
	public GameObject btnCerrar;

	public GameObject loading;

	Coroutine corutinaAd;

	/// <summary>
	/// Receives the outcome: the purchase result, the ad result, or false for close and restore.
	/// </summary>
	public Action<bool> delegado;
	private TipoPubliPermitida tipoPubliPermitida; 
	public TipoPantallaPremium tipoPantallaPremium;

	void Start () {
		RefrescarIdioma ();
		if (tipoPantallaPremium == TipoPantallaPremium.ingame) {
			btnCerrar.SetActive (false);
		}


	}

	void Update () {
		
	}

	public void RefrescarIdioma(){
		string precioNosabemos = ComprasManager.Instance.precioPremium;
		string precioPosta = string.Empty;
		// When the price is the literal "---", no price line is added. Otherwise the price is
		// wrapped in a size-40 rich-text tag below the three grey feature lines.
		if (precioNosabemos != "---") {
			precioPosta = "<size=40>" + precioNosabemos + "</size>";
		}

		string txtBuysticker = LanguageManager.instance.DameTexto ("buyPremium")+"\n<color=#5B5B5BFF>"+LanguageManager.instance.DameTexto ("noVideos")+"</color>\n<color=#5B5B5BFF>"+
			LanguageManager.instance.DameTexto ("noAds")+"</color>\n<color=#5B5B5BFF>"+
			LanguageManager.instance.DameTexto ("undoInfinite")+"</color>\n"+precioPosta;

		this.textoPremium.text = txtBuysticker;
		this.textoRestore.text = LanguageManager.instance.DameTexto("restorePurchases");
	}

	private void LanzarAd(){
		// Locks the buttons for the whole ad, so a purchase cannot start while it plays.
		puedoClickarUnBoton = false;
		if (tipoPubliPermitida == TipoPubliPermitida.toda && GameManager.instance.publicidad.AlgunVideoDisponible ()) {
			// Game audio is muted for the video and restored in its callback, before the fade-out.
			AudioManager.SharedInstance.MuteJuego (true);
			GameManager.instance.publicidad.PonerVideo (delegate (bool ok) {
				AudioManager.SharedInstance.MuteJuego (false);
				OcultarPantalla (delegate() {
					delegado.Invoke (ok);
				});
			});
		} else {
			// An interstitial when the caller allows only that, or when no rewarded video is ready;
			// the caller gets the ad result either way.
			GameManager.instance.publicidad.PonerInterstitial (delegate(bool ok) {
				OcultarPantalla (delegate() {
					delegado.Invoke (ok);
				});
			});

		}

	}

	IEnumerator CoPonerAd(){
		float espera = 3f;
		// The first time on this device the wait is 3+2 = 5 seconds; after that it is 3 seconds.
		if (!PlayerPrefs.HasKey (keyEsperaPrimeraVez)) {
			PlayerPrefs.SetInt (keyEsperaPrimeraVez, 1);
			espera += 2f;
		}
		yield return new WaitForSeconds (espera);
		LanzarAd ();
	}

	private void OcultarPantalla (Action accion){
		GenericEffectHelpers.Instance.FadeCanvas (this.gameObject, 1f, 0f, 0.5f, delegate() {
			this.gameObject.GetComponent<CanvasGroup>().interactable = false;
			this.puedoClickarUnBoton = false;
			this.gameObject.SetActive (false);
			GameManager.instance.MostrarBannerSiDebo ();
			// Runs only after the fade-out has finished and the object is inactive.
			accion.Invoke ();
		});
	}

	public void MostrarPantalla(Action<bool> delegado, TipoPubliPermitida publiPermitida = TipoPubliPermitida.toda){
		GameManager.instance.OcultarBannerSiDebo ();
		this.tipoPubliPermitida = publiPermitida;
		this.delegado = delegado;
		this.gameObject.SetActive(true);
		this.gameObject.GetComponent<CanvasGroup>().interactable = true;
		GenericEffectHelpers.Instance.FadeCanvas (this.gameObject, 0f, 1f, 0.5f, delegate() {
			this.puedoClickarUnBoton = true;
			if (this.tipoPantallaPremium == TipoPantallaPremium.ingame) {
				// The handle is kept so any button press can stop the ad before LanzarAd runs.
				this.corutinaAd = StartCoroutine (CoPonerAd());			
			}
		});
	}

	public void AccionUsuario (int accion){
		if (!puedoClickarUnBoton) {
			return;
		}

		this.puedoClickarUnBoton = false;
		AccionUI accionUI = (AccionUI)accion;
		switch (accionUI) {
		case AccionUI.comprar:
			if (this.corutinaAd != null) {StopCoroutine (this.corutinaAd);corutinaAd = null;}
			AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_forward", 1f);
			this.loading.SetActive (true);
			ComprasManager.Instance.ComprarPremium (delegate(bool ok) {
				this.loading.SetActive (false);
				this.puedoClickarUnBoton = true;
				this.OcultarPantalla(delegate() {
					this.delegado.Invoke(ok);
				});
			});
			break;
		case AccionUI.cerrar: 
			AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_back", 1f);
			if (this.corutinaAd != null) {StopCoroutine (this.corutinaAd);corutinaAd = null;}
			// Close reports false at once, before the fade-out, and passes an empty continuation.
			this.delegado.Invoke(false);
			this.OcultarPantalla (delegate() {
				
			});	
			break;

		case AccionUI.restore: 
			if (this.corutinaAd != null) {StopCoroutine (this.corutinaAd);corutinaAd = null;}
			AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_forward", 1f);
			this.loading.SetActive (true);
			ComprasManager.Instance.RestaurarCompras (delegate(bool ok) {
				this.loading.SetActive (false);
				this.puedoClickarUnBoton = true;
				this.OcultarPantalla(delegate() {
					// Restore reports false to delegado whatever ok was.
					this.delegado.Invoke(false);
				});
			});
			break;
		}
	}
}
