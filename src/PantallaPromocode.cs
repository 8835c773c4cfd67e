/*
 * Lets the player type a promotional code and verify it with the server. A code the server answers
 * with "YES" is accepted unless it equals the last accepted code saved in PlayerPrefs. An accepted
 * code is saved as the new last code, turns the label green and asks GameManager to grant the
 * reward; once accepted, the OK action simply closes the screen. Labels and controls are found by
 * child name in Start, and the OK button is enabled only while the field has text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PantallaPromocode : MonoBehaviour
{
	public enum AccionUI {
		cerrar = 0,
		promocode = 1
	}

	public GameObject bloquePromocode;
	private InputField inputPromocode;
	public Button btnOk;
	private Text txtPromocode;

	public GameObject loading;
	/// <summary>
	/// Once true it stays true, because the only branch that clears it runs while it is false.
	/// </summary>
	private bool promocodeValido;

	private System.Action accionAlCerrar;
	/// <summary>
	/// Starts true, so clicks work even before the first MostrarPantalla.
	/// </summary>
	private bool puedoClickarUnBoton = true;

	void Start(){
		// The children are looked up by name: "txtPromocode" and "InputField" under
		// bloquePromocode, and "Text" under loading. If a name is missing, Find returns null and
		// the GetComponent call throws.
		this.txtPromocode = this.bloquePromocode.transform.Find ("txtPromocode").GetComponent<Text> ();
		this.txtPromocode.text = LanguageManager.instance.DameTexto ("inicio_promocode");
		this.inputPromocode = this.bloquePromocode.transform.Find("InputField").GetComponent<InputField>();
		this.loading.transform.Find("Text").GetComponent<Text>().text = LanguageManager.instance.DameTexto("verifying")+"...";
		this.btnOk.interactable = false;
	}

	void Update () {

	}

	private void OcultarPantalla (){
		GenericEffectHelpers.Instance.FadeCanvas (this.gameObject, 1f, 0f, 0.5f, delegate() {
			this.gameObject.GetComponent<CanvasGroup>().interactable = false;
			this.puedoClickarUnBoton = false;
			this.gameObject.SetActive (false);
			this.accionAlCerrar.Invoke();
		});
	}

	public void MostrarPantalla(System.Action accion, System.Action accionAlCerrar){
		this.accionAlCerrar = accionAlCerrar;
		this.gameObject.SetActive(true);
		this.gameObject.GetComponent<CanvasGroup>().interactable = true;
		GenericEffectHelpers.Instance.FadeCanvas (this.gameObject, 0f, 1f, 0.5f, delegate() {
			this.puedoClickarUnBoton = true;
			accion.Invoke();
		});
	}

	/// <summary>
	/// Enables OK only for non-empty text; spaces count as text.
	/// </summary>
	public void CambioEnCampoDeTexto(){
		if (this.inputPromocode.text.Length > 0) {
			this.btnOk.interactable = true;
		} else {
			this.btnOk.interactable = false;
		}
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
		case AccionUI.promocode: 
			AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_forward", 1f);
			// With an empty field nothing happens, and the gate stays cleared from above.
			if (this.inputPromocode.text.Length > 0) {
				if (this.promocodeValido) {
					this.OcultarPantalla ();
				} else {
					// The code is uppercased before both the server check and the PlayerPrefs
					// comparison, so "abc" and "ABC" count as the same code.
					string valorPromocode = this.inputPromocode.text.ToUpper ();
					this.loading.SetActive (true);
					// ok reports whether the server answered; res carries the verdict, with only
					// "YES" counting as valid.
					ServerManager.SharedInstance.VerificarPromocode (valorPromocode, delegate (bool ok, string res) {
						if (ok) {
							this.promocodeValido = false;
							if (res == "YES") {
								string ultimoVisto = string.Empty;
								if (PlayerPrefs.HasKey ("ultimoPromocodeUsado")) {
									ultimoVisto = PlayerPrefs.GetString ("ultimoPromocodeUsado");
								}
								// Only the latest accepted code is stored. Accepting A, then B,
								// stores B, so entering A again compares unequal and is accepted.
								if (ultimoVisto == valorPromocode) {
									this.promocodeValido = false;
								} else {
									this.promocodeValido = true;
									PlayerPrefs.SetString ("ultimoPromocodeUsado", valorPromocode);
								}
							}

							if(this.promocodeValido){
								this.txtPromocode.color = Color.green;
								this.txtPromocode.text = LanguageManager.instance.DameTexto ("validPromocode");
								GameManager.instance.DarPremioPromocode (valorPromocode);
							}else{
								this.txtPromocode.color = Color.red;
								this.txtPromocode.text = LanguageManager.instance.DameTexto ("wrongPromocode");
							}
						} else {
							this.txtPromocode.color = Color.red;
							this.txtPromocode.text = LanguageManager.instance.DameTexto ("unableToConnect");
						}

						this.loading.SetActive (false);
						// The buttons unlock after every response, so the player can retry or
						// close.
						this.puedoClickarUnBoton = true;
					});
				}
			}
			break;
		}
	}

}
