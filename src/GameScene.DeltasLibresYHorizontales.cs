/*
 * Drives the drag of one row or column of the 6x6 board of Ficha pieces. The line's sprites move
 * by deltaObjetivoX or deltaObjetivoY, measured from positions captured on the first call of the
 * drag. The SinFusionesNiSumas variants clamp each piece to its libertadesMovimiento. When the key
 * cell reaches its limit, they commit the last future of futurosHastaSumaOFin to the board, save
 * it and start a new future in the same direction. AplicarDeltaDerecha and AplicarDeltaIzquierda
 * animate eating, fusion squash and sticking according to futuroActual.tiposMovimiento. In every
 * variant, a drag that turns back past its start resets the line and switches futuroActual to the
 * opposite direction.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;

public partial class GameScene : MonoBehaviour {

    /// <summary>
    /// Rebuilds the board straight from the text of the second-to-last history entry, without the
    /// engine. historial needs at least two entries, or index Count - 2 is out of range. The text
    /// must hold at least 36 space-separated piece names, read row by row, so name number f * 6 + c
    /// goes to row f, column c; for example, name 7 lands on row 1, column 1.
    /// </summary>
    void BackInstantaneo () {
        Debug.Log ("****** BACK INSTANT!");
        // The target entry is read before the last entry is removed, so after RemoveAt it becomes
        // the new last entry of historial.
        Historialete eanterior = historial[historial.Count - 2];

        string textoAnterior = eanterior.representacion;

        historial.RemoveAt (historial.Count - 1);

        // Splits on single spaces only, so two spaces in a row would yield an empty name and shift
        // every later piece by one cell.
        string[] nombresFichas = textoAnterior.Split (new char[]{ ' ' });

        // sacar del motor lo que inicializa las casillas del tablero. No utilizaremos el motor en back instantaneo
        Ficha [,] casillasTablero = GeneradorTablero.instance.casillas;
        int indicePieza = 0;
        for (int f = 0; f < 6; f++) {
            for (int c = 0; c < 6; c++) {
                string nombreFicha = nombresFichas [indicePieza];
                casillasTablero[f,c].DefinirTipo (nombreFicha);
                // Each restored piece is also put back in the default state, so no movement state
                // from the undone move stays on the board.
                casillasTablero[f,c].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaDefault;
                indicePieza++;
            }
        }

        // The bad state is checked again on the restored board. If it holds, every piece gets
        // LlorarSiPuedo and, with the Debugs flag on, the moves label turns red. Otherwise every
        // piece gets DejarDeLlorar and the label turns white, so the visuals always match the
        // board that was just restored.
        bool estamosEnModoMalo = MirarSiEstamosEnEstadoMalo ();
        if (estamosEnModoMalo) {
            if (Debugs.LabelMovsRojo) {
                top.transform.Find ("labelMovs").GetComponent<Text> ().color = Color.red;
            }

            for (int f = 0; f < 6; f++) {
                for (int c = 0; c < 6; c++) {
                    casillasTablero [f, c].LlorarSiPuedo ();
                }
            }
        } else {
            if (Debugs.LabelMovsRojo) {
                top.transform.Find ("labelMovs").GetComponent<Text> ().color = Color.white;
            }
            for (int f = 0; f < 6; f++) {
                for (int c = 0; c < 6; c++) {
                    casillasTablero [f, c].DejarDeLlorar ();
                }
            }
        }
    }

    /// <summary>
    /// Appends the current saved-future record to movimientoActual.futuricos, wrapped in a new
    /// FuturoGuardado. It uses the same two early exits as ReiniciarFuturicoActual (back playback,
    /// or any scene but the story scene), so both keep the chain in step.
    /// </summary>
    void GuardarFuturicoActual (FuturoCasillas subfuturo = null) {
        if (estoyEnPlayDeBack) {
            return;
        }
        if (GeneradorTablero.instance.miEscenaJuego != GeneradorTablero.EscenaJuego.EscenaJuegoHistoria) {
            return;
        }

        // A free move passes the future it ended on. The record then also stores how many futures
        // led to the sum or end, plus a FuturoCasillas built from that subfuture, which
        // ReiniciarFuturicoActual later reads as this record's result.
        if (subfuturo != null) {
            futuricoActual.avanzeCasillasMovimientoLibre = futurosHastaSumaOFin.Count;
            futuricoActual.subFuturoParaMovimientoLibre = new FuturoCasillas (subfuturo);
        }

        movimientoActual.futuricos.Add (new Movimiento.FuturoGuardado (futuricoActual));
    }

    /// <summary>
    /// Starts a fresh record for futuroActual with its own six-cell input, so each saved future
    /// chains from the one before. The first record of a move takes its input from
    /// estadoInicialMovimiento. Later records take the previous record's ResultadoSinGirar. Callers
    /// invoke it right after replacing futuroActual, so the record matches the new future.
    /// </summary>
    void ReiniciarFuturicoActual () {

        if (estoyEnPlayDeBack) {
            return;
        }
        if (GeneradorTablero.instance.miEscenaJuego != GeneradorTablero.EscenaJuego.EscenaJuegoHistoria) {
            return;
        }

        futuricoActual = new Movimiento.FuturoGuardado ();
        futuricoActual.futuro = new FuturoCasillas (futuroActual);
        // The input array is replaced, and each of its six cells is filled below with a new
        // Casilla built from the source cell.
        futuricoActual.futuro.entrada = new Casilla[6];

        int indice = movimientoActual.futuricos.Count;
        if (indice == 0) {
            for (int i = 0; i < 6; i++) {
                futuricoActual.futuro.entrada [i] = new Casilla (estadoInicialMovimiento [i]);
            }
        } else {
            FuturoCasillas anteriorFuturo = movimientoActual.futuricos [indice - 1].futuro;
            // For a free move, the result comes from the subfuture that GuardarFuturicoActual
            // stored with it, not from the saved future itself.
            if (anteriorFuturo.EsMovimientoLibre ()) {
                anteriorFuturo = movimientoActual.futuricos [indice - 1].subFuturoParaMovimientoLibre;
            }
            Casilla[] ultimoResultado1 = anteriorFuturo.ResultadoSinGirar ();
            for (int i = 0; i < 6; i++) {
                futuricoActual.futuro.entrada [i] = new Casilla (ultimoResultado1 [i]);
            }
        }
    }

    /// <summary>
    /// Free drag to the right of row futuro.fila, with no fusions or sums. Each piece with positive
    /// freedom moves by deltaObjetivoX, capped at its freedom times casillaOffsetH. For example,
    /// with an offset of 0.8 and freedom 2 the cap is 1.6, so a delta of 2.0 places that piece 1.6
    /// to the right of its start. A piece with freedom 1 is capped at 0.8 in the same frame.
    /// </summary>
    void AplicarDeltaDerechaSinFusionesNiSumas () {
        Ficha [,] fichas = GeneradorTablero.instance.casillas;
        var futuro = futuroActual;
        // Starting positions are captured only while the array is null, so later calls in the same
        // drag measure from the same origin. Both magnet arrays begin as copies of it.
        if (posicionesIniciales == null) {
            posicionesIniciales = new Vector3[6];
            for (int i = 0; i < 6; i++) {
                posicionesIniciales [i] = fichas [futuro.fila, i].transform.position;
            }
            posicionesImanSiVolvemos = (Vector3[])posicionesIniciales.Clone ();
            posicionesImanSiAvanzamos = (Vector3[])posicionesIniciales.Clone ();
        }

        bool huboAlgunRebote = false; // pa resetear futuros o no
        for (int c = 0; c < 6; c++) {
            // Pieces with zero or negative freedom stay where they are and are never checked for
            // reversal.
            if (libertadesMovimiento [c] <= 0) {
                continue;
            }
            float distanciaParaCasillaVecina = libertadesMovimiento [c] * GeneradorTablero.casillaOffsetH;

            float px = posicionesIniciales [c].x;
            float deltaPretendido = deltaObjetivoX;
            float px2 = px + deltaPretendido;
            float deltaFinal = deltaObjetivoX;

            // Delta beyond this piece's freedom: it stops exactly at its cap.
            if (deltaObjetivoX > distanciaParaCasillaVecina) {
                deltaFinal = distanciaParaCasillaVecina;
                px2 = px + deltaFinal;

                // Only the key cell hitting its cap triggers the commit below; other capped cells
                // just stop.
                if (c == posicionClaveLibertadesMovimiento) {
                    huboAlgunRebote = true;
                }
            }


            // With a positive cap, px2 falls below px only when deltaObjetivoX is negative,
            // meaning the drag turned left. All six pieces return to their starting positions in
            // the moving state. A left future replaces the current one, freedoms are marked for
            // recomputation, and a new record starts. The break leaves the rest of the row unmoved
            // this frame.
            if (px2 < px) {
                for (int c2 = 0; c2 < 6; c2++) {
                    ResetearFicha (fichas [futuro.fila, c2], posicionesIniciales [c2]);
                    fichas [futuro.fila, c2].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnMovimiento;
                }
                futuroActual = futuroSiguiente (FuturoCasillas.DireccionMovimiento.izquierda, futuro.fila);
                libertadesMovimientoCalculadas = false;
                ReiniciarFuturicoActual ();
                break;
            } else {
                fichas [futuro.fila, c].transform.position = new Vector3 (px2, fichas [futuro.fila, c].transform.position.y, fichas [futuro.fila, c].transform.position.z);
            }
        }

        // Commit after the key cell bounced. The last future of futurosHastaSumaOFin is used, so
        // the list must not be empty. The board is updated with that count, the row is marked
        // moving, and the record is saved with the final future as its subfuture.
        if (huboAlgunRebote) {

            int movimientosDeMasAlValidarMovimiento = futurosHastaSumaOFin.Count;
            FuturoCasillas futuroFinal = futurosHastaSumaOFin [movimientosDeMasAlValidarMovimiento - 1];
            futuroIman = futuroFinal;

            // The magnet flag is held true only around the board update and the save, then cleared
            // together with the update flag.
            imanCambiaraTablero = true;
            ActualizarTableroConFuturoDejandoPiezasBien (movimientosDeMasAlValidarMovimiento);

            for (int c = 0; c < 6; c++) {
                fichas [futuro.fila, c].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnMovimiento;
            }
            GuardarFuturicoActual (futuroFinal);

            imanCambiaraTablero = false;
            heActualizadoTableroConFuturoDejandoPiezasBien = false;



            // The drag continues in the same direction from the updated board. The finger position
            // becomes the new origin and both deltas go to zero, so the next frame measures
            // movement from here.
            futuroActual = futuroSiguiente (FuturoCasillas.DireccionMovimiento.derecha, futuro.fila);
            futuroIman = new FuturoCasillas (futuroActual);
            ReiniciarFuturicoActual ();
            ultimaPosicionRaton = DamePosicionDedoGanador ();
            deltaObjetivoY = 0;
            deltaObjetivoX = 0;
            libertadesMovimientoCalculadas = false;
        }
    }

    /// <summary>
    /// Mirror of the right-hand free drag, for moving left. Freedoms are read at index 5 - c while
    /// positions use index c, and the caps are negative. With an offset of 0.8 and freedom 1 the
    /// cap is -0.8, so a delta of -1.5 is clamped to -0.8.
    /// </summary>
    void AplicarDeltaIzquierdaSinFusionesNiSumas () {
        Ficha [,] fichas = GeneradorTablero.instance.casillas;
        var futuro = futuroActual;
        if (posicionesIniciales == null) {
            posicionesIniciales = new Vector3[6];
            for (int i = 0; i < 6; i++) {
                posicionesIniciales [i] = fichas [futuro.fila, i].transform.position;
            }
            posicionesImanSiVolvemos = (Vector3[])posicionesIniciales.Clone ();
            posicionesImanSiAvanzamos = (Vector3[])posicionesIniciales.Clone ();
        }

        bool huboAlgunRebote = false; // pa resetear futuros o no
        for (int c = 0; c < 6; c++) {
            // The freedom index runs from the opposite end of the row to the position index.
            if (libertadesMovimiento [(5 - c)] <= 0) {
                continue;
            }
            float distanciaParaCasillaVecina = libertadesMovimiento [(5 - c)] * -GeneradorTablero.casillaOffsetH;

            float px = posicionesIniciales [c].x;
            float deltaPretendido = deltaObjetivoX;
            float px2 = px + deltaPretendido;
            float deltaFinal = deltaObjetivoX;

            // Moving left, the delta is compared below the negative cap.
            if (deltaObjetivoX < distanciaParaCasillaVecina) {
                deltaFinal = distanciaParaCasillaVecina;
                px2 = px + deltaFinal;

                if ((5 - c) == posicionClaveLibertadesMovimiento) {
                    huboAlgunRebote = true;
                }
            }


            // px2 above px means the drag turned right: the row is reset and a right future
            // replaces the current one.
            if (px2 > px) {
                for (int c2 = 0; c2 < 6; c2++) {
                    ResetearFicha (fichas [futuro.fila, c2], posicionesIniciales [c2]);

                    fichas [futuro.fila, c2].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnMovimiento;
                }
                futuroActual = futuroSiguiente (FuturoCasillas.DireccionMovimiento.derecha, futuro.fila);
                libertadesMovimientoCalculadas = false;
                ReiniciarFuturicoActual ();
                break;
            } else {
                fichas [futuro.fila, c].transform.position = new Vector3 (px2, fichas [futuro.fila, c].transform.position.y, fichas [futuro.fila, c].transform.position.z);
            }
        }

        // Same commit sequence as the right-hand version, but the new future continues to the
        // left.
        if (huboAlgunRebote) {
            int movimientosDeMasAlValidarMovimiento = futurosHastaSumaOFin.Count;
            FuturoCasillas futuroFinal = futurosHastaSumaOFin [movimientosDeMasAlValidarMovimiento - 1];
            futuroIman = futuroFinal;

            imanCambiaraTablero = true;
            ActualizarTableroConFuturoDejandoPiezasBien (movimientosDeMasAlValidarMovimiento);

            for (int c = 0; c < 6; c++) {
                fichas [futuro.fila, c].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnMovimiento;
            }

            GuardarFuturicoActual (futuroFinal);

            imanCambiaraTablero = false;
            heActualizadoTableroConFuturoDejandoPiezasBien = false;


            futuroActual = futuroSiguiente (FuturoCasillas.DireccionMovimiento.izquierda, futuro.fila);
            futuroIman = new FuturoCasillas (futuroActual);
            ReiniciarFuturicoActual ();
            ultimaPosicionRaton = DamePosicionDedoGanador ();
            deltaObjetivoY = 0;
            deltaObjetivoX = 0;
            libertadesMovimientoCalculadas = false;
        }
    }




    /// <summary>
    /// Free drag downwards of column futuro.columna, where c is the row index. Down is negative y,
    /// so each cap is freedom times -casillaOffsetV. Freedom and position share the index c here.
    /// </summary>
    void AplicarDeltaAbajoSinFusionesNiSumas () {
        Ficha [,] fichas = GeneradorTablero.instance.casillas;
        var futuro = futuroActual;
        if (posicionesIniciales == null) {
            posicionesIniciales = new Vector3[6];
            for (int i = 0; i < 6; i++) {
                posicionesIniciales [i] = fichas [i, futuro.columna].transform.position;
            }

            posicionesImanSiVolvemos = (Vector3[])posicionesIniciales.Clone ();
            posicionesImanSiAvanzamos = (Vector3[])posicionesIniciales.Clone ();
        }

        bool huboAlgunRebote = false; // pa resetear futuros o no
        for (int c = 0; c < 6; c++) {
            if (libertadesMovimiento [c] <= 0) {
                continue;
            }
            float distanciaParaCasillaVecina = libertadesMovimiento [c] * -GeneradorTablero.casillaOffsetV;

            float py = posicionesIniciales [c].y;
            float deltaPretendido = deltaObjetivoY;
            float py2 = py + deltaPretendido;
            float deltaFinal = deltaObjetivoY;

            if (deltaObjetivoY < distanciaParaCasillaVecina) {
                deltaFinal = distanciaParaCasillaVecina;
                py2 = py + deltaFinal;

                if (c == posicionClaveLibertadesMovimiento) {
                    huboAlgunRebote = true;
                }
            }


            // py2 above py means the drag turned upwards: the column is reset and an upward future
            // replaces the current one.
            if (py2 > py) {
                for (int c2 = 0; c2 < 6; c2++) {
                    ResetearFicha (fichas [c2, futuro.columna], posicionesIniciales [c2]);
                    fichas [c2, futuro.columna].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnMovimiento;
                }
                futuroActual = futuroSiguiente (FuturoCasillas.DireccionMovimiento.arriba, futuro.columna);

                libertadesMovimientoCalculadas = false;
                ReiniciarFuturicoActual ();
                break;
            } else {
                // Only y changes; x and z are kept from the piece's current transform.
                fichas [c, futuro.columna].transform.position = new Vector3 (fichas [c, futuro.columna].transform.position.x, py2, fichas [c, futuro.columna].transform.position.z);
            }
        }

        // Commit on the key cell's bounce, continuing downwards afterwards.
        if (huboAlgunRebote) {
            int movimientosDeMasAlValidarMovimiento = futurosHastaSumaOFin.Count;
            FuturoCasillas futuroFinal = futurosHastaSumaOFin [movimientosDeMasAlValidarMovimiento - 1];
            futuroIman = futuroFinal;


            imanCambiaraTablero = true;
            ActualizarTableroConFuturoDejandoPiezasBien (movimientosDeMasAlValidarMovimiento);

            for (int c = 0; c < 6; c++) {
                fichas [c, futuro.columna].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnMovimiento;
            }

            GuardarFuturicoActual (futuroFinal);

            imanCambiaraTablero = false;
            heActualizadoTableroConFuturoDejandoPiezasBien = false;

            futuroActual = futuroSiguiente (FuturoCasillas.DireccionMovimiento.abajo, futuro.columna);
            futuroIman = new FuturoCasillas (futuroActual);
            ReiniciarFuturicoActual ();
            ultimaPosicionRaton = DamePosicionDedoGanador ();
            deltaObjetivoY = 0;
            deltaObjetivoX = 0;
            libertadesMovimientoCalculadas = false;
        }
    }

    /// <summary>
    /// Free drag upwards of column futuro.columna. Freedoms are read at index 5 - c, and the caps
    /// are positive multiples of casillaOffsetV.
    /// </summary>
    void AplicarDeltaArribaSinFusionesNiSumas () {
        Ficha [,] fichas = GeneradorTablero.instance.casillas;
        var futuro = futuroActual;
        if (posicionesIniciales == null) {
            posicionesIniciales = new Vector3[6];
            for (int i = 0; i < 6; i++) {
                posicionesIniciales [i] = fichas [i, futuro.columna].transform.position;
            }

            posicionesImanSiVolvemos = (Vector3[])posicionesIniciales.Clone ();
            posicionesImanSiAvanzamos = (Vector3[])posicionesIniciales.Clone ();
        }

        bool huboAlgunRebote = false; // pa resetear futuros o no
        for (int c = 0; c < 6; c++) {
            if (libertadesMovimiento [(5 - c)] <= 0) {
                continue;
            }
            float distanciaParaCasillaVecina = libertadesMovimiento [(5 - c)] * GeneradorTablero.casillaOffsetV;

            float py = posicionesIniciales [c].y;
            float deltaPretendido = deltaObjetivoY;
            float py2 = py + deltaPretendido;
            float deltaFinal = deltaObjetivoY;

            // In the arcade scene, when ultimaColumna equals columnaCaidaActual - 1 and a new
            // piece exists, the target y is limited to the centered y of board position [1, 0].
            // The freedom clamp below runs afterwards and recomputes py2 from py, so when it
            // applies it overrides this limit.
            if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade && ultimaColumna == columnaCaidaActual - 1 && nuevaPieza != null) {
                py2 = Mathf.Min (py2, GeneradorTablero.instance.posicionesFichasBienCentraditas[1, 0].y);
            }

            if (deltaObjetivoY > distanciaParaCasillaVecina) {
                deltaFinal = distanciaParaCasillaVecina;
                py2 = py + deltaFinal;

                if ((5 - c) == posicionClaveLibertadesMovimiento) {
                    huboAlgunRebote = true;
                }
            }



            // py2 below py means the drag turned downwards: the column is reset and a downward
            // future replaces the current one.
            if (py2 < py) {
                for (int c2 = 0; c2 < 6; c2++) {
                    ResetearFicha (fichas [c2, futuro.columna], posicionesIniciales [c2]);
                    fichas [c2, futuro.columna].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnMovimiento;
                }

                futuroActual = futuroSiguiente (FuturoCasillas.DireccionMovimiento.abajo, futuro.columna);
                libertadesMovimientoCalculadas = false;
                ReiniciarFuturicoActual ();
                break;
            } else {
                fichas [c, futuro.columna].transform.position = new Vector3 (fichas [c, futuro.columna].transform.position.x, py2, fichas [c, futuro.columna].transform.position.z);
            }
        }

        if (huboAlgunRebote) {
            int movimientosDeMasAlValidarMovimiento = futurosHastaSumaOFin.Count;
            FuturoCasillas futuroFinal = futurosHastaSumaOFin [movimientosDeMasAlValidarMovimiento - 1];
            futuroIman = futuroFinal;

            imanCambiaraTablero = true;
            ActualizarTableroConFuturoDejandoPiezasBien (movimientosDeMasAlValidarMovimiento);

            for (int c = 0; c < 6; c++) {
                fichas [c, futuro.columna].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnMovimiento;
            }

            GuardarFuturicoActual (futuroFinal);

            imanCambiaraTablero = false;
            heActualizadoTableroConFuturoDejandoPiezasBien = false;

            // Arcade only: after the commit, both falling-piece flags are cleared on all six rows
            // of ultimaColumna, a column that can differ from futuro.columna.
            if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade) {
                for (int i = 0; i < 6; i++) {
                    instance.datosTablero [i, ultimaColumna].fichaQueCaeDetenidaParaMovimientoVerticalTerminando = false;
                    instance.datosTablero [i, ultimaColumna].fichaQueHaCaidoMientrasEstabaMoviendo = false;
                }
            }

            futuroActual = futuroSiguiente (FuturoCasillas.DireccionMovimiento.arriba, futuro.columna);
            futuroIman = new FuturoCasillas (futuroActual);
            ReiniciarFuturicoActual ();
            ultimaPosicionRaton = DamePosicionDedoGanador ();
            deltaObjetivoY = 0;
            deltaObjetivoX = 0;
            libertadesMovimientoCalculadas = false;
        }
    }








    /// <summary>
    /// Animated drag to the right of row futuro.fila, driven by the type each cell has in
    /// futuroActual. rDeltaPretendido is the drag as a fraction of one cell, clamped to 0..1.
    /// Eaters play their frames and shrink their victim, fusions squash, sticking pieces compress
    /// against their neighbours, and normal pieces slide. Past a quarter cell the magnet is armed,
    /// and past one full cell with changes the game moves to end of movement.
    /// </summary>
    void AplicarDeltaDerecha (FuturoCasillas futuro) {
        Ficha [,] fichas = GeneradorTablero.instance.casillas;
        if (posicionesIniciales == null) {
            posicionesIniciales = new Vector3[6];
            for (int i = 0; i < 6; i++) {
                posicionesIniciales [i] = fichas [futuro.fila, i].transform.position;
            }

            posicionesImanSiVolvemos = (Vector3[])posicionesIniciales.Clone ();
            posicionesImanSiAvanzamos = (Vector3[])posicionesIniciales.Clone ();
        }
        for (int c = 0; c < 6; c++) {
            if (futuroActual.tiposMovimiento [c] == FuturoCasillas.TipoMovimiento.nulo) {
                continue;
            }

            float px = posicionesIniciales [c].x;
            float deltaPretendido = deltaObjetivoX;
            float px2 = px + deltaPretendido;

            // For example, a drag of half of casillaOffsetH gives 0.5, and a leftward drag gives
            // 0.
            float rDeltaPretendido = deltaObjetivoX / GeneradorTablero.casillaOffsetH;
            rDeltaPretendido = Mathf.Max (rDeltaPretendido, 0);
            rDeltaPretendido = Mathf.Min (rDeltaPretendido, 1);
            // The eating animation runs only if the piece has one for this direction; otherwise it
            // moves like any other piece.
            if (futuroActual.tiposMovimiento [c] == FuturoCasillas.TipoMovimiento.comer) {
                Ficha ficha = fichas [futuro.fila, c];
                string nombreBaseAnimacion = ficha.NombreBaseAnimacionComer (FuturoCasillas.DireccionMovimiento.derecha);
                if (nombreBaseAnimacion != null) {
                    
                    ficha.PonerFrameAnimacionComerSegunDelta (rDeltaPretendido, FuturoCasillas.DireccionMovimiento.derecha);

                    SpriteRenderer rendererFicha = ficha.GetComponent<SpriteRenderer> ();
                    // The sprite is flipped for rightward eating and drawn at sorting order 3.
                    rendererFicha.flipX = true;
                    rendererFicha.sortingOrder = 3;

                    // The victim is the piece to the right, so this assumes the eater is not in
                    // column 5.
                    int posC2 = c + 1;
                    var f2 = fichas [futuro.fila, posC2];
                    // The victim keeps full scale up to 0.4. From 0.4 to 0.6 its scale is 2 - 2.5
                    // * r: 1.0 at 0.4, 0.75 at 0.5 and 0.5 at 0.6. The zero-scale check runs last,
                    // so it wins wherever it applies.
                    if (rDeltaPretendido <= 0.4f) {
                        f2.transform.localScale = Vector3.one;
                    }
                    if (rDeltaPretendido > 0.4f && rDeltaPretendido < 0.6f) {
                        float escalado = (-rDeltaPretendido) * 2.4999998f + 0.5f + 1.4999999f;
                        f2.transform.localScale = new Vector3 (escalado, escalado, escalado);
                    }
                    if (rDeltaPretendido > deltaParaSerEscaladoACeroCuandoNosComen) {
                        f2.transform.localScale = Vector3.zero;
                    }
                }
            }
            if (futuroActual.tiposMovimiento [c] == FuturoCasillas.TipoMovimiento.fusion) {
                Ficha ficha = fichas [futuro.fila, c];

                bool fusionActivada = rDeltaPretendido > 0.4f;

                if (fusionActivada) {
                    // Lerp's t is r - 0.4, which only reaches 0.6 at a full drag. So the x squash
                    // goes at most 60% of the way from 1 to its target; at r = 0.9, t is 0.5 and
                    // the scale sits halfway.
                    float escalado = Mathf.Lerp (1, factorEscalaChafarX * ficha.MiMultiplicadorEscalaChafar (), rDeltaPretendido - 0.4f);
                    ficha.transform.localScale = new Vector3 (escalado, 1, 1);
                }
            }
            // Normal and eating pieces get a magnet target one cell to the right. Other types keep
            // their starting x as the magnet target.
            float delatRebote = 0;
            if ((futuroActual.tiposMovimiento [c] == FuturoCasillas.TipoMovimiento.normal || futuroActual.tiposMovimiento [c] == FuturoCasillas.TipoMovimiento.comer)) {
                delatRebote = GeneradorTablero.casillaOffsetH;
            }

            float desplazamiento = px2 - px;
            // 0.2155125 is a quarter of the 0.86205 full-cell move. Each cell that reaches this
            // loop overwrites imanCambiaraTablero, so the last processed cell decides its value.
            if (desplazamiento > 0.2155125f /* movimiento de casilla entera es 172f * 0.9 / 447  = 0.86205 */) {
                futuroIman = new FuturoCasillas (futuroActual);
                imanCambiaraTablero = true;
                posicionesImanSiAvanzamos [c] = new Vector3 (posicionesIniciales [c].x + delatRebote, fichas [futuro.fila, c].transform.position.y, fichas [futuro.fila, c].transform.position.z);
            } else {
                imanCambiaraTablero = false;
            }

            // More than one full cell with the future changing something ends the movement. The
            // break leaves the remaining cells where they were this frame.
            if (deltaObjetivoX > GeneradorTablero.casillaOffsetH && futuroActual.algunCambio) {
                estadoPartidaActual = EstadoPartida.EstadoPartidaFinMovimiento;
                break;
            }
            // A leftward drag resets the row and swaps in a left future.
            if (px2 < px) { // surgieron movimientos inesperados, como explosiones.

                for (int c2 = 0; c2 < 6; c2++) {
                    ResetearFicha (fichas [futuro.fila, c2], posicionesIniciales [c2]);
                    fichas [futuro.fila, c2].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnMovimiento;
                }
                futuroActual = futuroSiguiente (FuturoCasillas.DireccionMovimiento.izquierda, futuro.fila);
                ReiniciarFuturicoActual ();

                break;
            }
            if (futuroActual.tiposMovimiento [c] == FuturoCasillas.TipoMovimiento.pegarse || futuroActual.tiposMovimiento [c] == FuturoCasillas.TipoMovimiento.fusion  || futuroActual.tiposMovimiento [c] == FuturoCasillas.TipoMovimiento.victima) {



                // When the piece on the left is eating, this piece waits. In the first stretch it
                // compresses as usual. In the middle stretch it follows its own formula, and after
                // 0.6 it stays where it is.
                bool esperarAplastamientoPorQueEstoyComiendoAlVacio = false;
                if (c != 0) {
                    var tipoPieza = futuroActual.tiposMovimiento [c - 1];
                    esperarAplastamientoPorQueEstoyComiendoAlVacio = tipoPieza == FuturoCasillas.TipoMovimiento.comer;  
                }
                bool enTramoMedio = rDeltaPretendido > 0.4f && rDeltaPretendido < 0.6f;
                bool enPrimerTramo = rDeltaPretendido < 0.4f;
                bool noHaAcabadoElAplaste = rDeltaPretendido > 0.4f;


                if (!esperarAplastamientoPorQueEstoyComiendoAlVacio || enPrimerTramo) {

                    // contador counts this cell plus the run of non-null cells to its right,
                    // stopping at the first null. For example, at c = 3 with cells 4 and 5
                    // non-null it is 3, allowing 0.39 of compression.
                    int contador = 1;
                    for (int c2 = 1; c2 <= 5 - c; c2++) {
                        if (futuroActual.tiposMovimiento [c + c2] != FuturoCasillas.TipoMovimiento.nulo) {
                            contador++;
                        } else {
                            break;
                        }
                    }
                        
                    bool fusionConMovimiento = futuroActual.tiposMovimiento [c] == FuturoCasillas.TipoMovimiento.fusion;
                    float deltaCasillaChafada = 0.13f * contador;


                    float posicionChafadaX = posicionesIniciales [c].x + deltaCasillaChafada;
                    // Once the drag passes the compressed limit, the piece is held there and shows
                    // its squashed sprite; before that it shows the basic one.
                    if (px2 > posicionChafadaX) { // como es primera posición tiene que sumar
                        
                        px2 = posicionChafadaX;
                        fichas [futuro.fila, c].PonerSpriteAplastadoSegunFicha (fusionConMovimiento);
                    } else {
                        fichas [futuro.fila, c].PonerSpriteBasicoSegunFicha ();
                    }
                } else if (esperarAplastamientoPorQueEstoyComiendoAlVacio && enTramoMedio) {
                    // x is start + 0.13 - (2r - 0.8): +0.13 at r = 0.4, -0.07 at 0.5 and -0.27 at
                    // 0.6, so the piece springs back left across the middle stretch.
                    float desplazamientoEnTramoMedio = (rDeltaPretendido * 1.9999999f - 0.79999995f) * -1f;
                    px2 = posicionesIniciales [c].x + 0.13f + desplazamientoEnTramoMedio;
                } else {
                    // Outside those stretches, the piece keeps its current x.
                    px2 = fichas [futuro.fila, c].transform.position.x;
                }
                if (futuroActual.tiposMovimiento [c] == FuturoCasillas.TipoMovimiento.fusion) {
                    if (noHaAcabadoElAplaste) {
                        // repetidores counts the consecutive neighbours to the right with the same
                        // valor. The extra slide is paso * (1 + 2 * repetidores), eased in with t
                        // = r - 0.4; one repeat gives three steps.
                        int repetidores = 0;
                        for (int c2 = 1; c2 <= 5 - c; c2++) {
                            int valorFichaPrincipal = fichas [futuro.fila, c].casillica.valor;
                            int valorFichaVecina = fichas [futuro.fila, c + c2].casillica.valor;
                            if (valorFichaPrincipal == valorFichaVecina) {
                                repetidores++;
                            } else {
                                break;
                            }
                        }
                        float chafesSumadosAParteDeMi = 0.9f;
                        float mimultiplicador = fichas [futuro.fila, c].MiMultiplicadorEscalaChafar ();
                        float pasoFusion = deltaCompensarEscaladoChafarEnPuntoFusionH / mimultiplicador * chafesSumadosAParteDeMi;
                        float deltaFusion = pasoFusion + 2 * repetidores * pasoFusion;
                        float deltaEscaladoFusionHacia0 = Mathf.Lerp (0f, deltaFusion, rDeltaPretendido - 0.4f);
                        px2 += deltaEscaladoFusionHacia0;
                    }
                }
            }

            // When the future has fusions and all of them have a valorFusion below 3, normal
            // pieces slide at most half a cell. 0.431025 is half of 0.86205, and this overrides
            // any earlier px2 for those pieces.
            int valorFusionMaximo = 0;
            foreach (var fusion in futuro.fusiones) {
                valorFusionMaximo = Mathf.Max (fusion.valorFusion, valorFusionMaximo);
            }
            bool hayFusionesDeMenosDeTres = futuro.fusiones.Count > 0 && valorFusionMaximo < 3;
            if (futuroActual.tiposMovimiento [c] == FuturoCasillas.TipoMovimiento.normal && hayFusionesDeMenosDeTres) {
                float deltaEscaladoFusionHacia0 = Mathf.Lerp (0f, 0.431025f, rDeltaPretendido);
                px2 = px + deltaEscaladoFusionHacia0;
            }

            // The computed x is written back, keeping the current y and z.
            fichas [futuro.fila, c].transform.position = new Vector3 (px2, fichas [futuro.fila, c].transform.position.y, fichas [futuro.fila, c].transform.position.z);
        }
    }

    /// <summary>
    /// Mirror of AplicarDeltaDerecha for a leftward drag. Types are read at 5 - c while positions,
    /// pieces and victims use c. rDeltaPretendido uses -deltaObjetivoX. Unlike the right-hand
    /// version, the reversal check comes before the end-of-movement check.
    /// </summary>
    void AplicarDeltaIzquierda (FuturoCasillas futuro) {
        Ficha [,] fichas = GeneradorTablero.instance.casillas;
        if (posicionesIniciales == null) {
            posicionesIniciales = new Vector3[6];
            for (int i = 0; i < 6; i++) {
                posicionesIniciales [i] = fichas [futuro.fila, i].transform.position;
            }
            posicionesImanSiVolvemos = (Vector3[])posicionesIniciales.Clone ();
            posicionesImanSiAvanzamos = (Vector3[])posicionesIniciales.Clone ();
        }
        for (int c = 0; c < 6; c++) {
            if (futuroActual.tiposMovimiento [5 - c] == FuturoCasillas.TipoMovimiento.nulo) {
                continue;
            }

            float px = posicionesIniciales [c].x;
            float deltaPretendido = deltaObjetivoX;
            float px2 = px + deltaPretendido;

            float rDeltaPretendido = -deltaObjetivoX / GeneradorTablero.casillaOffsetH;
            rDeltaPretendido = Mathf.Max (rDeltaPretendido, 0);
            rDeltaPretendido = Mathf.Min (rDeltaPretendido, 1);

            if (futuroActual.tiposMovimiento [5 - c] == FuturoCasillas.TipoMovimiento.comer) {
                Ficha ficha = fichas [futuro.fila, c];
                // miramos si tenemos anim de comer
                string nombreBaseAnimacion = ficha.NombreBaseAnimacionComer (FuturoCasillas.DireccionMovimiento.izquierda);
                if (nombreBaseAnimacion != null) {
                    ficha.PonerFrameAnimacionComerSegunDelta (rDeltaPretendido, FuturoCasillas.DireccionMovimiento.izquierda);

                    SpriteRenderer rendererFicha = ficha.GetComponent<SpriteRenderer> ();
                    rendererFicha.sortingOrder = 3;

                    // The victim is the piece at c - 1, so this assumes the eater is not in column
                    // 0. The sprite is not flipped for this direction.
                    int posC2 = c - 1;
                    var f2 = fichas [futuro.fila, posC2];
                    if (rDeltaPretendido <= 0.4f) {
                        f2.transform.localScale = Vector3.one;
                    }
                    if (rDeltaPretendido > 0.4f && rDeltaPretendido < 0.6f) {
                        float escalado = (-rDeltaPretendido) * 2.4999998f + 0.5f + 1.4999999f;
                        f2.transform.localScale = new Vector3 (escalado, escalado, escalado);
                    }
                    if (rDeltaPretendido > deltaParaSerEscaladoACeroCuandoNosComen) {
                        f2.transform.localScale = Vector3.zero;
                    }
                }
            }
            if (futuroActual.tiposMovimiento [5 - c] == FuturoCasillas.TipoMovimiento.fusion) {
                Ficha ficha = fichas [futuro.fila, c];

                bool fusionActivada = rDeltaPretendido > 0.4f;

                if (fusionActivada) {
                    float escalado = Mathf.Lerp (1, factorEscalaChafarX * ficha.MiMultiplicadorEscalaChafar (), rDeltaPretendido - 0.4f);
                    ficha.transform.localScale = new Vector3 (escalado, 1, 1);
                }
            }

            float delatRebote = 0;
            if ((futuroActual.tiposMovimiento [5 - c] == FuturoCasillas.TipoMovimiento.normal || futuroActual.tiposMovimiento [5 - c] == FuturoCasillas.TipoMovimiento.comer)) {
                delatRebote = -GeneradorTablero.casillaOffsetH;
            }

            float desplazamiento = px2 - px;
            // A negative quarter-cell displacement arms the magnet, with a target one cell to the
            // left for normal and eating pieces.
            if (desplazamiento < -0.2155125f /* movimiento de casilla entera es 172f * 0.9 / 447  = 0.86205  0.431025 /2*/) {
                futuroIman = new FuturoCasillas (futuroActual);
                imanCambiaraTablero = true;
                posicionesImanSiAvanzamos [c] = new Vector3 (posicionesIniciales [c].x + delatRebote, fichas [futuro.fila, c].transform.position.y, fichas [futuro.fila, c].transform.position.z);
            } else {
                imanCambiaraTablero = false;
            }

            // A rightward drag resets the row and swaps in a right future.
            if (px2 > px) { // surgieron movimientos inesperados, como explosiones.

                for (int c2 = 0; c2 < 6; c2++) {
                    ResetearFicha (fichas [futuro.fila, c2], posicionesIniciales [c2]);
                    fichas [futuro.fila, c2].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnMovimiento;
                }
                futuroActual = futuroSiguiente (FuturoCasillas.DireccionMovimiento.derecha, futuro.fila);
                ReiniciarFuturicoActual ();

                break;
            }
            // More than one full cell to the left with changes ends the movement.
            if (deltaObjetivoX < -GeneradorTablero.casillaOffsetH && futuroActual.algunCambio) {
                estadoPartidaActual = EstadoPartida.EstadoPartidaFinMovimiento;
                break;
            }
            if (futuroActual.tiposMovimiento [5 - c] == FuturoCasillas.TipoMovimiento.pegarse || futuroActual.tiposMovimiento [5 - c] == FuturoCasillas.TipoMovimiento.fusion || futuroActual.tiposMovimiento [5 - c] == FuturoCasillas.TipoMovimiento.victima) {


                bool esperarAplastamientoPorQueEstoyComiendoAlVacio = false;
                // The neighbour checked is the type at 4 - c, the index just below this cell's 5 -
                // c.
                if (c != 5) { // comparar con el movimiento anterior
                    var tipoPieza = futuroActual.tiposMovimiento [4 - c];
                    esperarAplastamientoPorQueEstoyComiendoAlVacio = tipoPieza == FuturoCasillas.TipoMovimiento.comer;  
                }
                bool enTramoMedio = rDeltaPretendido > 0.4f && rDeltaPretendido < 0.6f;
                bool enPrimerTramo = rDeltaPretendido < 0.4f;
                bool noHaAcabadoElAplaste = rDeltaPretendido > 0.4f;


                if (!esperarAplastamientoPorQueEstoyComiendoAlVacio || enPrimerTramo) {


                    // This counts the run of non-null types from index 6 - c upwards, at most c
                    // entries. For example, at c = 2 it checks indices 4 and 5.
                    int contador = 1;
                    for (int c2 = 0; c2 < c; c2++) {
                        if (futuroActual.tiposMovimiento [6 - c + c2] != FuturoCasillas.TipoMovimiento.nulo) {
                            contador++;
                        } else {
                            break;
                        }
                    }



                    bool fusionConMovimiento = futuroActual.tiposMovimiento [5 - c] == FuturoCasillas.TipoMovimiento.fusion;
                    float deltaCasillaChafada = -0.13f * contador; // Debe ser negativo


                    float posicionChafadaX = posicionesIniciales [c].x + deltaCasillaChafada;
                    // Moving left, the piece is held once it goes below the compressed limit.
                    if (px2 < posicionChafadaX) {
                        
                        px2 = posicionChafadaX;
                        fichas [futuro.fila, c].PonerSpriteAplastadoSegunFicha (fusionConMovimiento);
                    } else {
                        fichas [futuro.fila, c].PonerSpriteBasicoSegunFicha ();
                    }
                } else if (esperarAplastamientoPorQueEstoyComiendoAlVacio && enTramoMedio) {
                    // x is start - 0.13 + (2r - 0.8), so at r = 0.5 the piece sits 0.07 right of
                    // its start.
                    float desplazamientoEnTramoMedio = rDeltaPretendido * 1.9999999f - 0.79999995f;
                    px2 = posicionesIniciales [c].x - 0.13f + desplazamientoEnTramoMedio;
                } else {
                    px2 = fichas [futuro.fila, c].transform.position.x;
                }
                if (futuroActual.tiposMovimiento [5 - c] == FuturoCasillas.TipoMovimiento.fusion) {
                    if (noHaAcabadoElAplaste) {
                        // Repeats are counted through the neighbours at c - 1, c - 2 and so on,
                        // stopping at the first different valor.
                        int repetidores = 0;
                        for (int c2 = 0; c2 < c; c2++) {
                            int valorFichaPrincipal = fichas [futuro.fila, c].casillica.valor;
                            int valorFichaVecina = fichas [futuro.fila, c - 1 - c2].casillica.valor;
                            if (valorFichaPrincipal == valorFichaVecina) {
                                repetidores++;
                            } else {
                                break;
                            }
                        }
                        float chafesSumadosAParteDeMi = 0.9f;
                        float mimultiplicador = fichas [futuro.fila, c].MiMultiplicadorEscalaChafar ();
                        float pasoFusion = deltaCompensarEscaladoChafarEnPuntoFusionH / mimultiplicador * chafesSumadosAParteDeMi;
                        float deltaFusion = pasoFusion + 2 * repetidores * pasoFusion;
                        float deltaEscaladoFusionHacia0 = Mathf.Lerp (0f, -deltaFusion, rDeltaPretendido - 0.4f);
                        px2 += deltaEscaladoFusionHacia0;
                    }
                }
            }

            int valorFusionMaximo = 0;
            foreach (var fusion in futuro.fusiones) {
                valorFusionMaximo = Mathf.Max (fusion.valorFusion, valorFusionMaximo);
            }
            bool hayFusionesDeMenosDeTres = futuro.fusiones.Count > 0 && valorFusionMaximo < 3;
            if (futuroActual.tiposMovimiento [5 - c] == FuturoCasillas.TipoMovimiento.normal && hayFusionesDeMenosDeTres) {
                // Normal pieces are limited to half a cell to the left when every fusion's
                // valorFusion is below 3.
                float deltaEscaladoFusionHacia0 = Mathf.Lerp (0f, -0.431025f, rDeltaPretendido);
                px2 = px + deltaEscaladoFusionHacia0;
            }

            fichas [futuro.fila, c].transform.position = new Vector3 (px2, fichas [futuro.fila, c].transform.position.y, fichas [futuro.fila, c].transform.position.z);
        }
    }
}
