/*
 * Turns taps on the game scene's buttons and the Android back key into game actions: hints, undo,
 * retry, the pause menu, alerts, level navigation and the level clear sequence. AccionUsuario is
 * the single entry point for buttons. LogicaAndroidBack routes the back key either to
 * AccionUsuario or to the overlay screen on top, using estadoPantallaParaBack, which the code
 * updates as each overlay opens and closes. puedoClickarUnBoton works as a lock: AccionUsuario
 * takes it on entry, and the chosen branch, a screen callback or a fade callback gives it back
 * unless the scene is being left. Progress, hints, XP and the various counters are read from and
 * written to GameManager. MostrarLevelClear scores the finished board, updates XP, posts the
 * result to the server and prepares the clear screen's entrance animation.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;



public partial class GameScene : MonoBehaviour {

	// Back de Android: cierra lo que esté encima, o en juego abre el menú de pausa. Espera a que el
	// level clear haya terminado de entrar (puedoPulsarBackAndroid).
	private void LogicaAndroidBack()
	{
		if (!puedoPulsarBackAndroid || !Input.GetKey (KeyCode.Escape)) {
			return;
		}
		// GameManager is told that back was used before the key is routed anywhere.
		GameManager.instance.HeApretadoBackAndroid ();
		if (Debugs.Logs) Debug.Log ("ANDROID BACK - JUEGO - " + estadoPantallaParaBack);
		// The state names the overlay currently on top, and each case closes that overlay through
		// its own AccionUsuario, so the overlay's usual close path runs.
		switch (estadoPantallaParaBack) {
		case EstadoPantallaParaBackAndroid.normal:
		case EstadoPantallaParaBackAndroid.mostrandoLevelClear:
			// Over the level clear back leaves for the level map, as its menu button does.
			AccionUsuario ((int)(canvasClear.activeSelf ? AccionUI.AccionUIMenu : AccionUI.AccionUIMenuHome));
			break;
		// On the pause menu, back acts as the Continue button.
		case EstadoPantallaParaBackAndroid.mostrandoHome:
			AccionUsuario ((int)AccionUI.AccionUIContinue);
			break;
		case EstadoPantallaParaBackAndroid.mostrandoHelp:
			// Closing help goes back to the home menu through its own callback.
			if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade) {
				canvasHelp.GetComponent<PantallaHelpArcade>().AccionUsuario ((int)PantallaHelpArcade.AccionUI.cerrar);
			} else {
				canvasHelp.GetComponent<PantallaHelp>().AccionUsuario ((int)PantallaHelp.AccionUI.cerrar);
			}
			break;
		// The alert case resets routing to normal here because the AccionUICerrarAlerta branch
		// never touches estadoPantallaParaBack.
		case EstadoPantallaParaBackAndroid.mostrandoAlerta:
			AccionUsuario ((int)AccionUI.AccionUICerrarAlerta);
			estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
			break;
		// The store, premium, grouping, congratulations and kitten screens are closed with their
		// own cerrar action. Back routing returns to normal straight away, without waiting for
		// their close callbacks.
		case EstadoPantallaParaBackAndroid.mostrandoTienda:
			canvasTienda.GetComponent<PantallaTienda>().AccionUsuario ((int)PantallaTienda.AccionUI.cerrar);
			estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
			break;
		case EstadoPantallaParaBackAndroid.mostrandoPremium:
			canvasPremium.GetComponent<PantallaPremium>().AccionUsuario ((int)PantallaPremium.AccionUI.cerrar);
			estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
			break;
		case EstadoPantallaParaBackAndroid.mostrandoAgrupaciones:
			canvasAgrupaciones.GetComponent<PantallaAgrupaciones>().AccionUsuario ((int)PantallaAgrupaciones.AccionUI.cerrar);
			estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
			break;
		case EstadoPantallaParaBackAndroid.mostrandoCongratulations:
			canvasCongratulations.GetComponent<PantallaCongratulations>().AccionUsuario ((int)PantallaCongratulations.AccionUI.cerrar);
			estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
			break;
		case EstadoPantallaParaBackAndroid.mostrandoGatito:
			canvasGatito.GetComponent<PantallaGatito>().AccionUsuario ((int)PantallaGatito.AccionUI.cerrar);
			estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
			break;
		}
	}

    // accion es un valor del enum AccionUI, llega desde los botones o con el boton back del android
    public void AccionUsuario(int accion)
    {
        // Buttons are ignored while the lock is held and while a move or its after-effects are
        // running, so an action cannot start in the middle of a board update.
        if (!puedoClickarUnBoton ||
            estadoPartidaActual == EstadoPartida.EstadoPartidaEfectosDespuesFinMovimiento ||
            estadoPartidaActual == EstadoPartida.EstadoPartidaFinMovimiento ||
            estadoPartidaActual == EstadoPartida.EstadoPartidaMoviendo)
        {
            return;
        }

		// The lock is taken here. Branches below restore it directly, hand the restore to a screen
		// or fade callback, or leave it down when they load another scene.
		puedoClickarUnBoton = false;

        switch ((AccionUI)accion)
        {
        case AccionUI.AccionUIPistas:
			AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_forward");
			// si me he gastado todas mis pistas (son suyas en propiedad) y no tengo pistas disponibles no me hace caso
			if (estadoPartidaActual == EstadoPartida.EstadoPartidaPlayPista) {
				
				// has hecho más movimientos de los que usas de pista +  o tienes pistas en juego
				bool haCorregidoMasQueLlevoPagado = pistasGastadasEnPartidaActual < GameManager.instance.pistasYaGastadasEnNivelActual || GameManager.instance.pistasQueTengo > 0;
				// no te ha hecho caso si no has arreglado lo que llevas pagado en este nivel o no tienes pistas
				if (!haCorregidoMasQueLlevoPagado) {
					puedoClickarUnBoton = true;
					return;
				}
			}

			// If the cat's second tutorial message is on screen, pressing the hint button
			// dismisses it, stops the pulsing on the hint icon and brings back the back and cross
			// buttons.
			if (estoyMostrandoSegundoMensajeGatoDespuesPlayPista) {
				oscuritoGatoHabla.SetActive (false);
				canvasInGame.transform.Find ("btnBack").gameObject.SetActive (true);
				canvasInGame.transform.Find ("btnCruz").gameObject.SetActive (true);
				top.transform.Find("btnPistas/fichaMax").GetComponent<LatidoScaleBicho>().Animar=false;
				top.transform.Find ("bocataTutorial").gameObject.SetActive (false);
			}

			// The groupings screen applies from world 1 level 6 onward and in any later world. For
			// example, world 1 level 5 gives false, while world 1 level 6 and world 2 level 1 give
			// true.
			bool deboMostrarPantallaAgrupaciones = GameManager.instance.mundoActual > 1 || (GameManager.instance.mundoActual == 1 && GameManager.instance.nivelActual>5);
			// heMostradoAgrupaciones is a field of this scene instance, so the groupings screen is
			// offered at most once per loaded board. Once it is set, later hint presses take the
			// regular hint path below.
			if ( !heMostradoAgrupaciones && deboMostrarPantallaAgrupaciones) {
				bool oscuritoGatoHablaActivo = oscuritoGatoHabla.activeSelf;
				// The screen is shown without charging if the groupings hint was already paid for
				// in this level or the cat's tutorial overlay is up.
				if (GameManager.instance.DimeSiHePagadoPistaAgrupacionesEnNivelActual() || oscuritoGatoHablaActivo) {
					
					estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoAgrupaciones;
					// The close callback returns back-key routing to normal. If the tutorial
					// queued it, the callback then shows the cat's second message pointing at the
					// hint button and makes the hint icon pulse.
					canvasAgrupaciones.GetComponent<PantallaAgrupaciones>().MostrarPantalla(delegate {
						estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
						if (deboMostrarSegundoMensajeGatoDespuesPlayPista)
						{
							deboMostrarSegundoMensajeGatoDespuesPlayPista = false;
							oscuritoGatoHabla.SetActive (true);
							CambiarTextoTuto(LanguageManager.instance.DameTexto("helpGatoPulsaMasLlave"));
							top.transform.Find ("bocataTutorial").gameObject.SetActive (true);
							top.transform.Find("btnPistas/fichaMax").GetComponent<LatidoScaleBicho>().Animar=true;
							estoyMostrandoSegundoMensajeGatoDespuesPlayPista = true;
						}
					});
					heMostradoAgrupaciones = true;
				}
				// si me la salto y tengo llaves pues pagas tu llave y no me deja verla, es para que no paguen pista luego
				// solo la confirman al final del nivel
					else if (GameManager.instance.pistasQueTengo > 0) {
						GameManager.instance.PagarPistaAgrupacionesEnNivelActual ();
						// The counter label is refreshed from GameManager right after paying, so
						// it shows the new balance.
						top.transform.Find ("txtNumPistas").GetComponent<Text>().text = GameManager.instance.pistasQueTengo.ToString ();
						estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoAgrupaciones;
						canvasAgrupaciones.GetComponent<PantallaAgrupaciones>().MostrarPantalla(delegate {
							estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
							if (deboMostrarSegundoMensajeGatoDespuesPlayPista)
							{
								deboMostrarSegundoMensajeGatoDespuesPlayPista = false;
								oscuritoGatoHabla.SetActive (true);
								CambiarTextoTuto(LanguageManager.instance.DameTexto("helpGatoPulsaMasLlave"));
								top.transform.Find ("bocataTutorial").gameObject.SetActive (true);
								top.transform.Find("btnPistas/fichaMax").GetComponent<LatidoScaleBicho>().Animar=true;
								estoyMostrandoSegundoMensajeGatoDespuesPlayPista = true;
							}
						});
						heMostradoAgrupaciones = true;
					} else {
						// With no hints owned and nothing already paid, the store opens instead,
						// and back is routed to it until its close callback runs.
						estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoTienda;

						estadoPartidaActual = EstadoPartida.EstadoPartidaNoHayPistas; // pq si le estaba dando a play antes de ir a tienda, me esta mostrando la alerta
						canvasTienda.GetComponent<PantallaTienda>().MostrarPantalla(delegate {
							estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
						}); 

					}
			} else {

				// This is the regular hint path, also taken once the groupings screen has been
				// shown for this board.
				bool oscuritoGatoHablaActivo = oscuritoGatoHabla.activeSelf;
				// si son las pistas que me he saltao en este nivel la playa me la paga y me deja usarla
				if (pistasGastadasEnPartidaActual < GameManager.instance.pistasYaGastadasEnNivelActual || oscuritoGatoHablaActivo) {
					// The tutorial bubble and overlay are dismissed before the hint appears, so
					// they do not cover it.
					if (oscuritoGatoHabla.activeSelf)
					{
						top.transform.Find("btnPistas/fichaMax").GetComponent<LatidoScaleBicho>().Animar=false;
						top.transform.Find ("bocataTutorial").gameObject.SetActive (false);
						oscuritoGatoHabla.SetActive (false);
					}
					MostrarPista ();
					puedoClickarUnBoton = true;
				}
					// si no es una de las que me he saltao veo si tengo llaves y las cascos si tengo
					else if (GameManager.instance.pistasQueTengo > 0) {
						// One owned hint is spent on this level, then the label is updated before
						// the hint is shown.
						GameManager.instance.PistaUsadaEnNivelActual ();

						top.transform.Find ("txtNumPistas").GetComponent<Text>().text = GameManager.instance.pistasQueTengo.ToString ();
						MostrarPista ();
						puedoClickarUnBoton = true;
					} else {
						// This is the same store fallback as in the groupings branch, reached when
						// no owned hint is left to spend.
						estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoTienda;

						estadoPartidaActual = EstadoPartida.EstadoPartidaNoHayPistas; // pq si le estaba dando a play antes de ir a tienda, me esta mostrando la alerta
						canvasTienda.GetComponent<PantallaTienda>().MostrarPantalla(delegate {
							estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
						});
					}
			}
			break;
		// The debug actions reload the Game scene on another level. AccionUIDebugMal marks the
		// board unsolvable and frees the lock at once.
		case AccionUI.AccionUIDebugAnteriorNivel:
			AnteriorNivel();
			break;
		case AccionUI.AccionUIDebugSiguienteNivel:
			SiguienteNivel();
			break;
		case AccionUI.AccionUIDebugMal:
			MarcarEstadoIrresoluble();
			puedoClickarUnBoton = true;
			break;
		case AccionUI.AccionUIBack:
			AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_back");
			// With the debug flag MePasoNivelAlApretarMenuHome set, back goes straight to the main
			// menu instead of undoing.
			if (Debugs.MePasoNivelAlApretarMenuHome)
			{
				SceneManager.LoadScene ("MenuPrincipal");
				GameManager.instance.estoyEnGame = false;
			}
			else {
           		// An open tutorial bubble means back was the tutorial's target. The bubble is
           		// closed, the pulsing back button and the hand stop, and the cross and hint
           		// buttons become usable again.
           		if (top.transform.Find("bocataTutorial").gameObject.activeSelf) {
	           		oscuritoGatoHabla.SetActive (false);
					canvasInGame.transform.Find ("btnBack").GetComponent<LatidoScaleBicho>().Animar=false;
					manoLatirBack.SetActive(false);
					canvasInGame.transform.Find ("btnCruz").gameObject.SetActive (true);
                    top.transform.Find ("btnPistas").GetComponent<Button>().interactable=true;
					top.transform.Find ("bocataTutorial").gameObject.SetActive (false);
           		}

				// Each undo adds to a per-level counter on GameManager, and the returned total
				// decides whether the cat's stuck message appears.
				int numUndosNivelActual = GameManager.instance.SumarUndoAlNivelActual();
				// Past the threshold, the stuck message is allowed while fewer than 1 has been
				// shown if the level has under 50 undos, and while fewer than 2 have been shown
				// from 50 on. For example, with 0 shown it appears at the threshold; with 1 shown
				// it waits until 50. The retry branch reads the same shown-count.
				if (numUndosNivelActual >= kTotalPosicionesAvanzarParaActivarModoRapido)
				{
					int numVecesMostradoMensajeGatoAtascado = GameManager.instance.VecesQueHeMostradoMensajeGatoAtascado();
					if (numUndosNivelActual < 50)
					{
						if (numVecesMostradoMensajeGatoAtascado < 1)
						{
							GameManager.instance.SumaMensajeGatoAtascadoMostrado();
							MostrarMensajeGatoAtascado();
						}
					} else {
						if (numVecesMostradoMensajeGatoAtascado < 2)
						{
							GameManager.instance.SumaMensajeGatoAtascadoMostrado();
							MostrarMensajeGatoAtascado();
						}
					}

				}
			
            	// The undo runs after the message check, so it happens whether or not the message
            	// was shown.
            	HistorialBack ();

			}
			break;
		case AccionUI.AccionUIDebugEditor:
			AbrirEditor ();
			break;
		// This is the pause-menu button. Under the debug flag it ends the level at once through
		// MostrarLevelClear instead.
		case AccionUI.AccionUIMenuHome:
			AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_forward");
			if (Debugs.MePasoNivelAlApretarMenuHome)
			{
				MostrarLevelClear (); // AQUI MOSTRAMOS LEVELCLEAR CUANDO ESTAMOS DEVBUGUEANDO Y PONEMOS PASASTE AL PULSAR MENU EN ESTA CLASE = Debugs.MePasoNivelAlApretarMenuHome
			}
			else {
				MostrarMenuHome ();
			}
			break;
		// The music and sound toggles flip the AudioManager flags, redraw the pause-menu buttons
		// to match and free the lock at once, since no screen change follows.
		case AccionUI.AccionUIMusica:
			AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_forward");
			AudioManager.SharedInstance.MusicaPermitida = !AudioManager.SharedInstance.MusicaPermitida;
			PonerEstadoBotonesAudioHome ();
			puedoClickarUnBoton = true;
			break;
		case AccionUI.AccionUIAudio:
			AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_forward");
			AudioManager.SharedInstance.SonidoPermitido = !AudioManager.SharedInstance.SonidoPermitido;
			PonerEstadoBotonesAudioHome ();
			puedoClickarUnBoton = true;
			break;
		// Continue closes the pause menu. Back routing returns to normal and the music restarts,
		// with a different track for arcade and for story. OcultarMenuHome frees the lock when its
		// fade ends.
		case AccionUI.AccionUIContinue:

			estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;

			AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_back");
			if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade) {
				AudioManager.SharedInstance.PonerMusica ("Audio/JazzCuts-100");
			} else {
				AudioManager.SharedInstance.PonerMusica ("Audio/Jazz2B-122");
			}
			OcultarMenuHome();
			break;
		// This leaves the board: arcade goes to the main menu, and story goes to the level
		// selector with its level list shown. estoyEnGame is cleared in both cases.
		case AccionUI.AccionUIMenu:
			AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_back");
			// el botón de Off To Yumbo redirige al menú principal
			if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade) {
				SceneManager.LoadScene ("MenuPrincipal");
				GameManager.instance.estoyEnGame = false;
				// aqui vuelve al selector de niveles de la liga actual (la original)
			} else {
				GameManager.instance.deboMostrarNivelesEnPantallaSeleccion = true;
				SceneManager.LoadScene ("SelectorNiveles");
				GameManager.instance.estoyEnGame = false;
			}
			break;
		case AccionUI.AccionUIRetry:

			AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_back");

			// In story mode only, each retry raises the level's retry counter. From 5 to 9 retries
			// the stuck message is flagged if none has been shown; from 10 on it is flagged if
			// fewer than 2 have been shown. For example, retry 5 with 0 shown sets the flag, while
			// retry 7 with 1 shown does not.
			if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria)
			{
				int numVecesRetry = GameManager.instance.SumarUnRetryAlNivelActual();
				if (numVecesRetry >= 5)
				{
					int numVecesMostradoMensajeGatoAtascado = GameManager.instance.VecesQueHeMostradoMensajeGatoAtascado();
					if (numVecesRetry < 10)  // del 5 al 9 solo 1 de estos mensajes, para que no se excedan
					{
						if (numVecesMostradoMensajeGatoAtascado < 1)
						{
							// Only a flag on GameManager is set here; the message itself is not
							// shown before ResetearNivel reloads the scene.
							GameManager.instance.deboMostrarMensajeGatoAtascadoPorReinicioDeJuego = true;
						}
					} else {
						if (numVecesMostradoMensajeGatoAtascado < 2)
						{
							GameManager.instance.deboMostrarMensajeGatoAtascadoPorReinicioDeJuego = true;
						}
					}

				}
			}
			// ResetearNivel reloads the board, and in arcade may show the premium screen first.
			ResetearNivel();
			break;
		// Help takes two callbacks. The first runs once the screen is up; it frees the lock and
		// routes back to help. The second runs on close and routes back to the pause menu.
		case AccionUI.AccionUIHelp:
			AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_forward");
			if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade) {
				canvasHelp.GetComponent<PantallaHelpArcade>().MostrarPantalla(delegate {
					puedoClickarUnBoton = true;
					estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoHelp;
				},delegate {
					estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoHome;
				});
			} else {
				canvasHelp.GetComponent<PantallaHelp>().MostrarPantalla(delegate {
					puedoClickarUnBoton = true;
					estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoHelp;
				},delegate {
					estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoHome;
				});
			}
			break;
		case AccionUI.AccionUIJugarSiguienteNivel:
			AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_forward");
			JugarSiguienteNivel();
			break;
		// What closing the alert does depends on tipoAlertaActual and on the game mode.
		case AccionUI.AccionUICerrarAlerta:
			if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria)
				{
					switch (tipoAlertaActual)
					{
					// The end-of-game alert has no next level to go to, so closing it returns to
					// the league selector.
					case TipoAlertaActual.finalDeJuego:
						SceneManager.LoadScene ("SelectorLiga");
						GameManager.instance.estoyEnGame = false;
						break;
					// Error alerts and the community-page alert (alertaFB) fade out; after the
					// fade the lock is freed and the banner may return.
					case TipoAlertaActual.notificacionError:
						case TipoAlertaActual.alertaFB:
							GenericEffectHelpers.Instance.FadeCanvas(canvasAlerta,1.0f,0.0f,0.5f,delegate {
								puedoClickarUnBoton = true;
								GameManager.instance.MostrarBannerSiDebo();
							});
							break;
					// Closing the tutorial alert ends the tutorial, marks it as shown and reloads
					// Game as a normal level.
					case TipoAlertaActual.tutorial:
						GameManager.instance.estadoTuto = GameManager.EstadoTutorial.NoHayTuto; // solo una vez
						GameManager.instance.MarcarTutorialMostrado();
						SceneManager.LoadScene ("Game");
						break;
					}
				} else {
					// In arcade, only the tutorial alert type has a close action.
					switch (tipoAlertaActual)
					{
					case TipoAlertaActual.tutorial:
						GenericEffectHelpers.Instance.FadeCanvas(canvasAlerta,1.0f,0.0f,0.5f,delegate {
							puedoClickarUnBoton = true;
							GameManager.instance.MostrarBannerSiDebo();
						});
						break;
					}
				}  // fin si es cuento o arcade
                
			break;
		case AccionUI.AccionUIOKAlerta:
			if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria)
				{
					switch (tipoAlertaActual)
					{
					// OK on the community alert opens its page in the browser, then fades the
					// alert out the same way closing it does, also resetting back routing.
					case TipoAlertaActual.alertaFB:
						Application.OpenURL("https://www.facebook.com/GameCommunityPage-0000000000000000/");
						GenericEffectHelpers.Instance.FadeCanvas(canvasAlerta,1.0f,0.0f,0.5f,delegate {
							puedoClickarUnBoton = true;
							GameManager.instance.MostrarBannerSiDebo();
							estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
						});
						break;
					case TipoAlertaActual.finalDeJuego:
						SceneManager.LoadScene ("SelectorLiga");
						GameManager.instance.estoyEnGame = false;
						break;
					case TipoAlertaActual.notificacionError:
							GenericEffectHelpers.Instance.FadeCanvas(canvasAlerta,1.0f,0.0f,0.5f,delegate {
								puedoClickarUnBoton = true;
								GameManager.instance.MostrarBannerSiDebo();
								estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
							});
							break;
					// OK on a tutorial alert reloads Game. The tutorial is marked as shown only
					// when the alert follows the second board (SegundoTableroExplosion); otherwise
					// the reload keeps estadoTuto as it is.
					case TipoAlertaActual.tutorial:
						if (GameManager.instance.estadoTuto == GameManager.EstadoTutorial.SegundoTableroExplosion)
						{
							GameManager.instance.estadoTuto = GameManager.EstadoTutorial.NoHayTuto; // solo una vez
							GameManager.instance.MarcarTutorialMostrado();
						}
						SceneManager.LoadScene ("Game");
						break;
					}
				} else {
					switch (tipoAlertaActual)
					{
					// In arcade, OK on a tutorial alert only frees the lock, with no fade.
					case TipoAlertaActual.tutorial:
						puedoClickarUnBoton = true;
						break;
					}
				}  // fin si es cuento o arcade
			break;
		}
	}

	/// <summary>
	/// Advances to the next level or world. Non-premium players who have played 10 or more games
	/// without a video are sent through the premium screen first.
	/// </summary>
	private void JugarSiguienteNivel()
	{
		// Accepting the premium screen resets the count and calls this method again, which then
		// passes the check. Declining frees the lock and stays on the current screen.
		if (!GameManager.instance.JuegoPremium() && GameManager.instance.PartidasJugadasSinVerVideo() >= 10) {

			estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoPremium;
			canvasPremium.GetComponent<PantallaPremium>().MostrarPantalla(delegate(bool ok) {
				estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
				if (ok) {
					GameManager.instance.ReiniciarPartidasJugadasSinVerVideo();
					JugarSiguienteNivel ();
				} else {
					estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
					puedoClickarUnBoton = true;
				}
				estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
			}, PantallaPremium.TipoPubliPermitida.toda);

			return;
		}
		
		// Levels advance within the world up to kNivelesPorMundo, then roll over to level 1 of the
		// next world. For example, with kNivelesPorMundo at 20, world 3 level 20 becomes world 4
		// level 1. World 24's last level has no successor.
		if (GameManager.instance.nivelActual < GameManager.kNivelesPorMundo)
		{
			GameManager.instance.nivelActual++;
			SceneManager.LoadScene ("Game");
		} else {
			if (GameManager.instance.mundoActual < 24)
			{
				GameManager.instance.mundoActual++;
				GameManager.instance.nivelActual = 1;
				SceneManager.LoadScene ("Game");
			} else {
				// After the last level of world 24, the shared alert shows the end-of-game text
				// with type finalDeJuego, so both its OK and close buttons go to the league
				// selector.
				canvasAlerta.SetActive(true);
				GameManager.instance.OcultarBannerSiDebo();
				canvasAlerta.transform.Find("txtAlerta").GetComponent<Text>().text = LanguageManager.instance.DameTexto("felicidades")+"\n\n"+LanguageManager.instance.DameTexto("juego_terminado");
				tipoAlertaActual = TipoAlertaActual.finalDeJuego;
				// The alert becomes the back-key target, and taps are accepted only once its
				// fade-in ends.
				GenericEffectHelpers.Instance.FadeCanvas(canvasAlerta,0.0f,1.0f,0.5f,delegate {
					estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoAlerta;
					puedoClickarUnBoton = true;
				});

			}
		}
	}

	// El alerta compartido: su texto, y tipoAlertaActual decide qué hacen OK y cerrar.
	public void MostrarAlerta(string texto, TipoAlertaActual tipo)
	{
		// The lock is taken before the fade, so no button acts while the alert is still fading in.
		puedoClickarUnBoton = false;
		canvasAlerta.SetActive(true);
		GameManager.instance.OcultarBannerSiDebo();
		canvasAlerta.transform.Find("txtAlerta").GetComponent<Text>().text = texto;
		// The type is set before the fade starts, because the OK and close branches of
		// AccionUsuario read it to decide what to do.
		tipoAlertaActual = tipo;
		GenericEffectHelpers.Instance.FadeCanvas(canvasAlerta,0.0f,1.0f,0.5f,delegate {
			estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoAlerta;
			puedoClickarUnBoton = true;
		});
	}

	// Tablero de historia vacío: el tablero deja de jugarse y entra el level clear, con la música más baja
	// hasta que termine (UpdateInterfazParaClear la devuelve).
	private void FinPartidaHistoria()
	{
		estadoPartidaActual = EstadoPartida.EstadoPartidaLevelClear;
		estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoLevelClear;
		// The music drops to 0.3 volume while the clear screen plays.
		AudioManager.SharedInstance.ModificarVolumenDeLaMusica(0.3f, true);
		MostrarLevelClear();
	}

	// Tablero del tutorial vacío: the first board leaves estadoTuto at SegundoTableroSuma, so
	// reloading Game plays the second one; the second ends the tutorial with its alert, whose OK
	// (OKAlerta) marks it as shown.
	private void FinPartidaTuto()
	{
		estadoPartidaActual = EstadoPartida.EstadoPartidaLevelClear;
		if (GameManager.instance.estadoTuto == GameManager.EstadoTutorial.SegundoTableroExplosion) {
			MostrarAlerta(LanguageManager.instance.DameTexto("felicidades"), TipoAlertaActual.tutorial);
		} else {
			SceneManager.LoadScene ("Game");
		}
	}

	private void MostrarLevelClear()
	{
		// Both inputs are locked: buttons and the Android back key stay inactive while the clear
		// screen enters.
		puedoClickarUnBoton = false;
		puedoPulsarBackAndroid = false;

        // The finished game is registered with GameManager before any scoring.
        GameManager.instance.HeJugadoUnaPartida();

		GameManager.instance.OcultarBannerSiDebo();

		GameManager.instance.estoyEnGame = false;

		// In arcade, leftover pieces are counted first, so their bonus is part of the score. The
		// run score plus bonus goes to FinPartidaArcade, whose result says whether it beat the
		// record.
		if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade)
		{
			ContarPiezasSobrantes(); // si no tienes puntos de bonus añadidos antes de contar piezas sobrantes añades los puntos de bonus
			int puntosAMostrarEnRanking = puntosArcade + PuntosDeBonusConseguidos();

			heSuperadoMiRecord = GameManager.instance.FinPartidaArcade(puntosAMostrarEnRanking);
		}

		// calculo la cantidad de animaciones a mostrar en pantalla de clear
		if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade) {
			tipoAnimacionLevelClear = TipoAnimacionLevelClear.Default;
		} else {
			// The level's state is read before MeHePasadoNivel records this clear further down, so
			// it reflects earlier plays. A first clear gets the full animation; a replay after a
			// clear without perfect shows only the perfect extra if one was made now; a level
			// already cleared with perfect gets no dance.
			GameManager.EstadoNivel estadoNivelJugado = GameManager.instance.DimeInfoDelNivel (GameManager.instance.mundoActual, GameManager.instance.nivelActual);
			switch (estadoNivelJugado) {
			case GameManager.EstadoNivel.EstadoNivelNoPasado:
			case GameManager.EstadoNivel.EstadoNivelAbierto:
				tipoAnimacionLevelClear = TipoAnimacionLevelClear.Default;
				break;
			case GameManager.EstadoNivel.EstadoNivelPasadoSinPerfect:
				if (heHechoPerfect) {
					tipoAnimacionLevelClear = TipoAnimacionLevelClear.SoloExtra;
				} else {
					tipoAnimacionLevelClear = TipoAnimacionLevelClear.SinBaileAlgunoConSoloPuntosClear;
				}
				break;
			case GameManager.EstadoNivel.EstadoNivelPasadoConPerfect:
				tipoAnimacionLevelClear = TipoAnimacionLevelClear.SinBaileAlgunoConMaximoDePuntos;
				break;
			}
		}

		// XP before the clear, together with the start of the current and the next rank, sets
		// where the XP bar starts and where it should end.
		xpAntesClear=GameManager.instance.MiXP;
		puntosInicioRangoActual = GameManager.instance.DamePuntosInicioRangoActual();
		puntosInicioRangoSiguiente = GameManager.instance.DamePuntosInicioRangoSiguiente();

		// calcular la animación de la barra de xp
		float posxMinimaBarraXP = posicionBarraXPLlena.x;
		float posxMaximaBarraXP = posicionBarraXPVacia.x;

		// puntos minimos del rango actual y maximos del  ramgo actual
		float factorPosxBarraEnEstePuntoXP = (float)(xpAntesClear - puntosInicioRangoActual)/(float)(puntosInicioRangoSiguiente-puntosInicioRangoActual); // no necesito el proporcional al maximo de barra que estan unidos
		// The starting fraction is the share of the current rank already filled, and the victory
		// fraction adds this clear's reward. For example, with a rank from 100 to 300 and 150 XP,
		// the start is 0.25; an arcade run of 100 points makes the target (150-100+100)/200 =
		// 0.75.
		float factorPosxBarraAlDarPremioVictoria = 0.0f;
		if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade)
		{
			factorPosxBarraAlDarPremioVictoria = (float)(xpAntesClear - puntosInicioRangoActual + puntosArcade)/(float)(puntosInicioRangoSiguiente-puntosInicioRangoActual);
		} else {
			factorPosxBarraAlDarPremioVictoria = (float)(xpAntesClear - puntosInicioRangoActual + kPuntosPorClear)/(float)(puntosInicioRangoSiguiente-puntosInicioRangoActual);
		}

		// A fraction of 1 or more means this clear reaches the next rank, so the congratulations
		// screen is queued.
		if (factorPosxBarraAlDarPremioVictoria >= 1.0f)
		{
			deboMostrarCongratulations = true;
		}

		// el proporcional posxBarraAntesClear posxBarraDespuesClear al progreso entre los 2 puntos máximos del rango actual solo para el xp
		float posxBarraAntesClear = Mathf.Lerp(posxMaximaBarraXP,posxMinimaBarraXP,factorPosxBarraEnEstePuntoXP); // se mueve de derecha a izda por eso usamos al reves las variables
		// Both positions interpolate from the empty x to the full x, because the bar moves right
		// to left. Mathf.Lerp clamps the fraction to 0..1, so a rank-up stops the bar at full.
		float posxBarraDespuesClear = Mathf.Lerp(posxMaximaBarraXP,posxMinimaBarraXP,factorPosxBarraAlDarPremioVictoria);

		posicionActualBarraXP = new Vector3(posxBarraAntesClear,posicionBarraXPVacia.y,posicionBarraXPVacia.z);
		posicionFinalSegunPuntosBarraXP = new Vector3(posxBarraDespuesClear,posicionBarraXPVacia.y,posicionBarraXPVacia.z);
		barraXP.transform.position = posicionActualBarraXP;

		if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria) {
			// guardo si es mi record para liga actual
			GameManager.instance.MeHePasadoNivel(heHechoPerfect);

			// In story mode, XP is only added for rewards not earned before: clear points for
			// Default, and perfect points for Default or SoloExtra when a perfect was made. The
			// other cases only write the fixed values into the labels. For example, a replay
			// cleared earlier without perfect and now done with perfect gains only
			// kPuntosPorPerfect.
			float puntosGanadosModoCuento = 0.0f;

			if (tipoAnimacionLevelClear == TipoAnimacionLevelClear.Default) {
				puntosGanadosModoCuento += kPuntosPorClear;
			} else {
				txtClearPuntos.text = kPuntosPorClear.ToString();
			}

			if (tipoAnimacionLevelClear == TipoAnimacionLevelClear.Default || tipoAnimacionLevelClear == TipoAnimacionLevelClear.SoloExtra) {
				if (heHechoPerfect) {
					puntosGanadosModoCuento += kPuntosPorPerfect;
				}
			}

			if (tipoAnimacionLevelClear == TipoAnimacionLevelClear.SinBaileAlgunoConMaximoDePuntos) {
				txtPerfectPuntos.text = kPuntosPorPerfect.ToString();
			}

			if (puntosGanadosModoCuento > 0.0f) {
				GameManager.instance.MiXP += (int)puntosGanadosModoCuento;
			}
		} else {
			// In arcade, each clear adds the run score and its bonus to XP.
			GameManager.instance.MiXP += puntosArcade + PuntosDeBonusConseguidos();
		}

		// The ranking receives the total XP in story mode, and the run score with bonus in arcade.
		int puntosParaEnviarAlRanking = 0;
		if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria) {
			puntosParaEnviarAlRanking = GameManager.instance.MiXP;
		}
		else {
			puntosParaEnviarAlRanking = puntosArcade + PuntosDeBonusConseguidos();
		}

		// subimos a nuestro servidor al terminar cada nivel el resultado obtenido
		GameManager.instance.datosRankingDisponibles = false;	
		string nivelConMejorSolucionONull = NivelConMejorSolucionONull();
		// datosRankingDisponibles stays false until the server answers with success. On success
		// the response is parsed into jsonRanking and the user id is saved; a failed send leaves
		// the flag false.
		ServerManager.SharedInstance.EnviarResultado(GameManager.instance.MiIdUsuario(),GameManager.instance.ligaArcade.ToString(),GameManager.instance.MiNombreUsuario(),puntosParaEnviarAlRanking.ToString(),nivelConMejorSolucionONull,idGlobalNivelActual,movimientos.ToString(),GameManager.instance.social.MiNick(),delegate(bool ok, string res) 
		{
			if (ok) {
				GameManager.instance.datosRankingDisponibles = true;
				if (Debugs.Logs) {
					Debug.Log("Rx de servidor *** " + res);
				}
				GameManager.instance.jsonRanking = JSON.Parse(res);
				GameManager.instance.GuardarIdUsuario();
			}
		}
		);

		// todos estos con interactable false en el canvasgroup de la tabla para que no se pueda pulsar nada
		canvasClear.SetActive(true);
		canvasClear.GetComponent<CanvasGroup>().interactable=false;
		// These start times and distances are stored in fields for the entrance animation.
		// estadoLevelClear is set to Entrada only after all of them, so they are ready when that
		// phase begins.
		tiempoInicialLevelClearInicio = Time.time;// en solo un segundo se completa el efecto
		tiempoInicialLevelClearPrteDos = Time.time + 0.2f;// tiempo de inicio de baile letrero clear
		distanciaAnimacionLevelClearClear = Mathf.Abs(Vector3.Distance(posicionInicialTextoClear,posicionOutTextoClear));
		distanciaAnimacionLevelClearPerfect = Mathf.Abs(Vector3.Distance(posicionInicialTextoPerfect,posicionOutTextoPerfect));
		distanciaAnimacionLevelClearBloquePuntos = Mathf.Abs(Vector3.Distance(posicionInicialBloquePuntos,posicionOutBloquePuntos));
		distanciaAnimacionLevelClearBloqueRanking = Mathf.Abs(Vector3.Distance(posicionInicialBloqueRango,posicionOutBloqueRango));
		distanciaAnimacionLevelClearRetry = Mathf.Abs(Vector3.Distance(posicionInicialRetryClear,posicionOutRetryClear));
		distanciaAnimacionLevelClearContinue = Mathf.Abs(Vector3.Distance(posicionInicialContinueClear,posicionOutContinueClear));
		distanciaAnimacionBloquePosicion = Mathf.Abs(Vector3.Distance(posicionInicialBloquePosicion,posicionOutBloquePosicion));

		estadoLevelClear = EstadoLevelClear.Entrada;

		// The position block starts at its off-screen position.
		bloquePosicion.transform.position = posicionOutBloquePosicion;

		GenericEffectHelpers.Instance.FadeCanvas(canvasClear,0.0f,1.0f,0.5f,delegate {
		});

		// grabamos en el cloud
		CloudManager.instance.GrabarDatosEnCloud();
	}
	private void MostrarMenuHome()
	{
		// Opening the pause menu routes back to Continue and puts the game in
		// EstadoPartidaMenuHome, which is not one of the move states that block AccionUsuario.
		estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoHome;
		GameManager.instance.OcultarBannerSiDebo();
		PonerEstadoBotonesAudioHome ();

		estadoPartidaActual = EstadoPartida.EstadoPartidaMenuHome;
		canvasHome.SetActive (true);
		// The menu stays non-interactive while its buttons slide in.
		canvasHome.GetComponent<CanvasGroup>().interactable=false;

		// The buttons move in one after another, 0.1 s apart, from Continue at 0 s to Audio at 0.5
		// s. The centre and left-column buttons each use their own travel distance.
		tiempoInicialSalirContinue = Time.time;// en un segundo se completa el efecto
		tiempoInicialSalirRetry = Time.time + 0.1f;
		tiempoInicialSalirMenu = Time.time + 0.2f;
		tiempoInicialSalirHelp = Time.time + 0.3f;
		tiempoInicialSalirMusica = Time.time + 0.4f;
		tiempoInicialSalirAudio = Time.time + 0.5f;
		distanciaAnimacionBotonesCentralesHome = Mathf.Abs(Vector3.Distance(posicionInicialContinue,posicionOutContinue));
		distanciaAnimacionBotonesIzdaHome = Mathf.Abs(Vector3.Distance(posicionInicialAudio,posicionOutAudio));

		entradaHome = true;
		entradaGatitoHome = false;

		GenericEffectHelpers.Instance.FadeCanvas(canvasHome,0.0f,1.0f,0.5f,delegate {
		});

		// The kitten on the Continue block is hidden and moved to its hiding spot each time the
		// menu opens. entradaGatitoHome being false means its own entrance has not run yet.
		GameObject gatico = bloqueContinue.transform.Find ("gatico").gameObject;
		gatico.SetActive (false);
		gatico.GetComponent<RectTransform> ().position = posicionGatitoEscondido;
	}

	private void OcultarMenuHome()
	{
		// The menu is non-interactive during the fade. When the fade ends, the canvas is disabled,
		// the lock is freed and the game goes back to waiting for a move.
		canvasHome.GetComponent<CanvasGroup>().interactable=false;
		GenericEffectHelpers.Instance.FadeCanvas(canvasHome,1.0f,0.0f,0.5f,delegate {
			canvasHome.SetActive (false);
			puedoClickarUnBoton = true;
			estadoPartidaActual = EstadoPartida.EstadoPartidaEsperandoMovimiento;

			GameManager.instance.MostrarBannerSiDebo();
		});
	}

	private void SiguienteNivel(){
		// caso test layouts
		if (GameManager.instance.mundoActual == 0)
		{
			// World 0 cycles the board generator's level index from 0 to nivelMaximo, wrapping to
			// 0 after the last, and stores it in PlayerPrefs under "nivel". For example, with
			// nivelMaximo 5, level 5 goes to 0.
			GeneradorTablero.instance.nivel++;
			if(GeneradorTablero.instance.nivel > GeneradorTablero.instance.nivelMaximo){
				GeneradorTablero.instance.nivel = 0;
			}
			PlayerPrefs.SetInt ("nivel", GeneradorTablero.instance.nivel);
			
		} else {
			// Other worlds move within the same world, wrapping to level 1 past kNivelesPorMundo;
			// the world itself does not change here.
			GameManager.instance.nivelActual++;
			if (GameManager.instance.nivelActual > GameManager.kNivelesPorMundo)
			{
				GameManager.instance.nivelActual = 1;
			}
		}
		SceneManager.LoadScene ("Game");
	}
	private void AnteriorNivel(){
		// caso test layouts
		if (GameManager.instance.mundoActual == 0)
		{
			// This mirrors SiguienteNivel: in world 0, going below 0 wraps to nivelMaximo; in
			// other worlds, going below 1 wraps to the world's last level.
			GeneradorTablero.instance.nivel--;
			if(GeneradorTablero.instance.nivel < 0){
				GeneradorTablero.instance.nivel = GeneradorTablero.instance.nivelMaximo;
			}
			PlayerPrefs.SetInt ("nivel", GeneradorTablero.instance.nivel);
		} else {
			GameManager.instance.nivelActual--;
			if (GameManager.instance.nivelActual < 1)
			{
				GameManager.instance.nivelActual = GameManager.kNivelesPorMundo;
			}
		}
		SceneManager.LoadScene ("Game");
	}
	private void ResetearNivel()
	{
		if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria) {
			
			// si aun no le piden comprar las llaves doradas
			bool hayQueMostrarAlertaFB = GameManager.instance.pistasQueTengo == 0;

			// With no hints left and the alert not yet seen, a flag on GameManager asks for the
			// hints alert.
			if (hayQueMostrarAlertaFB && GameManager.instance.JugadorHaVistoAlertaPistasEnFB() == false)
			{
				GameManager.instance.deboMostrarAlertaFB = true;
			}

			// Retrying a story level clears any tutorial state, so the reloaded Game scene is a
			// normal level.
			GameManager.instance.estadoTuto = GameManager.EstadoTutorial.NoHayTuto;
			SceneManager.LoadScene ("Game");
		} else {
			// An arcade retry uses the same premium check as JugarSiguienteNivel. Accepting resets
			// the count and loads GameArcade; declining frees the lock and keeps the current
			// screen.
			if (!GameManager.instance.JuegoPremium() && GameManager.instance.PartidasJugadasSinVerVideo() >= 10) {
				
				estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoPremium;
				canvasPremium.GetComponent<PantallaPremium>().MostrarPantalla(delegate(bool ok){
					estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
					if (ok) {
						GameManager.instance.ReiniciarPartidasJugadasSinVerVideo();
						SceneManager.LoadScene ("GameArcade");
					} else {
						puedoClickarUnBoton = true;
						estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
					}
					estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;
				}, PantallaPremium.TipoPubliPermitida.toda);


				
				return;
			}

			SceneManager.LoadScene ("GameArcade");
		}
	}

	/// <summary>
	/// This debug action opens the level editor scene and clears estoyEnGame.
	/// </summary>
	private void AbrirEditor()
	{
		SceneManager.LoadScene ("LevelEditor");
		GameManager.instance.estoyEnGame = false;
	}

}
