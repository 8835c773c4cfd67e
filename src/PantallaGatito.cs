/*
 * Panel asking the player to rate the game, with vote and close buttons. After its fade-in it
 * waits two more seconds before accepting a tap; voting records the press, opens the store page
 * and closes one second later, while closing hides it at once. Either path ends by showing the
 * banner and running the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PantallaGatito : MonoBehaviour {
	public enum AccionUI {
		votar,
		cerrar
	};

	private bool hojitaProgramada=false;
	private bool puedoClickarUnBoton=false;

	public Text textoVotanos;
    private System.Action accionAlCerrar;


	// Use this for initialization
	void Start () {
		textoVotanos.text = LanguageManager.instance.DameTexto("votanosPorfa");
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	private void OcultarPantalla () {
		GenericEffectHelpers.Instance.FadeCanvas(gameObject, 1.0f, 0.0f, 0.5f, (() => {
			gameObject.GetComponent<CanvasGroup>().interactable = false;
			puedoClickarUnBoton = false;
			gameObject.SetActive(false);
			GameManager.instance.MostrarBannerSiDebo();
			accionAlCerrar.Invoke();
			
		}));
		
	}

	/// <summary>
	/// Clicks are enabled only by CoDejarApretar, 2 s after the 0.5 s fade-in ends, so the first
	/// tap can land 2.5 s after showing.
	/// </summary>
	public void MostrarPantalla(System.Action accionAlCerrar) {
        this.accionAlCerrar = accionAlCerrar;
		GameManager.instance.OcultarBannerSiDebo();
		gameObject.SetActive(true);
		gameObject.GetComponent<CanvasGroup>().interactable = true;
		GenericEffectHelpers.Instance.FadeCanvas(gameObject, 0f, 1f, 0.5f, (() => {
			StartCoroutine(CoDejarApretar());
		}));
	}

	private IEnumerator CoDejarApretar()
	{
		yield return new WaitForSeconds(2.0f);
		puedoClickarUnBoton=true;
	}

	private IEnumerator CoOcultarPantalla()
	{
		yield return new WaitForSeconds(1f);
		OcultarPantalla ();
	}

	/// <summary>
	/// 0 votes, 1 closes; the flag is cleared on the first tap so only one action runs, and it
	/// stays false until the next MostrarPantalla.
	/// </summary>
	public void AccionUsuario (int accion)
	{
		if (!puedoClickarUnBoton)
			return;
		puedoClickarUnBoton = false;

		AccionUI cual = (AccionUI)accion;
		switch(cual)
		{
			case AccionUI.votar:
				AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward", 1.0f);
				GameManager.instance.MarcarRateApretado();
				Application.OpenURL("https://play.google.com/store/apps/details?id=com.mellanor.yumbers");
				StartCoroutine(CoOcultarPantalla());
				break;
			case AccionUI.cerrar:
				AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_back", 1.0f);
				OcultarPantalla();
				break;
		}
	}
}
