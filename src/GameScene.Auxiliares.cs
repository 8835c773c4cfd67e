/*
 * This part of GameScene wires up the level-clear screen and the top bar, and keeps a level's best
 * solution, the move history and the falling-piece state in step with the board. The tiles live in
 * GeneradorTablero.instance.casillas, and datosTablero is a separate 6x6 grid of Casilla kept
 * beside them. The falling-piece logic reserves cells in datosTablero ahead of the tiles, and the
 * copy and check methods skip those reserved cells. Each change of board representation appends to
 * historial, and the solution methods turn historial into the JSON stored for the level. Touch,
 * selection-marker, leaf and idle-animation helpers serve the same scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using SimpleJSON;

public partial class GameScene : MonoBehaviour {

  /// <summary>
  /// Must run before any level-clear animation, because it caches every Text and GameObject that
  /// those animations move, plus each one's start and off-screen position. Its last step hides
  /// canvasClear.
  /// </summary>
  private void SetupLevelClear() {
    fondoGrisLevelClear = canvasClear.transform.Find("FondoGris").gameObject;

    // TEXTO CLEAR!
    txtClear = bloquePuntos.transform.Find("contenedor/puntosBase/txtNivel").gameObject;
    // Story mode labels the two score rows "clear" and "perfect". Every other scene mode labels
    // them with upper-cased "score" and "bonus".
    if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria) {
    	txtClear.GetComponent<Text>().text = LanguageManager.instance.DameTexto("clear");
    } else {
    	txtClear.GetComponent<Text>().text = LanguageManager.instance.DameTexto("score").ToUpper();
    }

    // TEXTO PERFECT!
    txtPerfect = bloquePuntos.transform.Find("contenedor/puntosExtra/txtNivel").gameObject;
   	if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria) {
    	txtPerfect.GetComponent<Text>().text = LanguageManager.instance.DameTexto("perfect");
   	} else {
   		txtPerfect.GetComponent<Text>().text = LanguageManager.instance.DameTexto("bonus").ToUpper();
   	}

   	// TEXTO PUNTOS!
   	Text textoPuntosClear = bloquePuntos.transform.Find("contenedor/puntosBase/txtLabelPuntos").GetComponent<Text>();
   	textoPuntosClear.text = LanguageManager.instance.DameTexto("points");

   	Text textoPuntosPerfect = bloquePuntos.transform.Find("contenedor/puntosExtra/txtLabelPuntos").GetComponent<Text>();
   	textoPuntosPerfect.text = LanguageManager.instance.DameTexto("points");

    // BOTÓN RETRY
    Text textoRetry = bloquePuntos.transform.Find("contenedor/btnRetry/txtRetry").GetComponent<Text>();
    textoRetry.text = LanguageManager.instance.DameTexto("retry").ToLower();

    // BOTÓN CONTINUE
    Text textoContinue = bloquePuntos.transform.Find("contenedor/continue/btnContinue/txtContinue").GetComponent<Text>();
    textoContinue.text = LanguageManager.instance.DameTexto("continue").ToLower(); 

   	// VALORES DE LOS PUNTOS!
   	txtClearPuntos = bloquePuntos.transform.Find("contenedor/puntosBase/txtPuntos").GetComponent<Text>();
   	// Both point counters start at 0 here, and the level-clear sequence fills them in afterwards.
   	txtClearPuntos.text = 0.ToString();
   	txtPerfectPuntos = bloquePuntos.transform.Find("contenedor/puntosExtra/txtPuntos").GetComponent<Text>();
   	txtPerfectPuntos.text = 0.ToString();

   	// XP GAIN!
   	txtClearXP = bloquePuntos.transform.Find("contenedor/txtValorXP").GetComponent<Text>();
   	// This is the player's XP total as it stands when the screen is built.
   	txtClearXP.text = GameManager.instance.MiXP.ToString();

   	// LABEL +XP:
   	txtLabelClearXP = bloquePuntos.transform.Find("contenedor/txtLabelXP").GetComponent<Text>();

    // RETRY!
    retryClear = bloquePuntos.transform.Find("contenedor/btnRetry").gameObject;

    // CONTINUE
    continueClear = bloquePuntos.transform.Find("contenedor/continue").gameObject;

    // TEXTOS RANKING!
    Text textoLabelCurrentRank = bloqueRanking.transform.Find("contenedor/txtLabelCurrentRank").GetComponent<Text>();
    textoLabelCurrentRank.text = LanguageManager.instance.DameTexto("yourRanking");

    Text textoLabelNextRank = bloqueRanking.transform.Find("contenedor/txtLabelNextRank").GetComponent<Text>();
    textoLabelNextRank.text = LanguageManager.instance.DameTexto("nextRanking");

    // VALORES DEL RANKING!
    txtCurrentRank = bloqueRanking.transform.Find("contenedor/txtCurrentRank").GetComponent<Text>();
    txtCurrentRank.text = GameManager.instance.DimeTextoRangoActual();
    
    txtNextRank = bloqueRanking.transform.Find("contenedor/txtNextRank").GetComponent<Text>();
    txtNextRank.text = GameManager.instance.DimeTextoRangoSiguiente();

    // VALORES XP!
    txtCurrentXP = bloqueRanking.transform.Find("contenedor/txtCurrentRankXP").GetComponent<Text>();
    txtCurrentXP.text = GameManager.instance.DamePuntosInicioRangoActual().ToString();

    txtNextXP = bloqueRanking.transform.Find("contenedor/txtNextRankXP").GetComponent<Text>();
    txtNextXP.text = GameManager.instance.DamePuntosInicioRangoSiguiente().ToString();

    // BADGES!
    bloqueRanking.transform.Find("contenedor/imgCurrentRank").GetComponent<Image>().sprite = GameManager.instance.DameImagenRangoActual();
    bloqueRanking.transform.Find("contenedor/imgNextRank").GetComponent<Image>().sprite = GameManager.instance.DameImagenRangoSiguiente();

    barraXP = bloqueRanking.transform.Find("contenedor/mascaraRellenoXP/rellenoXP").gameObject;

    // In story mode the retry button lines up horizontally with the best-moves value in the top
    // bar. Otherwise it stays at its own x. In both cases its off-screen point lies half a screen
    // width to the right.
    if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria) {
      Vector3 posicionMovsTop = top.transform.Find("valueBestMoves").position;
      posicionInicialRetryClear = new Vector3(posicionMovsTop.x, retryClear.transform.position.y, retryClear.transform.position.z);
      posicionOutRetryClear = new Vector3(posicionMovsTop.x + Screen.width/2, retryClear.transform.position.y, retryClear.transform.position.z);
    } else {
      posicionInicialRetryClear = new Vector3(retryClear.transform.position.x, retryClear.transform.position.y, retryClear.transform.position.z);
      posicionOutRetryClear = new Vector3(retryClear.transform.position.x + Screen.width/2, retryClear.transform.position.y, retryClear.transform.position.z);
    }

    // These start positions are snapshots taken now. Animations that slide blocks back in read
    // them, so moving these objects before this point would change where they return to.
    posicionInicialBloquePosicion = new Vector3(bloquePosicion.transform.position.x, bloquePosicion.transform.position.y, bloquePosicion.transform.position.z);
    posicionInicialBloquePuntos = new Vector3(bloquePuntos.transform.position.x, bloquePuntos.transform.position.y, bloquePuntos.transform.position.z);
    posicionInicialTextoClear = new Vector3(txtClear.transform.position.x, txtClear.transform.position.y, txtClear.transform.position.z);
    posicionInicialTextoPerfect = new Vector3(txtPerfect.transform.position.x, txtPerfect.transform.position.y, txtPerfect.transform.position.z);
    posicionInicialBloqueRango = new Vector3(bloqueRanking.transform.position.x, bloqueRanking.transform.position.y, bloqueRanking.transform.position.z);
    posicionInicialContinueClear = new Vector3(continueClear.transform.position.x, continueClear.transform.position.y, continueClear.transform.position.z);
    posicionInicialTextoXP = new Vector3(txtClearXP.transform.position.x, txtClearXP.transform.position.y, txtClearXP.transform.position.z);
    posicionInicialLabelXP = new Vector3(txtLabelClearXP.transform.position.x, txtLabelClearXP.transform.position.y, txtLabelClearXP.transform.position.z);

    // DE MOMENTO ESCONDEMOS LO DE ARRIBA!
    retryClear.SetActive(false);
    continueClear.SetActive(false);

    // calculo de posiciones de salida para los distintos bloques e iconos.
    posicionOutBloquePosicion = new Vector3(bloquePosicion.transform.position.x, bloquePosicion.transform.position.y - (Screen.height/4), bloquePosicion.transform.position.z);
    posicionOutBloquePuntos = new Vector3(bloquePuntos.transform.position.x + Screen.width, bloquePuntos.transform.position.y - Screen.width, bloquePuntos.transform.position.z);

    // This is the points block's second exit, one screen width to the left. The clear and perfect
    // texts leave in opposite directions.
    posicionOut2BloquePuntos = new Vector3(bloquePuntos.transform.position.x - Screen.width, bloquePuntos.transform.position.y, bloquePuntos.transform.position.z);
    posicionOutTextoClear = new Vector3(txtClear.transform.position.x - Screen.width, txtClear.transform.position.y, txtClear.transform.position.z);

    posicionOutTextoPerfect = new Vector3(txtPerfect.transform.position.x + Screen.width, txtPerfect.transform.position.y, txtPerfect.transform.position.z);
    posicionOutBloqueRango = new Vector3(bloqueRanking.transform.position.x, bloqueRanking.transform.position.y  - Screen.height, bloqueRanking.transform.position.z);
    posicionOutContinueClear = new Vector3(continueClear.transform.position.x + Screen.width/2, continueClear.transform.position.y, continueClear.transform.position.z);

    // calculo barra de progreso XP
    posicionBarraXPLlena = new Vector3(barraXP.transform.position.x, barraXP.transform.position.y, barraXP.transform.position.z);
    GameObject posiPuntoBarraVacia = bloqueRanking.transform.Find("contenedor/helperPuntoParaNoRelleno").gameObject;
    posicionBarraXPVacia = new Vector3(posiPuntoBarraVacia.transform.position.x, posiPuntoBarraVacia.transform.position.y, posiPuntoBarraVacia.transform.position.z);

    // BLOQUE LARGO (POSIS2TOP5) 
    bloqueFakePos = bloquePosicion.transform.Find("mascaraResultados/bloqueFake").gameObject;
    posFakeLin1 = bloqueFakePos.transform.Find("lin1/pos_nick").gameObject.GetComponent<Text>();
    posFakeLin2 = bloqueFakePos.transform.Find("lin2/pos_nick").gameObject.GetComponent<Text>();
    posFakeLin3 = bloqueFakePos.transform.Find("lin3/pos_nick").gameObject.GetComponent<Text>();
    posFakeLin4 = bloqueFakePos.transform.Find("lin4/pos_nick").gameObject.GetComponent<Text>();
    textoMiPosicion = bloquePosicion.transform.Find("mascaraResultados/miPos/lin2/pos_nick").gameObject.GetComponent<Text>();

    canvasClear.SetActive(false);
  }

  // Tras la pantalla de nuevo rango: el bloque de rango pasa al rango nuevo, con su barra de XP.
  public void ActualizarLevelClear() {
    txtCurrentRank.text = GameManager.instance.DimeTextoRangoActual();
    txtNextRank.text = GameManager.instance.DimeTextoRangoSiguiente();
    txtCurrentXP.text = GameManager.instance.DamePuntosInicioRangoActual().ToString();
    txtNextXP.text = GameManager.instance.DamePuntosInicioRangoSiguiente().ToString();
    bloqueRanking.transform.Find("contenedor/imgCurrentRank").GetComponent<Image>().sprite = GameManager.instance.DameImagenRangoActual();
    bloqueRanking.transform.Find("contenedor/imgNextRank").GetComponent<Image>().sprite = GameManager.instance.DameImagenRangoSiguiente();

    // The bar is filled by the share of the new rank band already earned, e.g. 0.25 for 1250 XP
    // in a band from 1000 to 2000.
    int inicioRango = GameManager.instance.DamePuntosInicioRangoActual();
    // Mathf.Lerp clamps its factor to 0..1, so XP beyond the next rank's start leaves the bar
    // full, not past its end.
    float reparto = (float)(GameManager.instance.MiXP - inicioRango) / (float)(GameManager.instance.DamePuntosInicioRangoSiguiente() - inicioRango);
    barraXP.transform.position = new Vector3(Mathf.Lerp(posicionBarraXPVacia.x, posicionBarraXPLlena.x, reparto), posicionBarraXPVacia.y, posicionBarraXPVacia.z);
  }

  /// <summary>
  /// Returns the current level's JSON with the new solution written in, or null. It returns null
  /// when solution sending is off, when the world is 0, when the level isn't found, when the level
  /// had no stored solution, or when heMejoradoSolucion is false.
  /// </summary>
  private string NivelConMejorSolucionONull() {
    string r = null;
    // Because of this early exit, idGlobalNivelActual is not refreshed when sending is off.
    if (!GameManager.instance.envioSoluciones) {
      return null;
    }

    JSONNode nivelActual = null;
    // World 0 is skipped entirely, so for world 0 this method always returns null.
    if (GameManager.instance.mundoActual != 0) {
      JSONArray niveles = GameManager.instance.nivelesParaMundos[GameManager.instance.mundoActual];
      foreach (JSONNode n in niveles) {
        if (n["idNivel"].AsInt == GameManager.instance.nivelActual) {
          nivelActual = n;
          break;
        }
      }

      if (nivelActual == null) {
        if (Debugs.Logs) {
          Debug.LogError("NivelConMejorSolucionONull - No hemos podido determinar nivel actual? WTF?!");
        }
        return null;
      }

      // This side effect happens even when the method ends up returning null, as long as the level
      // was found.
      idGlobalNivelActual = nivelActual["idGlobal"].Value;

      JSONNode nivelActualSol = nivelActual["solucion"];

      if (nivelActualSol != null) {
        if (nivelActualSol.Count > 0) {
          // heMejoradoSolucion is set by ActualizarSolucionNivelSiEsNecesario, so that method has
          // to run first in the same game for this method to return anything.
          if (heMejoradoSolucion) {
            JSONArray nuevaSolucion = new JSONArray();
            for (int i=0; i<historial.Count; i++) {
              nuevaSolucion.Add(historial[i].representacion);
            }

            nivelActual["solucion"] = nuevaSolucion;
            nivelActual["solucionAnimada"] = solucion.Serializame();

            // The moves are rebuilt from historial here and are not read back from the level node,
            // so the returned text matches the current game.
            r = nivelActual.ToString();
          }
        }
      }
    }
    Debug.Log("*** NivelConMejorSolucionONull - res?:" + (r != null));
    return r;
  }

  /// <summary>
  /// Stores this game's history as the level's solution when it is at least as short as the stored
  /// one, and then saves the whole level data to disk.
  /// </summary>
  private void ActualizarSolucionNivelSiEsNecesario() {
    if (Debugs.Logs) {
      Debug.Log("ActualizarSolucionNivelSiEsNecesario...");
    }
    // The flag stays true when the level has no solution node or an empty one, so a first
    // completion always gets stored.
    bool yaSomosLosMejoresPorSiora = true;
    JSONNode nivelActual = null;
    // In world 0 the level is taken as the last entry in world 0's list, by index. In other worlds
    // it is looked up by idNivel.
    if (GameManager.instance.mundoActual == 0) {
      JSONArray niveles = GameManager.instance.nivelesParaMundos[0];
      int ultimoIndiceNivelMundoCero = LevelEditorScene.DameUltimoIndiceNivelMundoCero();
      nivelActual = niveles[ultimoIndiceNivelMundoCero];
    } else {
      JSONArray niveles = GameManager.instance.nivelesParaMundos[GameManager.instance.mundoActual];
      foreach (JSONNode n in niveles) {
        if (n["idNivel"].AsInt == GameManager.instance.nivelActual) {
          nivelActual = n;
          break;
        }
      }
    }

    if (nivelActual == null) {
      if (Debugs.Logs) {
        Debug.LogError("No hemos podido determinar nivel actual? WTF?!");
      }
      return;
    }

    JSONNode nivelActualSol = nivelActual["solucion"];

    if (nivelActualSol != null) {
      if (nivelActualSol.Count > 0) {
        // Both lengths count board states, and historial includes the starting state. For example,
        // stored 5 and history 4 overwrites, stored 4 and history 4 also overwrites, and stored 3
        // and history 5 keeps the stored solution.
        if ((nivelActualSol as JSONArray).Count < historial.Count) {
          yaSomosLosMejoresPorSiora = false;
        }
      }
    } 

    // Setting heMejoradoSolucion here is what lets NivelConMejorSolucionONull send the new
    // solution later.
    if (yaSomosLosMejoresPorSiora) {
      heMejoradoSolucion = true;

      JSONArray nuevaSolucion = new JSONArray();
      for (int i=0; i<historial.Count; i++) {
        nuevaSolucion.Add(historial[i].representacion);
      }

      nivelActual["solucion"] = nuevaSolucion;
      nivelActual["solucionAnimada"] = solucion.Serializame();

      // The save happens only when the solution changed, so a worse game never touches the disk.
      GameManager.instance.GuardarEnDiscoMegaJSON();
    }

  }

  /// <summary>
  /// Counts the cells on the 6x6 board whose value is above 0. Empty cells carry -1 and are not
  /// counted.
  /// </summary>
  private void ContarPiezasSobrantes() {
    Ficha[,] fichasActuales = GeneradorTablero.instance.casillas;
    int contador = 0;
    for (int i=0; i<6; i++) {
      for (int j=0; j<6; j++) {
        if (fichasActuales[i, j].casillica.valor > 0) {
          contador++;
        }
      }
    }

    piezasSobrantes = contador;
  }

  private bool nivelCompletado;
  /// <summary>
  /// Gives true only if no cell on the 6x6 board has a positive value, which is the same test
  /// ContarPiezasSobrantes uses, seen as a count of zero.
  /// </summary>
  private bool DetectarNivelCompletado() {
    Ficha[,] fichasActuales = GeneradorTablero.instance.casillas;
    bool r = true;
    for (int i=0; i<6; i++) {
      for (int j=0; j<6; j++) {
        if (fichasActuales[i, j].casillica.valor > 0) {
          r = false;
        }
      }
    }

    return r;
  }

  /// <summary>
  /// Only the top two rows (0 and 1) are refilled, and each of their 12 tiles is overwritten
  /// whatever it held before.
  /// </summary>
  public void CrearDropPiezasInicial() {
    Ficha[,] fichasActuales = GeneradorTablero.instance.casillas;
    for (int i=0; i<2;i++) {
      for (int j=0; j<6; j++) {
        // Random.Range with integers excludes the upper bound, hence the +1. With a target of 5,
        // values run from 1 to 5.
        int numRandom = UnityEngine.Random.Range(1, GeneradorTablero.instance.numeroObjetivo + 1);
        fichasActuales[i, j].DefinirTipo(numRandom.ToString());
      }
    }
  }

  // Un movimiento cuenta cuando la representación del tablero cambia.
  private void ActualizarHistorialSiEsNecesario() {
    
    // Starts as true so that the very first call, when historial is empty, records the starting
    // board.
    bool tenemosQActualizarHistorial = true;
    bool hayEstadoAnterior = false;
    string representacionActual = GeneradorTablero.instance.RepresentacionTablero();

    // Two calls with the same representation add nothing, so the method can run every frame
    // without counting false moves.
    if (historial.Count > 0) {
      Historialete ultimoHistorial = historial[historial.Count-1];
      string ultimaRepresentacion = ultimoHistorial.representacion;
      tenemosQActualizarHistorial = !String.Equals(ultimaRepresentacion, representacionActual);
      hayEstadoAnterior = true;
    }

    // Any new board state resets the hints spent in this game, and then the per-level hint count
    // is refreshed.
    if (tenemosQActualizarHistorial) {
      pistasGastadasEnPartidaActual = 0;
      GameManager.instance.ActualizaPistasGastadasEnNivelActual();

      Historialete h = new Historialete();
      h.movimientos = movimientos;
      h.representacion = representacionActual;

      historial.Add(h);

      // y para modo JSON
      if (hayEstadoAnterior) {
        // The starting state has no move before it, so a move is counted and added to the animated
        // solution only from the second recorded state on. The Movimiento is built from
        // movimientoActual, whose futures are recalculated and pruned first.
        movimientoActual.CalcularDeltasFuturicos();
        movimientoActual.EliminarFuturicosAbsurdos();
        solucion.movimientos.Add(new Movimiento(movimientoActual));
        movimientos++;
        textoMovimientos.text = movimientos.ToString();
      }
    }
  }

  /// <summary>
  /// Each finger's string is followed by " | ", the last one included, so an empty dedos collection
  /// gives an empty string.
  /// </summary>
  private string StringDedos() {
    string r = string.Empty;
    foreach (Dedo d in dedos) {
      r += d.ComoString();
      r += " | ";
    }
    return r;
  }

  // SI HAY FILA ACTIVA MARCO FILA, SI NO COLUMNA
  private void MarcarSeleccion() {
    // While an undo playback runs, no marker is shown and the marked flag is cleared.
    if (estoyEnPlayDeBack) { 
      seleccionMarcada = false;
      return;
    }

    // The start sound plays before the duplicate check, so it sounds even when a marker already
    // exists.
    AudioManager.SharedInstance.PonerAudio("Audio/inicio_del_movimiento", 1f);

    // At most one marker exists, and EliminarSeleccion is the method that clears it.
    if (seleccionActual != null) {
      return;
    }

    bool ninguna = ultimaFila == -1 && ultimaColumna == -1;
    if (ninguna) {
      return;
    }

    Vector3 pAparecer = Vector3.zero;
    
    Vector3[,] refPosis = GeneradorTablero.instance.posicionesFichasBienCentraditas;
    // The midpoint between columns 2 and 3, and between rows 2 and 3, is the centre of the 6x6
    // board. The marker is centred across the board along its long axis.
    float posiMediaX = Mathf.Lerp(refPosis[0, 2].x, refPosis[0, 3].x, 0.5f);
    float posiMediaY = Mathf.Lerp(refPosis[2, 0].y, refPosis[3, 0].y, 0.5f);

    // The row takes precedence. A vertical marker appears only when no row is set and a column is.
    if (ultimaFila != -1) {
      pAparecer = new Vector3(posiMediaX, refPosis[ultimaFila, 0].y, refPosis[0, 0].z);
      seleccionActual = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/SelectorHorizontal"), pAparecer, new Quaternion(0f,0f,0f,0f));
    } else {
      pAparecer = new Vector3(refPosis[0, ultimaColumna].x, posiMediaY, refPosis[0, 0].z);
      seleccionActual = (UnityEngine.GameObject)Instantiate(Resources.Load("Prefabs/SelectorVertical"), pAparecer, new Quaternion(0f,0f,0f,0f));
    }
  }

  /// <summary>
  /// Does nothing when no marker exists, so the end sound plays once for each marker removed.
  /// </summary>
  private void EliminarSeleccion() {
    if (seleccionActual != null) {
      AudioManager.SharedInstance.PonerAudio("Audio/fin_del_movimento", 0.4f);
      seleccionMarcada = false;
      GameObject.DestroyObject(seleccionActual);
      seleccionActual = null;
    }
  }

  /// <summary>
  /// Returns true once, when the tracked finger ends or is cancelled. Resetting idDedoGanador to -1
  /// makes later calls return false until a new finger is chosen.
  /// </summary>
  private bool DedoGanadorSoltado() {
    for (int i=0; i<Input.touchCount; i++) {
      Touch toque = Input.GetTouch(i);
      if ((toque.phase == TouchPhase.Canceled || toque.phase == TouchPhase.Ended)) {
        if (toque.fingerId == idDedoGanador) {
          // -1 is the "no finger" value that DamePosicionDedoGanador and DedoGanadorSoltado both
          // test against.
          idDedoGanador = -1;  
          return true;
        }
      }
    }
    return false;
  }

  /// <summary>
  /// The touch position is a 2D screen point, so the returned vector has z 0. When the finger is no
  /// longer among the touches, the method returns Vector3.zero.
  /// </summary>
  private Vector3 DamePosicionDedoGanador() {
    for (int i=0; i<Input.touchCount; i++) {
      Touch toque = Input.GetTouch(i);
      if (toque.fingerId == idDedoGanador) {
        return toque.position;
      }
    }

    if (Debugs.Logs) {
      Debug.LogError("No hay posición dedo ganador... WTF ?!?!");
    }

    return Vector3.zero;
  }

  /// <summary>
  /// Coroutine that spawns at most one leaf after a random delay, and then clears hojitaProgramada
  /// so that another can be scheduled.
  /// </summary>
  IEnumerator CaidaHojita() {
    // The state is checked before the wait, not after, so a leaf already waiting still falls if
    // the state changes meanwhile.
    if (estadoPartidaActual != EstadoPartida.EstadoPartidaNoHayPistas) {
      if (estadoPartidaActual != EstadoPartida.EstadoPartidaMenuHome) {
        if (estadoPartidaActual != EstadoPartida.EstadoPartidaLevelClear) {
          // Integer milliseconds from 500 to 3999, giving a delay of 0.5 to about 4 seconds.
          int iTiempo = UnityEngine.Random.Range(500, 4000);
          yield return new WaitForSeconds(iTiempo/1000f);

          Vector3 posicionReferenciaMinX = GeneradorTablero.instance.posicionesFichasBienCentraditas[0, 0];
          Vector3 posicionReferenciaMaxX = GeneradorTablero.instance.posicionesFichasBienCentraditas[0, 5];

          // The x is drawn in hundredths between columns 0 and 5. For example, -2.5 and 2.5 give
          // an integer between -250 and 249, which becomes -2.50 to 2.49.
          int iX = UnityEngine.Random.Range((int)(posicionReferenciaMinX.x*100f), (int)(posicionReferenciaMaxX.x*100f));

          // The leaf starts one vertical cell offset above row 0, at a random x.
          Vector3 posicionInicioHoja = new Vector3(iX/100f, posicionReferenciaMinX.y + GeneradorTablero.casillaOffsetV, posicionReferenciaMinX.z);
          Instantiate(Resources.Load("Prefabs/Hoja"), posicionInicioHoja, new Quaternion(0f,0f,0f,0f));
        }
      }
    }
    // This flag is cleared on every path, including the states in which no leaf is spawned.
    hojitaProgramada = false;
  }

  // En este método se construyen los parámetros de caída -pInicio y pDestino- así como las distancias y tiempos de travesía.
  // tramoCaidaPiezaActual = -1 es el caso de una nueva pieza; tramoCaidaPiezaActual >= 5 es la última caída y no hay nada que hacer.
  private bool DeterminarYReservarDestinoCaidaPieza() {
    // Each call advances the falling piece one row. numeroPiezaQueCae, columnaCaidaActual and
    // tramoCaidaPiezaActual carry the state between calls.
    bool r = false;
 
    // Row 5 is the bottom of the 6-row board, so a piece at 5 cannot go further, and a next row of
    // 6 would fall outside datosTablero.
    if (tramoCaidaPiezaActual >= 5) {
      return false;
    } 

    // During a move, cells in the moved row and in the rows below it must not receive a piece.
    bool movioPrimeraFila = false;
    if (estadoPartidaActual == EstadoPartida.EstadoPartidaMoviendo) {
      if (ultimaFila != -1) {
        movioPrimeraFila = true;
      }
    }

    // The scan goes from the bottom row up and from left to right, looking for the first empty
    // cell outside the moved row and column. Only its column is kept, and the piece is then
    // reserved at row 0 of that column.
    if (tramoCaidaPiezaActual == -1) {
      bool movioPrimeraColumna = false;
      if (estadoPartidaActual == EstadoPartida.EstadoPartidaMoviendo) {
        if (ultimaColumna != -1) {
          movioPrimeraColumna = true;
        }
      }

      for (int i=5; i>=0; i--) {
        bool buscandoLinea = true;
        for (int j=0; j<6; j++) {
          if (datosTablero[i, j].vacia) {

            // With row 3 moving, for example, empty cells in rows 3, 4 and 5 are skipped.
            if (movioPrimeraFila) {
              if (i >= ultimaFila) {
                continue;
              }
            }
            if (movioPrimeraColumna) {
              if (j == ultimaColumna) {
                continue;
              }
            }

            r = true;
            // columnaCaidaActual is stored 1-based, and every reader subtracts 1 before using it
            // as an index.
            columnaCaidaActual = j+1;
            buscandoLinea = false;
            break;
          }
        }
        if (!buscandoLinea) {
          break;
        }
      }

    } else {
      // Looks at the next row down. For example, tramo 2 and column 4 check datosTablero[3,3].
      int fC = tramoCaidaPiezaActual + 1;
      int cC = columnaCaidaActual - 1;
      if (datosTablero[fC, cC].vacia) {
        r = true;
      }

      // The moved row stops the fall even when its cell is empty.
      if (movioPrimeraFila) {
        if (fC == ultimaFila) {
          r = false;
        }
      }
    }

    // The target cell is marked with the falling value and flagged fichaNuevaQueCae, so that
    // ActualizarDatosDelTablero and DetectarDatosInconsistentes leave it alone.
    if (r) {
      // poner a muelto.
      int fC = tramoCaidaPiezaActual + 1;
      int cC = columnaCaidaActual - 1;
      Casilla c = datosTablero[fC, cC];
      c.miTipoCasilla = (Casilla.TipoCasilla) numeroPiezaQueCae;
      c.tipo = "" + numeroPiezaQueCae;
      c.valor = numeroPiezaQueCae;
      c.vacia = false;
      c.fichaNuevaQueCae = true;

      // poner a cero
      if (tramoCaidaPiezaActual >= 0) {
        fC = tramoCaidaPiezaActual;
        c = datosTablero[fC, cC];
        c.miTipoCasilla = Casilla.TipoCasilla.vacio;
        c.tipo = "_";
        c.valor = -1;
        c.vacia = true;
        c.fichaNuevaQueCae = false;
      }

      // The drop animation goes from row tramo+1 to row tramo+2. For tramo 2, that is from -3 to
      // -4 vertical offsets, at x equal to the 1-based column times the horizontal offset, with z
      // fixed at 2.
      float pInicioY = (tramoCaidaPiezaActual+1) * -GeneradorTablero.casillaOffsetV;
      float pDestinoY = (tramoCaidaPiezaActual+2) * -GeneradorTablero.casillaOffsetV;
      float pX_colum = (columnaCaidaActual) * GeneradorTablero.casillaOffsetH;

      pInicioCaidaPieza = new Vector3(pX_colum, pInicioY, 2);
      pDestinoCaidaPieza = new Vector3(pX_colum, pDestinoY, 2);
      // The distance and Time.time are stored so that the caller can move the piece over this
      // one-row span.
      distanciaCaida = Mathf.Abs(Vector3.Distance(pInicioCaidaPieza, pDestinoCaidaPieza));
      tiempoInicialCaidaPieza = Time.time;
    }

    return r;
  }

  // lo pasamos a datos del tablero.
  public void ActualizarDatosDelTablero() {
    // datosTablero must already exist from CopiarDatosDelTablero. This method refreshes its cells
    // in place and creates none.
    Ficha[,] fichasActuales = GeneradorTablero.instance.casillas;
    for (int i=0; i<6; i++) {
      for (int j=0; j<6; j++) {
        // Cells reserved by the falling piece are skipped so that the reservation is not
        // overwritten by the tile still shown there.
        if (datosTablero[i, j].fichaNuevaQueCae) {
          continue;
        }
        datosTablero[i, j].CopiarDatosDeOtraCasilla(fichasActuales[i, j].casillica);
      }
    }
  }

  // Solo para detectar errores: tras un movimiento con gravedad, datosTablero debe coincidir con las fichas.
  private void DetectarDatosInconsistentes() {
    Ficha[,] fichasActuales = GeneradorTablero.instance.casillas;
    for (int i=0; i<6; i++) {
      for (int j=0; j<6; j++) {
        // A cell reserved for the piece still falling differs from its tile on purpose.
        if (!datosTablero[i, j].fichaNuevaQueCae && datosTablero[i, j].miTipoCasilla != fichasActuales[i, j].casillica.miTipoCasilla) {
          if (Debugs.Logs) {
            Debug.LogError("Datos inconsistentes en [" + i + "," + j + "]: datos " + datosTablero[i, j].miTipoCasilla + ", ficha " + fichasActuales[i, j].casillica.miTipoCasilla + "... WTF?!");
          }
        }
      }
    }
  }

  /// <summary>
  /// Creates a new 6x6 grid with a new Casilla for each tile. This is the method that makes
  /// datosTablero usable by the other board-data methods.
  /// </summary>
  public void CopiarDatosDelTablero() {
    Ficha[,] fichasActuales = GeneradorTablero.instance.casillas;
    datosTablero = new Casilla[6,6];
    for (int i=0; i<6; i++) {
      for (int j=0; j<6; j++) {
        datosTablero[i, j] = new Casilla(fichasActuales[i, j].casillica);
      }
    }
  }

  /// <summary>
  /// Fills the top bar for the current mode. Story mode shows the move counter, the best move
  /// count, the level and the hint buttons, while other modes show the score, the record and the
  /// target tile on the clock.
  /// </summary>
  public void InicializarTextosTop() {
    Text txtLabelMAX = top.transform.Find("labelMax/labelMax_3_4_and_2_3").gameObject.GetComponent<Text>();
    Text txtLabelMAX_move = top.transform.Find("labelMax/labelMax_9_16").gameObject.GetComponent<Text>();
    txtLabelMAX.text = LanguageManager.instance.DameTexto("labelMax");
    txtLabelMAX_move.text = LanguageManager.instance.DameTexto("labelMax");

    if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria) {
      Text txtLabelMOVs = top.transform.Find("labelMovs").gameObject.GetComponent<Text>();
      txtLabelMOVs.text = LanguageManager.instance.DameTexto("labelMovs");
      textoMovimientos = top.transform.Find("valueMovs").gameObject.GetComponent<Text>();
      // textoMovimientos is assigned only in story mode, and ActualizarHistorialSiEsNecesario
      // writes to it.
      textoMovimientos.text = (0).ToString();
      
      Text txtLabelBESTMOVs = top.transform.Find("valueBestMoves").gameObject.GetComponent<Text>();
      txtLabelBESTMOVs.text = GeneradorTablero.instance.movimientosSolucion.ToString();

      Text txtLabelLevel = top.transform.Find("labelLevel").gameObject.GetComponent<Text>();
      txtLabelLevel.text = LanguageManager.instance.DameTexto("labelLevel");
      Text txtValueLevel = top.transform.Find("valueLevel").gameObject.GetComponent<Text>();

      // The hint count is refreshed before it is shown, so the label reflects hints already spent
      // on this level.
      GameManager.instance.ActualizaPistasGastadasEnNivelActual();
      top.transform.Find("txtNumPistas").GetComponent<Text>().text = GameManager.instance.pistasQueTengo.ToString();

      // World 0 takes its level number from GeneradorTablero, and other worlds take it from
      // GameManager. The label reads "world-level", for example "2-7".
      if (GameManager.instance.mundoActual == 0) {
        txtValueLevel.text = GameManager.instance.mundoActual + "-" + GeneradorTablero.instance.nivel.ToString();
      } else {
        txtValueLevel.text = GameManager.instance.mundoActual + "-" + GameManager.instance.nivelActual.ToString();
      }

      // Without gravity, the gravity hint button is shown and the normal one is hidden; with
      // gravity, it is the other way round. The tutorial boards show neither.
      if (!GeneradorTablero.instance.gravedad) {
        top.transform.Find("btnPistasGravity").gameObject.SetActive(GameManager.instance.estadoTuto == GameManager.EstadoTutorial.NoHayTuto);
        top.transform.Find("btnPistas").gameObject.SetActive(false);
        Image xFichaMax = top.transform.Find("btnPistasGravity/bicho/fichaMax").gameObject.GetComponent<Image>();          
        xFichaMax.sprite = SpritesManager.instance.juegoBase["num" + GeneradorTablero.instance.numeroObjetivo];
      } else {
        top.transform.Find("btnPistasGravity").gameObject.SetActive(false);
        top.transform.Find("btnPistas").gameObject.SetActive(GameManager.instance.estadoTuto == GameManager.EstadoTutorial.NoHayTuto);
        Image yFichaMax = top.transform.Find("btnPistas/fichaMax").gameObject.GetComponent<Image>();          
        yFichaMax.sprite = SpritesManager.instance.juegoBase["num" + GeneradorTablero.instance.numeroObjetivo];
      }
    } else {
      // textoScore is assigned only in this non-story branch.
      Text txtLabelScore = top.transform.Find("labelScore").gameObject.GetComponent<Text>();
      txtLabelScore.text = LanguageManager.instance.DameTexto("score").ToUpper() + ":";
      textoScore = top.transform.Find("valueScore").gameObject.GetComponent<Text>();
      textoScore.text = (0).ToString();

      Text txtLabelRecord = top.transform.Find("labelRecord").gameObject.GetComponent<Text>();
      txtLabelRecord.text = LanguageManager.instance.DameTexto("record").ToUpper();
      Text txtValueRecord = top.transform.Find("valueRecord").gameObject.GetComponent<Text>();
      txtValueRecord.text = GameManager.instance.DameMiRecordArcade().ToString();

      // The sprite key is "num" followed by the target number, the same lookup the hint buttons
      // use in story mode.
      Image yFichaMax = top.transform.Find("reloj/fichaMax").gameObject.GetComponent<Image>();          
      yFichaMax.sprite = SpritesManager.instance.juegoBase["num" + GeneradorTablero.instance.numeroObjetivo];
    }
  }

  // TUTORIAL: bocadillo del gato, sus textos y la mano que señala.

  public void MostrarBocadilloTuto() {
    top.transform.Find("bocataTutorial").gameObject.SetActive(true);
  }

  // TextTyping, while the bubble text still has it, types the new text out.
  public void CambiarTextoTuto(string texto) {
    top.transform.Find("bocataTutorial/txtTuto").GetComponent<Text>().text = texto;
  }

  // posicion is a screen point (WorldToScreenPoint of a cell). Only one hand at a time: the one
  // before is removed.
  public void MostrarManoEn(Vector3 posicion) {
    if (ultimaMano != null) {
      Destroy(ultimaMano);
    }
    ultimaMano = (GameObject)Instantiate(Resources.Load("Prefabs/ManoTuto"), posicion, new Quaternion(0f,0f,0f,0f));
    // worldPositionStays true keeps the hand at the screen point it was created at after it is
    // reparented under canvasInGame.
    ultimaMano.transform.SetParent(canvasInGame.transform, true);
  }

  // The tutorial boards are played without hints or undo, so their buttons and counters go away.
  public void EsconderControlesTopParaTuto() {
    top.transform.Find("btnPistas").gameObject.SetActive(false);
    top.transform.Find("btnPistasGravity").gameObject.SetActive(false);
    top.transform.Find("txtNumPistas").gameObject.SetActive(false);
    canvasInGame.transform.Find("btnBack").gameObject.SetActive(false);
    canvasInGame.transform.Find("txtNumBacks").gameObject.SetActive(false);
  }

  // Calculo coordenadas por si es fusión, que centro de cuadrado es! Trucazo!
  private Vector3 CoordenadasCentroFusion(Ficha[] fichas) {
    // The parity of the first tile's value selects the centre rule. With value 4 and four tiles,
    // the result is the average of elements 2 and 1. With value 3 and three tiles, it is element
    // 1, the floor of 1.5.
    Vector3 posiResultado = Vector3.zero;
    int valorSimpleInt = fichas[0].casillica.valor;
    if (valorSimpleInt % 2 == 0) {
      int elementoPrimero = fichas.Length/2;
      Vector3 elemento1 = fichas[elementoPrimero].transform.position;
      Vector3 elemneto2 = fichas[elementoPrimero - 1].transform.position;
      posiResultado = (elemento1 + elemneto2) / 2;
    } else {
      float tmp = fichas.Length/2f;
      int elementoIntermedio = (int) Mathf.Floor(tmp);
      posiResultado = fichas[elementoIntermedio].transform.position;
    }

    return posiResultado;
  }

  // CALCULO DE IDLESS :)
  private void ActualizarTipoIdlesDelTableroObservandoFilas() {
    // Only tiles named by a fusion or sum get a new idle type. All other tiles keep the type they
    // already had.
    Ficha[,] fichasActuales = GeneradorTablero.instance.casillas;
    for (int i=0; i<6; i++) {
      // true asks for the future of moving row i in one direction. Fusion and sum indices then
      // point at the right-hand end of the group, and the other tiles lie to its left.
      FuturoCasillas f1 = PuzzleManager.instance.futuroSiMuevoFila(i, true);
      foreach(FuturoCasillas.Fusion f1f in f1.fusiones) {
        fichasActuales[i, f1f.indice].MiTipoIdle = Ficha.TipoIdle.TipoIdleMiroIzquierdaEnFusion;
        fichasActuales[i, f1f.indice].DetenerIdleActual();

        // For a fusion of value 3 at index 4, tile 4 looks left, tile 3 looks both ways, and tile
        // 2 (4 minus 2) looks right.
        for (int j=0; j<f1f.valorFusion - 2;j++) {
          fichasActuales[i, (f1f.indice-j-1)].MiTipoIdle = Ficha.TipoIdle.TipoIdleMiroDerechaIzquierdaEnFusion;
          fichasActuales[i, (f1f.indice-j-1)].DetenerIdleActual();
        }

        // After each tile's type is set, DetenerIdleActual stops the idle that tile is currently
        // playing.
        fichasActuales[i, (f1f.indice - (f1f.valorFusion -1))].MiTipoIdle = Ficha.TipoIdle.TipoIdleMiroDerechaEnFusion;
        fichasActuales[i, (f1f.indice - (f1f.valorFusion -1))].DetenerIdleActual();
      }

      foreach(FuturoCasillas.Suma f1s in f1.sumas) {
        fichasActuales[i, f1s.indice].MiTipoIdle = Ficha.TipoIdle.TipoIdleMiroIzquierdaEnSuma;
        fichasActuales[i, f1s.indice].DetenerIdleActual();

        fichasActuales[i, (f1s.indice-1)].MiTipoIdle = Ficha.TipoIdle.TipoIdleMiroDerechaEnSuma;
        fichasActuales[i, (f1s.indice-1)].DetenerIdleActual();
      }

      // The opposite direction reports indices counted from the other end, and 5 - indice maps
      // them back to columns. A fusion then runs rightward from that column.
      FuturoCasillas f2 = PuzzleManager.instance.futuroSiMuevoFila(i, false);
      foreach(FuturoCasillas.Fusion f2f in f2.fusiones) {
        // For a fusion of value 3 with indice 4, column 1 looks right, column 2 looks both ways,
        // and column 3 looks left.
        fichasActuales[i, (5-f2f.indice)].MiTipoIdle = Ficha.TipoIdle.TipoIdleMiroDerechaEnFusion;
        fichasActuales[i, (5-f2f.indice)].DetenerIdleActual();

        for (int j=0; j<f2f.valorFusion - 2; j++) {
          fichasActuales[i, (6-f2f.indice+j)].MiTipoIdle = Ficha.TipoIdle.TipoIdleMiroDerechaIzquierdaEnFusion;
          fichasActuales[i, (6-f2f.indice+j)].DetenerIdleActual();
        }

        fichasActuales[i, (5-f2f.indice+(f2f.valorFusion -1))].MiTipoIdle = Ficha.TipoIdle.TipoIdleMiroIzquierdaEnFusion;
        fichasActuales[i, (5-f2f.indice+(f2f.valorFusion -1))].DetenerIdleActual();
      }

      // For a sum with indice 2, column 3 looks right and column 4 looks left.
      foreach(FuturoCasillas.Suma f2s in f2.sumas) {
        fichasActuales[i, (5-f2s.indice)].MiTipoIdle = Ficha.TipoIdle.TipoIdleMiroDerechaEnSuma;
        fichasActuales[i, (5-f2s.indice)].DetenerIdleActual();

        fichasActuales[i, (6-f2s.indice)].MiTipoIdle = Ficha.TipoIdle.TipoIdleMiroIzquierdaEnSuma;
        fichasActuales[i, (6-f2s.indice)].DetenerIdleActual();
      }
    }
  }

}
