/*
 * Panel listing how many merges of two to six tiles the current hint solution holds, one count and
 * icon per size. MostrarPantalla hides the banner, fills the counts from GameScene's
 * solucionDePistas and fades in; closing fades out, brings the banner back and calls the close
 * callback if one was given.
 */
using UnityEngine;
using UnityEngine.UI;

public class PantallaAgrupaciones : MonoBehaviour {
    public enum AccionUI {
    	cerrar,
        ok,
	};

    public Text txtTotal2;
    public Text txtTotal3;
    public Text txtTotal4;
    public Text txtTotal5;
    public Text txtTotal6;
    public Image ficha2;
    public Image ficha3;
    public Image ficha4;
    public Image ficha5;
    public Image ficha6;
    public Text txtExplicacion;

    private System.Action accionAlCerrar;
    private bool puedoClickarUnBoton = true;

    /// <summary>
    /// The help text is set once, when the object first wakes.
    /// </summary>
    void Awake()
    {
        txtExplicacion.text = LanguageManager.instance.DameTexto("helpAgrupaciones");
    }

    void Start () {

    }

    void Update () {

    }

    private void OcultarPantalla () {
        GenericEffectHelpers.Instance.FadeCanvas(gameObject, 1.0f, 0.0f, 0.5f, (() => {
            gameObject.SetActive(false);
            GameManager.instance.MostrarBannerSiDebo();
            puedoClickarUnBoton = true;
            if (accionAlCerrar!=null)
                accionAlCerrar.Invoke();
        }));

    }

    public void MostrarPantalla(System.Action accionAlCerrar) {
        this.accionAlCerrar = accionAlCerrar;
    	GameManager.instance.OcultarBannerSiDebo();
    	gameObject.SetActive(true);
        // Without a hint solution the texts and icons keep whatever they showed before.
        if (GameScene.instance.solucionDePistas != null)
        {
            Solucion.Agrupaciones misAgrupaciones = GameScene.instance.solucionDePistas.CalculaAgrupaciones();
            // Rich text shrinks the x before the number, so a count of 3 reads as a size-40 x then
            // 3. A count of 0 fades that icon to 30% alpha.
            txtTotal2.text = "<size=40>x</size>" + misAgrupaciones.totalFusionesDos;
            if (misAgrupaciones.totalFusionesDos == 0)
                ficha2.color = new Color(1f,1f,1f,0.3f);
            txtTotal3.text = "<size=40>x</size>" + misAgrupaciones.totalFusionesDeTres;
            if (misAgrupaciones.totalFusionesDeTres == 0)
                ficha3.color = new Color(1f,1f,1f,0.3f);
            txtTotal4.text = "<size=40>x</size>" + misAgrupaciones.totalFusionesDeCuatro;
            if (misAgrupaciones.totalFusionesDeCuatro == 0)
                ficha4.color = new Color(1f,1f,1f,0.3f);
            txtTotal5.text = "<size=40>x</size>" + misAgrupaciones.totalFusionesDeCinco;
            if (misAgrupaciones.totalFusionesDeCinco == 0)
                ficha5.color = new Color(1f,1f,1f,0.3f);
            txtTotal6.text = "<size=40>x</size>" + misAgrupaciones.totalFusionesDeSeis;
            if (misAgrupaciones.totalFusionesDeSeis == 0)
                ficha6.color = new Color(1f,1f,1f,0.3f);
        }
        // The fade-in re-enables clicks on GameScene, not on this panel; this panel's own flag is
        // reset only when it closes.
        GenericEffectHelpers.Instance.FadeCanvas(gameObject, 0f, 1f, 0.5f, (() => {
            GameScene.instance.puedoClickarUnBoton = true;
        }));
    }

  	/// <summary>
  	/// Buttons send 0 (cerrar) or 1 (ok); both close the panel, and the flag blocks repeat taps
  	/// until the fade-out ends.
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
        	case AccionUI.ok:
                OcultarPantalla();
                break;
        }
    }
}
