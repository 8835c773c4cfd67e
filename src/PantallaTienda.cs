/*
 * Runs a hint shop inside the game scene with three actions: buy a hint pack, watch an ad for free
 * hints, or close. Start fills the labels and price. MostrarPantalla hides the banner and fades
 * in, then unlocks both this screen and GameScene's click gate. Every close fades out, puts
 * GameScene back into waiting for a move, shows a "no videos" alert if one is queued, restores the
 * banner and runs the stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PantallaTienda : MonoBehaviour
{
	public enum AccionUI {
		video = 0,
		comprar = 1,
		cerrar = 2,
	}

	private bool puedoClickarUnBoton = false;
	/// <summary>
	/// Set when the interstitial fallback fails. It is consumed on the next close, so the alert
	/// appears after the shop has faded.
	/// </summary>
	private bool deboIndicarQueNoHayVideos = false;

	public Text textoPack50;
	public Text textoPrecio;
	public Text textoFreeHints;

	public Text textoNoHayPistas;
	public GameObject loading;
	private Action accionAlCerrar;

	void Start () {
		textoPack50.text = LanguageManager.instance.DameTexto ("textoPack50");

		string preciNosabemos = ComprasManager.Instance.precioPistas;
		string precioPosta = string.Empty;
		if (preciNosabemos != "---") {
			precioPosta =preciNosabemos;
		}

		// The raw price string is shown, including "---" when no price is known.
		textoPrecio.text = preciNosabemos;

		textoFreeHints.text = LanguageManager.instance.DameTexto("textoFreeHints");
		textoNoHayPistas.text = LanguageManager.instance.DameTexto("textoNoHayPistas");
	}

	void Update () {
		
	}

	private void OcultarPantalla (){
		GenericEffectHelpers.Instance.FadeCanvas (this.gameObject, 1f, 0f, 0.5f, delegate() {
			this.gameObject.GetComponent<CanvasGroup>().interactable = false;
			this.puedoClickarUnBoton = false;
			this.gameObject.SetActive (false);
			// Whatever action closed the shop, the match returns to waiting for a move.
			GameScene.instance.estadoPartidaActual = GameScene.EstadoPartida.EstadoPartidaEsperandoMovimiento;
			if (this.deboIndicarQueNoHayVideos) {
				this.deboIndicarQueNoHayVideos = false;
				GameScene.instance.MostrarAlerta (LanguageManager.instance.DameTexto ("noHayVideos"), GameScene.TipoAlertaActual.notificacionError);
			}
			GameManager.instance.MostrarBannerSiDebo ();
			this.accionAlCerrar.Invoke();
		});
	}

	public void MostrarPantalla(System.Action accionAlCerrar){
		this.accionAlCerrar = accionAlCerrar;
		GameManager.instance.OcultarBannerSiDebo ();
		this.gameObject.SetActive(true);
		this.gameObject.GetComponent<CanvasGroup>().interactable = true;

		GenericEffectHelpers.Instance.FadeCanvas (this.gameObject, 0f, 1f, 0.5f, delegate() {
			this.puedoClickarUnBoton = true;
			GameScene.instance.puedoClickarUnBoton = true;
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
			AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_forward", 1f);
			this.loading.SetActive (true);
			ComprasManager.Instance.ComprarPistas (delegate(bool ok) {
				this.loading.SetActive (false);
				this.puedoClickarUnBoton = true;
				// A failed purchase keeps the screen open with the buttons unlocked, so the player
				// can try again.
				if(ok){
					this.OcultarPantalla();
				}
			});
			break;
		case AccionUI.cerrar:
			AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_back", 1f);
			this.OcultarPantalla ();	
			break;

		case AccionUI.video:
			AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_forward", 1f);
			// Uses a rewarded video when one is ready, otherwise an interstitial. Success with
			// either calls HeVistoVideoParaPistas, and both paths close the shop.
			if (GameManager.instance.publicidad.AlgunVideoDisponible ()) {
				AudioManager.SharedInstance.MuteJuego (true);
				GameManager.instance.publicidad.PonerVideo (delegate (bool ok) {
					AudioManager.SharedInstance.MuteJuego (false);
					if (ok) {
						GameManager.instance.HeVistoVideoParaPistas ();
					}
					this.puedoClickarUnBoton = true;
					this.OcultarPantalla ();
				});
			} else {
				//No hay videos pues!
				GameManager.instance.publicidad.PonerInterstitial (delegate (bool ok) {
					if (ok) {
						GameManager.instance.HeVistoVideoParaPistas ();
					} else {
						// A failed interstitial queues the "no videos" alert for OcultarPantalla.
						this.deboIndicarQueNoHayVideos = true;
					}
					this.puedoClickarUnBoton = true;
					this.OcultarPantalla ();
				});
			}
			break;
		}
	}
}
