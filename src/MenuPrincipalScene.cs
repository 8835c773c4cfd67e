/*
 * Drives the game's main menu scene: it fills the labels from the language, user and rank data
 * held by GameManager, and plays menu music. It slides three drop-down panels up and down from
 * Update. It routes every button press through AccionUsuario using an int that maps onto
 * AccionInicio. A single flag, puedoClickarUnBoton, serialises input: AccionUsuario clears it and
 * then either resets it at once or hands the reset to an animation end or a screen callback. A
 * separate back-button state, estadoPantallaParaBack, records which overlay is showing, so the
 * hardware Escape key closes that overlay or quits the app.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene controller for the main menu. It is exposed through the static instance so other scripts
/// can reach the live menu, and its Update advances the panel animations every frame.
/// </summary>
public class MenuPrincipalScene : MonoBehaviour
{
    /// <summary>
    /// Slide speed in RectTransform.position units per second. A panel whose in and out positions
    /// are 1000 units apart therefore takes 1000 / 5000 = 0.2 seconds to enter or leave.
    /// </summary>
    const float velocidadMovimiento = 5000;

    /// <summary>
    /// Stays false for the first two seconds after Start (see PermitirBack), so an Escape press
    /// carried over from the previous scene cannot quit the app or close something at once.
    /// </summary>
    private bool escenaListaParaBack = false;
    /// <summary>
    /// Which overlay the Escape key should close. It is moved to a "mostrando" value only once an
    /// overlay has finished appearing, and back to normal when it closes. In the normal state
    /// Escape quits the app.
    /// </summary>
    private enum EstadoPantallaParaBackAndroid
    {
        normal,
        mostrandoPremium,
        mostrandoAbout,
        mostrandoAlerta,
        mostrandoYumiverse,
        mostrandoPromocode
    };
    /// <summary>
    /// Current back-key state. It starts at normal, the first enum value, because the field is not
    /// initialised explicitly.
    /// </summary>
    private EstadoPantallaParaBackAndroid estadoPantallaParaBack;

    /// <summary>
    /// Distinguishes what the OK button of the shared alert canvas should do, because one canvas
    /// serves the cross-promotion notice, the reset confirmation and the rank notice.
    /// </summary>
    private enum TipoAlerta
    {
        confirmacionReset,
        publiCruzada,
        okyumiverse
    };
    /// <summary>
    /// Set every time canvasAlerta is shown, and read by the OKAlerta branch of AccionUsuario.
    /// </summary>
    private TipoAlerta tipoAlertaActual;
    /// <summary>
    /// Actions sent from UI buttons as ints, so each member's position is its wire value: Jugar is
    /// 0, CerrarAlerta is 23 and Yumiverse is 25. Inserting or reordering members changes which
    /// action every inspector-configured button triggers.
    /// </summary>
    enum AccionInicio
    {
        Jugar,
        DesplegarMenuIzquierdo,
        DesplegarMenuCentral,
        DesplegarMenuDerecho,
        Welrilor,
        Rate,
        FB,
        TW,
        Recomendar,
        Soporte,
        About,
        Promocode,
        Premium,
        Reset,
        Sound,
        Music,
        Lang,
        Records,
        Achiev,
        Logout,
        JugarConGravedad,
        CambiarUsuario,
        OKAlerta,
        CerrarAlerta,
        CerrarMenus,
        Yumiverse
    }

    /// <summary>
    /// Shared alert popup. Its child "txtAlerta" receives the message and it is faded in and out
    /// with GenericEffectHelpers.
    /// </summary>
    public GameObject canvasAlerta;

    /// <summary>
    /// Set once the cross-promotion alert has been shown in this scene instance, so
    /// MostrarPubliCruzadaSiDebo does not show it twice unless the debug override is on.
    /// </summary>
    private bool estoyMostrandoPubliCruzada;

    /// <summary>
    /// Tint applied to the username label while it is held down. TextoUsuarioSoltado restores
    /// black.
    /// </summary>
    public Color colorPulsadoUsuario;

    /// <summary>
    /// The three slide-up panels. Each one has its own cached positions, timing, direction flags
    /// and deployed flag below, handled by the matching Mostrar/Ocultar/UpdateDesplegar trio.
    /// </summary>
    public GameObject desplegableIzquierdo;
    public GameObject desplegableDerecho;
    public GameObject desplegableCentral;

    /// <summary>
    /// Guards the lazy, one-time capture of each panel's resting and hidden positions, done the
    /// first time the panel is shown.
    /// </summary>
    private bool posicionesDesplegableIzdoCalculadas;
    private bool posicionesDesplegableCentralCalculadas;
    private bool posicionesDesplegableDerechoCalculadas;

    /// <summary>
    /// On-screen resting positions of the panels. For the left and central panels this is wherever
    /// the panel sat the first time it was opened.
    /// </summary>
    private Vector3 posicionInScreenDesplegableIzdo;
    private Vector3 posicionInScreenDesplegableCentral;
    private Vector3 posicionInScreenDesplegableDcho;

    /// <summary>
    /// Hidden positions, one panel-height lower (scaled for the right panel), from which the panels
    /// slide in and to which they slide out.
    /// </summary>
    private Vector3 posicionOutScreenDesplegableIzdo;
    private Vector3 posicionOutScreenDesplegableCentral;
    private Vector3 posicionOutScreenDesplegableDcho;

    /// <summary>
    /// Time.time when the current slide of each panel began. Elapsed time times velocidadMovimiento
    /// gives the distance covered.
    /// </summary>
    private float tiempoInicialAnimarDesplegableIzdo;
    private float tiempoInicialAnimarDesplegableCentral;
    private float tiempoInicialAnimarDesplegableDcho;

    /// <summary>
    /// Length of each panel's slide. It is measured only when a panel is shown, and the exit reuses
    /// the same distance because it runs between the same two points.
    /// </summary>
    private float distanciaAnimacionDesplegableIzdo;
    private float distanciaAnimacionDesplegableCentral;
    private float distanciaAnimacionDesplegableDcho;

    /// <summary>
    /// True while the panel is sliding in. The matching Update method clears it when the slide
    /// completes.
    /// </summary>
    private bool entradaDesplegableIzdo;
    private bool entradaDesplegableCentral;
    private bool entradaDesplegableDcho;

    /// <summary>
    /// True while the panel is sliding out. It is only checked when the entrance flag is false.
    /// </summary>
    private bool salidaDesplegableIzdo;
    private bool salidaDesplegableCentral;
    private bool salidaDesplegableDcho;

    /// <summary>
    /// True only once a panel has fully arrived. The Ocultar methods refuse to start an exit unless
    /// this is set, and the Mostrar methods refuse to restart an entrance while it is set.
    /// </summary>
    private bool menuIzdoDesplegado;
    private bool menuCentralDesplegado;
    private bool menuDchoDesplegado;

    public GameObject canvasPrincipal;
    public GameObject canvasPremium;
    public GameObject btnGoogle;
    public Text textoRelax;
    public Text textoArcade;
    public Text textoUsername;
    public Text textoXP;
    public Text textoPuntos;
    public GameObject fondoNegro;
    public GameObject bloqueXP;
    public GameObject canvasAbout;
    public GameObject botonSonido;
    public GameObject botonMusica;
    public GameObject botonGoogle;
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened menu scene.
    /// </summary>
    public static MenuPrincipalScene instance = null;
    public GameObject canvasPromocode;
    public GameObject bloqueBotones;

    public GameObject canvasHelp;


    /// <summary>
    /// Input lock shared by every button. AccionUsuario ignores presses while it is false, and each
    /// action path is responsible for setting it back to true when it is done.
    /// </summary>
    public bool puedoClickarUnBoton = true;

    /// <summary>
    /// Registers the singleton and asks GameManager to hide the banner before Start runs.
    /// </summary>
    void Awake()
    {
        instance = this;
        GameManager.instance.OcultarBannerSiDebo();
    }
    // Use this for initialization
    void Start()
    {
        // The sign-in button shows the player's nickname when already authenticated, and otherwise
        // a fixed service name. The DesplegarMenuCentral and Logout actions later rewrite the same
        // label.
        if (GameManager.instance.social.Authenticated())
        {
            btnGoogle.transform.Find("Text").GetComponent<Text>().text = GameManager.instance.social.MiNick();
        }
        else
        {
            btnGoogle.transform.Find("Text").GetComponent<Text>().text = "Google Play Games";
        }

        btnGoogle.SetActive(true);

        // Language-dependent labels are filled before the user, XP and rank labels below.
        ActualizarTextosQueDependenDeIdioma();
 
        AudioManager.SharedInstance.PonerMusica("Audio/Musica_Jazz");

        textoUsername.text = GameManager.instance.MiNombreUsuario();
        textoPuntos.text = GameManager.instance.MiXP.ToString();
        // Rank artwork comes from two child images under "rango". ActualizarXPYRango repeats these
        // same three assignments after a reset.
        bloqueXP.transform.Find("rango/portada").GetComponent<Image>().sprite = GameManager.instance.DameImagenRangoActual();
        bloqueXP.transform.Find("rango/estrellas").GetComponent<Image>().sprite = GameManager.instance.DameImagenEstrellitasRangoActual();

        // Tells GameManager the main menu is active. Each action that loads another scene clears
        // this flag again first.
        GameManager.instance.estoyEnMenuPrincipal = true;

        // May open the alert canvas immediately on entry. It only sets the back state once its
        // fade-in completes.
        MostrarPubliCruzadaSiDebo();

        // On 3:4 screens the button block is shrunk to 85% on all axes.
        if (GameManager.instance.miAspectRatio == GameManager.AspectRatio.AspectRatio_3_4)
        {
            bloqueBotones.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
        }

        CloudManager.instance.ObtenerDatosDeCloud();

        // The platform sign-in startup runs only on the first visit to this menu per GameManager
        // lifetime. The flag is set before the call, so it is not retried on later visits.
        if (!GameManager.instance.heIntentadoConectarConGameCenterEnMenuPrincipal)
        {
            GameManager.instance.heIntentadoConectarConGameCenterEnMenuPrincipal = true;
            GameManager.instance.social.ArranqueGameCenter();
        }
        // Starts the two-second delay before the back key is honoured.
        StartCoroutine(PermitirBack());
    }

    /// <summary>
    /// Advances all three panel animations every frame. Only one of each panel's two direction
    /// flags is acted on per frame.
    /// </summary>
    void Update()
    {
        UpdateDesplegarIzdo();
        UpdateDesplegarDerecho();
        UpdateDesplegarCentral();

        // Back-key handling is skipped while GameManager reports a recent back press, so a single
        // held Escape is not handled on many frames in a row.
        if (!GameManager.instance.heApretadoBackAndroidHacePoco)
        {
            LogicaAndroidBack();
        }

    }

    //Title
    public void TextoUsuarioPulsado()
    {
        // Called on press of the username label to give visual feedback.
        textoUsername.color = colorPulsadoUsuario;
    }
    public void TextoUsuarioSoltado()
    {
        textoUsername.color = Color.black;
    }

    /// <summary>
    /// Coroutine launched from Start that sets escenaListaParaBack after 2 seconds of scaled game
    /// time.
    /// </summary>
    private IEnumerator PermitirBack()
    {
          yield return new WaitForSeconds(2.0f);
          escenaListaParaBack = true;
    }

    /// <summary>
    /// Maps an Escape press to closing whatever overlay the state says is open. Each overlay is
    /// closed through its own screen's AccionUsuario, with the code that screen expects, and the
    /// state is forced back to normal right away. In the normal state it plays the back sound and
    /// quits the application.
    /// </summary>
    public void LogicaAndroidBack()
    {
        if (!escenaListaParaBack)
        {
            return;
        }

        if (Input.GetKey(KeyCode.Escape))
        {
            // GameManager is told about the press before the overlay is closed.
            GameManager.instance.HeApretadoBackAndroid();
            switch (estadoPantallaParaBack)
            {
                case EstadoPantallaParaBackAndroid.mostrandoPromocode:
                    if (Debugs.Logs) { Debug.Log("ANDROID BACK - MENU - mostrando promocode"); }
                    canvasPromocode.GetComponent<PantallaPromocode>().AccionUsuario(0);
                    estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
                    break;
                case EstadoPantallaParaBackAndroid.normal:
                    if (Debugs.Logs) { Debug.Log("ANDROID BACK - MENU - normal"); }
                    AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_back");
                    Application.Quit();
                    break;
                case EstadoPantallaParaBackAndroid.mostrandoAbout:
                    if (Debugs.Logs) { Debug.Log("ANDROID BACK - MENU - mostrandoAbout"); }
                    canvasAbout.GetComponent<PantallaAbout>().AccionUsuario(0);
                    estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
                    break;
                case EstadoPantallaParaBackAndroid.mostrandoAlerta:
                    if (Debugs.Logs) { Debug.Log("ANDROID BACK - MENU - mostrandoAlerta"); }
                    // Alerts are closed through this class's own CerrarAlerta path, which fades
                    // the canvas out and reopens input.
                    AccionUsuario((int)AccionInicio.CerrarAlerta);
                    estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
                    break;
                case EstadoPantallaParaBackAndroid.mostrandoPremium:
                    if (Debugs.Logs) { Debug.Log("ANDROID BACK - MENU - mostrandoPremium"); }
                    // The premium screen is dismissed with action code 2, unlike the other
                    // screens, which use 0.
                    canvasPremium.GetComponent<PantallaPremium>().AccionUsuario(2);
                    estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
                    break;
                case EstadoPantallaParaBackAndroid.mostrandoYumiverse:
                    if (Debugs.Logs) { Debug.Log("ANDROID BACK - MENU - mostrandoYumiverse"); }
                    canvasHelp.GetComponent<PantallaHelpYumiverse>().AccionUsuario(0);
                    estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
                    break;

            }
        }


    }

    /// <summary>
    /// Public hook to refresh the username label, for example after the name changes elsewhere.
    /// </summary>
    public void ActualizarNombreUsuario()
    {
        textoUsername.text = GameManager.instance.MiNombreUsuario();
    }

    /// <summary>
    /// Re-reads XP and rank art from GameManager. It is used after a progress reset.
    /// </summary>
    private void ActualizarXPYRango()
    {
        textoPuntos.text = GameManager.instance.MiXP.ToString();
        bloqueXP.transform.Find("rango/portada").GetComponent<Image>().sprite = GameManager.instance.DameImagenRangoActual();
        bloqueXP.transform.Find("rango/estrellas").GetComponent<Image>().sprite = GameManager.instance.DameImagenEstrellitasRangoActual();
    }



    /// <summary>
    /// Rewrites every label that depends on the current language. It runs from Start and again
    /// after the Lang action switches language.
    /// </summary>
    private void ActualizarTextosQueDependenDeIdioma()
    {

        PonerTextosMenuIzda();
        PonerTextosMenuDcha();
        PonerTextosMenuCentral();

        //Centro

        textoRelax.text = LanguageManager.instance.DameTexto("inicio_relax");
        textoArcade.text = LanguageManager.instance.DameTexto("inicio_arcade");

        // The XP caption is a fixed string, not a localized key.
        textoXP.text = "XP";


    }


    /// <summary>
    /// Chooses normal and pressed sprites for the sound and music buttons from the current
    /// AudioManager flags, using the "_OFF" variants when a channel is disabled. The names are keys
    /// into SpritesManager.instance.interfaz, so the lookup fails if a key is missing there. A
    /// fresh SpriteState is built each time, so its other sprite slots are empty.
    /// </summary>
    private void PonerEstadoBotonesSonido()
    {


        string imagenSonido = string.Empty;
        string imagenPresionadaSonido = string.Empty;

        if (AudioManager.SharedInstance.SonidoPermitido)
        {
            imagenSonido = "botoncitos-SM_BotonSonido";
            imagenPresionadaSonido = "botoncitos-SM_BotonSonido-ON";
        }
        else
        {
            imagenSonido = "botoncitos-SM_BotonSonido_OFF";
            imagenPresionadaSonido = "botoncitos-SM_BotonSonido-ON_OFF";
        }


        SpriteState estadoSprites;
        estadoSprites = new SpriteState();
        estadoSprites.pressedSprite = SpritesManager.instance.interfaz[imagenPresionadaSonido];
        botonSonido.GetComponent<Button>().spriteState = estadoSprites;
        botonSonido.GetComponent<Image>().sprite = SpritesManager.instance.interfaz[imagenSonido];


        string imagenMusica = string.Empty;
        string imagenPresionadaMusica = string.Empty;

        if (AudioManager.SharedInstance.MusicaPermitida)
        {
            imagenMusica = "botoncitos-SM_BotonMusica";
            imagenPresionadaMusica = "botoncitos-SM_BotonMusica-ON";
        }
        else
        {
            imagenMusica = "botoncitos-SM_BotonMusica_OFF";
            imagenPresionadaMusica = "botoncitos-SM_BotonMusica-ON_OFF";
        }

        estadoSprites = new SpriteState();
        estadoSprites.pressedSprite = SpritesManager.instance.interfaz[imagenPresionadaMusica];
        botonMusica.GetComponent<Button>().spriteState = estadoSprites;
        botonMusica.GetComponent<Image>().sprite = SpritesManager.instance.interfaz[imagenMusica];

    }


    /// <summary>
    /// Shows the cross-promotion alert at most once per scene instance, and only when GameManager
    /// has an internal ad pending and the player is past the early-level threshold.
    /// Debugs.MostrarSiemprePubliCruzada bypasses all three checks.
    /// </summary>
    public void MostrarPubliCruzadaSiDebo()
    {
        if (!Debugs.MostrarSiemprePubliCruzada)
        {
            if ((estoyMostrandoPubliCruzada) || (!GameManager.instance.deboMostrarAnuncioInterno) || GameManager.instance.NoMeHePasado5Niveles())
            {
                return;
            }
        }

        // The pending flag is consumed before showing, so later entries to the menu stay quiet
        // until GameManager sets it again.
        GameManager.instance.deboMostrarAnuncioInterno = false;

        estoyMostrandoPubliCruzada = true;
        // Stores the id of the ad being shown under the "idanuncio" key in PlayerPrefs.
        PlayerPrefs.SetString("idanuncio", GameManager.instance.idAnuncio);
        canvasAlerta.SetActive(true);
        canvasAlerta.transform.Find("txtAlerta").GetComponent<Text>().text = GameManager.instance.textoAnuncio;
        // Marks the alert so that OK opens GameManager.urlAnuncio.
        tipoAlertaActual = TipoAlerta.publiCruzada;

        // Fades the alert in over 0.5 s. Only after the fade does Escape treat an alert as open.
        // This path does not touch puedoClickarUnBoton.
        GenericEffectHelpers.Instance.FadeCanvas(canvasAlerta, 0, 1, 0.5f, () => { estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoAlerta; });
    }

    /// <summary>
    /// Fills the left panel labels by child path "btnX/lengua/Text". Three of them are fixed brand
    /// words and the rest are localized keys.
    /// </summary>
    private void PonerTextosMenuIzda()
    {
        desplegableIzquierdo.transform.Find("btnWelrilor" + "/lengua" + "/Text").gameObject.GetComponent<Text>().text = "welrilor";
        desplegableIzquierdo.transform.Find("btnRate" + "/lengua" + "/Text").gameObject.GetComponent<Text>().text = LanguageManager.instance.DameTexto("inicio_rate");
        desplegableIzquierdo.transform.Find("btnFB" + "/lengua" + "/Text").gameObject.GetComponent<Text>().text = "facebook";
        desplegableIzquierdo.transform.Find("btnTW" + "/lengua" + "/Text").gameObject.GetComponent<Text>().text = "twitter";
        desplegableIzquierdo.transform.Find("btnRecommend" + "/lengua" + "/Text").gameObject.GetComponent<Text>().text = LanguageManager.instance.DameTexto("inicio_Recommend");
        desplegableIzquierdo.transform.Find("btnSupport" + "/lengua" + "/Text").gameObject.GetComponent<Text>().text = LanguageManager.instance.DameTexto("inicio_support");
        desplegableIzquierdo.transform.Find("btnAbout" + "/lengua" + "/Text").gameObject.GetComponent<Text>().text = LanguageManager.instance.DameTexto("inicio_about");

    }
    /// <summary>
    /// Fills the right panel labels. The language button looks up the saved "Language" PlayerPrefs
    /// value itself as a text key, so it shows the current language's display name.
    /// </summary>
    private void PonerTextosMenuDcha()
    {
        desplegableDerecho.transform.Find("btnPromocode" + "/lengua" + "/Text").gameObject.GetComponent<Text>().text = LanguageManager.instance.DameTexto("inicio_promocode");
        desplegableDerecho.transform.Find("btnPremium" + "/lengua" + "/Text").gameObject.GetComponent<Text>().text = LanguageManager.instance.DameTexto("inicio_premium");
        desplegableDerecho.transform.Find("btnReset" + "/lengua" + "/Text").gameObject.GetComponent<Text>().text = LanguageManager.instance.DameTexto("inicio_reset");
        desplegableDerecho.transform.Find("btnSonido" + "/lengua" + "/Text").gameObject.GetComponent<Text>().text = LanguageManager.instance.DameTexto("inicio_sonido");
        desplegableDerecho.transform.Find("btnMusica" + "/lengua" + "/Text").gameObject.GetComponent<Text>().text = LanguageManager.instance.DameTexto("inicio_musica");
        desplegableDerecho.transform.Find("btnIdioma" + "/lengua" + "/Text").gameObject.GetComponent<Text>().text = LanguageManager.instance.DameTexto(PlayerPrefs.GetString("Language"));
        desplegableDerecho.transform.Find("btnRecords" + "/lengua" + "/Text").gameObject.GetComponent<Text>().text = LanguageManager.instance.DameTexto("inicio_leaderboards");
        desplegableDerecho.transform.Find("btnAchiev" + "/lengua" + "/Text").gameObject.GetComponent<Text>().text = LanguageManager.instance.DameTexto("inicio_achiev");

    }

    /// <summary>
    /// Fills the central panel, which holds the achievements, leaderboards and log-out buttons for
    /// a signed-in player.
    /// </summary>
    private void PonerTextosMenuCentral()
    {
        desplegableCentral.transform.Find("btnAchiev" + "/lengua" + "/Text").gameObject.GetComponent<Text>().text = LanguageManager.instance.DameTexto("inicio_achiev");
        desplegableCentral.transform.Find("btnRecords" + "/lengua" + "/Text").gameObject.GetComponent<Text>().text = LanguageManager.instance.DameTexto("inicio_leaderboards");
        desplegableCentral.transform.Find("btnLogOut" + "/lengua" + "/Text").gameObject.GetComponent<Text>().text = LanguageManager.instance.DameTexto("inicio_logout");
    }

    /// <summary>
    /// Advances the left panel's slide. The fraction is elapsed seconds × 5000 / slide distance,
    /// used as the Lerp factor. For a 500-unit slide, 0.05 s in gives 250 / 500 = 0.5, so the panel
    /// is halfway there. When the fraction reaches 1, the panel snaps to the end point, its
    /// direction flag clears and the input lock is released.
    /// </summary>
    private void UpdateDesplegarIzdo()
    {
        if (entradaDesplegableIzdo)
        {
            float distanceCovered = (Time.time - tiempoInicialAnimarDesplegableIzdo) * velocidadMovimiento;
            float fracJourney = distanceCovered / distanciaAnimacionDesplegableIzdo;

            if (fracJourney >= 1)
            {
                desplegableIzquierdo.GetComponent<RectTransform>().position = posicionInScreenDesplegableIzdo;
                entradaDesplegableIzdo = false;

                // Interaction is switched on only once the panel has fully arrived, so its buttons
                // cannot be pressed mid-slide.
                desplegableIzquierdo.GetComponent<CanvasGroup>().interactable = true;
                desplegableIzquierdo.GetComponent<CanvasGroup>().blocksRaycasts = true;

                menuIzdoDesplegado = true;

                puedoClickarUnBoton = true;
            }
            else
            {
                desplegableIzquierdo.GetComponent<RectTransform>().position = Vector3.Lerp(posicionOutScreenDesplegableIzdo, posicionInScreenDesplegableIzdo, fracJourney);
            }

        }
        else if (salidaDesplegableIzdo)
        {
            float distanceCovered = (Time.time - tiempoInicialAnimarDesplegableIzdo) * velocidadMovimiento;
            float fracJourney = distanceCovered / distanciaAnimacionDesplegableIzdo;

            if (fracJourney >= 1)
            {
                desplegableIzquierdo.GetComponent<RectTransform>().position = posicionOutScreenDesplegableIzdo;
                salidaDesplegableIzdo = false;

                desplegableIzquierdo.GetComponent<CanvasGroup>().interactable = false;
                desplegableIzquierdo.GetComponent<CanvasGroup>().blocksRaycasts = false;

                // After sliding out, the panel is deactivated, and MostrarDesplegableIzdo
                // activates it again next time.
                desplegableIzquierdo.SetActive(false);

                menuIzdoDesplegado = false;

                puedoClickarUnBoton = true;
            }
            else
            {
                desplegableIzquierdo.GetComponent<RectTransform>().position = Vector3.Lerp(posicionInScreenDesplegableIzdo, posicionOutScreenDesplegableIzdo, fracJourney);

            }
        }
    }

    /// <summary>
    /// Same slide logic as UpdateDesplegarIzdo, applied to the central panel with its own timing
    /// fields.
    /// </summary>
    private void UpdateDesplegarCentral()
    {
        if (entradaDesplegableCentral)
        {
            float distanceCovered = (Time.time - tiempoInicialAnimarDesplegableCentral) * velocidadMovimiento;
            float fracJourney = distanceCovered / distanciaAnimacionDesplegableCentral;

            if (fracJourney >= 1)
            {
                desplegableCentral.GetComponent<RectTransform>().position = posicionInScreenDesplegableCentral;
                entradaDesplegableCentral = false;

                desplegableCentral.GetComponent<CanvasGroup>().interactable = true;
                desplegableCentral.GetComponent<CanvasGroup>().blocksRaycasts = true;

                menuCentralDesplegado = true;

                puedoClickarUnBoton = true;
            }
            else
            {
                desplegableCentral.GetComponent<RectTransform>().position = Vector3.Lerp(posicionOutScreenDesplegableCentral, posicionInScreenDesplegableCentral, fracJourney);
            }

        }
        else if (salidaDesplegableCentral)
        {
            float distanceCovered = (Time.time - tiempoInicialAnimarDesplegableCentral) * velocidadMovimiento;
            float fracJourney = distanceCovered / distanciaAnimacionDesplegableCentral;

            if (fracJourney >= 1)
            {
                desplegableCentral.GetComponent<RectTransform>().position = posicionOutScreenDesplegableCentral;
                salidaDesplegableCentral = false;

                desplegableCentral.GetComponent<CanvasGroup>().interactable = false;
                desplegableCentral.GetComponent<CanvasGroup>().blocksRaycasts = false;

                desplegableCentral.SetActive(false);

                menuCentralDesplegado = false;

                puedoClickarUnBoton = true;
            }
            else
            {
                desplegableCentral.GetComponent<RectTransform>().position = Vector3.Lerp(posicionInScreenDesplegableCentral, posicionOutScreenDesplegableCentral, fracJourney);

            }
        }
    }


    /// <summary>
    /// Same slide logic for the right panel. Its end points come from MostrarDesplegableDcho's
    /// banner- and scale-adjusted calculation.
    /// </summary>
    private void UpdateDesplegarDerecho()
    {

        if (entradaDesplegableDcho)
        {
            float distanceCovered = (Time.time - tiempoInicialAnimarDesplegableDcho) * velocidadMovimiento;
            float fracJourney = distanceCovered / distanciaAnimacionDesplegableDcho;

            if (fracJourney >= 1)
            {
                desplegableDerecho.GetComponent<RectTransform>().position = posicionInScreenDesplegableDcho;
                entradaDesplegableDcho = false;

                desplegableDerecho.GetComponent<CanvasGroup>().interactable = true;
                desplegableDerecho.GetComponent<CanvasGroup>().blocksRaycasts = true;

                menuDchoDesplegado = true;

                puedoClickarUnBoton = true;

            }
            else
            {
                desplegableDerecho.GetComponent<RectTransform>().position = Vector3.Lerp(posicionOutScreenDesplegableDcho, posicionInScreenDesplegableDcho, fracJourney);
            }

        }
        else if (salidaDesplegableDcho)
        {
            float distanceCovered = (Time.time - tiempoInicialAnimarDesplegableDcho) * velocidadMovimiento;
            float fracJourney = distanceCovered / distanciaAnimacionDesplegableDcho;

            if (fracJourney >= 1)
            {
                desplegableDerecho.GetComponent<RectTransform>().position = posicionOutScreenDesplegableDcho;
                salidaDesplegableDcho = false;

                desplegableDerecho.GetComponent<CanvasGroup>().interactable = false;
                desplegableDerecho.GetComponent<CanvasGroup>().blocksRaycasts = false;

                desplegableDerecho.SetActive(false);

                menuDchoDesplegado = false;

                puedoClickarUnBoton = true;
            }
            else
            {
                desplegableDerecho.GetComponent<RectTransform>().position = Vector3.Lerp(posicionInScreenDesplegableDcho, posicionOutScreenDesplegableDcho, fracJourney);

            }
        }


    }

    /// <summary>
    /// Starts the left panel's entrance unless it is already fully deployed. It disables
    /// interaction, captures the resting and hidden positions the first time, jumps to the hidden
    /// point and arms the entrance flag, which Update then consumes.
    /// </summary>
    private void MostrarDesplegableIzdo()
    {
        if (menuIzdoDesplegado)
        {
            return;
        }

        desplegableIzquierdo.GetComponent<CanvasGroup>().interactable = false;
        desplegableIzquierdo.GetComponent<CanvasGroup>().blocksRaycasts = false;

        // Height and position are read before SetActive(true), so they reflect the panel's layout
        // as placed in the scene.
        float altoMenu = desplegableIzquierdo.GetComponent<RectTransform>().rect.height;


        Vector3 posicionMenu = desplegableIzquierdo.GetComponent<RectTransform>().position;


        desplegableIzquierdo.SetActive(true);

        // Captured only once, so later calls reuse the first resting point even if the panel has
        // been moved since.
        if (!posicionesDesplegableIzdoCalculadas)
        {
            posicionesDesplegableIzdoCalculadas = true;
            posicionInScreenDesplegableIzdo = posicionMenu;
            posicionOutScreenDesplegableIzdo = new Vector3(posicionMenu.x, posicionMenu.y - altoMenu, posicionMenu.z);
        }


        // The panel always starts from the hidden point, even when it was mid-exit, because
        // salidaDesplegableIzdo is left set but is ignored while the entrance flag is true.
        desplegableIzquierdo.GetComponent<RectTransform>().position = posicionOutScreenDesplegableIzdo;


        tiempoInicialAnimarDesplegableIzdo = Time.time;
        distanciaAnimacionDesplegableIzdo = Vector3.Distance(posicionOutScreenDesplegableIzdo, posicionInScreenDesplegableIzdo);
        entradaDesplegableIzdo = true;
    }
    /// <summary>
    /// Begins the exit only from the fully deployed state, and disables interaction at once.
    /// Calling it mid-entrance does nothing.
    /// </summary>
    private void OcultarDesplegableIzdo()
    {
        if (!menuIzdoDesplegado)
        {
            return;
        }
        tiempoInicialAnimarDesplegableIzdo = Time.time;
        salidaDesplegableIzdo = true;

        desplegableIzquierdo.GetComponent<CanvasGroup>().interactable = false;
        desplegableIzquierdo.GetComponent<CanvasGroup>().blocksRaycasts = false;
    }


    /// <summary>
    /// Opens the right panel. Unlike the left and central panels, its resting point is lowered by a
    /// banner height, and both offsets are converted from reference-resolution units through the
    /// CanvasScaler.
    /// </summary>
    private void MostrarDesplegableDcho()
    {
        if (menuDchoDesplegado)
        {
            return;
        }

        desplegableDerecho.GetComponent<CanvasGroup>().interactable = false;
        desplegableDerecho.GetComponent<CanvasGroup>().blocksRaycasts = false;

        float altoMenu = desplegableDerecho.GetComponent<RectTransform>().rect.height;

        desplegableDerecho.SetActive(true);

        if (!posicionesDesplegableDerechoCalculadas)
        {
            float alturaBanner = 0;
            // The 93-unit banner allowance applies only while the review state is
            // NoHePasadoRevision or DesconozcoEstado. In any other state the resting point is the
            // panel's own position.
            if (GameManager.instance.estadoProcesoRevision == GameManager.EstadoProcesoRevision.NoHePasadoRevision || GameManager.instance.estadoProcesoRevision == GameManager.EstadoProcesoRevision.DesconozcoEstado)
            {
                const float alturaBannerDpDefecto = 93;
                alturaBanner = alturaBannerDpDefecto;


            }

            Vector3 posicionMenu = desplegableDerecho.GetComponent<RectTransform>().position;
            posicionesDesplegableDerechoCalculadas = true;
            CanvasScaler canvas = canvasPrincipal.GetComponent<CanvasScaler>();
            // The divisor combines both axis ratios, each weighted by matchWidthOrHeight. With
            // reference (1080, 1920), a 1080×1920 screen and a match of 0.5: 1080/1920 = 0.5625
            // and 1920/1080 ≈ 1.778, each times 0.5, giving an escala of about 1.17. The 93-unit
            // banner then becomes about 79.5 position units.
            float mulX = canvas.referenceResolution.x / Screen.height;
            float mulY = canvas.referenceResolution.y / Screen.width;
            float mulTX = mulX * canvas.matchWidthOrHeight;
            float mulTY = mulY * canvas.matchWidthOrHeight;
            float escala = mulTX + mulTY;
            posicionInScreenDesplegableDcho = new Vector3(posicionMenu.x, posicionMenu.y - alturaBanner / escala, posicionMenu.z);
            // The hidden point is the full panel height, scaled, below the captured position, not
            // below the banner-adjusted resting point.
            posicionOutScreenDesplegableDcho = new Vector3(posicionMenu.x, posicionMenu.y - altoMenu / escala, posicionMenu.z);
        }

        desplegableDerecho.GetComponent<RectTransform>().position = posicionOutScreenDesplegableDcho;

        tiempoInicialAnimarDesplegableDcho = Time.time;
        distanciaAnimacionDesplegableDcho = Vector3.Distance(posicionOutScreenDesplegableDcho, posicionInScreenDesplegableDcho);
        entradaDesplegableDcho = true;
    }

    /// <summary>
    /// Same exit logic as OcultarDesplegableIzdo, for the right panel.
    /// </summary>
    private void OcultarDesplegableDcho()
    {
        if (!menuDchoDesplegado)
        {
            return;
        }
        tiempoInicialAnimarDesplegableDcho = Time.time;
        salidaDesplegableDcho = true;

        desplegableDerecho.GetComponent<CanvasGroup>().interactable = false;
        desplegableDerecho.GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    /// <summary>
    /// Same entrance logic as MostrarDesplegableIzdo, for the central panel, with no banner or
    /// scale adjustment.
    /// </summary>
    private void MostrarDesplegableCentral()
    {
        if (menuCentralDesplegado)
        {
            return;
        }

        desplegableCentral.GetComponent<CanvasGroup>().interactable = false;
        desplegableCentral.GetComponent<CanvasGroup>().blocksRaycasts = false;

        float altoMenu = desplegableCentral.GetComponent<RectTransform>().rect.height;


        Vector3 posicionMenu = desplegableCentral.GetComponent<RectTransform>().position;


        desplegableCentral.SetActive(true);

        if (!posicionesDesplegableCentralCalculadas)
        {
            posicionesDesplegableCentralCalculadas = true;
            posicionInScreenDesplegableCentral = posicionMenu;
            posicionOutScreenDesplegableCentral = new Vector3(posicionMenu.x, posicionMenu.y - altoMenu, posicionMenu.z);
        }


        desplegableCentral.GetComponent<RectTransform>().position = posicionOutScreenDesplegableCentral;


        tiempoInicialAnimarDesplegableCentral = Time.time;
        distanciaAnimacionDesplegableCentral = Vector3.Distance(posicionOutScreenDesplegableCentral, posicionInScreenDesplegableCentral);
        entradaDesplegableCentral = true;
    }
    /// <summary>
    /// Same exit logic as OcultarDesplegableIzdo, for the central panel.
    /// </summary>
    private void OcultarDesplegableCentral()
    {
        if (!menuCentralDesplegado)
        {
            return;
        }
        tiempoInicialAnimarDesplegableCentral = Time.time;
        salidaDesplegableCentral = true;

        desplegableCentral.GetComponent<CanvasGroup>().interactable = false;
        desplegableCentral.GetComponent<CanvasGroup>().blocksRaycasts = false;

    }


    /// <summary>
    /// Single entry point for every menu button. The int is cast to AccionInicio, and the lock is
    /// taken before dispatch. Quick actions release the lock at the end of their case. Panel
    /// toggles release it when the slide finishes in Update. Overlays release it in their shown
    /// callback. Scene loads leave it taken because the scene is replaced.
    /// </summary>
    public void AccionUsuario(int accion)
    {
        if (!puedoClickarUnBoton)
        {
            return;
        }

        // Taken before the switch, so a second tap arriving during an animation or fade is
        // dropped.
        puedoClickarUnBoton = false;

        switch ((AccionInicio)accion)
        {
 
            case AccionInicio.Yumiverse:
                // The first callback runs when the help screen has appeared. It reopens input and
                // arms the back key. The second runs when the screen closes, and follows it with
                // an alert chosen by the player's rank.
                canvasHelp.GetComponent<PantallaHelpYumiverse>().MostrarPantalla(() =>
                {
                    puedoClickarUnBoton = true;
                    estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoYumiverse;
                },
                         () =>
                         {
                             estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
                             // Players at or above Environment.rangoRequeridoParaYumiverse get the
                             // "#comingsoon" text. Below it, the "@" in the help line is replaced
                             // with the upper-cased "rank3" name.
                             if (GameManager.instance.CalcularRango12Actual() >= Environment.rangoRequeridoParaYumiverse)
                             {
                                 canvasAlerta.SetActive(true);

                                 canvasAlerta.transform.Find("txtAlerta").GetComponent<Text>().text = LanguageManager.instance.DameTexto("#comingsoon");
                                 tipoAlertaActual = TipoAlerta.okyumiverse;

                                 GenericEffectHelpers.Instance.FadeCanvas(canvasAlerta, 0, 1, 0.5f, () => { puedoClickarUnBoton = true;
                                     estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoAlerta; });
                             }
                             else
                             {
                                 canvasAlerta.SetActive(true);
                                 string stringDevuelto = LanguageManager.instance.DameTexto("helpYumiverse-1-Lin2");
                                 stringDevuelto = stringDevuelto.Replace("@", LanguageManager.instance.DameTexto("rank3").ToUpper());
                                 canvasAlerta.transform.Find("txtAlerta").GetComponent<Text>().text = stringDevuelto;
                                 tipoAlertaActual = TipoAlerta.okyumiverse;

                                 GenericEffectHelpers.Instance.FadeCanvas(canvasAlerta, 0, 1, 0.5f, () => { puedoClickarUnBoton = true;
                                     estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoAlerta; });
                             }
                         });
                break;
            case AccionInicio.About:
                // When Debugs.debug is on, pressing About turns on several debug indicators. If
                // AboutBorraPlayerPrefs is also set, it erases every PlayerPrefs key, including
                // language and saved ad id.
                if (Debugs.debug)
                {
                    //Estos códigos sólo se deben activar en caso de que quieras hacer pruebas
                    //pero por algún motivo la máquina no está debugeada.
                    //Activar INDICADORES en el interior de la clase "Debugs"

                    Debugs.JuegoTerminado = true;
                    Debugs.IndicarNivelesCreados = true;
                    Debugs.IndicarBotonesDebug = true;
                    Debugs.MostrarFPS = true;
                    Debugs.TodasLasLigasAbiertas = true;

                    if (Debugs.AboutBorraPlayerPrefs)
                    {
                        PlayerPrefs.DeleteAll();
                    }
                }

                AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward");
                // As with the other overlays, the back state moves to mostrandoAbout only after
                // the screen has appeared, and returns to normal when it closes.
                canvasAbout.GetComponent<PantallaAbout>().MostrarPantalla(
                    () => { puedoClickarUnBoton = true;
                        estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoAbout;
                    },
                    () => { estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal; });

                break;
            case AccionInicio.DesplegarMenuCentral:
                // The central (account) panel only opens for an authenticated player. Otherwise
                // the press starts a sign-in instead.
                if (GameManager.instance.social.Authenticated())
                {
                    // Opening any panel first asks the other two to close. Those calls do nothing
                    // for panels that are not fully deployed.
                    OcultarDesplegableDcho();
                    OcultarDesplegableIzdo();

                    if (!menuCentralDesplegado)
                    {
                        AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward");

                        // fondoNegro is shown while a panel is open and hidden when the panel is
                        // dismissed.
                        fondoNegro.SetActive(true);
                        MostrarDesplegableCentral();
                    }
                    else
                    {
                        AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_back");

                        fondoNegro.SetActive(false);
                        OcultarDesplegableCentral();
                    }
                }
                else
                {
                    // Sign-in is asynchronous. The button label is updated only if the callback
                    // reports success.
                    GameManager.instance.social.SignIn((ok) =>
                    {
                        if (ok)
                        {
                            btnGoogle.transform.Find("Text").GetComponent<Text>().text = GameManager.instance.social.MiNick();
                        }
                    });
                    // Released immediately rather than after sign-in, so the menu stays usable
                    // while sign-in is pending.
                    puedoClickarUnBoton = true;
                }


                break;

            // Toggles the right panel. If it is fully deployed it slides out, otherwise it slides
            // in. The lock is released by UpdateDesplegarDerecho when the slide ends.
            case AccionInicio.DesplegarMenuDerecho:
                OcultarDesplegableCentral();
                OcultarDesplegableIzdo();

                if (!menuDchoDesplegado)
                {
                    AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward");

                    fondoNegro.SetActive(true);
                    MostrarDesplegableDcho();
                }
                else
                {
                    AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_back");

                    fondoNegro.SetActive(false);
                    OcultarDesplegableDcho();
                }
                break;

            // Mirror of the right-panel toggle for the left panel.
            case AccionInicio.DesplegarMenuIzquierdo:
                OcultarDesplegableCentral();
                OcultarDesplegableDcho();

                if (!menuIzdoDesplegado)
                {
                    AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward");

                    fondoNegro.SetActive(true);
                    MostrarDesplegableIzdo();
                }
                else
                {
                    AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_back");
                    fondoNegro.SetActive(false);
                    OcultarDesplegableIzdo();
                }
                break;

            // External links open through Application.OpenURL, and the lock is released straight
            // away since nothing animates.
            case AccionInicio.FB:
                AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward");
                Application.OpenURL("https://social.example/yumbers-community"); puedoClickarUnBoton = true;

                break;

            case AccionInicio.TW:
                AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward");
                Application.OpenURL("https://social.example/studio"); puedoClickarUnBoton = true;
                break;
            case AccionInicio.Welrilor:
                AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward");
                Application.OpenURL("https://store.example/developer/studio"); puedoClickarUnBoton = true;
                break;

            // Relax mode: resets the arcade league to 0 before loading the level selector.
            case AccionInicio.Jugar:
                GameManager.instance.ligaArcade = 0;
                AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward");
                GameManager.instance.estoyEnMenuPrincipal = false;
                SceneManager.LoadScene("SelectorNiveles");
                break;

            case AccionInicio.Rate:
                AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward");
                Application.OpenURL("https://store.example/app/yumbers"); puedoClickarUnBoton = true;
                break;

            // Builds the share text from the localized "shareRecomendar" string plus a space and a
            // link, and shares it together with "Icon.png".
            case AccionInicio.Recomendar:
                AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward");
                string textoCom = LanguageManager.instance.DameTexto("shareRecomendar");
                textoCom += " ";
                textoCom += "https://short.example/yumbers";
                CompartirManager.Share(textoCom, "Icon.png");
                puedoClickarUnBoton = true;
                break;

            case AccionInicio.Soporte:
                AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward");

                // The mail body is the game/device data string from
                // CompartirManager.DatosDelJuegoAndroid.
                string stringsDeAbajo = string.Empty;
                {
                    stringsDeAbajo = CompartirManager.DatosDelJuegoAndroid();
                }
                CompartirManager.EnviarCorreo(stringsDeAbajo, "Support Yumbers", "support@studio.example");

                puedoClickarUnBoton = true;
                break;

            // Signs out, restores the default button label, hides the dim background and closes
            // the central panel, whose options need a signed-in player.
            case AccionInicio.Logout:
                AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_back");

                GameManager.instance.social.SignOut();
                btnGoogle.transform.Find("Text").GetComponent<Text>().text = "Google Play Games";
                fondoNegro.SetActive(false);
                OcultarDesplegableCentral();
                puedoClickarUnBoton = true;
                break;

            
            // The back state becomes mostrandoPromocode only after the screen is shown, and
            // returns to normal on close.
            case AccionInicio.Promocode:
                AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward");

                canvasPromocode.GetComponent<PantallaPromocode>().MostrarPantalla(() => {
                    puedoClickarUnBoton = true;
                    estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoPromocode;
                },
                () => { estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal; });

                break;
             
            // Unlike the other overlays, the back state is set to mostrandoPremium before the
            // screen appears. The completion callback ignores its bool and just reopens input and
            // restores the normal back state.
            case AccionInicio.Premium:

                AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward");

                estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoPremium;
                canvasPremium.GetComponent<PantallaPremium>().MostrarPantalla((ok) =>
                {
                    puedoClickarUnBoton = true;
                    estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
                }, PantallaPremium.TipoPubliPermitida.toda);

                break;

            // Reset only asks for confirmation here. The actual GameManager.Reset runs in OKAlerta
            // when tipoAlertaActual is confirmacionReset.
            case AccionInicio.Reset:
                AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_back");

                canvasAlerta.SetActive(true);
                canvasAlerta.transform.Find("txtAlerta").GetComponent<Text>().text = LanguageManager.instance.DameTexto("preguntaReset");
                tipoAlertaActual = TipoAlerta.confirmacionReset;

                GenericEffectHelpers.Instance.FadeCanvas(canvasAlerta, 0, 1, 0.5f, () => { puedoClickarUnBoton = true;
                    estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoAlerta; });
                break;

            case AccionInicio.Sound:

                AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward");


                // Flips the sound flag and then redraws both audio buttons' sprites to match.
                AudioManager.SharedInstance.SonidoPermitido = !AudioManager.SharedInstance.SonidoPermitido;
                PonerEstadoBotonesSonido();
                puedoClickarUnBoton = true;
                break;
            case AccionInicio.Music:
                AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward");


                AudioManager.SharedInstance.MusicaPermitida = !AudioManager.SharedInstance.MusicaPermitida;
                PonerEstadoBotonesSonido();
                puedoClickarUnBoton = true;
                break;
            // Switches language, then refreshes this menu's labels and the premium and help
            // screens, which keep their own localized text.
            case AccionInicio.Lang:
                AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward");

                LanguageManager.instance.CambiarIdioma();
                ActualizarTextosQueDependenDeIdioma();
                canvasPremium.GetComponent<PantallaPremium>().RefrescarIdioma();
                canvasHelp.GetComponent<PantallaHelpYumiverse>().RefrescarIdioma();
                puedoClickarUnBoton = true;
                break;
            case AccionInicio.Records:
                AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward");

                GameManager.instance.social.MostrarUIRecords();
                puedoClickarUnBoton = true;
                break;
            case AccionInicio.Achiev:
                AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward");

                GameManager.instance.social.MostrarUILogros();
                puedoClickarUnBoton = true;
                break;

            // Gravity mode goes to the league selector scene instead of the level selector, and
            // leaves ligaArcade untouched.
            case AccionInicio.JugarConGravedad:
                AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward");
                GameManager.instance.estoyEnMenuPrincipal = false;
                SceneManager.LoadScene("SelectorLiga");
                break;

            case AccionInicio.CambiarUsuario:
                AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward");

                GameManager.instance.estoyEnMenuPrincipal = false;
                SceneManager.LoadScene("Usuario");
                break;

            // OK on the shared alert runs the action for the alert kind currently recorded, then
            // fades the canvas out. Input returns and the back state resets only after the fade.
            case AccionInicio.OKAlerta:

               

                switch (tipoAlertaActual)
                {
                    case TipoAlerta.publiCruzada:
                       
                        Application.OpenURL(GameManager.instance.urlAnuncio);
                        break;
                    case TipoAlerta.confirmacionReset:

                        // Progress is reset in GameManager first, so ActualizarXPYRango then shows
                        // the reset values.
                        GameManager.instance.Reset();
                        ActualizarXPYRango();
                        break;
                    case TipoAlerta.okyumiverse:

                        break;
                }


                GenericEffectHelpers.Instance.FadeCanvas(canvasAlerta, 1, 0, 0.5f, () => { puedoClickarUnBoton = true;
                    estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal; });



                break;

            // Dismisses the alert with no side effect. It is used by the close button and by the
            // Escape handling.
            case AccionInicio.CerrarAlerta:

              

                GenericEffectHelpers.Instance.FadeCanvas(canvasAlerta, 1, 0, 0.5f, () => { puedoClickarUnBoton = true;
                    estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal; });

                break;

            // Hides the dim background and asks all three panels to close. Panels that are not
            // fully deployed ignore the request.
            case AccionInicio.CerrarMenus:

                AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_back");

                fondoNegro.SetActive(false);
                OcultarDesplegableCentral();
                OcultarDesplegableIzdo();
                OcultarDesplegableDcho();

                break;

        }

    }
}
