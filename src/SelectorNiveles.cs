/*
 * Runs the world and level selection screen. Awake loads the world data from the InfoMundos
 * resource, maps the nine world and nine level text slots, and sizes the page navigation from
 * GameManager's unlocked page count. Start then fills the world grid for
 * GameManager.instance.ultimaPaginaMundos and may jump straight to the level grid. Both grids
 * share one scene and are switched with SetActive, so Back checks whether bloqueMundo is active to
 * choose between returning to the world grid and loading MenuPrincipal. Page changes store the new
 * page in GameManager and reload the scene, so any state that must outlive a page change is kept
 * in GameManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;

/// <summary>
/// Children are looked up by hierarchy path strings with transform.Find, so names such as
/// "mundo1/btn" or "manitas/mano3" must match the scene exactly.
/// </summary>
public class SelectorNiveles : MonoBehaviour {
	
	// Variables estáticas no serializables ni embebibles en el EDITOR de Unity.
	//--------------------------------------------------------------------------------------------
	public static SelectorNiveles instance;
    /// <summary>
    /// Parsed InfoMundos, indexed by page number; each page holds a "mundos" array whose entries
    /// provide "max" (used in sprite names) and "gravedad".
    /// </summary>
    JSONNode jsonMundos;
    JSONNode jsonNiveles;

	/// <summary>
	/// Reads GameManager.instance in a field initializer, which runs before Awake, so GameManager
	/// must already exist when this component is created. It is keyed by absolute world number, and
	/// each array lists entries whose "idNivel" marks a level that exists for that world.
	/// </summary>
	Dictionary<int, JSONArray> nivelesParaMundos = GameManager.instance.nivelesParaMundos;

	// Variables públicas.
	//--------------------------------------------------------------------------------------------
	public GameObject bloqueMundo;
	public GameObject bloqueNivel;
	public GameObject bloqueNavegacion;
	public GameObject bloqueLogo;
    public GameObject miCanvas;

    public GameObject canvasLoading;

	public Color colorOK;
	public Color colorKO;

	int mundoDeseado;

	public Text textoPagina;
	/// <summary>
	/// Zero-based index of the last unlocked page, one less than the unlocked page count.
	/// UltimaPagina jumps here, and Start dims the forward buttons when the current page equals it.
	/// </summary>
	int paginaMaxima;

	/// <summary>
	/// Assigned in Start rather than Awake, so EstoyEnPrimeraPagina and EstoyEnUltimaPagina can
	/// only run after that lookup.
	/// </summary>
	Button btnPrimero;
	Button btnUltimo;
	Button btnAnterior;
	Button btnSiguiente;

    public GameObject canvasPremium;

    // INICIO ANDROID-BACK

    enum EstadoPantallaParaBackAndroid 
	{
		normal,mostrandoPremium
	}
	/// <summary>
	/// Chooses what Escape does: normal calls Back, and mostrandoPremium closes the premium screen.
	/// ClickEnNivel switches it to mostrandoPremium, and the premium callback or the Escape handler
	/// switches it back.
	/// </summary>
	private EstadoPantallaParaBackAndroid estadoPantallaParaBack;
	// FIN ANDROID-BACK


	// Variables privadas.
	//--------------------------------------------------------------------------------------------
	Dictionary<int, Text> textosMundos = new Dictionary<int, Text>();
	/// <summary>
	/// Keyed 1..9 to match the mundoN and nivelN child names, and filled once in Awake.
	/// </summary>
	Dictionary<int, Text> textosNiveles = new Dictionary<int, Text>();

	/// <summary>
	/// Runs before Start, so the JSON, both text dictionaries and paginaMaxima are ready when Start
	/// builds the world grid.
	/// </summary>
	private void Awake()
	{
		instance = this;

		// Nos leemos el json.
        TextAsset asset = Resources.Load<TextAsset>("InfoMundos");
        // Later code indexes this by ultimaPaginaMundos, so the resource needs an entry for every
        // page that can be reached.
        jsonMundos = JSON.Parse(asset.text);

		// Montar los diccionarios.
		for (int i=1;i<10;i++)
		{
			// Slots start at 1, so i runs from 1 to 9 and each dictionary gets exactly nine keys.
			Text aux1 = bloqueMundo.transform.Find("mundo"+i+"/txtMundo").GetComponent<Text>();
			textosMundos.Add(i, aux1);

			Text aux2 = bloqueNivel.transform.Find("nivel"+i+"/btn/Text").GetComponent<Text>();
			textosNiveles.Add(i, aux2);
		}

		AudioManager.SharedInstance.PonerMusica("Audio/Matti_Paalanen_Jazz");

		// Calcular bloque de navegación dependiendo de las paginas desbloqueadas.
		int paginasDesbloqueadas = GameManager.instance.DimePaginasMundosDesbloqueadas();
		// Example: 3 unlocked pages give paginaMaxima 2, so pages 0, 1 and 2 can be reached.
		paginaMaxima = paginasDesbloqueadas - 1;
		if (paginasDesbloqueadas == 1)
		{	
			// With a single page there is nothing to navigate, so the whole bar is hidden.
			bloqueNavegacion.SetActive(false);
		}
		else if (paginasDesbloqueadas == 2)
		{
			bloqueNavegacion.SetActive(true);
			
			// With two pages, first and last lead to the same pages as previous and next, so only
			// Anterior and Siguiente stay visible.
			GameObject auxPrimero = bloqueNavegacion.transform.Find("btnPrimero").gameObject;
			auxPrimero.SetActive(false);
			GameObject auxUltimo= bloqueNavegacion.transform.Find("btnUltimo").gameObject;
			auxUltimo.SetActive(false);
		}
		else
		{
			bloqueNavegacion.SetActive(true);
		}

        // Ocultamos el banner siempre.
        GameManager.instance.OcultarBannerSiDebo();
    }

    // Use this for initialization
    void Start () {
		
		// Hacemos un par de cosas:
		// 1..- Meter en los int las cositas de CadaMundo.
		// 2..- Ir activando los que ya se han desbloqueado.

		ConfigurarBloqueMundosParaPagina();

		// Cálculo textos de navegación y disposición de botones.
		int k = GameManager.instance.ultimaPaginaMundos + 1;
		// The total is the fixed page count, not paginasDesbloqueadas; page 0 shows "1 de 3".
		textoPagina.text = k + " de " + GameManager.kPaginasMundos;

        // MONTAMOS TODOS LOS BOTONERS

        btnPrimero = bloqueNavegacion.transform.Find("btnPrimero").GetComponent<Button>();
		btnUltimo = bloqueNavegacion.transform.Find("btnUltimo").GetComponent<Button>();
		btnAnterior = bloqueNavegacion.transform.Find("btnAnterior").GetComponent<Button>();
		btnSiguiente = bloqueNavegacion.transform.Find("btnSiguiente").GetComponent<Button>();
		// Both checks can pass on the same visit. With one unlocked page, page 0 is both first and
		// last, so all four buttons get dimmed.
		if (GameManager.instance.ultimaPaginaMundos == 0)
		{
			EstoyEnPrimeraPagina();
		}
		if (GameManager.instance.ultimaPaginaMundos == paginaMaxima)
		{
			EstoyEnUltimaPagina();
		}

		DecidirBloqueTop();
		CentrarMundosSegunNavegacion();
		
		// Configurar pantalla de niveles si toca al entrar.
		if (GameManager.instance.deboMostrarNivelesEnPantallaSeleccion)
		{
			// The flag is cleared before it is used, so it affects a single scene load; later page
			// reloads open on the world grid.
			GameManager.instance.deboMostrarNivelesEnPantallaSeleccion = false;
			// Reads GameManager.mundoActual together with the current page, which must already
			// point at the page holding that world.
			ConfigurarBloqueNivelesParaMundo();

			// Lo más probable es que estemos viniendo desde el game así que ocultamos lo de mundos y navegación y vamos directos a niveles.
			bloqueNavegacion.SetActive(false);
			bloqueMundo.SetActive(false);
			bloqueNivel.SetActive(true);
		}

		// Controlando la pantalla de Loading.
		GameObject texto = canvasLoading.transform.Find("gatosobao/txtAlerta").gameObject;
		texto.GetComponent<Text>().text = LanguageManager.instance.DameTexto("loading")+"...";

		// Control relación aspecto loading
		if (GameManager.instance.miAspectRatio == GameManager.AspectRatio.AspectRatio_3_4)
		{
			Transform gatosobao = canvasLoading.transform.Find("gatosobao");
			gatosobao.localScale = new Vector3(0.7f, 0.7f, 0.7f);
		}
	}

    // Back en Android
    void Update()
    {
        // GetKey stays true on every frame the key is held. While this flag, raised by
        // HeApretadoBackAndroid, is set, Escape is not checked here.
        if (!GameManager.instance.heApretadoBackAndroidHacePoco)
        {
            LogicaAndroidBack();
        }
    }

    // Back en Android
    public void LogicaAndroidBack()
	{
		if (Input.GetKey(KeyCode.Escape)) 
		{
			// The flag is raised before acting, so the frames that follow skip LogicaAndroidBack.
			GameManager.instance.HeApretadoBackAndroid();
    		switch(estadoPantallaParaBack)
    		{
                case EstadoPantallaParaBackAndroid.normal:
                    if (Debugs.Logs) Debug.Log("ANDROID BACK - NIVELES - normal");

                    Back();

                    break;
                case EstadoPantallaParaBackAndroid.mostrandoPremium:
                    if (Debugs.Logs) Debug.Log("ANDROID BACK - NIVELES - mostrandoPremium");

                    // After the premium screen is closed, the state returns to normal so the next
                    // Escape reaches Back.
                    canvasPremium.GetComponent<PantallaPremium>().AccionUsuario((int)PantallaPremium.AccionUI.cerrar);
					// OJO: Al darle a cancelar cerrar la pantalla y mandarnos a pantalla check de nuevo pondrá estoy como es debido.
					estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;

                    break;
            }
		}
	}

	// Movemos los bloquesMundos para centrarlos con los botones de navegación.
	void CentrarMundosSegunNavegacion()
	{
		int paginasDesbloqueadas = GameManager.instance.DimePaginasMundosDesbloqueadas();
		// The offset is in canvas reference units and is subtracted from y, so a negative value
		// moves the grid up and a positive value moves it down. An aspect ratio not listed below
		// keeps 35.5.
		float cantidadDeY = 35.5f;

		switch(GameManager.instance.miAspectRatio)
		{
            case GameManager.AspectRatio.AspectRatio_2_3:
                // A different shift is used when the navigation bar is visible, meaning more than
                // one page is unlocked.
                if (paginasDesbloqueadas != 1)
                {
                    cantidadDeY=-23.5f;
                }
                else
                {
                    cantidadDeY=10f;
                }
                break;
            case GameManager.AspectRatio.AspectRatio_3_4:
                if (paginasDesbloqueadas != 1)
                {
                    cantidadDeY=-33.5f;
                }
                else
                {
                    cantidadDeY=20f;
                }
                break;
            case GameManager.AspectRatio.AspectRatio_9_16:
                if (paginasDesbloqueadas != 1)
                {
                    cantidadDeY=-10f;
                }
                else
                {
                    cantidadDeY=35.5f;
                }
                break;
        }

		// This is called once per scene load and moves the grid from wherever it currently is, so
		// calling it a second time would add the shift again.
		Vector3 posicionOriginal = bloqueMundo.GetComponent<RectTransform>().position;

	    // Hay que convertir a coordenadas del Canvas.
        var scaler = miCanvas.GetComponent<CanvasScaler>();
        // referenceResolution.x is divided by Screen.width and y by Screen.height, and the two are
        // blended by matchWidthOrHeight (0 matches the width, 1 the height).
        var standarResX = scaler.referenceResolution.x / Screen.width;
        var standarResY = scaler.referenceResolution.y / Screen.height;
        // Example: reference 1080x1920 on a 540x960 screen with match 0.5 gives X = 2, Y = 2 and
        // standardRes = 2, so an offset of -23.5 raises the grid by 11.75.
        var standardRes = ((standarResX * (1f - scaler.matchWidthOrHeight)) + (standarResY * (scaler.matchWidthOrHeight)));

        // Bloque viven en el mismo canvas y ya hemos calculado el aspect ratio.
        Vector3 posicionDestino = new Vector3(posicionOriginal.x, posicionOriginal.y-(cantidadDeY/standardRes), posicionOriginal.z);

        // Colocamos.
        bloqueMundo.transform.position = posicionDestino;
	}

	// Ponemos las cajitas en su sitio y ocultamos cosas.
	void DecidirBloqueTop(){

		// For each listed ratio exactly one of logo_2_3, logo_3_4 and logo_9_16 ends up active.
		// Any other ratio leaves all three as they are in the scene.
		switch(GameManager.instance.miAspectRatio)
		{
            // Metemos directamente el texto
            case GameManager.AspectRatio.AspectRatio_2_3:
                // Activo este bloque.
                GameObject auxRatio23 = bloqueLogo.transform.Find("logo_2_3").gameObject;
                auxRatio23.SetActive(true);
              	GameObject auxRatio34 = bloqueLogo.transform.Find("logo_3_4").gameObject;
                auxRatio34.SetActive(false);
            	GameObject auxRatio916 = bloqueLogo.transform.Find("logo_9_16").gameObject;
                auxRatio916.SetActive(false);
            break;

            case GameManager.AspectRatio.AspectRatio_3_4:
               	// Activo este bloque.
                GameObject auxRatio23a = bloqueLogo.transform.Find("logo_2_3").gameObject;
                auxRatio23a.SetActive(false);
              	GameObject auxRatio34a = bloqueLogo.transform.Find("logo_3_4").gameObject;
                auxRatio34a.SetActive(true);
            	GameObject auxRatio916a = bloqueLogo.transform.Find("logo_9_16").gameObject;
                auxRatio916a.SetActive(false);
            break;

            case GameManager.AspectRatio.AspectRatio_9_16:
                   	// Activo este bloque.
                GameObject auxRatio23b = bloqueLogo.transform.Find("logo_2_3").gameObject;
                auxRatio23b.SetActive(false);
              	GameObject auxRatio34b = bloqueLogo.transform.Find("logo_3_4").gameObject;
                auxRatio34b.SetActive(false);
            	GameObject auxRatio916b = bloqueLogo.transform.Find("logo_9_16").gameObject;
                auxRatio916b.SetActive(true);
            break;
        }
	}

	// Configura
	void ConfigurarBloqueNivelesParaMundo()
	{
       	// Visibilidad de "stage" en pantalla.
        Text aux = bloqueNivel.transform.Find("fichaConAntena/textoStage").GetComponent<Text>();
        aux.text = LanguageManager.instance.DameTexto("niveles_stage")+" "+GameManager.instance.mundoActual;

       	// Converts the absolute world number into its 1-based slot on the current page. Example:
       	// with 9 worlds per page, world 12 on page 1 gives k = 3, so mundos[2] is read.
       	int k = GameManager.instance.mundoActual - (GameManager.instance.ultimaPaginaMundos * GameManager.kMundosPorPagina);
        JSONArray mundos = (JSONArray)jsonMundos[GameManager.instance.ultimaPaginaMundos]["mundos"];
		int max = mundos[k-1]["max"].AsInt; 
		bool gravedad = mundos[k-1]["gravedad"].AsBool;
		// The helmet is shown only for worlds without gravity.
		if (!gravedad)
		{
			GameObject cascoA = bloqueNivel.transform.Find("fichaConAntena/casco").gameObject;
			cascoA.SetActive(true);
		}
		else
		{
			GameObject cascoB = bloqueNivel.transform.Find("fichaConAntena/casco").gameObject;
			cascoB.SetActive(false);
		}

		Image imagenFicha = bloqueNivel.transform.Find("fichaConAntena/ficha").GetComponent<Image>();
		imagenFicha.sprite = SpritesManager.instance.interfaz["stage-"+max];

		// Holds the lowest level passed without a perfect. It is used only to place the hand when
		// no open level showed one.
		int siguienteLibre = -1;
		bool manitaEstaOn = false;
		for (int i=1;i<10;i++)
		{
			// Labels read world.level, for example "12.3".
			textosNiveles[i].text = GameManager.instance.mundoActual+"."+i;

			// In debug mode progress is ignored. A level is playable only when nivelesParaMundos
			// lists its idNivel for this world, and locks, stars and hands are all hidden.
			if (Debugs.IndicarNivelesCreados)
			{	
				// Primero apagamos el que no esté. Cojo el array del mundo actual para que me diga qué subniveles están OK.
				GameObject candado = bloqueNivel.transform.Find("nivel"+i+"/candado").gameObject;
				candado.GetComponent<Image>().enabled = false;

				// Apagamos estrellitas y manita.
				GameObject estrellita = bloqueNivel.transform.Find("nivel"+i+"/perfect").gameObject;
				estrellita.SetActive(false);
				GameObject manita = bloqueNivel.transform.Find("manitas/mano"+i).gameObject;
				manita.SetActive(false);

				// Mostramos los que tiene el mundo seleccionado.
				JSONArray aux3 = nivelesParaMundos[GameManager.instance.mundoActual];
				bool estoyOK = false;
				foreach(JSONNode item in aux3)
				{
					if (item["idNivel"].AsInt == i)
					{
						// Lo encontramos
						estoyOK = true;
						break;
					}
				}
				GameObject boton = bloqueNivel.transform.Find("nivel"+i+"/btn").gameObject;
				Button botonJugar = boton.GetComponent<Button>();
				if (!estoyOK)
				{
					botonJugar.interactable = false;
					botonJugar.image.sprite = SpritesManager.instance.interfaz["BotonSubnivel_OFF"];
				}
				else
				{
					botonJugar.interactable = true;
					botonJugar.image.sprite = SpritesManager.instance.interfaz["BotonSubnivel"];
				}
			}
			else
			{
				// Each of the four states below sets the button, padlock, label, sprite, star and
				// hand, so every slot is fully rewritten on each call.
				GameManager.EstadoNivel estadoNivel = GameManager.instance.DimeInfoDelNivel(GameManager.instance.mundoActual, i);
				Button botonJugar = bloqueNivel.transform.Find("nivel"+i+"/btn").GetComponent<Button>();

				switch(estadoNivel)
				{
					case GameManager.EstadoNivel.EstadoNivelNoPasado:
						botonJugar.interactable = false;
						GameObject candado = bloqueNivel.transform.Find("nivel"+i+"/candado").gameObject;
						candado.GetComponent<Image>().enabled = true;
						GameObject texto = bloqueNivel.transform.Find("nivel"+i+"/btn/Text").gameObject;
						texto.GetComponent<Text>().enabled = false;

						// QUITAMOS ESTRELLA Y CALAVERITA
						botonJugar.image.sprite = SpritesManager.instance.interfaz["BotonSubnivel_OFF"];
						GameObject estrellaA = bloqueNivel.transform.Find("nivel"+i+"/perfect").gameObject;
						estrellaA.SetActive(false);
						GameObject manitaOff = bloqueNivel.transform.Find("manitas/mano"+i).gameObject;
						manitaOff.SetActive(false);

						break;

					case GameManager.EstadoNivel.EstadoNivelAbierto:
						botonJugar.interactable = true;
						GameObject candado1 = bloqueNivel.transform.Find("nivel"+i+"/candado").gameObject;
						candado1.GetComponent<Image>().enabled = false;
						GameObject texto1 = bloqueNivel.transform.Find("nivel"+i+"/btn/Text").gameObject;
						texto1.GetComponent<Text>().enabled = true;
						// QUITAMOS ESTRELLA Y CALAVERITA
						botonJugar.image.sprite = SpritesManager.instance.interfaz["BotonSubnivel_OFF"];
						GameObject estrellaB = bloqueNivel.transform.Find("nivel"+i+"/perfect").gameObject;
						estrellaB.SetActive(false);
						GameObject manitaOn = bloqueNivel.transform.Find("manitas/mano"+i).gameObject;
						manitaOn.SetActive(true);
						// Records that an open level already shows the hand, which blocks the
						// fallback at the end.
						manitaEstaOn = true;
						break;

					case GameManager.EstadoNivel.EstadoNivelPasadoSinPerfect:
						botonJugar.interactable = true;
						GameObject candado2 = bloqueNivel.transform.Find("nivel"+i+"/candado").gameObject;
						candado2.GetComponent<Image>().enabled = false;
						GameObject texto2 = bloqueNivel.transform.Find("nivel"+i+"/btn/Text").gameObject;
						texto2.GetComponent<Text>().enabled = true;
						// QUITAMOS ESTRELLA
						botonJugar.image.sprite = SpritesManager.instance.interfaz["BotonSubnivel"];
						GameObject estrellaC = bloqueNivel.transform.Find("nivel"+i+"/perfect").gameObject;
						estrellaC.SetActive(false);
						if (siguienteLibre == -1)
						{
							siguienteLibre = i;
						}
						GameObject manitaOff2 = bloqueNivel.transform.Find("manitas/mano"+i).gameObject;
						manitaOff2.SetActive(false);
						break;

					case GameManager.EstadoNivel.EstadoNivelPasadoConPerfect:
						botonJugar.interactable = true;
						GameObject candado3 = bloqueNivel.transform.Find("nivel"+i+"/candado").gameObject;
						candado3.GetComponent<Image>().enabled = false;
						GameObject texto3 = bloqueNivel.transform.Find("nivel"+i+"/btn/Text").gameObject;
						texto3.GetComponent<Text>().enabled = true;
						// QUITAMOS ESTRELLA
						botonJugar.image.sprite = SpritesManager.instance.interfaz["BotonSubnivel"];
						GameObject estrellaD = bloqueNivel.transform.Find("nivel"+i+"/perfect").gameObject;
						estrellaD.SetActive(true);
						GameObject manitaOff3 = bloqueNivel.transform.Find("manitas/mano"+i).gameObject;
						manitaOff3.SetActive(false);
						break;
				}
			}
		}

		// Si no hemos movido la manita.
		if (siguienteLibre != -1 && !manitaEstaOn)
		{
			GameObject manitaAnimacion = bloqueNivel.transform.Find("manitas/mano"+siguienteLibre).gameObject;
			manitaAnimacion.SetActive(true);
		}
	}
	
	// Configuramos
	void ConfigurarBloqueMundosParaPagina()
	{
		bool siguienteYaEstaListo = false;
		int mundoPerteneceCarretera = -1;

		// When the last passed world is below 27, the next world to play is the one after it.
		// Otherwise siguienteMundoAJugar stays -1 and nothing on the page is locked.
		int ultimoMundoPasado = GameManager.instance.DimeUltimoMundoPasado();
		int siguienteMundoAJugar = -1; 
		if (ultimoMundoPasado < 27)
		{
			siguienteMundoAJugar = ultimoMundoPasado + 1;
		}

		for (int i=1;i<10;i++)
		{
			// Primero montamos los textos y niveles de casca.
			JSONArray mundos = (JSONArray)jsonMundos[GameManager.instance.ultimaPaginaMundos]["mundos"];
			int max = mundos[i-1]["max"].AsInt;
			bool gravedad = mundos[i-1]["gravedad"].AsBool;
            // Slot i maps to absolute world page * kMundosPorPagina + i. For example, with 9 per
            // page, slot 4 on page 2 is world 22.
            int mundoMontar = GameManager.instance.ultimaPaginaMundos * GameManager.kMundosPorPagina + i;
            
			string cadenaAux = LanguageManager.instance.DameTexto("niveles_stage") + " " + mundoMontar.ToString(); 
			textosMundos[i].text = cadenaAux;

			string cadenaInfoMundos = string.Empty;
			// Debug suffix, for example " [3-G]" for max 3 with gravity and " [3-!G]" without.
			if (Debugs.IndicarInfoMundo)
			{
				cadenaInfoMundos = cadenaInfoMundos + " [";
				cadenaInfoMundos = cadenaInfoMundos + max;
				if (gravedad)
				{	
					cadenaInfoMundos = cadenaInfoMundos + "-G";
				}
				else
				{
					cadenaInfoMundos = cadenaInfoMundos + "-!G";
				}	
				cadenaInfoMundos = cadenaInfoMundos + "]";
			}
			textosMundos[i].text = textosMundos[i].text + cadenaInfoMundos;
		
			GameObject boton = bloqueMundo.transform.Find("mundo"+i+"/btn").gameObject;

			GameObject ficha = bloqueMundo.transform.Find("mundo"+i+"/bicho/ficha").gameObject;
			
			GameObject candado = bloqueMundo.transform.Find("mundo"+i+"/candado").gameObject;

			GameObject latido = bloqueMundo.transform.Find("mundo"+i+"/bicho").gameObject;
			LatidoScaleBicho animacionMundo = latido.GetComponent<LatidoScaleBicho>();
			// Every slot stops pulsing first, so that only the worlds chosen below pulse.
			animacionMundo.Animar = false;

			if (siguienteMundoAJugar != -1)
			{
				// Worlds after the next playable one are locked: the button is disabled and faded
				// to alpha 0.5, the "-OFF" sprite is used and the padlock is shown.
				if (mundoMontar > siguienteMundoAJugar)
				{
					// Es un mundo bloqueado.
					Button misBotonesMundos = boton.GetComponent<Button>();
					misBotonesMundos.interactable = false;
					Color auxC = misBotonesMundos.image.color;
					misBotonesMundos.image.color = new Color(auxC.r, auxC.g, auxC.b, 0.5f);
					ficha.GetComponent<Image>().sprite = SpritesManager.instance.interfaz["stage-"+max+"-OFF"];
					candado.SetActive(true);
				}
				else 
				{
					// Es un mundo desbloqueado.
					Button misBotonesMundos = boton.GetComponent<Button>();
					misBotonesMundos.interactable = true;
					ficha.GetComponent<Image>().sprite = SpritesManager.instance.interfaz["stage-"+max];
					candado.SetActive(false);
                
                    // Only the next world to play pulses, and finding it on this page cancels the
                    // fallback pulse.
                    if (mundoMontar == siguienteMundoAJugar)
                    {
						// Es nuestro mundo palpitante.
						animacionMundo.Animar = true;
						siguienteYaEstaListo = true;
                    }
				}
			}
			else
			{	
				// Es un mundo desbloqueado.
				Button misBotonesMundos = boton.GetComponent<Button>();
				misBotonesMundos.interactable = true;
				ficha.GetComponent<Image>().sprite = SpritesManager.instance.interfaz["stage-"+max];
				candado.SetActive(false);
			}

			// Ponemos las estrellas Perfect.
			int perfects = GameManager.instance.DimeLosPerfectsDelMundo(mundoMontar);
			// Remembers the first slot on this page whose world has fewer perfects than
			// kNivelesPorMundo.
			if (perfects<GameManager.kNivelesPorMundo && mundoPerteneceCarretera==-1)
			{
				mundoPerteneceCarretera=i;
			}

			GameObject estrellita = bloqueMundo.transform.Find("mundo"+i+"/perfect").gameObject;
			if (perfects>0)
			{   
				estrellita.SetActive(true);
				GameObject cajaEstrellas = estrellita.transform.Find("txtPerfects").gameObject;
				cajaEstrellas.GetComponent<Text>().text = perfects.ToString();
			}
			else
			{
				estrellita.SetActive(false);
			}

			// Si es cascaposo apagamos.
			GameObject caja = bloqueMundo.transform.Find("mundo"+i+"/bicho/casco").gameObject;
			if (!gravedad)
			{
				caja.SetActive(true);
			}
			else
			{
				caja.SetActive(false);
			}	

			// La última página tiene que estar deshabilitada. Esto decore.
			if (GameManager.instance.ultimaPaginaMundos + 1 == GameManager.kPaginasMundos && i >= 7)
			{
				GameObject comingSoon = bloqueMundo.transform.Find("mundo"+i+"/txtComingSoon").gameObject;
				comingSoon.SetActive(true);
				caja.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.3f);
				ficha.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.3f);

				Button misBotonesMundos = boton.GetComponent<Button>();
				misBotonesMundos.interactable = false;
			}
		}

		// El mundo que pertenece al tutorial está animado (praise the sun).
		if (!siguienteYaEstaListo && mundoPerteneceCarretera!=-1)
		{	
			GameObject latidoTutorial = bloqueMundo.transform.Find("mundo"+mundoPerteneceCarretera+"/bicho").gameObject;
			LatidoScaleBicho animacionMundoTutorial = latidoTutorial.GetComponent<LatidoScaleBicho>();
			animacionMundoTutorial.Animar = true;
		}
	}
   
   // Acciones en el canvas de búsqueda de niveles

    enum AccionNiveles
	{
		Primero,Anterior,Siguiente,Ultimo
	}

	/// <summary>
	/// Called only from Start. The dimming is never undone, because every page change reloads the
	/// scene.
	/// </summary>
	void EstoyEnPrimeraPagina()
	{
		// Desactivamos los botones de retroceder.
		btnAnterior.interactable = false;
		btnAnterior.image.color = new Color(1f, 1f, 1f, 0.5f);
		btnPrimero.interactable = false;
		btnPrimero.image.color = new Color(1f, 1f, 1f, 0.5f);
	}

	void EstoyEnUltimaPagina()
	{
		// Desactivamos los botones de avanzar.
		btnSiguiente.interactable = false;
		btnSiguiente.image.color = new Color(1f, 1f, 1f, 0.5f);
		btnUltimo.interactable = false;
		btnUltimo.image.color = new Color(1f, 1f, 1f, 0.5f);
	}

	/// <summary>
	/// Each page change stores the new page in GameManager and reloads the scene, which runs Awake
	/// and Start again and recreates puedoClickarUnBoton as true.
	/// </summary>
	void PrimeraPagina()
	{
		GameManager.instance.ultimaPaginaMundos = 0;
		SceneManager.LoadScene("SelectorNiveles");
	}

	void UltimaPagina()
	{
		GameManager.instance.ultimaPaginaMundos=paginaMaxima;
		SceneManager.LoadScene("SelectorNiveles");
	}

	void AnteriorPagina()
	{
		// The page stays within 0..paginaMaxima only because Start disables Anterior on page 0 and
		// Siguiente on the last page.
		GameManager.instance.ultimaPaginaMundos--;
		SceneManager.LoadScene("SelectorNiveles");
	}

	void SiguientePagina()
	{
		GameManager.instance.ultimaPaginaMundos++;
		SceneManager.LoadScene("SelectorNiveles");
	}

	// Acciones en el canvas de niveles

	public void Back()
	{
		AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_back", 1.0f);

		// Back depende del estado de nuestra pantalla
		if (bloqueMundo.activeSelf)
		{
			// Estamos en la pantalla de mundos.
			SceneManager.LoadScene("MenuPrincipal");
		}
		else
		{
			// Estamos en la pantalla de niveles.
			int paginasDesbloqueadas = GameManager.instance.DimePaginasMundosDesbloqueadas();
			// The navigation bar comes back only when more than one page is unlocked, matching
			// Awake, which hides it for a single page.
			if (paginasDesbloqueadas!=1)
			{	
				bloqueNavegacion.SetActive(true);	
			}
			bloqueNivel.SetActive(false);
			bloqueMundo.SetActive(true);
		}		
	}

	public void ClickEnMundo(int mundo)
	{
		AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward", 1.0f);

		// Lo que me han dado es un 1..9, luego tenemos que verlo teniendo en cuenta la página en la que estamos.
		if (mundo == 0)
		{
			GameManager.instance.mundoActual = mundo;
			GameManager.instance.nivelActual = 1;
			SceneManager.LoadScene("Game");
		}
		else
		{	
			// Example: slot 3 on page 1 with 9 worlds per page gives world 12. This must be set
			// before ConfigurarBloqueNivelesParaMundo, which reads it.
			GameManager.instance.mundoActual = (GameManager.instance.ultimaPaginaMundos*GameManager.kMundosPorPagina)+mundo;

			ConfigurarBloqueNivelesParaMundo();

			bloqueNavegacion.SetActive(false);
			bloqueMundo.SetActive(false);
			bloqueNivel.SetActive(true);
		}
    }

	public void ClickEnNivel(int nivel)
	{
		AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward", 1.0f);

	    bool muestraPremium = false;

        // Non-premium players with 10 or more games since the last video see the premium screen
        // first, and the level loads only from its callback when ok is true.
        if (!GameManager.instance.JuegoPremium())
        {
	        // Aqui deberiamos mostrar el check premium si tocan las partidas jugadas.
	        if (GameManager.instance.PartidasJugadasSinVerVideo() >= 10)
	        {
	            muestraPremium = true;
                
                // Android back.
				estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoPremium;

				canvasPremium.GetComponent<PantallaPremium>().MostrarPantalla(
				(bool ok)
	            => {       
	                if (ok)
	                {
	                    GameManager.instance.ReiniciarPartidasJugadasSinVerVideo();
	                    GameManager.instance.nivelActual = nivel;
	                    // Mostramos loading si toca.
	                    if (GameManager.instance.DeboMostrarTutorial())
	                    {
	                        canvasLoading.SetActive(true);
	                    }
	                    SceneManager.LoadScene("Game");
	                }
	                else
	                {
	                    // Botón cancelar Premium
	                    puedoClickarUnBoton = true;
	                }
        			estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
	            }
				, PantallaPremium.TipoPubliPermitida.toda);
	        }
    	}

	    // Montamos el nivel correspondiente si es un nivel accesible.
	    if (!muestraPremium)
	    {
		    // The level loads only if nivelesParaMundos lists its idNivel for mundoActual;
		    // otherwise the click does nothing.
		    bool puedoIr = false;
		    for (int i=1;i<10;i++)
		    {
				JSONArray aux3 = nivelesParaMundos[GameManager.instance.mundoActual];
				foreach(JSONNode item in aux3)
				{
					if (item["idNivel"].AsInt == nivel)
					{
						// Lo encontramos
						puedoIr = true;
						break;
					}
				}
		    }
		    
		    if (puedoIr)
		    {
		    	GameManager.instance.nivelActual = nivel;
                // Mostramos loading si toca.
                if (GameManager.instance.DeboMostrarTutorial())
                {
                    canvasLoading.SetActive(true);
                }
		    	SceneManager.LoadScene("Game");
		    }
		}
    }

	/// <summary>
	/// One-shot guard. The first AccionUsuario call clears it, and later page buttons are ignored
	/// until the scene reloads or a premium cancel sets it back.
	/// </summary>
	bool puedoClickarUnBoton=true;
	public void AccionUsuario(int accion)
	{
		if (!puedoClickarUnBoton)
		{
			return;
		}
		puedoClickarUnBoton = false;

		// accion is cast to AccionNiveles, so button values must be 0 Primero, 1 Anterior, 2
		// Siguiente and 3 Ultimo. Any other value matches no case but still leaves the guard
		// cleared.
		switch((AccionNiveles)accion)
		{
			case AccionNiveles.Primero:
			 	AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_back", 1.0f);
				PrimeraPagina();
				break;

			case AccionNiveles.Ultimo:
			 	AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward", 1.0f);
				UltimaPagina();
				break;

			case AccionNiveles.Siguiente:
			 	AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_forward", 1.0f);
				SiguientePagina();
				break;

			case AccionNiveles.Anterior:
			 	AudioManager.SharedInstance.PonerAudio("Audio/buttonClick_back", 1.0f);
				AnteriorPagina();
				break;
		}
	}

}
