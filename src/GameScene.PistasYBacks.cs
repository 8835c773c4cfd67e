/*
 * Undo (back) and hint playback for the board, both done by coroutines that replay a Movimiento's
 * list of futuricos one at a time on GeneradorTablero.instance.casillas. Each futurico is a stored
 * slide of a row or a column. An undo takes the last entry of solucion.movimientos and slides its
 * futuricos from their deltaObjetivo back to 0 in reverse order, then removes that move and calls
 * BackInstantaneo. A hint appends the next move of solucionDePistas to solucion and the next board
 * of the level's "solucion" list to historial, then slides the futuricos forward from 0 to their
 * targets. Both paths share futuricosProcesados, futuroActual, futuroIman, deltaObjetivoX/Y and
 * the interrupt flags: a tap during playback sets a flag, and the running coroutine then snaps the
 * board and chains the next undo or hint. Three methods find the current level's JSON entry the
 * same way, to load the animated solution and to read or toggle the saved list of bad board
 * strings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TapjoyUnity;


//*************************************************************
//########## DA TODO LO QUE PASA EN EL JUEGO ##################
//*************************************************************
public partial class GameScene : MonoBehaviour
{
    /// <summary>
    /// Handles an undo tap. While an undo is already playing, the tap only raises the interrupt
    /// flag; the running DedoAutoBack then snaps the board and comes back here through
    /// EncadenarSiguienteBackPorInterrupcionUsuario, so quick taps chain undos. Outside the
    /// waiting-for-move state the tap is ignored apart from re-enabling buttons.
    /// puedoClickarUnBoton is set back to true on each branch that finishes the tap in this call.
    /// </summary>
    void HistorialBack()
    {
        if ( estoyEnPlayDeBack )
        {
            if ( !deboInterrumpirPlayDeBack )
            {
                deboInterrumpirPlayDeBack = true;
            }
            // Buttons come back at once because the interrupted coroutine, not this call, carries
            // the undo on.
            puedoClickarUnBoton = true;
        }
        else if ( estadoPartidaActual != EstadoPartida.EstadoPartidaEsperandoMovimiento )
        {
            puedoClickarUnBoton = true;
        }
        else
        {
            if ( historial.Count >= 2 ) // El primer objeto no cuenta, es el tablero original.
            {
                // Premium players and world 1 undo for free; everyone else pays one back per undo.
                if ( !GameManager.instance.JuegoPremium() && GameManager.instance.mundoActual != 1 )
                {
                    if ( GameManager.instance.backsQueTengo > 0 )
                    {
                        GameManager.instance.BackUsado();
                        // BackUsado is expected to lower backsQueTengo. Both aspect-ratio variants
                        // of the counter label are refreshed, so whichever layout is active shows
                        // the new count.
                        canvasInGame.transform.Find( "txtNumBacks/txtNumBacks_3_4_and_2_3" ).GetComponent<Text>().text = GameManager.instance.backsQueTengo.ToString();
                        canvasInGame.transform.Find( "txtNumBacks/txtNumBacks_9_16" ).GetComponent<Text>().text = GameManager.instance.backsQueTengo.ToString();
                    }
                    else
                    {
                        // With no backs left, no undo happens now. The rewind filter is turned off
                        // and the premium screen is offered with interstitials only, and the
                        // return below leaves the move count, the history and the board as they
                        // were.
                        camaraPrincipal.GetComponent<CameraFilterPack_TV_VHS_Rewind>().enabled = false;

                        // estadoPantallaParaBack records what is on screen for the Android back
                        // key; it is set while the premium screen is up.
                        estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoPremium;

                        canvasPremium.GetComponent<PantallaPremium>().MostrarPantalla( ( ok ) =>
                        {

                            estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;

                            // On ok, DevolverBacks restores backs and the counters are refreshed.
                            // The undo itself is not performed, so the player has to tap undo
                            // again.
                            if ( ok )
                            {
                                puedoClickarUnBoton = true;
                                GameManager.instance.DevolverBacks();
                                canvasInGame.transform.Find( "txtNumBacks/txtNumBacks_3_4_and_2_3" ).GetComponent<Text>().text = GameManager.instance.backsQueTengo.ToString();
                                canvasInGame.transform.Find( "txtNumBacks/txtNumBacks_9_16" ).GetComponent<Text>().text = GameManager.instance.backsQueTengo.ToString();
                            }
                            else
                            {
                                // Otherwise an error alert fades in over 0.5 s. Buttons are
                                // re-enabled, and the back-key state set to mostrandoAlerta, only
                                // when that fade ends.
                                canvasAlerta.SetActive( true );
                                GameManager.instance.OcultarBannerSiDebo();
                                canvasAlerta.transform.Find( "txtAlerta" ).GetComponent<Text>().text = LanguageManager.instance.DameTexto( "noHayAdsParaBack" );
                                tipoAlertaActual = TipoAlertaActual.notificacionError;
                                GenericEffectHelpers.Instance.FadeCanvas( canvasAlerta, 0, 1, 0.5f, () => { puedoClickarUnBoton = true; estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoAlerta; } );
                            }

                            // This runs straight after the branch above and before any fade
                            // callback, so on failure the state reads normal until the fade
                            // completes.
                            estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal;

                        }, PantallaPremium.TipoPubliPermitida.soloInterstitial );
                        return;
                    }
                }

                // An undo also takes back one hint step, clamped at 0, so the next hint replays
                // from the right solution step. Undoing a player's own move when the count is
                // already 0 leaves it at 0.
                pistasGastadasEnPartidaActual--;
                pistasGastadasEnPartidaActual = Mathf.Max( 0, pistasGastadasEnPartidaActual );
                GameManager.instance.ActualizaPistasGastadasEnNivelActual();

                // The VHS rewind filter and the rewind sound loop stay on until the undo playback
                // ends; PlayBack or DedoAutoBack switch the filter off.
                camaraPrincipal.GetComponent<CameraFilterPack_TV_VHS_Rewind >().enabled = true;
                AudioManager.SharedInstance.PonerAudio( kPathAudioRewind, 1.0f );
                StartCoroutine( CoLoopAudioRewind() );
                // When the last move involved gravity, that move's gravity lerps are replayed
                // first in state EstadoPartidaGravityUp, with estoyEnPlayDeBack set. PlayBack is
                // not called on this branch.
                if ( GeneradorTablero.instance.gravedad && MovimientoActualConsiderandoBacks().algunMovimientoGravedad )
                {
                    // Aquí se tienen que reproducir los movimientos de gravedad.
                    for ( int i = 0; i < MovimientoActualConsiderandoBacks().columnasConLerpsGravedad.Count; i++ )
                    {
                        for ( int j = 0; j < MovimientoActualConsiderandoBacks().columnasConLerpsGravedad[i].lerps.Count; j++ )
                        {
                            // A new lerp replaces each stored one, copied from it and restarted at
                            // the current Time.time, so the fall plays from its beginning.
                            LerpParaColumna lerp = new LerpParaColumna();
                            lerp.CopiarOtroLerp( MovimientoActualConsiderandoBacks().columnasConLerpsGravedad[i].lerps[j] );
                            lerp.tiempoInicioCaida = Time.time; // El resto se quedan igual.
                            MovimientoActualConsiderandoBacks().columnasConLerpsGravedad[i].lerps[j] = lerp;
                        }
                    }
                    estadoPartidaActual = EstadoPartida.EstadoPartidaGravityUp;
                    estoyEnPlayDeBack = true; // A diferencia de lo que pasa por pista, yo si hago el currrr.
                }
                else
                {
                    PlayBack();
                }

                // The move counter drops by one at once, before the playback has finished.
                movimientos--;
                textoMovimientos.text = movimientos.ToString();

                puedoClickarUnBoton = true;
            }
            else // No hay nada para backear
            {
                // Nothing to undo: only historial[0], the starting board, is left.
                camaraPrincipal.GetComponent<CameraFilterPack_TV_VHS_Rewind>().enabled = false;
                puedoClickarUnBoton = true;
            }
        }
    }

    // Mientras dura el back, el rewind vuelve a sonar cada vez que termina. Only one loop runs: the
    // undos chained by repeated taps keep it going.
    bool loopAudioRewindEnMarcha = false;
    IEnumerator CoLoopAudioRewind()
    {
        if ( loopAudioRewindEnMarcha )
        {
            yield break;
        }
        loopAudioRewindEnMarcha = true;
        // The first wait covers the sound HistorialBack has just started. After that the sound
        // replays every duracionAudioRewind seconds while estoyEnPlayDeBack holds, so it stops
        // within one sound length after the undo chain ends.
        yield return new WaitForSeconds( duracionAudioRewind );
        while ( estoyEnPlayDeBack )
        {
            AudioManager.SharedInstance.PonerAudio( kPathAudioRewind, 1.0f );
            yield return new WaitForSeconds( duracionAudioRewind );
        }
        // Cleared on exit so the next undo can start a new loop.
        loopAudioRewindEnMarcha = false;
    }

    // TOdos los niveles tienen su solucion, en el fichero json tenemos información
    // de su solución. En el caso de la primera pista tenemos que cargar su solución
    // más animada/chula.
    void LeerSolucionAnimada()
    {
        SimpleJSON.JSONNode nivelActual = null;
        // World 0 is looked up at the index from LevelEditorScene.DameUltimoIndiceNivelMundoCero.
        // Other worlds are searched in order for the first entry whose idNivel equals
        // GameManager.instance.nivelActual.
        if ( GameManager.instance.mundoActual == 0 )
        {
            SimpleJSON.JSONArray datosNiveles = GameManager.instance.nivelesParaMundos[0];
            int idx = LevelEditorScene.DameUltimoIndiceNivelMundoCero();
            nivelActual = datosNiveles[idx];
        }
        else
        {
            SimpleJSON.JSONArray datosNiveles = GameManager.instance.nivelesParaMundos[GameManager.instance.mundoActual];
            foreach ( SimpleJSON.JSONNode nivel in datosNiveles )
            {
                if ( nivel["idNivel"].AsInt == GameManager.instance.nivelActual )
                {
                    nivelActual = nivel;
                    break;
                }
            }
        }

        // With no matching level, or no solucionAnimada below, solucionDePistas keeps whatever it
        // held before.
        if ( nivelActual == null )
        {
            if ( Debugs.Logs )
            {
                Debug.LogError( "No hemos podido determinar nivel actual? WTF?!" );
            }
            return;
        }

        SimpleJSON.JSONNode solucionNivelActual = nivelActual["solucionAnimada"];
        if ( solucionNivelActual == null )
        {
            Debug.LogError( "No tenemos solución animada... WTF?!" );
            return;
        }

        // solucionDePistas is rebuilt from scratch with one Movimiento per JSON element, in file
        // order. MostrarPista reads it by pistasGastadasEnPartidaActual, so element n is the move
        // that goes from solution board n to board n+1.
        solucionDePistas = new Solucion();
        foreach ( SimpleJSON.JSONNode movimientoJSON in solucionNivelActual.AsArray )
        {
            Movimiento movimiento = new Movimiento( movimientoJSON );
            solucionDePistas.movimientos.Add( movimiento );
        }
    }

    /// <summary>
    /// Returns true when the current board string from RepresentacionTablero equals one of the
    /// level's estadosMalos entries. Returns false when the level is not found, when the list is
    /// absent or when nothing matches. The level is found the same way as in LeerSolucionAnimada.
    /// </summary>
    bool MirarSiEstamosEnEstadoMalo()
    {
        SimpleJSON.JSONNode nivelActual = null;
        if ( GameManager.instance.mundoActual == 0 )
        {
            SimpleJSON.JSONArray datosNiveles = GameManager.instance.nivelesParaMundos[0];
            int idx = LevelEditorScene.DameUltimoIndiceNivelMundoCero();
            nivelActual = datosNiveles[idx];
        }
        else
        {
            SimpleJSON.JSONArray datosNiveles = GameManager.instance.nivelesParaMundos[GameManager.instance.mundoActual];
            foreach ( SimpleJSON.JSONNode nivel in datosNiveles )
            {
                if ( nivel["idNivel"].AsInt == GameManager.instance.nivelActual )
                {
                    nivelActual = nivel;
                    break;
                }
            }
        }

        if (nivelActual == null) {
            if (Debugs.Logs) {
                Debug.LogError( "No hemos podido determinar nivel actual? WTF?!" );
            }
            return false;
        }

        SimpleJSON.JSONNode estadosMalosNivelActual = nivelActual["estadosMalos"];
        string cadenaTablero = GeneradorTablero.instance.RepresentacionTablero();

        bool esEstadoMalo = false;

        if ( estadosMalosNivelActual != null )
        {
            foreach ( SimpleJSON.JSONNode estadoMalo in estadosMalosNivelActual.AsArray )
            {
                if ( estadoMalo.Value == cadenaTablero )
                {
                    esEstadoMalo = true;
                    break;
                }
            }
        }


        return esEstadoMalo;
    }

    /// <summary>
    /// Toggles the current board in the level's estadosMalos list: it is removed if present and
    /// appended if not. Either way the whole levels JSON is saved with GuardarEnDiscoMegaJSON. The
    /// moves label then turns red when the board is now listed and white otherwise.
    /// </summary>
    void MarcarEstadoIrresoluble()
    {
        SimpleJSON.JSONNode nivelActual = null;
        if (GameManager.instance.mundoActual == 0) {
            SimpleJSON.JSONArray datosNiveles = GameManager.instance.nivelesParaMundos[0];
            int idx = LevelEditorScene.DameUltimoIndiceNivelMundoCero();
            nivelActual = datosNiveles[ idx ];
        } else {
            SimpleJSON.JSONArray datosNiveles = GameManager.instance.nivelesParaMundos[GameManager.instance.mundoActual];
            foreach (SimpleJSON.JSONNode nivel in datosNiveles)
            {
                if (nivel["idNivel"].AsInt == GameManager.instance.nivelActual)
                {
                    nivelActual = nivel;
                    break;
                }
            }
        }

        if (nivelActual == null) {
            if (Debugs.Logs) {
                Debug.LogError( "No hemos podido determinar nivel actual? WTF?!" );
            }
            return;
        }

        SimpleJSON.JSONNode estadosMalosNivelActual = nivelActual["estadosMalos"];
        string cadenaTablero = GeneradorTablero.instance.RepresentacionTablero();

        if (estadosMalosNivelActual != null)
        {
            // aniadir turns false when the board is already listed. listaEstadosMalos gets every
            // other entry, so every copy of that string is dropped.
            bool aniadir = true;
            SimpleJSON.JSONArray listaEstadosMalos = new SimpleJSON.JSONArray();
            foreach ( SimpleJSON.JSONNode estadoMalo in estadosMalosNivelActual.AsArray )
            {
                if (estadoMalo.Value == cadenaTablero)
                {
                    aniadir = false;
                }
                else
                {
                    listaEstadosMalos.Add( estadoMalo.Value );
                }
            }

            if ( !aniadir )
            {
                // On removal, the filtered array replaces the old list before saving.
                nivelActual["estadosMalos"] = listaEstadosMalos;
                GameManager.instance.GuardarEnDiscoMegaJSON();


                // This rechecks through MirarSiEstamosEnEstadoMalo, which finds the level again
                // and reads the list just stored, so the colour matches the saved state.
                bool esEstadoMalo = MirarSiEstamosEnEstadoMalo();
                if (esEstadoMalo)
                {
                    top.transform.Find( "labelMovs" ).GetComponent<Text>().color = Color.red;
                }
                else
                {
                    top.transform.Find( "labelMovs" ).GetComponent<Text>().color = Color.white;
                }
                return;
            }
        } else {
            // No list yet: a new array is created, and the assignment below attaches it to the
            // level.
            estadosMalosNivelActual = new SimpleJSON.JSONArray();
        }
        // When the board was not found, it is appended to the existing list.
        estadosMalosNivelActual.Add(cadenaTablero);
        nivelActual["estadosMalos"] = estadosMalosNivelActual;
        GameManager.instance.GuardarEnDiscoMegaJSON();

        bool esEstadoMaloLoco = MirarSiEstamosEnEstadoMalo();
        if (esEstadoMaloLoco)
        {
            top.transform.Find( "labelMovs" ).GetComponent<Text>().color = Color.red;
        }
        else
        {
            top.transform.Find( "labelMovs" ).GetComponent<Text>().color = Color.white;
        }
    }

    /// <summary>
    /// The hint key's second press: the next move of the level's stored solution is played. A hint
    /// already playing is only asked to stop; its interrupt path puts the board in that hint's
    /// state and calls here again for the next one.
    /// </summary>
    void MostrarPista()
    {
        if ( estadoPartidaActual == EstadoPartida.EstadoPartidaPlayPista )
        {
            deboInterrumpirPlayDePista = true;
            return;
        }
        estadoPartidaActual = EstadoPartida.EstadoPartidaPlayPista;
        subestadoPlayPista = SubestadoPlayPista.dedo;

        // Hints always follow the solution from its start: after a move of the player's own
        // (which puts the count back to 0) the board and the history go back to the start too.
        if ( pistasGastadasEnPartidaActual == 0 )
        {
            // RemoveRange keeps only historial[0], the starting board. PistaInstantanea then draws
            // solution board 0, because the count is still 0.
            historial.RemoveRange( 1, historial.Count - 1 );
            solucion.movimientos.Clear();
            movimientos = 0;
        }
        // Draws the solution board reached so far; the next hint's slides start from that board.
        PistaInstantanea();

        // The hint is a move like the player's: its board goes into the history and its move into
        // solucion, where PlayPista reads it and undo takes it back (giving the hint step back).
        Historialete h = new Historialete();
        h.movimientos = movimientos;
        // The history entry holds the board after this hint. With 2 hints already spent, this is
        // entry 3 of the level's solucion list, while the move added below is entry 2 of
        // solucionDePistas.
        h.representacion = GeneradorTablero.instance.nivelActual["solucion"][ pistasGastadasEnPartidaActual + 1 ].Value;
        historial.Add( h );
        solucion.movimientos.Add( new Movimiento( solucionDePistas.movimientos[ pistasGastadasEnPartidaActual ] ) );

        // The counters rise only after both lists are extended, so the indexes above refer to the
        // hint being played now.
        pistasGastadasEnPartidaActual++;
        GameManager.instance.ActualizaPistasGastadasEnNivelActual();
        movimientos++;
        textoMovimientos.text = movimientos.ToString();

        PlayPista();
    }

    /// <summary>
    /// Sets up the slide replay of the move just added to solucion. futuricosProcesados goes back
    /// to 0, the winning finger and ultimaFila/ultimaColumna take the row or column of that move's
    /// last futurico, and posicionesIniciales is cleared before DedoAutoPista starts. It indexes
    /// the last move and its last futurico, so an empty list throws.
    /// </summary>
    void PlayPista()
    {
        futuricosProcesados = 0;
        int totalMovimientos = solucion.movimientos.Count;
        List<Movimiento.FuturoGuardado> futuritos = solucion.movimientos[totalMovimientos - 1].futuricos;
        int totalFuturicos = futuritos.Count;

        Movimiento.FuturoGuardado siguienteFuturico;
        siguienteFuturico = futuritos[totalFuturicos - 1 - futuricosProcesados];
        dedoGanador = default(Dedo);
        dedoGanador.fila = siguienteFuturico.futuro.fila;
        dedoGanador.columna = siguienteFuturico.futuro.columna;

        ultimaFila = dedoGanador.fila;
        ultimaColumna = dedoGanador.columna;

        posicionesIniciales = null;

        StartCoroutine(DedoAutoPista());
    }

    /// <summary>
    /// Runs when a hint slide is interrupted. The board jumps straight to the board the hint leads
    /// to, because the count was already raised. Selection and flags are reset, undo and the cross
    /// come back, and any pending second cat message is dropped. Unless that board ends the level,
    /// the game returns to waiting and MostrarPista starts the next hint at once, so each extra tap
    /// skips ahead one hint.
    /// </summary>
    void EncadenarSiguientePistaPorInterrupcionUsuario()
    {
        PistaInstantanea();
        ResetearFlagsParaSiguienteMovimiento();
        EliminarSeleccion();

        canvasInGame.transform.Find( "btnBack").gameObject.SetActive( true );
        canvasInGame.transform.Find( "btnCruz" ).gameObject.SetActive( true );

        deboMostrarSegundoMensajeGatoDespuesPlayPista = false;
        bool finPartida = MirarSiDeboFinalizarPartidaPorPista();
        if ( !finPartida )
        {
            ActualizarTipoIdlesDelTablero();
            estadoPartidaActual = EstadoPartida.EstadoPartidaEsperandoMovimiento;
            MostrarPista();
        }
    }

    /// <summary>
    /// The stuck cat (after many undos or retries): the board darkens and the cat's bubble points at
    /// the key, which pulses; undo and the cross are put away until the key is pressed (its paths
    /// bring them back), the hint is free while the dark is up, and after it the cat asks for the
    /// key again.
    /// </summary>
    void MostrarMensajeGatoAtascado()
    {
        oscuritoGatoHabla.SetActive( true );
        MostrarBocadilloTuto();
        CambiarTextoTuto( LanguageManager.instance.DameTexto( "helpGatoAtascado" ) );
        top.transform.Find( "btnPistas/fichaMax" ).GetComponent<LatidoScaleBicho>().Animar = true;
        canvasInGame.transform.Find( "btnBack" ).gameObject.SetActive( false );
        canvasInGame.transform.Find( "btnCruz" ).gameObject.SetActive( false );
        // Read by AplicarGravedadSiHaceFaltaYTerminarMovimientoPista when the hint ends; an
        // interrupted hint clears it instead, so the message is skipped.
        deboMostrarSegundoMensajeGatoDespuesPlayPista = true;
    }

    /// <summary>
    /// Each run animates one futurico of the last move in solucion, taken in order from index
    /// futuricosProcesados. A finished futurico starts a new run of this coroutine for the next
    /// one. After the last one, the move's fusions play, or the gravity and finish step runs. Every
    /// frame sets deltaObjetivoX (row) or deltaObjetivoY (column) and calls
    /// DesplazarSegunMovimiento with a half-unit vector on that axis.
    /// </summary>
    IEnumerator DedoAutoPista()
    {

        // NOTA: Voy a copiar tal cual el código de DedoAuto.
        // NOTA: Estoy intentando aprovechar la parte en la cual hacemos los desplazamientos, ya que quiero
        // que se vean igual que los movimientos manuales. Creo que se puede refactorizar todo y hacer que las
        // 3 piezas funcionen en base a la misma función/mano y que simplemente cambien los parámetros.
        int totalMovimientos = solucion.movimientos.Count;
        List<Movimiento.FuturoGuardado> futuritos = solucion.movimientos[totalMovimientos - 1].futuricos;
        int totalFuturicos = futuritos.Count;

        Movimiento.FuturoGuardado siguienteFuturico;
        siguienteFuturico = futuritos[futuricosProcesados];

        futuroActual = siguienteFuturico.futuro;
        futuroIman = new FuturoCasillas(futuroActual);
        libertadesMovimientoCalculadas = false;

        // NOTA: Inicial, cogemos las casillas del estado inicial de cada movimiento, por si algún día cambiamos de tablero en mitad del proceso.
        Ficha[,] fichas = GeneradorTablero.instance.casillas;
        Casilla[] estadoInicial = siguienteFuturico.futuro.entrada;
        // fila is -1 for column moves. The six pieces of the moving line take their types from the
        // futurico's entrada, go back to centre and are marked as moving.
        if ( futuroActual.fila != -1 )
        {
            for ( int i = 0; i < 6; i++ )
            {
                fichas[futuroActual.fila, i].DefinirTipo(estadoInicial[i].miTipoCasilla);
                ResetearFicha( fichas[futuroActual.fila, i], GeneradorTablero.instance.posicionesFichasBienCentraditas[ futuroActual.fila, i ] );
                fichas[futuroActual.fila, i].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnMovimiento;
            }
        }
        else
        {
            for ( int i = 0; i < 6; i++ )
            {
                fichas[i, futuroActual.columna].DefinirTipo(estadoInicial[i].miTipoCasilla);
                ResetearFicha( fichas[i, futuroActual.columna], GeneradorTablero.instance.posicionesFichasBienCentraditas[ i, futuroActual.columna ] );
                fichas[i, futuroActual.columna].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnMovimiento;
            }
        }
        Vector3 distancia = Vector3.zero;
        if (siguienteFuturico.futuro.fila != -1)
        {
            distancia = new Vector3(0.5f, 0, 0);
        }
        else
        {
            distancia = new Vector3(0, 0.5f, 0);
        }

        float deltaActual = 0;
        deltaObjetivoX = 0; // Se inicializan a 0 en cada movimiento.
        deltaObjetivoY = 0;
        // This is the step per frame in delta units. Free moves use
        // kDuracionMoverUnaPosicionFakeMin instead, and the step takes the sign of deltaObjetivo.
        float pasitoDelta = 0.035f;
        // Si es un movimiento libre
        if ( siguienteFuturico.futuro.EsMovimientoLibre() )
        {
            pasitoDelta = kDuracionMoverUnaPosicionFakeMin;
        }
        if ( siguienteFuturico.deltaObjetivo < 0 )
        {
            pasitoDelta *= -1;
        }
        if (Debugs.Logs)
        {
            Debug.Log("Delta actual antes de nada:" + deltaActual);
        }

        // A futurico with deltaObjetivo 0 skips the loop: the test becomes 0 <= 0, which is
        // already true.
        bool finFuturico = (siguienteFuturico.deltaObjetivo > 0) ? (deltaActual >= siguienteFuturico.deltaObjetivo) : (deltaActual <= siguienteFuturico.deltaObjetivo);
        while ( !finFuturico )
        {
            // The interrupt puts every piece at its centred position and resets the moving line.
            // EncadenarSiguientePistaPorInterrupcionUsuario then sets the whole board to the
            // hint's result.
            if ( deboInterrumpirPlayDePista )
            {
                deboInterrumpirPlayDePista = false;
                // Vamos a resetearlo todo y a finalizar el play.
                // ATENCIÓN: Si no ha habido acción la distancia objetivo es 0, con lo cual 
                //desplazarSegunMovimiento no habrá actuado.
                for ( int i = 0; i < 6; i++ )
                {
                    for ( int j = 0; j < 6; j++ )
                    {
                        fichas[i, j].transform.position = GeneradorTablero.instance.posicionesFichasBienCentraditas[i, j];
                    }
                }
                if ( futuroActual.fila != -1 )
                {
                    for ( int i = 0; i < 6; i++ )
                    {
                        ResetearFicha( fichas[ futuroActual.fila, i ], GeneradorTablero.instance.posicionesFichasBienCentraditas[ futuroActual.fila, i ] );
                    }
                }
                else
                {
                    for ( int i = 0; i < 6; i++ )
                    {
                        ResetearFicha( fichas[ i, futuroActual.columna ], GeneradorTablero.instance.posicionesFichasBienCentraditas[ i, futuroActual.columna ] );
                    }
                }

                EncadenarSiguientePistaPorInterrupcionUsuario();
                yield break;
            }


            // Todo el siguiente código interseca la posición objetivo de una ficha/nivel. Limpiamos comprobaciones innecesarias.
            if ( siguienteFuturico.futuro.fila != -1 )
            {
                // The target is the current delta clamped to deltaObjetivo. Example: deltaObjetivo
                // -2 with step -0.035 draws 0, -0.035, and so on; at the 59th frame deltaActual is
                // -2.03, the Max gives -2 and the loop ends, so the last frame lands exactly on
                // the target.
                if ( pasitoDelta < 0 )
                {
                    deltaObjetivoX = Mathf.Max( deltaActual, siguienteFuturico.deltaObjetivo );
                }
                else
                {
                    deltaObjetivoX = Mathf.Min( deltaActual, siguienteFuturico.deltaObjetivo );
                }
            }
            else
            {
                if ( pasitoDelta < 0 )
                {
                    deltaObjetivoY = Mathf.Max( deltaActual, siguienteFuturico.deltaObjetivo );
                }
                else
                {
                    deltaObjetivoY = Mathf.Min( deltaActual, siguienteFuturico.deltaObjetivo );
                }
            }

            // This test uses the value from before this frame's step, so the frame that first
            // reaches or passes the target still draws once.
            finFuturico = (siguienteFuturico.deltaObjetivo > 0) ? (deltaActual >= siguienteFuturico.deltaObjetivo) : (deltaActual <= siguienteFuturico.deltaObjetivo);

            DesplazarSegunMovimiento(distancia);
            deltaActual += pasitoDelta;
            // WaitForSeconds(0) resumes on a later frame, which gives one step per frame.
            yield return new WaitForSeconds(0);
        }

        // Aquí hay que incrementar el numero de futuros procesados en curso
        futuricosProcesados++;
        // The next futurico's coroutine is started from inside this one, just before this one
        // ends.
        bool hemosTerminado = futuricosProcesados >= totalFuturicos;
        if ( !hemosTerminado )
        {
            StartCoroutine( DedoAutoPista() );
        }
        else
        {
            EliminarSeleccion();
            // Only moves whose last futurico has fusions or sums go through the effects and set
            // subestadoPlayPista to efectosFinalDedo; the others finish directly.
            bool algunaFusionOSuma = futuroActual.fusiones.Count > 0 || futuroActual.sumas.Count > 0;
            if ( algunaFusionOSuma )
            {
                if ( !fichasQueSeFusionanEnFuturoActualCalculadas )
                {
                    fichasQueSeFusionanEnFuturoActualCalculadas = true;
                    fichasQueSeFusionanEnElFuturoActual = futuroActual.DameTodasLasFichasQueSeFusionan();
                }
                tiempoInicialEscaladoFusion = Time.time;
                // Mathf.Lerp(1, 0.7f, 0.6f) is 0.82, the x scale the merging pieces start from.
                // distanciaTotalEscalado is the length of (0.82, 1, 1), about 1.63.
                float factorEscalaXAntesExplosion = Mathf.Lerp( 1, 0.7f, 0.6f );
                escaladoInicialFichasFusionadas = new Vector3( factorEscalaXAntesExplosion, 1, 1 );
                distanciaTotalEscalado = Vector3.Distance( escaladoInicialFichasFusionadas, Vector3.zero );

                // Fusiones y fichas que explotan
                turnoDeSumasEnAnimacionesMolonas = false;
                int fusionIdx = 0;
                foreach ( FuturoCasillas.Fusion fusion in futuroActual.fusiones )
                {
                    Ficha[] fichitas = futuroActual.DameFichasDeFusion( fusion );
                    // fusionesIndicadas is indexed in the same order as futuroActual.fusiones;
                    // fusions already marked there spawn no new effects.
                    if ( !fusionesIndicadas[ fusionIdx ] )
                    {
                        fusionesIndicadas[ fusionIdx ] = true;
                        Vector3 coordenadasCentroFusion = CoordenadasCentroFusion( fichitas );

                        ultimoValorFusion = fusion.valorFusion;
                        
                        AudioManager.SharedInstance.PonerAudio( "Audio/fusion_" + fusion.valorFusion, 1.0f );

                        // The sound, the prefab and the text texture are picked by fusion value;
                        // for valorFusion 4 they are Audio/fusion_4 and
                        // Prefabs/fromFXMegaPack/explosion4.
                        GameObject explosion = (GameObject)Instantiate( Resources.Load( "Prefabs/fromFXMegaPack/explosion" + fusion.valorFusion ), coordenadasCentroFusion, new Quaternion( 0, 0, 0, 0 ) );
                        GameObject textoExplosion = explosion.transform.Find( "Toon Splatt 01 PS/Text PS" ).gameObject;
                        string nombreTextura = Ficha.DameNombraTexturaTextoFusion( fusion.valorFusion );
                        Texture texturaTextoExplosion = Resources.Load<Texture>( "Textures/" + nombreTextura );
                        textoExplosion.GetComponent<Renderer>().material.mainTexture = texturaTextoExplosion;
                    }
                    fusionIdx++;
                }

                // Tenemos que  actualizar el estado del tablero para reconstruir los arrays.
                if ( futuroActual.columna != -1 )
                {
                    PuzzleManager.instance.ActualizarTableroConFuturo( futuroIman );
                    for ( int i = 0; i < 6; i++ )
                    {
                        ResetearFicha( fichas[ i, ultimaColumna ], posicionesIniciales[ i ] );
                    }
                    PuzzleManager.instance.PonerUltimoFrameAnimacionComerDondeToqueSegunFuturo( futuroIman );
                }
                else
                {
                    PuzzleManager.instance.ActualizarTableroConFuturo( futuroIman );
                    for ( int i = 0; i < 6; i++ )
                    {
                        ResetearFicha( fichas[ ultimaFila, i ], posicionesIniciales[ i ] );
                    }
                    PuzzleManager.instance.PonerUltimoFrameAnimacionComerDondeToqueSegunFuturo( futuroIman );
                }

                subestadoPlayPista = SubestadoPlayPista.efectosFinalDedo;
            }
            else // Fin movimiento "editado"
            {
                // No fusion or sum: gravity or the end of the hint follows right away.
                AplicarGravedadSiHaceFaltaYTerminarMovimientoPista();
            }
        }
    }

    /// <summary>
    /// Ends the slide stage of a hint. For a move with gravity, every piece is recentred and
    /// retyped to the board stored before gravity, the gravity lerps are restarted at the current
    /// time and subestadoPlayPista becomes gravityDown. Otherwise every piece is recentred, the
    /// game waits for a move again, and the board is redrawn from the solution board for the hints
    /// spent.
    /// </summary>
    void AplicarGravedadSiHaceFaltaYTerminarMovimientoPista()
    {
        Ficha[,] fichas = GeneradorTablero.instance.casillas;

        ResetearFlagsParaSiguienteMovimiento();

        int totalMovimientos = solucion.movimientos.Count;
        Movimiento movimientoActual = solucion.movimientos[ totalMovimientos - 1 ];
        if ( movimientoActual.algunMovimientoGravedad )
        {
            // En las pistas tengo que resetear el tablero para poder aplicar la gravedad.
            // Si no, al hacerlo, las fichas seguirán desplazadas de su posición  inicial.
            for ( int i = 0; i < 6; i++ )
            {
                for ( int j = 0; j < 6; j++ )
                {
                    ResetearFicha( fichas[ i, j ], GeneradorTablero.instance.posicionesFichasBienCentraditas[ i, j ] );
                    fichas[ i, j ].DefinirTipo( solucion.movimientos[ totalMovimientos - 1 ].datosTableroAntesGravedad[ i, j ].miTipoCasilla );
                }
            }

            Movimiento movimiento = solucion.movimientos[ totalMovimientos - 1 ];
            for ( int i = 0; i < movimiento.columnasConLerpsGravedad.Count; i++ )
            {
                for ( int j = 0; j < movimiento.columnasConLerpsGravedad[ i ].lerps.Count; j++ )
                {
                    LerpParaColumna lerp = new LerpParaColumna();
                    lerp.CopiarOtroLerp( movimiento.columnasConLerpsGravedad[ i ].lerps[ j ] );
                    lerp.tiempoInicioCaida = Time.time; // El resto se quedan igual.
                    movimiento.columnasConLerpsGravedad[ i ].lerps[ j ] = lerp;
                }
            }

            subestadoPlayPista = SubestadoPlayPista.gravityDown;
        }
        else // El estado final del tablero ya lo tengo colocado ahí, ¿no? Calculado usando solucion.movimientos
        {
            for ( int i = 0; i < 6; i++ )
            {
                for ( int j = 0; j < 6; j++ )
                {
                    ResetearFicha( fichas[ i, j ], GeneradorTablero.instance.posicionesFichasBienCentraditas[ i, j ] );
                }
            }

            estadoPartidaActual = EstadoPartida.EstadoPartidaEsperandoMovimiento;
            // Its result is not used here; the redraw and the idles below run whether or not the
            // level ended.
            MirarSiDeboFinalizarPartidaPorPista();




            // pistasGastadasEnPartidaActual was raised when the hint started, so this draws the
            // board the hint leads to, over whatever the slides left.
            PistaInstantanea();
            ActualizarTipoIdlesDelTablero();

            // The flag is set by MostrarMensajeGatoAtascado. Here the board darkens again, the cat
            // asks for the key, and estoyMostrandoSegundoMensajeGatoDespuesPlayPista records that
            // the message is up.
            if ( deboMostrarSegundoMensajeGatoDespuesPlayPista )
            {
                deboMostrarSegundoMensajeGatoDespuesPlayPista = false;

                oscuritoGatoHabla.SetActive( true );
                CambiarTextoTuto( LanguageManager.instance.DameTexto( "helpGatoPulsaMasLlave" ) );
                top.transform.Find( "bocataTutorial" ).gameObject.SetActive( true );
                top.transform.Find( "btnPistas/fichaMax" ).GetComponent<LatidoScaleBicho>().Animar = true;
                estoyMostrandoSegundoMensajeGatoDespuesPlayPista = true;
            }
        }
    }

    /// <summary>
    /// Returns true and runs FinPartidaHistoria once the hints have reached the last board. With N
    /// boards in solucion, N - 1 hints end the level. Example: with 5 boards, the 4th hint finishes
    /// the level, and if movimientos is then at most movimientosSolucion, heHechoPerfect is set.
    /// </summary>
    bool MirarSiDeboFinalizarPartidaPorPista()
    {
        SimpleJSON.JSONNode solucionVisual = GeneradorTablero.instance.nivelActual["solucion"];
        int cantPistas = solucionVisual.Count;
        if ( pistasGastadasEnPartidaActual >= cantPistas - 1 ) // Quedan 2, pero 0 y la última son el principio y el final, sólo nos importa la primera de verdad.
        {
            if ( movimientos <= GeneradorTablero.instance.movimientosSolucion )
            {
                heHechoPerfect = true;
            }
            FinPartidaHistoria();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Overwrites all 36 pieces from the solution board numbered pistasGastadasEnPartidaActual. The
    /// string is split on spaces and read row by row, so token k goes to row k / 6, column k % 6.
    /// Every piece's state goes back to default, and the string needs at least 36 tokens.
    /// </summary>
    void PistaInstantanea()
    { 
        Debug.Log( "****** PISTA INSTANT!" );
        SimpleJSON.JSONNode solucionVisual = GeneradorTablero.instance.nivelActual["solucion"];
        string solucionString = (string)solucionVisual[pistasGastadasEnPartidaActual];
        string[] piezas = solucionString.Split(' ');
        Ficha[,] fichas = GeneradorTablero.instance.casillas;
        int k = 0;
        for ( int i = 0; i < 6; i++ )
        {
            for ( int j = 0; j < 6; j++ )
            {
                fichas[i, j].DefinirTipo(piezas[k]);
                fichas[i, j].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaDefault;
                k++;
            }
        }
    }

    /// <summary>
    /// Returns the last entry of solucion.movimientos, the move an undo takes back; an empty list
    /// throws.
    /// </summary>
    Movimiento MovimientoActualConsiderandoBacks()
    {
        int totalMovimientos = solucion.movimientos.Count;
        Movimiento movimientoActual = solucion.movimientos[ totalMovimientos - 1 ];
        return movimientoActual;
    }

    /// <summary>
    /// Starts the slide part of an undo on the last move in solucion. With no moves, or a move
    /// without futuricos, it only clears estoyEnPlayDeBack and the rewind filter. Otherwise it
    /// resets futuricosProcesados, points the finger and ultimaFila/ultimaColumna at the last
    /// futurico, and runs DedoAutoBack.
    /// </summary>
    void PlayBack()
    {
        futuricosProcesados = 0;
        estoyEnPlayDeBack = true;
        int totalMovimientos = solucion.movimientos.Count;
        if ( totalMovimientos > 0 )
        {
            List<Movimiento.FuturoGuardado> futuritos = solucion.movimientos[ totalMovimientos - 1 ].futuricos;
            if ( futuritos.Count == 0 )
            {
                if ( Debugs.Logs )
                {
                    Debug.LogError( "Un movimiento almenos debería tener un futurico.. WTF?!" );
                }
                estoyEnPlayDeBack = false;
                camaraPrincipal.GetComponent<CameraFilterPack_TV_VHS_Rewind>().enabled = false;
            }
            else
            {
                int totalFuturicos = futuritos.Count;

                Movimiento.FuturoGuardado siguienteFuturico;
                siguienteFuturico = futuritos[totalFuturicos - 1 - futuricosProcesados];
                dedoGanador = default(Dedo);
                dedoGanador.fila = siguienteFuturico.futuro.fila;
                dedoGanador.columna = siguienteFuturico.futuro.columna;

                ultimaFila = dedoGanador.fila;
                ultimaColumna = dedoGanador.columna;

                posicionesIniciales = null;

                StartCoroutine( DedoAutoBack() );
            }
        }
        else
        {
            estoyEnPlayDeBack = false;
            camaraPrincipal.GetComponent<CameraFilterPack_TV_VHS_Rewind>().enabled = false;
        }
    }

    /// <summary>
    /// Follows an interrupted undo. After one kDuracionMoverUnaPosicionFakeMin wait it drops the
    /// last move, applies BackInstantaneo and resets flags and selection. It then calls
    /// HistorialBack again, which starts the next undo (charging a back when that applies) if
    /// history remains.
    /// </summary>
    IEnumerator EncadenarSiguienteBackPorInterrupcionUsuario()
    {
        yield return new WaitForSeconds( kDuracionMoverUnaPosicionFakeMin ); // Para que de tiempo a finalizar el desplazamiento actual.
        solucion.movimientos.RemoveAt( solucion.movimientos.Count - 1 );
        BackInstantaneo();
        ResetearFlagsParaSiguienteMovimiento();
        EliminarSeleccion();
        // estoyEnPlayDeBack must be false before HistorialBack runs, or the call would only raise
        // the interrupt flag again.
        estoyEnPlayDeBack = false;
        // Idles are refreshed only when no undo is left; otherwise HistorialBack starts another
        // undo straight away.
        if ( historial.Count < 2 )
        {
            ActualizarTipoIdlesDelTablero();
        }
        HistorialBack();
    }

    /// <summary>
    /// The undo version of DedoAutoPista. Futuricos are taken from last to first, at index total -
    /// 1 - futuricosProcesados, and each slides from its deltaObjetivo back to 0, with
    /// deltaObjetivoX or Y set to the unclamped current value every frame. After the last one the
    /// move is removed from solucion, BackInstantaneo applies the previous board and the rewind
    /// filter is turned off.
    /// </summary>
    IEnumerator DedoAutoBack()
    {
        // NOTA: Voy a copiar tal cual el código de DedoAuto.
        // NOTA: Estoy intentando aprovechar la parte en la cual hacemos los desplazamientos, ya que quiero
        // que se vean igual que los movimientos manuales. Creo que se puede refactorizar todo y hacer que las
        // 3 piezas funcionen en base a la misma función/mano y que simplemente cambien los parámetros.
        int totalMovimientos = solucion.movimientos.Count;
        List<Movimiento.FuturoGuardado> futuritos = solucion.movimientos[totalMovimientos - 1].futuricos;
        int totalFuturicos = futuritos.Count;

        Movimiento.FuturoGuardado siguienteFuturico;
        siguienteFuturico = futuritos[totalFuturicos - 1 - futuricosProcesados];

        futuroActual = siguienteFuturico.futuro;
        futuroIman = new FuturoCasillas(futuroActual);
        libertadesMovimientoCalculadas = false;

        // NOTA: Inicial, cogemos las casillas del estado inicial de cada movimiento, por si algún día cambiamos de tablero en mitad del proceso.
        Ficha[,] fichas = GeneradorTablero.instance.casillas;
        Casilla[] estadoInicial = siguienteFuturico.futuro.entrada;
        if ( futuroActual.fila != -1 )
        {
            for ( int i = 0; i < 6; i++ )
            {
                fichas[futuroActual.fila, i].DefinirTipo(estadoInicial[i].miTipoCasilla);
                ResetearFicha( fichas[futuroActual.fila, i], GeneradorTablero.instance.posicionesFichasBienCentraditas[ futuroActual.fila, i ] );
                fichas[futuroActual.fila, i].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnMovimiento;
            }
        }
        else
        {
            for ( int i = 0; i < 6; i++ )
            {
                fichas[i, futuroActual.columna].DefinirTipo(estadoInicial[i].miTipoCasilla);
                ResetearFicha( fichas[i, futuroActual.columna], GeneradorTablero.instance.posicionesFichasBienCentraditas[ i, futuroActual.columna ] );
                fichas[i, futuroActual.columna].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnMovimiento;
            }
        }
        Vector3 distancia = Vector3.zero;
        if (siguienteFuturico.futuro.fila != -1)
        {
            distancia = new Vector3(0.5f, 0, 0);
        }
        else
        {
            distancia = new Vector3(0, 0.5f, 0);
        }

        // Free moves step by kDuracionMoverUnaPosicion here. The step is made negative when the
        // start delta is positive, so the delta heads toward 0.
        float deltaActual = siguienteFuturico.deltaObjetivo;
        float pasitoDelta = 0.035f;
        // Si es un movimiento libre
        if ( siguienteFuturico.futuro.EsMovimientoLibre() )
        {
            pasitoDelta = kDuracionMoverUnaPosicion;
        }
        if ( deltaActual > 0 )
        {
            pasitoDelta *= -1;
        }
        if ( Debugs.Logs )
        {
            Debug.Log( "Delta actual antes de nada:" + deltaActual );
        }

        // Todo el siguiente código interseca la posición objetivo de una ficha/nivel. Limpiamos comprobaciones innecesarias.
        if ( siguienteFuturico.futuro.fila != -1 )
        {
            deltaObjetivoX = deltaActual;
        }
        else
        {
            deltaObjetivoY = deltaActual;
        }

        // Example: deltaObjetivo 1 with step 0.035 draws 1, 0.965, and so on. The test uses the
        // value just drawn, so the last of 30 frames draws -0.015, slightly past 0.
        bool finFuturico = (siguienteFuturico.deltaObjetivo > 0) ? (deltaActual <= 0) : (deltaActual >= 0);
        while ( !finFuturico )
        {
            // Interrupts are handled as for hints, but the chaining goes through a coroutine that
            // first waits for the current step.
            if ( deboInterrumpirPlayDeBack )
            {
                deboInterrumpirPlayDeBack = false;
                // Vamos a resetearlo todo y a finalizar el play.
                // ATENCIÓN: Si no ha habido acción la distancia objetivo es 0, con lo cual 
                //desplazarSegunMovimiento no habrá actuado.
                for ( int i = 0; i < 6; i++ )
                {
                    for ( int j = 0; j < 6; j++ )
                    {
                        fichas[i, j].transform.position = GeneradorTablero.instance.posicionesFichasBienCentraditas[i, j];
                    }
                }
                if ( futuroActual.fila != -1 )
                {
                    for ( int i = 0; i < 6; i++ )
                    {
                        ResetearFicha( fichas[futuroActual.fila, i], GeneradorTablero.instance.posicionesFichasBienCentraditas[ futuroActual.fila, i ] );
                    }
                }
                else
                {
                    for ( int i = 0; i < 6; i++ )
                    {
                        ResetearFicha( fichas[i, futuroActual.columna], GeneradorTablero.instance.posicionesFichasBienCentraditas[ i, futuroActual.columna ] );
                    }
                }


                StartCoroutine( EncadenarSiguienteBackPorInterrupcionUsuario() );
                yield break;
            }


            // Todo el siguiente código interseca la posición objetivo de una ficha/nivel. Limpiamos comprobaciones innecesarias.
            if (Debugs.Logs)
            {
                Debug.Log("Aplico delta:" + deltaActual + ", futuricosProcesados:" + futuricosProcesados+", futuroActual"+futuroActual);
            }
            if ( siguienteFuturico.futuro.fila != -1 )
            {
                deltaObjetivoX = deltaActual;
            }
            else
            {
                deltaObjetivoY = deltaActual;
            }

            DesplazarSegunMovimiento(distancia);
            finFuturico = (siguienteFuturico.deltaObjetivo > 0) ? ( deltaActual <= 0 ) : ( deltaActual >= 0 );
            deltaActual += pasitoDelta;
            yield return new WaitForSeconds(0);
        }

        // Incremento la cuenta de futuricos procesados.
        futuricosProcesados++;
        bool hemosTerminado = futuricosProcesados >= totalFuturicos;
        if ( !hemosTerminado )
        {
            StartCoroutine( DedoAutoBack() );
        }
        else
        {
            // AQUÍ TENGO QUE SACARME EL BACK DE MOVIMIENTOS. YA QUE NO QUEDAN FUTURICOS POR PROCESAR, y luego llamo al back.
            solucion.movimientos.RemoveAt(solucion.movimientos.Count - 1);
            BackInstantaneo();
            ResetearFlagsParaSiguienteMovimiento();
            ActualizarTipoIdlesDelTablero();
            estoyEnPlayDeBack = false;
            // The filter goes off only at the end of the whole undo. CoLoopAudioRewind stops at
            // its next check, now that estoyEnPlayDeBack is false.
            camaraPrincipal.GetComponent<CameraFilterPack_TV_VHS_Rewind>().enabled = false;
            EliminarSeleccion();
        }
    }
}
