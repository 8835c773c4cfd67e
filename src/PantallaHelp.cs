/*
 * Shows a paged help screen on a horizontal snap scroller: Start fills every label with localized
 * text and then hides the object until MostrarPantalla is called. Showing stores the hide
 * callback, hides the banner, fades the canvas in and, once the fade ends, jumps to the first
 * page, unlocks the buttons and runs the shown callback. Closing locks the buttons, fades out,
 * resets the scroller, restores the banner and runs the stored hide callback. While active, Update
 * polls the scroller every few frames to refresh the "n/4" page label.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PantallaHelp : MonoBehaviour
{
	public enum AccionUI {
		cerrar = 0
	}


	/// <summary>
	/// Update rewrites the page label only once the counter exceeds this. The counter runs 0 to 16
	/// and is reset when it passes 15, so the label refreshes every 17th frame.
	/// </summary>
	private const int kFramesQueMeSaltoParaMirarPagina = 15;

	/// <summary>
	/// Gates AccionUsuario. It stays false until the fade-in finishes and is cleared on the first
	/// accepted click, so a double tap cannot start two fade-outs.
	/// </summary>
	private bool puedoClickarUnBoton = false;
	public UnityEngine.UI.Extensions.HorizontalScrollSnap myScroll;

	public Text txtTituloFusion;
	public Text txtCuerpoFusion;
	public Text txtLeonFusion;
	public Text txtTituloSuma;
	public Text txtCuerpoSuma;
	public Text txtElefanteSuma;
	public Text txtCentroTopUno;
	public Text txtMaxTopUno;
	public Text txtPerfectTopUno;
	public Text txtCentroTopDos;
	public Text txtBackTopDos;
	public Text txtPistasTopDos;

	public Text txtPaginaActual;
	private int skipDeFrames = 0;
	private System.Action actionPantallaMostrada;
	private System.Action actionPantallaOcultada;

	void Start(){
		txtTituloFusion.text = LanguageManager.instance.DameTexto ("helpTituloFusion");
		txtCuerpoFusion.text = LanguageManager.instance.DameTexto ("helpCuerpoFusion");
		txtLeonFusion.text = LanguageManager.instance.DameTexto ("helpLeonFusion");
		txtTituloSuma.text = LanguageManager.instance.DameTexto ("helpTituloSuma");
		txtCuerpoSuma.text = LanguageManager.instance.DameTexto ("helpCuerpoSuma");
		txtElefanteSuma.text = LanguageManager.instance.DameTexto ("helpElefanteSuma");
		txtCentroTopUno.text = LanguageManager.instance.DameTexto ("helpCentroTopUno");
		txtMaxTopUno.text = LanguageManager.instance.DameTexto ("helpMaxTopUno");
		txtPerfectTopUno.text = LanguageManager.instance.DameTexto ("helpPerfectTopUno");
		txtCentroTopDos.text = LanguageManager.instance.DameTexto ("helpCentroTopDos");
		txtBackTopDos.text = LanguageManager.instance.DameTexto ("helpBackTopDos");
		txtPistasTopDos.text = LanguageManager.instance.DameTexto ("helpPistasTopDos");

		// Holds until Update first reads the scroller.
		txtPaginaActual.text = LanguageManager.instance.DameTexto ("help")+" 2/4";
		// Deactivation comes after the texts are set. Unity does not call Update on an inactive
		// object, so the page polling stops until the screen is shown again.
		this.gameObject.SetActive (false);
	}

	void Update () {
		if (this.skipDeFrames > PantallaHelp.kFramesQueMeSaltoParaMirarPagina) {
			// CurrentScreen is zero-based, so page index 0 shows "1/4".
			this.txtPaginaActual.text =  LanguageManager.instance.DameTexto ("help")+" "+(this.myScroll.CurrentScreen()+1)+"/4";

			this.skipDeFrames = 0;
		} else {
			this.skipDeFrames++;
		}
	}

	private void OcultarPantalla (){
		GenericEffectHelpers.Instance.FadeCanvas (this.gameObject, 1f, 0f, 0.5f, delegate() {
			this.gameObject.GetComponent<CanvasGroup>().interactable = false;
			this.puedoClickarUnBoton = false;
			// Moves the scroller while the screen is invisible, so no page animation is seen.
			// MostrarPantalla goes to page 0 after its own fade-in.
			this.myScroll.SetScreenWihtoutLerp(2);
			this.gameObject.SetActive (false);
			GameManager.instance.MostrarBannerSiDebo ();
			// This runs with no null check, so MostrarPantalla must have been given a non-null
			// pantallaOcultada.
			this.actionPantallaOcultada.Invoke();
		});
	}

	public void MostrarPantalla(System.Action pantallaMostrada, System.Action pantallaOcultada){
		this.actionPantallaOcultada = pantallaOcultada;
		GameManager.instance.OcultarBannerSiDebo ();
		this.gameObject.SetActive(true);
		this.gameObject.GetComponent<CanvasGroup>().interactable = true;
		GenericEffectHelpers.Instance.FadeCanvas (this.gameObject, 0f, 1f, 0.5f, delegate() {
			this.myScroll.GoToScreen(0);
			this.puedoClickarUnBoton = true;
			pantallaMostrada.Invoke();
		});
	}

	public void AccionUsuario (int accion){
		if (!puedoClickarUnBoton) {
			return;
		}

		this.puedoClickarUnBoton = false;
		// An int with no matching case does nothing, but the flag above is already cleared, so
		// later clicks are ignored.
		AccionUI accionUI = (AccionUI)accion;
		switch (accionUI) {
			case AccionUI.cerrar: 
				AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_back", 1f);
				this.OcultarPantalla ();	
			break;
		}
	}
}
