/*
 * Fills a single-page arcade help panel with localized text and builds two parallel ten-line
 * columns that pair piece counts with bonus percentages. It fixes font sizes for some languages.
 * MostrarPantalla stores the hide callback, hides the banner and fades in, unlocking the buttons
 * when the fade ends. The close action locks the buttons, fades out, deactivates the object,
 * restores the banner and runs the stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PantallaHelpArcade : MonoBehaviour
{
	public enum AccionUI {
		cerrar = 0
	}

	public Text txtPaginaActual;
	public Text txtTitulo;
	public Text txtDrop;
	public Text txtSuddenDeath;
	public Text txtBonusLeft;
	public Text txtBonusRight;
	private System.Action pantallaOcultada;

	/// <summary>
	/// Unlike the gates in the other screens, this one starts true, so clicks are accepted even
	/// before the first MostrarPantalla.
	/// </summary>
	private bool puedoClickarUnBoton = true;

	void Start(){
		this.txtPaginaActual.text = LanguageManager.instance.DameTexto ("help");
		this.txtTitulo.text = LanguageManager.instance.DameTexto ("helpArcadeLin1");
		this.txtDrop.text = LanguageManager.instance.DameTexto ("helpArcadeLin2");
		this.txtSuddenDeath.text = LanguageManager.instance.DameTexto ("helpArcadeLin3");
		string txtLeft = string.Empty;
		// Builds one left-column line per count, from 9 down to 1. Each "x" in the localized
		// "fichas" text is replaced by 9-i: i=0 gives 9, i=8 gives 1, and each line ends with
		// ":\n".
		for (int i = 0; i < 9; i++) {
			txtLeft = txtLeft+LanguageManager.instance.DameTexto ("fichas").Replace("x",""+(9-i))+":\n";
			Debug.Log (txtLeft);
		}
		// This closing entry makes the left column ten lines long, matching the ten percentages on
		// the right.
		txtLeft = txtLeft+LanguageManager.instance.DameTexto ("todoVacio")+":";
		this.txtBonusLeft.text = txtLeft;
		Debug.Log (txtLeft);

		string txtRight = string.Empty;
		// Builds "+10%" to "+100%" from i*10 for i from 1 to 10. A newline goes between entries
		// but not after the last, so the text ends without a trailing blank line.
		for (int i = 1; i <= 10; i++) {
			txtRight = txtRight + "+"+i*10+"%";
			if (i != 10) {
				txtRight +="\n";
			}
		}
		this.txtBonusRight.text = txtRight;

		// Best fit has to be off for the fixed fontSize to take effect.
		if (LanguageManager.instance.idiomaActual == "German") {
			txtBonusLeft.resizeTextForBestFit = false;
			txtBonusLeft.fontSize = 20;
			txtBonusRight.resizeTextForBestFit = false;
			txtBonusRight.fontSize = 20;
		}

		// For these three languages the two description labels lose best fit at their editor size.
		// Both columns get size 20, or 19 in Japanese.
		if (LanguageManager.instance.idiomaActual == "Japanese" || LanguageManager.instance.idiomaActual == "Chinese" || LanguageManager.instance.idiomaActual == "Korean") {
			txtSuddenDeath.resizeTextForBestFit = false;
			txtDrop.resizeTextForBestFit = false;
			txtBonusLeft.resizeTextForBestFit = false;
			txtBonusLeft.fontSize = 20;
			if (LanguageManager.instance.idiomaActual == "Japanese") {
				txtBonusLeft.fontSize = 19;
			}
			txtBonusRight.resizeTextForBestFit = false;
			txtBonusRight.fontSize = 20;
			if (LanguageManager.instance.idiomaActual == "Japanese") {
				txtBonusRight.fontSize = 19;
			}
		}
	}

	void Update () {
		
	}

	private void OcultarPantalla (){
		GenericEffectHelpers.Instance.FadeCanvas (this.gameObject, 1f, 0f, 0.5f, delegate() {
			this.gameObject.GetComponent<CanvasGroup>().interactable = false;
			this.puedoClickarUnBoton = false;
			this.gameObject.SetActive (false);
			GameManager.instance.MostrarBannerSiDebo ();
			// This callback is not null-checked.
			this.pantallaOcultada.Invoke();
		});
	}

	public void MostrarPantalla(System.Action pantallaMostrada, System.Action pantallaOcultada){
		this.pantallaOcultada = pantallaOcultada;
		GameManager.instance.OcultarBannerSiDebo ();
		this.gameObject.SetActive(true);
		this.gameObject.GetComponent<CanvasGroup>().interactable = true;
		GenericEffectHelpers.Instance.FadeCanvas (this.gameObject, 0f, 1f, 0.5f, delegate() {
			this.puedoClickarUnBoton = true;
			pantallaMostrada.Invoke();
		});
	}

	public void AccionUsuario (int accion){
		if (!puedoClickarUnBoton) {
			return;
		}

		this.puedoClickarUnBoton = false;
		AccionUI accionUI = (AccionUI)accion;
		switch (accionUI) {
		case AccionUI.cerrar: 
			AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_back", 1f);
			this.OcultarPantalla ();	
			break;
		}
	}
}
