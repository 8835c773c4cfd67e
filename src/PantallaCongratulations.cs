/*
 * Rank-up celebration screen driven by a small state machine in Update. MostrarPantalla resets the
 * visuals, reports the rank achievement, fills in XP and rank, and after a half-second fade starts
 * the spin phase. The spinner speeds up, a yellow circle grows and the share block fades in, then
 * the new rank replaces the yellow pill while the circle fades out. At the end the music volume is
 * restored, the canvas becomes interactable and the level-clear view is refreshed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PantallaCongratulations : MonoBehaviour {
    public enum AccionUI {
        cerrar,
        share
	};

	private enum EstadoAnimacion {
		quieto,
		fadeInicial,
		rotarBichos,
		mostrarRango
	};

	/// <summary>
	/// Spin speed in degrees per second, reached after kTiempoHastaGiroMaximo seconds;
	/// kTiempoEfectoAmarillo is the length of each circle phase.
	/// </summary>
	private const float kVelocidadFinalDeGiro = 2000f;
	private const float kTiempoHastaGiroMaximo = 2.5f;
	private const float kTiempoEfectoAmarillo = 0.4f;

	private EstadoAnimacion estadoAnimacion = EstadoAnimacion.quieto;
	private Transform rotador;
	private float velocidadDeGiro;
	private float tiempoInicioRotarBichos;
	private float tiempoInicioCirculoAmarillo;
	private Image circuloAmarillo;
	private bool circuloAmarilloCrece;
	private GameObject bloquePastillaAmarilla;
	private GameObject bloqueNuevoRango;
	private GameObject bloqueShare;
    private System.Action accionAlCerrar;
    private bool puedoClickarUnBoton = true;


	/// <summary>
	/// Caches children by hierarchy path and localizes the fixed texts, so these paths must exist
	/// under this object.
	/// </summary>
	void Awake()
	{
		rotador = transform.Find("rank/pastillaAmarilla/bichos/rotador");
		circuloAmarillo = transform.Find("rank/circuloAmarillo").GetComponent<Image>();
		bloquePastillaAmarilla = transform.Find("rank/pastillaAmarilla").gameObject;
		bloqueNuevoRango = transform.Find("rank/nuevoRango").gameObject;
		bloqueShare = transform.Find("rank/share").gameObject;
		transform.Find("rank/share/boton-share/btnShare/txtShare").GetComponent<Text>().text = LanguageManager.instance.DameTexto("share");
		transform.Find("rank/share/boton-exit/btnExit/txtExit").GetComponent<Text>().text = LanguageManager.instance.DameTexto("exit");
		transform.Find("congratulations/txtCongratulations").GetComponent<Text>().text = LanguageManager.instance.DameTexto("felicidades");
		transform.Find("congratulations/txtRankUp").GetComponent<Text>().text = LanguageManager.instance.DameTexto("nuevoRango");
	}

	void Start () {

	}

	void Update () {
		switch(estadoAnimacion)
		{
			case EstadoAnimacion.quieto:
			case EstadoAnimacion.fadeInicial:
				break;
			case EstadoAnimacion.rotarBichos:
				// Mathf.Lerp clamps t to 0..1, so speed rises linearly from 0 to 2000 over 2.5 s
				// and then holds.
				float t = (Time.time - tiempoInicioRotarBichos) / kTiempoHastaGiroMaximo;
				velocidadDeGiro = Mathf.Lerp(0,  kVelocidadFinalDeGiro, t);
				rotador.transform.Rotate(Vector3.forward, velocidadDeGiro*Time.deltaTime);
				// At t >= 0.8, 2 s into the spin, the circle starts growing and the share block
				// fades in over 0.4 s; while growing, alpha goes 0 to 1 and scale 1 to 2, and
				// after 0.4 s the state moves to mostrarRango. The spin keeps running meanwhile.
				if (circuloAmarilloCrece)
				{
					t = (Time.time - tiempoInicioCirculoAmarillo) / kTiempoEfectoAmarillo;
					float valorAlpha = Mathf.Lerp(0f, 1f, t);
					Color color = circuloAmarillo.color;
					circuloAmarillo.color = new Color(color.r, color.g, color.b, valorAlpha);

					float valorEscala = Mathf.Lerp(1f, 2f, t);
					circuloAmarillo.transform.localScale = new Vector3(valorEscala, valorEscala, valorEscala);

					if (t >= 1)
					{
						tiempoInicioCirculoAmarillo = Time.time;
						estadoAnimacion=EstadoAnimacion.mostrarRango;
					}
				}
				else if (t >= 0.8f)
				{
					circuloAmarilloCrece = true;
					tiempoInicioCirculoAmarillo = Time.time;
					GenericEffectHelpers.Instance.FadeCanvas(bloqueShare, 0f, 1f, kTiempoEfectoAmarillo, (() => {
						bloqueShare.GetComponent<CanvasGroup>().interactable = true;
					}));
				}
				break;
			// Rotation stops here; the pill is swapped for the new rank each frame, and the circle
			// fades from full alpha to 0 over another 0.4 s before the screen goes quiet and
			// accepts input.
			case EstadoAnimacion.mostrarRango:
				bloquePastillaAmarilla.SetActive(false);
				bloqueNuevoRango.SetActive(true);
				t = (Time.time - tiempoInicioCirculoAmarillo) / kTiempoEfectoAmarillo;
				float valorAlphaOut = Mathf.Lerp(1f, 0f, t);
				Color color2 = circuloAmarillo.color;
				circuloAmarillo.color = new Color(color2.r, color2.g, color2.b, valorAlphaOut);
				if (t>=1)
				{
					AudioManager.SharedInstance.ModificarVolumenDeLaMusica(1.0f, true);
					estadoAnimacion=EstadoAnimacion.quieto;
					gameObject.GetComponent<CanvasGroup>().interactable = true;
					GameScene.instance.ActualizarLevelClear();	// vale para actualizar la estrella en el level clear!
				}
				break;
		}
	}

	/// <summary>
	/// After the fade-out the state returns to quieto, the screen is deactivated, the banner
	/// returns and the close callback runs; that callback is not null-checked.
	/// </summary>
	private void OcultarPantalla () {
		GenericEffectHelpers.Instance.FadeCanvas(gameObject, 1.0f, 0.0f, 0.5f, (() => {
			estadoAnimacion = EstadoAnimacion.quieto;
			gameObject.SetActive(false);
			GameManager.instance.MostrarBannerSiDebo();
			puedoClickarUnBoton = true;
            accionAlCerrar.Invoke();
        }));

    }

    /// <summary>
    /// ReiniciarAnimacion sets rotarBichos, but this call switches the state to fadeInicial before
    /// returning, so spinning waits for the fade-in.
    /// </summary>
    public void MostrarPantalla(System.Action accionAlCerrar) {
        this.accionAlCerrar = accionAlCerrar;
        ReiniciarAnimacion();
    	GameManager.instance.OcultarBannerSiDebo();

    	int rango = GameManager.instance.CalcularRango12Actual();
        // Only ranks above 1 report their achievement, at 100 percent.
        if (rango>1)
        	GameManager.instance.social.ReportProgress(GameManager.instance.IdLogroParaRango(rango), 100d);

		transform.Find("rank/pastillaAmarilla/txtPuntos").GetComponent<Text>().text = GameManager.instance.MiXP.ToString();
		transform.Find("rank/nuevoRango/txtRango").GetComponent<Text>().text = GameManager.instance.DimeTextoRangoActual();
		transform.Find("rank/nuevoRango/imgRango").GetComponent<Image>().sprite = GameManager.instance.DameImagenRangoActual();

    	estadoAnimacion = EstadoAnimacion.fadeInicial;
    	GenericEffectHelpers.Instance.FadeCanvas(gameObject, 0f, 1f, 0.5f, (() => {
    		tiempoInicioRotarBichos = Time.time;
    		estadoAnimacion = EstadoAnimacion.rotarBichos;
    		AudioManager.SharedInstance.PonerAudio("Audio/ruleta3", 1f);
    	}));
    }

    private void ReiniciarAnimacion()
    {
    	circuloAmarilloCrece = false;
		bloquePastillaAmarilla.SetActive(true);
		bloqueNuevoRango.SetActive(false);
    	estadoAnimacion = EstadoAnimacion.rotarBichos;
		tiempoInicioRotarBichos = Time.time;
		Color color = circuloAmarillo.color;
		circuloAmarillo.color = new Color(color.r, color.g, color.b, 0f);
		circuloAmarillo.transform.localScale = new Vector3(1f, 1f, 1f);
		bloqueShare.GetComponent<CanvasGroup>().alpha = 0f;
    }

  	/// <summary>
  	/// 0 closes, 1 shares. Sharing puts the rank text, with ‰ replaced by *, in place of %@ in the
  	/// localized template, appends a space and a fixed link, and names the image rango plus the
  	/// rank number, e.g. rango3.png; the flag is then restored so the screen can still be closed.
  	/// </summary>
  	public void AccionUsuario (int accion)
    {
    	if (!puedoClickarUnBoton)
    		return;
    	puedoClickarUnBoton = false;

        AccionUI cual = (AccionUI)accion;
        switch(cual)
        {
        	case AccionUI.cerrar:
                OcultarPantalla();
                break;
            case AccionUI.share:
            	int rango = GameManager.instance.CalcularRango12Actual();
            	string mensaje = LanguageManager.instance.DameTexto("shareRango");
            	string miRango = GameManager.instance.DimeTextoRangoActual();
            	miRango=miRango.Replace("‰", "*");
            	mensaje=mensaje.Replace("%@",miRango);
            	mensaje += " ";
            	mensaje += "http://game.example/share";
            	CompartirManager.Share(mensaje, "rango" + rango+".png", string.Empty);
            	puedoClickarUnBoton = true;
                break;
        }    	
    }
}
