/*
 * Shows a three-page help screen on a horizontal snap scroller. RefrescarIdioma fills the labels;
 * it is called from Start and is public, so it can be run again to re-apply the current language.
 * MostrarPantalla stores the hide callback, activates the object and fades in, then jumps to page
 * 0, unlocks the buttons and runs the shown callback. Closing locks the buttons, fades out, resets
 * the scroller to index 2 without animation, deactivates the object and runs the hide callback
 * only if one was given. While active, Update polls the scroller to refresh the "n/3" page label.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PantallaHelpYumiverse : MonoBehaviour
{
	public enum AccionUI {
		cerrar = 0
	}


	/// <summary>
	/// The counter runs 0 to 16 and resets after passing 15, so the page label refreshes every 17th
	/// frame.
	/// </summary>
	private const int kFramesQueMeSaltoParaMirarPagina = 15;

	/// <summary>
	/// False until the fade-in completes. The first accepted click clears it, so repeated taps
	/// cannot start several fade-outs.
	/// </summary>
	private bool puedoClickarUnBoton = false;
	public UnityEngine.UI.Extensions.HorizontalScrollSnap myScroll;

	public Text txt_p1_1;
	public Text txt_p1_2;
	public Text txt_p1_leon;

	public Text txt_p2_1;
	public Text txt_p2_2;
	public Text txt_p2_3;
	public Text txt_p2_4;
	public Text txt_p2_5;
	public Text txt_p2_6;
	public Text txtTodos;
	public Text txtValoracion;
	public Text txtDificultad;
	public Text txtDias;
	public Text txt_p2_MisNiveles;
	public Text txt_p2_scanqr;
	public Text txt_p2_editor;

	public Text txt_p3_1;
	public Text txt_p3_2;
	public Text txt_p3_3;
	public Text txt_p3_4;
	public Text txt_p3_MisNiveles;
	public Text txt_p3_scanqr;
	public Text txt_p3_editor;

	public Text txtPaginaActual;
	private int skipDeFrames = 0;
	private System.Action actionPantallaOcultada;

	void Start(){
		// Labels are filled before the object deactivates itself, so they are ready at first show.
		RefrescarIdioma ();
		this.gameObject.SetActive (false);
	}

	void Update () {
		if (this.skipDeFrames > PantallaHelpYumiverse.kFramesQueMeSaltoParaMirarPagina) {
			// CurrentScreen is zero-based, hence the +1; index 2 shows "3/3".
			this.txtPaginaActual.text =  LanguageManager.instance.DameTexto ("help")+" "+(this.myScroll.CurrentScreen()+1)+"/3";

			this.skipDeFrames = 0;
		} else {
			this.skipDeFrames++;
		}
	}

	public void RefrescarIdioma(){
		this.txt_p1_1.text = LanguageManager.instance.DameTexto ("#helpverse1");
		string txt12 = LanguageManager.instance.DameTexto ("helpYumiverse-1-Lin2");
		// In this entry each "@" is replaced by the uppercased "rank3" text.
		txt12 = txt12.Replace ("@",LanguageManager.instance.DameTexto ("rank3").ToUpper ());
		this.txt_p1_2.text = txt12;
		this.txt_p1_leon.text = LanguageManager.instance.DameTexto ("#helpverse1b");
		this.txt_p2_1.text = LanguageManager.instance.DameTexto ("#helpverse2");
		this.txt_p2_2.text = LanguageManager.instance.DameTexto ("#helpverse3");
		this.txt_p2_3.text = LanguageManager.instance.DameTexto ("#helpverse4");
		this.txt_p2_4.text = LanguageManager.instance.DameTexto ("#helpverse5");
		this.txt_p2_5.text = LanguageManager.instance.DameTexto ("#helpverse6");
		this.txt_p2_6.text = LanguageManager.instance.DameTexto ("#helpverse7");
		this.txtTodos.text = LanguageManager.instance.DameTexto ("#AllLevels");
		this.txtValoracion.text = LanguageManager.instance.DameTexto ("#rating");
		this.txtDificultad.text = LanguageManager.instance.DameTexto ("#diciulty");
		this.txtDias.text = LanguageManager.instance.DameTexto ("#days");
		this.txt_p2_MisNiveles.text = LanguageManager.instance.DameTexto ("#MyLevels");
		this.txt_p2_scanqr.text = LanguageManager.instance.DameTexto ("#scanQR");
		this.txt_p2_editor.text = LanguageManager.instance.DameTexto ("#edit");
		this.txt_p3_1.text = LanguageManager.instance.DameTexto ("#helpverse8");
		this.txt_p3_2.text = LanguageManager.instance.DameTexto ("#helpverse9");
		this.txt_p3_3.text = LanguageManager.instance.DameTexto ("#helpverse10");
		this.txt_p3_4.text = LanguageManager.instance.DameTexto ("#helpverse11");
		this.txt_p3_MisNiveles.text = LanguageManager.instance.DameTexto ("#MyLevels");
		this.txt_p3_scanqr.text = LanguageManager.instance.DameTexto ("#scanQR");
		this.txt_p3_editor.text = LanguageManager.instance.DameTexto ("#edit");

		// Holds until Update reads the scroller.
		this.txtPaginaActual.text = LanguageManager.instance.DameTexto ("help")+" 2/3";

		// For these three languages best fit is switched off on every label, so each keeps its
		// editor size or the fixed size set here. Most long body texts get 20; txt_p2_5 gets 18.
		if (LanguageManager.instance.idiomaActual == "Japanese" || LanguageManager.instance.idiomaActual == "Chinese" || LanguageManager.instance.idiomaActual == "Korean") {
			txt_p1_1.resizeTextForBestFit = false;
			txt_p1_2.resizeTextForBestFit = false;
			txt_p1_2.fontSize = 20;
			txt_p1_leon.resizeTextForBestFit = false;

			txt_p2_1.resizeTextForBestFit = false;
			txt_p2_2.resizeTextForBestFit = false;
			txt_p2_3.resizeTextForBestFit = false;
			// Only Korean shrinks this label, to 19; Japanese and Chinese keep its existing size.
			if (LanguageManager.instance.idiomaActual == "Korean") {
				txt_p2_3.fontSize = 19;
			}
			txt_p2_4.resizeTextForBestFit = false;
			txt_p2_4.fontSize = 20;
			txt_p2_5.resizeTextForBestFit = false;
			txt_p2_5.fontSize = 18;
			txt_p2_6.resizeTextForBestFit = false;
			txtTodos.resizeTextForBestFit = false;
			txtValoracion.resizeTextForBestFit = false;
			txtDificultad.resizeTextForBestFit = false;
			txtDias.resizeTextForBestFit = false;
			txt_p2_MisNiveles.resizeTextForBestFit = false;
			txt_p2_scanqr.resizeTextForBestFit = false;
			txt_p2_editor.resizeTextForBestFit = false;

			txt_p3_1.resizeTextForBestFit = false;
			txt_p3_1.fontSize = 20;
			txt_p3_2.resizeTextForBestFit = false;
			txt_p3_2.fontSize = 20;
			txt_p3_3.resizeTextForBestFit = false;
			txt_p3_3.fontSize = 20;
			txt_p3_4.resizeTextForBestFit = false;
			txt_p3_4.fontSize = 20;
			txt_p3_MisNiveles.resizeTextForBestFit = false;
			txt_p3_scanqr.resizeTextForBestFit = false;
			txt_p3_editor.resizeTextForBestFit = false;
		}
	}

	private void OcultarPantalla (){
		GenericEffectHelpers.Instance.FadeCanvas (this.gameObject, 1f, 0f, 0.5f, delegate() {
			this.gameObject.GetComponent<CanvasGroup>().interactable = false;
			this.puedoClickarUnBoton = false;
			this.myScroll.SetScreenWihtoutLerp(2);
			this.gameObject.SetActive (false);
			// The hide callback is optional here, so MostrarPantalla may receive null for
			// pantallaOcultada.
			if (this.actionPantallaOcultada != null) {
				this.actionPantallaOcultada.Invoke();
			}
		});
	}

	public void MostrarPantalla(System.Action pantallaMostrada, System.Action pantallaOcultada){
		this.actionPantallaOcultada = pantallaOcultada;
		this.gameObject.SetActive(true);
		this.gameObject.GetComponent<CanvasGroup>().interactable = true;
		GenericEffectHelpers.Instance.FadeCanvas (this.gameObject, 0f, 1f, 0.5f, delegate() {
			this.myScroll.GoToScreen(0);
			this.puedoClickarUnBoton = true;
			// pantallaMostrada has no null check, unlike the hide callback.
			pantallaMostrada.Invoke();
		});
	}

	public void AccionUsuario (int accion){
		if (!puedoClickarUnBoton) {
			return;
		}

		this.puedoClickarUnBoton = false;
		// Any int other than 0 matches no case, but the gate is already cleared, so the screen
		// then ignores clicks.
		AccionUI accionUI = (AccionUI)accion;
		switch (accionUI) {
		case AccionUI.cerrar: 
			AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_back", 1f);
			this.OcultarPantalla ();	
			break;
		}
	}
}
