/*
 * Handles dragging one row or column of the 6x6 board. On the first drag frame,
 * DesplazarSegunMovimiento fixes the direction and the line, and gets the predicted result from
 * PuzzleManager as futuroActual. For a move with no fusion or sum, it also builds a chain of
 * step-by-step predictions so the line can be dragged several cells. FinMovimiento moves the six
 * pieces by Time.deltaTime on each call, toward either their advanced or their starting positions,
 * and when they arrive it commits the chosen prediction. The fields ultimaFila and ultimaColumna
 * (one of them set to -1), futuroActual, futuroIman and the libertades arrays carry state between
 * these calls, and ResetearFlagsParaSiguienteMovimiento clears them for the next gesture.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public partial class GameScene : MonoBehaviour {

	/// <summary>
	/// For each column, looks at the predicted result of moving it both ways and sets the idle type
	/// of each piece involved, so pieces look toward their partner. Each assignment is followed by
	/// DetenerIdleActual so the new idle takes effect. The second direction's marks are written
	/// last, so they win on any shared cell.
	/// </summary>
	void ActualizarTipoIdlesDelTableroObservandoColumnas(){
		Ficha[,] casillas = GeneradorTablero.instance.casillas;
		for (int i = 0; i<6; i++){
			FuturoCasillas fc = PuzzleManager.instance.futuroSiMuevoColumna(i, true);
			foreach(FuturoCasillas.Fusion f in fc.fusiones){
				// A fusion of valorFusion pieces ends at f.indice: that piece looks up, the
				// valorFusion-2 pieces below it look both ways, and the lowest looks down. For
				// example, indice 4 and valorFusion 3 give [4] up, [3] both ways, [2] down.
				casillas[f.indice, i].MiTipoIdle = Ficha.TipoIdle.TipoIdleMiroArribaEnFusion;
				casillas[f.indice, i].DetenerIdleActual();
				for (int j = 0; j < f.valorFusion-2; j++){
					casillas[f.indice-j-1, i].MiTipoIdle = Ficha.TipoIdle.TipoIdleMiroArribaAbajoEnFusion;
					casillas[f.indice-j-1, i].DetenerIdleActual();
				}
				casillas[f.indice-(f.valorFusion-1), i].MiTipoIdle = Ficha.TipoIdle.TipoIdleMiroAbajoEnFusion;
				casillas[f.indice-(f.valorFusion-1), i].DetenerIdleActual();
			}
			foreach(FuturoCasillas.Suma s in fc.sumas){
				casillas[s.indice, i].MiTipoIdle = Ficha.TipoIdle.TipoIdleMiroArribaEnSuma;
				casillas[s.indice, i].DetenerIdleActual();
				casillas[s.indice-1, i].MiTipoIdle = Ficha.TipoIdle.TipoIdleMiroAbajoEnSuma;
				casillas[s.indice-1, i].DetenerIdleActual();
			}
			FuturoCasillas fc2 = PuzzleManager.instance.futuroSiMuevoColumna(i, false);
			foreach(FuturoCasillas.Fusion f in fc2.fusiones){
				// The second prediction counts indices from the other end, so 5-f.indice mirrors
				// them. For example, indice 2 and valorFusion 3 give [3] down, [4] both ways, [5]
				// up.
				casillas[5-f.indice, i].MiTipoIdle = Ficha.TipoIdle.TipoIdleMiroAbajoEnFusion;
				casillas[5-f.indice, i].DetenerIdleActual();
				for (int j = 0; j < f.valorFusion-2; j++){
					casillas[6-f.indice+j, i].MiTipoIdle = Ficha.TipoIdle.TipoIdleMiroArribaAbajoEnFusion;
					casillas[6-f.indice+j, i].DetenerIdleActual();
				}
				casillas[5-f.indice+(f.valorFusion-1), i].MiTipoIdle = Ficha.TipoIdle.TipoIdleMiroArribaEnFusion;
				casillas[5-f.indice+(f.valorFusion-1), i].DetenerIdleActual();
			}
			foreach(FuturoCasillas.Suma s in fc2.sumas){
				// A sum joins two neighbours: [5-indice] looks down and [6-indice] looks up.
				casillas[5-s.indice, i].MiTipoIdle = Ficha.TipoIdle.TipoIdleMiroAbajoEnSuma;
				casillas[5-s.indice, i].DetenerIdleActual();
				casillas[6-s.indice, i].MiTipoIdle = Ficha.TipoIdle.TipoIdleMiroArribaEnSuma;
				casillas[6-s.indice, i].DetenerIdleActual();
			}
		}

	}

	/// <summary>
	/// Resets every cell to the default idle and then applies the row pass followed by the column
	/// pass, so column marks override row marks on the same cell. The default reset does not call
	/// DetenerIdleActual.
	/// </summary>
	public void ActualizarTipoIdlesDelTablero(){
		Ficha[,] casillas = GeneradorTablero.instance.casillas;
		for (int i = 0; i < 6; i++){
			for (int j = 0; j < 6; j++){
				casillas[i,j].MiTipoIdle = Ficha.TipoIdle.TipoIdleDefault;
			}
		}
		ActualizarTipoIdlesDelTableroObservandoFilas();
		ActualizarTipoIdlesDelTableroObservandoColumnas();
	}



	/// <summary>
	/// Clears the per-gesture state. Setting futuroActual to null makes the next
	/// DesplazarSegunMovimiento choose the direction again, and -1 in dedoGanador marks that no
	/// finger has been chosen.
	/// </summary>
	void ResetearFlagsParaSiguienteMovimiento(){
		heCopiadoDatosAntesGravedad = false;
		moviendoRaton = false;
		heReiniciadoAnimacionesAlEmpezarAMover = false;
		futuroActual = null;
		fichasQueSeFusionanEnFuturoActualCalculadas = false;
		heActualizadoTableroConFuturoDejandoPiezasBien = false;
		turnoDeSumasEnAnimacionesMolonas = false;
		fusionesIndicadas[0] = false;
		fusionesIndicadas[1] = false;
		libertadesMovimientoCalculadas = false;
		deltaObjetivoX = 0;
		deltaObjetivoY = 0;
		dedos.Clear();
		dedoGanador.columna = -1;
		dedoGanador.fila = -1;
		sonidoFlipIndicado = false;

	}

	/// <summary>
	/// Commits the drag. If futuroIman was chosen and changes something, it is written to the board
	/// and the last frame of the eat animation is applied. In every case, the six pieces of the
	/// moved line are put back at their starting positions.
	/// </summary>
	void ActualizarTableroConFuturoDejandoPiezasBien(int movimientos = 1){
		Ficha[,] casillas = GeneradorTablero.instance.casillas;
		if (ultimaColumna != -1){
			if (imanCambiaraTablero && futuroIman.algunCambio){
				// The board data is updated first, and the pieces are then reset to
				// posicionesIniciales, so the sprites show the new cell contents at their usual
				// slots.
				PuzzleManager.instance.ActualizarTableroConFuturo(futuroIman);
				for (int i = 0; i < 6; i++){
					ResetearFicha(casillas[i, ultimaColumna], posicionesIniciales[i]);
				}

				PuzzleManager.instance.PonerUltimoFrameAnimacionComerDondeToqueSegunFuturo(futuroIman);

			}else{
				for (int i = 0; i < 6; i++){
					ResetearFicha(casillas[i, ultimaColumna], posicionesIniciales[i]);
				}
				// In arcade mode, a cancelled column drag also clears the falling flags of that
				// column in datosTablero.
				if(GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade){
					for (int i = 0; i < 6; i++){
						instance.datosTablero[i, ultimaColumna].fichaQueCaeDetenidaParaMovimientoVerticalTerminando = false;
						instance.datosTablero[i, ultimaColumna].fichaQueHaCaidoMientrasEstabaMoviendo = false;
					}
				}
			}
		}else{
			if (imanCambiaraTablero && futuroIman.algunCambio){
				PuzzleManager.instance.ActualizarTableroConFuturo(futuroIman);
				for (int j = 0; j < 6; j++){
					ResetearFicha(casillas[ultimaFila, j], posicionesIniciales[j]);
				}
				PuzzleManager.instance.PonerUltimoFrameAnimacionComerDondeToqueSegunFuturo(futuroIman);
			}else{
				for (int j = 0; j < 6; j++){
					ResetearFicha(casillas[ultimaFila, j], posicionesIniciales[j]);
				}
			}
		}
		// Arcade mode and gravity boards also refresh the stored board data after the commit.
		if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade || GeneradorTablero.instance.gravedad){
			ActualizarDatosDelTablero();
		}
	}

	/// <summary>
	/// Sets the target of slot i to its starting position moved along the drag axis by
	/// deltaPosicionImanSiAvanzamos times the smaller of the requested advance and that slot's
	/// freedom. For example, an advance of 2 with libertadesMovimiento = 1 moves the piece one
	/// cell. Leftward and upward moves read the freedom array mirrored as 5-i. Right and up add to
	/// the coordinate, while left and down subtract.
	/// </summary>
	void DefinirPosicionesFinalesImanParaMovimientoLibre(int iAvanzeEnCasillas, float deltaPosicionImanSiAvanzamos){
		Ficha[,] casillas = GeneradorTablero.instance.casillas;
		switch (futuroActual.tipoMov){
			case FuturoCasillas.DireccionMovimiento.derecha:
				for (int i = 0; i < 6; i++){
					int iAvanzeEnCasillasAgent = Mathf.Min(iAvanzeEnCasillas, libertadesMovimiento[i]);
					posicionesImanSiAvanzamos[i] = new Vector3(posicionesIniciales[i].x + (deltaPosicionImanSiAvanzamos*iAvanzeEnCasillasAgent), casillas[futuroActual.fila, i].transform.position.y, casillas[futuroActual.fila, i].transform.position.z);
				}
				break;
			case FuturoCasillas.DireccionMovimiento.izquierda:
				for (int i = 0; i < 6; i++){
					int iAvanzeEnCasillasAgent = Mathf.Min(iAvanzeEnCasillas, libertadesMovimiento[5-i]);
					posicionesImanSiAvanzamos[i] = new Vector3(posicionesIniciales[i].x - (deltaPosicionImanSiAvanzamos*iAvanzeEnCasillasAgent), casillas[futuroActual.fila, i].transform.position.y, casillas[futuroActual.fila, i].transform.position.z);
				}
				break;
			case FuturoCasillas.DireccionMovimiento.arriba:
				for (int i = 0; i < 6; i++){
					int iAvanzeEnCasillasAgent = Mathf.Min(iAvanzeEnCasillas, libertadesMovimiento[5-i]);
					posicionesImanSiAvanzamos[i] = new Vector3(casillas[i, futuroActual.columna].transform.position.x, posicionesIniciales[i].y + (deltaPosicionImanSiAvanzamos*iAvanzeEnCasillasAgent), casillas[i, futuroActual.columna].transform.position.z);
				}
				break;
			case FuturoCasillas.DireccionMovimiento.abajo:
				for (int i = 0; i < 6; i++){
					int iAvanzeEnCasillasAgent = Mathf.Min(iAvanzeEnCasillas, libertadesMovimiento[i]);
					posicionesImanSiAvanzamos[i] = new Vector3(casillas[i, futuroActual.columna].transform.position.x, posicionesIniciales[i].y - (deltaPosicionImanSiAvanzamos*iAvanzeEnCasillasAgent), casillas[i, futuroActual.columna].transform.position.z);
				}
				break;
		}
	}


	//@return termina el movimiento
	bool FinMovimiento(){
		// Returns true once every tracked piece of the line is within 0.001 of its target. Because
		// that check uses the position before this call's step, true comes on the call after
		// arrival.
		Ficha[,] casillas = GeneradorTablero.instance.casillas;
		bool hayFusion = futuroActual.fusiones.Count > 0||futuroActual.sumas.Count>0;
		bool movimientoLibre = !hayFusion && futuroActual.algunCambio;
		int iAvanzeEnCasillas = 1;
		if (movimientoLibre){
			float iAvanceEnCasillas = 0;
			float deltaPosicionImanSiAvanzamos = 0;
			if (ultimaColumna != -1){
				// Turns the drag distance into cells along the locked axis, using the vertical
				// offset for columns and the horizontal offset for rows.
				iAvanceEnCasillas = Mathf.Abs(deltaObjetivoY/GeneradorTablero.casillaOffsetV);
				deltaPosicionImanSiAvanzamos = GeneradorTablero.casillaOffsetV;
			}else{
				iAvanceEnCasillas = Mathf.Abs(deltaObjetivoX/GeneradorTablero.casillaOffsetH);
				deltaPosicionImanSiAvanzamos = GeneradorTablero.casillaOffsetH;
			}
			bool noSeAplicaPorEstarEnGravedad = true;
			// In arcade mode or on gravity boards, an upward free move is never advanced, so the
			// line snaps back.
			if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade || GeneradorTablero.instance.gravedad){
				if (futuroActual.tipoMov == FuturoCasillas.DireccionMovimiento.arriba){
					noSeAplicaPorEstarEnGravedad = false;
				}
			}
			// Rounds the advance. The whole part is bumped up when the fraction is above 0.5, and
			// a value below 1 becomes 1. For example, 1.6 gives 2 and 1.3 gives 1. The result is
			// capped at the number of chained predictions, so an advance of 5 with 3 predictions
			// uses the third one.
			if (iAvanceEnCasillas > kProporcionParaAvanzar && noSeAplicaPorEstarEnGravedad){
				ultimoAvanzeCasillasMovimientoLibre = (int)iAvanceEnCasillas;
				float decimales = iAvanceEnCasillas - ultimoAvanzeCasillasMovimientoLibre;
				if (decimales > 0.5f || ultimoAvanzeCasillasMovimientoLibre == 0){
					ultimoAvanzeCasillasMovimientoLibre++;
				}
				int idFuturoMirar = Mathf.Min(futurosHastaSumaOFin.Count, ultimoAvanzeCasillasMovimientoLibre);

				//ploo para evitar resnapshots de basura, yeah
				futuroIman = new FuturoCasillas(futurosHastaSumaOFin[idFuturoMirar-1]);
				imanCambiaraTablero = true;
				DefinirPosicionesFinalesImanParaMovimientoLibre(ultimoAvanzeCasillasMovimientoLibre, deltaPosicionImanSiAvanzamos);
				iAvanzeEnCasillas = ultimoAvanzeCasillasMovimientoLibre;
			}else{
				// The drag was too short for a free move, so the pieces head back to
				// posicionesImanSiVolvemos.
				imanCambiaraTablero = false;
			}
		}
		if (ultimaColumna != -1){
			bool sigueMoviendo = false;
			for (int i = 0; i<6; i++){
				// When advancing, pieces that fuse in the current prediction are skipped: they are
				// not moved here and do not keep sigueMoviendo true.
				if (imanCambiaraTablero){
					bool salirseDelFor = false;
					foreach(Ficha f in fichasQueSeFusionanEnElFuturoActual){
						if (f.identificadorFicha == casillas[i, ultimaColumna].identificadorFicha){
							salirseDelFor = true;
							break;
						}
					}
					if (salirseDelFor){
						continue;
					}
				}
				Vector3 objetivo = imanCambiaraTablero ? posicionesImanSiAvanzamos[i] : posicionesImanSiVolvemos[i];
				Vector3 actual = casillas[i, ultimaColumna].transform.position;
				if ((actual-objetivo).magnitude > 0.001f){
					sigueMoviendo = true;
				}
				casillas[i, ultimaColumna].transform.position = Vector3.MoveTowards(actual, objetivo, velocidadIman*Time.deltaTime);
			}
			if (!sigueMoviendo){
				// When advancing into a fusion, the board is not committed here, but true is still
				// returned.
				if (futuroActual.fusiones.Count > 0 && imanCambiaraTablero){
					//EsperoAMandarLaOrden
				}else{
					ActualizarTableroConFuturoDejandoPiezasBien(iAvanzeEnCasillas);
				}
				return true;
			}
		}else{
			bool sigueMoviendo = false;
			for (int i = 0; i<6; i++){
				if (imanCambiaraTablero){
					bool salirseDelFor = false;
					foreach(Ficha f in fichasQueSeFusionanEnElFuturoActual){
						if (f.identificadorFicha == casillas[ultimaFila, i].identificadorFicha){
							salirseDelFor = true;
							break;
						}
					}
					if (salirseDelFor){
						continue;
					}
				}
				Vector3 objetivo = imanCambiaraTablero ? posicionesImanSiAvanzamos[i] : posicionesImanSiVolvemos[i];
				Vector3 actual = casillas[ultimaFila, i].transform.position;
				if ((actual-objetivo).magnitude > 0.001f){
					sigueMoviendo = true;
				}
				casillas[ultimaFila, i].transform.position = Vector3.MoveTowards(actual, objetivo, velocidadIman*Time.deltaTime);
			}
			if (!sigueMoviendo){
				if (futuroActual.fusiones.Count > 0 && imanCambiaraTablero){
					//EsperoAMandarLaOrden
				}else{
					ActualizarTableroConFuturoDejandoPiezasBien(iAvanzeEnCasillas);
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Builds futurosHastaSumaOFin, starting with futuroActual. Each next prediction comes from the
	/// previous one's resultado, with fila, columna and tipoMov copied from futuroActual. The chain
	/// stops before the first prediction that has a fusion or a sum or changes nothing, and at most
	/// six are added. The method then works out how many cells each slot can travel.
	/// </summary>
	void CalcularLibertadesDeMovimientoYeah(){
		libertadesMovimientoCalculadas = true;
		futurosHastaSumaOFin = new List<FuturoCasillas>();
		futurosHastaSumaOFin.Add(futuroActual);
		bool salirse = false;
		int i = 6;
		//SE CALCULA CUANTO SE PUEDE AVANZAR DE MOVIMIENTO NORMAL, NO IMPORTA SI HAY SUMA O NO PORQUE SI NO HAY SUMA DARÁ LA MISMA CIFRA
		while(!salirse && i > 0){
			FuturoCasillas fcAux = futurosHastaSumaOFin[futurosHastaSumaOFin.Count-1];
			//UNO COSTOSO
			FuturoCasillas fcAux2 = PuzzleManager.instance.FuturoSiMuevoFilaHaciaDerecha(fcAux.resultado);

			//necesitamos reasignar fila, columna
			fcAux2.fila = futuroActual.fila;
			fcAux2.columna = futuroActual.columna;
			fcAux2.tipoMov = futuroActual.tipoMov;
			bool hayFusion = fcAux2.fusiones.Count > 0||fcAux2.sumas.Count>0;
			bool movimientoLibre = fcAux2.algunCambio;
			if(hayFusion || !movimientoLibre){
				salirse = true;
			}else{
				futurosHastaSumaOFin.Add(fcAux2);
			}
			i--;
		}
		// The error is logged whenever all six iterations ran, including when the sixth one ended
		// the chain.
		if (i <= 0){
			if (Debugs.Logs) Debug.LogError("Ha saltado seguro while libertades... WTF!");
		}


			//for para ver qué pieza del tablero es candidata de más libertades para guardar su pos igual
			for (int f = 0; f < 6; f++){
				int libertadesAgente = 0;
				int iBucleInterno = 0;
				foreach(FuturoCasillas fcAux in futurosHastaSumaOFin){
					if (fcAux.tiposMovimiento[f+iBucleInterno] == FuturoCasillas.TipoMovimiento.normal){
						libertadesAgente++;
						iBucleInterno++;
					}else{
						break;
					}
				}
				libertadesMovimiento[f] = libertadesAgente;
			}
			//se busca la candidata del interior del tablero para tomar referencia de pos
			int iBucle2 = 0;
			int libertadesAgente2 = 0;
			foreach(int i2 in libertadesMovimiento){
				if (i2 > libertadesAgente2){
					libertadesAgente2 = i2;
					posicionClaveLibertadesMovimiento = iBucle2;
				}
				iBucle2++;
			}

	}

	/// <summary>
	/// Runs on each drag update. The first call of a gesture locks the axis from the larger
	/// component of distancia (a tie counts as horizontal), takes the row or column of dedoGanador,
	/// and sets the other one to -1.
	/// </summary>
	void DesplazarSegunMovimiento(Vector3 distancia){
		float distanciaAbsX = Mathf.Abs(distancia.x);
		float distanciaAbsY = Mathf.Abs(distancia.y);
		if (futuroActual == null){
			if (distanciaAbsX >= distanciaAbsY){
				ultimaFila = dedoGanador.fila;
				ultimaColumna = -1;
				if (distancia.x > 0){
					futuroActual = futuroSiguiente(FuturoCasillas.DireccionMovimiento.derecha, ultimaFila);
				}else{
					futuroActual = futuroSiguiente(FuturoCasillas.DireccionMovimiento.izquierda, ultimaFila);
				}
			}else{
				ultimaFila = -1;
				ultimaColumna = dedoGanador.columna;
				if (distancia.y > 0){
					futuroActual = futuroSiguiente(FuturoCasillas.DireccionMovimiento.arriba, ultimaColumna);
				}else{
					futuroActual = futuroSiguiente(FuturoCasillas.DireccionMovimiento.abajo, ultimaColumna);
				}
			}
			futuroIman = new FuturoCasillas(futuroActual);
			// In story mode, this records a new Movimiento and copies the six Casilla values of
			// the line before anything changes.
			if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria){
				movimientoActual = new Movimiento();
				Ficha[, ] fichas = GeneradorTablero.instance.casillas;
				estadoInicialMovimiento = new Casilla[6];
				for (int i = 0; i < 6; i++){
					if (ultimaFila != -1){
						estadoInicialMovimiento[i] = new Casilla(fichas[ultimaFila, i].casillica);
					}else{
						estadoInicialMovimiento[i] = new Casilla(fichas[i, ultimaColumna].casillica);
					}
				}
				ReiniciarFuturicoActual();
			}
		}
		if (!seleccionMarcada){
			seleccionMarcada = true;
			MarcarSeleccion();
		}
		// This runs only on the gesture's first call, when the axis test matches the locked
		// direction. It resets the sprites and marks the line's pieces as moving.
		if (distanciaAbsX >= distanciaAbsY){
			if (!heReiniciadoAnimacionesAlEmpezarAMover){
				heReiniciadoAnimacionesAlEmpezarAMover = true;
				Ficha[,] fichas = GeneradorTablero.instance.casillas;
				for (int i = 0; i < 6; i++){
					fichas[dedoGanador.fila, i].PonerSpriteBasicoSegunFicha();
					fichas[dedoGanador.fila, i].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnMovimiento;
				}
			}
		}else{
			if (!heReiniciadoAnimacionesAlEmpezarAMover){
				heReiniciadoAnimacionesAlEmpezarAMover = true;
				Ficha[,] fichas = GeneradorTablero.instance.casillas;
				for (int i = 0; i < 6; i++){
					fichas[i, dedoGanador.columna].PonerSpriteBasicoSegunFicha();
					fichas[i, dedoGanador.columna].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnMovimiento;
				}
			}
		}
		bool hayFusion = futuroActual.fusiones.Count > 0||futuroActual.sumas.Count>0;
		bool movimientoLibre = !hayFusion && futuroActual.algunCambio;
		// The freedom chain is built once per gesture, only for free moves. The flag is cleared by
		// ResetearFlagsParaSiguienteMovimiento.
		if (movimientoLibre && !libertadesMovimientoCalculadas){
			CalcularLibertadesDeMovimientoYeah();
		}
		if (!movimientoLibre){
			DesplazarDelta(futuroActual);
		}else{
			DesplazarDeltaSinFusionesNiSumas();
		}
	}

	/// <summary>
	/// Stone cells are left as they are. Other pieces get back their starting position, unflipped
	/// sprite, unit scale, sorting order 2, their type from casillica, and the default state.
	/// </summary>
	private void ResetearFicha(Ficha f, Vector3 posicionInicial){
		if (!f.casillica.piedra){
			f.transform.position = posicionInicial;
			SpriteRenderer rendererFicha = f.GetComponent<SpriteRenderer>();
			rendererFicha.flipX = false;
			f.transform.localScale = Vector3.one;
			rendererFicha.sortingOrder = 2;
			f.DefinirTipo(f.casillica.miTipoCasilla);
			f.MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaDefault;
			f.esMiPrimeraAnimacion = true; //ponemos esto por si acaso porque sea una vuelta
			f.estoyHaciendoTonteriaIdle = false;
		}
	}

	/// <summary>
	/// Sends a free move to the handler for its direction.
	/// </summary>
	public void DesplazarDeltaSinFusionesNiSumas(){
		switch (futuroActual.tipoMov){
			case FuturoCasillas.DireccionMovimiento.derecha:
				AplicarDeltaDerechaSinFusionesNiSumas();
				break;
			case FuturoCasillas.DireccionMovimiento.izquierda:
				AplicarDeltaIzquierdaSinFusionesNiSumas();
				break;
			case FuturoCasillas.DireccionMovimiento.abajo:
				AplicarDeltaAbajoSinFusionesNiSumas();
				break;
			case FuturoCasillas.DireccionMovimiento.arriba:
				AplicarDeltaArribaSinFusionesNiSumas();
				break;
		}
	}

	/// <summary>
	/// Sends a move with a fusion or a sum to the handler for its direction, passing the prediction
	/// along.
	/// </summary>
	public void DesplazarDelta(FuturoCasillas futuro){
		switch (futuro.tipoMov){
			case FuturoCasillas.DireccionMovimiento.derecha:
				AplicarDeltaDerecha(futuro);
				break;
			case FuturoCasillas.DireccionMovimiento.izquierda:
				AplicarDeltaIzquierda(futuro);
				break;
			case FuturoCasillas.DireccionMovimiento.abajo:
				AplicarDeltaAbajo(futuro);
				break;
			case FuturoCasillas.DireccionMovimiento.arriba:
				AplicarDeltaArriba(futuro);
				break;
		}
	}

	/// <summary>
	/// Maps a direction to the PuzzleManager query: right and down pass true, left and up pass
	/// false. Returns null if mov matches none of the four cases.
	/// </summary>
	FuturoCasillas futuroSiguiente(FuturoCasillas.DireccionMovimiento mov, int posicion){
		FuturoCasillas aux = null;
		switch (mov){
			case FuturoCasillas.DireccionMovimiento.derecha:
				aux = PuzzleManager.instance.futuroSiMuevoFila(posicion, true);
				break;
			case FuturoCasillas.DireccionMovimiento.izquierda:
				aux = PuzzleManager.instance.futuroSiMuevoFila(posicion, false);
				break;
			case FuturoCasillas.DireccionMovimiento.arriba:
				aux = PuzzleManager.instance.futuroSiMuevoColumna(posicion, false);
				break;
			case FuturoCasillas.DireccionMovimiento.abajo:
				aux = PuzzleManager.instance.futuroSiMuevoColumna(posicion, true);
				break;
		}
		return aux;
	}

	public void ActualizarNumeroDePistas()
	{
		// Looks up the txtNumPistas child under top on each call and writes the hint count from
		// GameManager into it.
		top.transform.Find("txtNumPistas").GetComponent<Text>().text = GameManager.instance.pistasQueTengo.ToString();
	}

	/// <summary>
	/// Premium bought while playing: undo stops being counted (HistorialBack asks JuegoPremium), so
	/// the backs counter goes, and so does the banner.
	/// </summary>
	public void AhoraTengoPremium()
	{
		// The backs counter is hidden only in story mode, while the banner check runs in every
		// mode.
		if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria){
			canvasInGame.transform.Find("txtNumBacks").gameObject.SetActive(false);
		}
		GameManager.instance.OcultarBannerSiDebo();
	}
}
