using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public partial class GameScene : MonoBehaviour {
	
	private void DetectarMovimiento(){
		// A finger that touched down during a drag ended that drag and was kept aside. It is only
		// taken into the finger list if the device still reports its id, because stale touches can
		// linger.
		if(this.nuevoDedoMeHaCanceladoMovimiento){
			// Tenemos un nuevo dedo... pero lo miramos a ver si está vivo, porque a veces los toques no se desnregistran
			this.nuevoDedoMeHaCanceladoMovimiento = false;
			bool encontradoDedoQueHaCanceladoMovimiento = false;
			for (var i = 0;i < Input.touchCount;i++) {
				Touch toquecito = Input.GetTouch(i);
				if(toquecito.fingerId == this.dedoQueHaCanceladoMovimiento.identificadorDedo){
					encontradoDedoQueHaCanceladoMovimiento = true;
					break;
				}
			}
			// Si lo he encontrado entonces miro si tiene fila >= 0 para añadirlo a mi lista de dedos
			if(encontradoDedoQueHaCanceladoMovimiento){
				bool elDedoCancelMoveSiTieneFilaAsignada = !(this.dedoQueHaCanceladoMovimiento.fila == -1);
				if(elDedoCancelMoveSiTieneFilaAsignada){
					// The finger was examined when it touched down. A row of -1 means it landed on
					// a UI button or off the board, so it is not tracked.
					this.dedos.Add(this.dedoQueHaCanceladoMovimiento);
				}
			}
		}
		
		for (var i = 0;i < Input.touchCount;i++) {
			Touch toquecito = Input.GetTouch(i);
			if(toquecito.phase == TouchPhase.Began){
				// Si he tocado...
				if(this.logsDedos && Debugs.Logs){
					Debug.Log("Nuevo dedo...");
				}

				Dedo dedito = new Dedo();
				dedito.identificadorDedo = toquecito.fingerId;
				dedito.ultimaPosicion = toquecito.position;
				// This sets row and column to -1 unless the touch hits a board cell collider and
				// no UI button.
				this.ExaminarDedoYAsignarCoordenadas(ref dedito);
				
				bool hanHabidoCoincidencias = !(dedito.fila == -1);

				if(hanHabidoCoincidencias){
					if(this.logsDedos && Debugs.Logs){
						Debug.Log("Pongo dedo");
					}

					// Only fingers on a board cell are tracked. The Ended and Moved branches look
					// fingers up by fingerId in this list.
					this.dedos.Add(dedito);
					if(this.logsDedos && Debugs.Logs){
						Debug.Log("Dedos=>" + this.StringDedos());
					}
				}
			}
			if(toquecito.phase == TouchPhase.Ended || toquecito.phase == TouchPhase.Canceled){
				// Si he soltado...
				
				if(this.logsDedos && Debugs.Logs){
					Debug.Log("Dedo soltado...");
				}

				Dedo dedoSoltado = new Dedo();
				bool encontradoEnMilistaDedos = false;
				foreach(Dedo dedito in this.dedos){
					if(dedito.identificadorDedo == toquecito.fingerId){
						encontradoEnMilistaDedos = true;
						dedoSoltado = dedito;
						break;
					}
				}
				if(encontradoEnMilistaDedos){
					if(this.logsDedos && Debugs.Logs){
						Debug.Log("Quitamos dedo:" + dedoSoltado.ComoString());
					}
					
					// Removing by value relies on the found entry being equal to the one stored,
					// found above with the same fingerId.
					this.dedos.Remove(dedoSoltado);
					
					if(this.logsDedos && Debugs.Logs){
						Debug.Log("Dedos=>" + this.StringDedos());
					}
				}
			}
			if(toquecito.phase == TouchPhase.Moved){
				// Si he movido...
				
				bool heEncontradoDedito = false;
				Dedo elDedo = new Dedo();
				foreach(Dedo dedito in this.dedos){
					if(dedito.identificadorDedo == toquecito.fingerId){
						heEncontradoDedito = true;
						elDedo = dedito;
						break;
					}
				}
				if(!heEncontradoDedito){
					if(this.logsDedos && Debugs.Logs){
						Debug.Log("No he encontrado dedico con id " + toquecito.fingerId + " en dedos:" + this.StringDedos());
					}
				} else if(elDedo.fila == -1){
					if(this.logsDedos && Debugs.Logs){
						Debug.Log("Dedo encontrado no tiene fila... dedo:" + elDedo.ComoString());
					}
				} else {
					if(this.logsDedos && Debugs.Logs){
						Debug.Log("Hemos pasado continues del move...");
					}
					
					// Antes de calcular nada voy a calcular los deltas...
					Vector3 p1 = Camera.main.ScreenToWorldPoint(toquecito.position);
					Vector3 p2 = Camera.main.ScreenToWorldPoint(elDedo.ultimaPosicion);
					Vector3 delta = p1 - p2;
					delta = new Vector3(delta.x*1.0f,delta.y*1.0f,delta.z*1.0f);
					float absDeltaX = Mathf.Abs(delta.x);
					float absDeltaY = Mathf.Abs(delta.y);
					if(this.logsDedos && Debugs.Logs){
						Debug.Log("Miramos deltas:" + absDeltaX + "," + absDeltaY);
					}
					
					// Moves under 0.1 world units on both axes are ignored. The finger keeps its
					// stored last position, so small steps add up until one passes the threshold.
					if(absDeltaX < kDeltaMinimo && absDeltaY < kDeltaMinimo){
						// A veces el move no hace un incremento...
						continue;
					}
					
					// Limpiamos el futuro por si acaso
					this.futuroActual = null;
					this.posicionesIniciales = null;
					
					// Si es Arcade miro que no corra su pieza si se mueve de forma libre
					if(GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade && absDeltaY > absDeltaX){
						Ficha[,] fichones = GeneradorTablero.instance.casillas;
						int columnaCaidaProvisional = this.columnaCaidaActual - 1;
						if(columnaCaidaProvisional == elDedo.columna && !fichones[1,columnaCaidaProvisional].casillica.vacia){
							continue;
						}
					}
					// In Arcade, a horizontal drag on a row with no occupied cell is refused.
					// Sliding an empty row would change nothing.
					if(GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade && absDeltaX > absDeltaY){
						// Antes de mover una ficha horizontal en Arcade mira si su fila tiene casillas ocupadas
						Ficha[,] fichones = GeneradorTablero.instance.casillas;
						bool primeraFilaLibre = true;
						for(int c=0;c<6;c++){
							if(!fichones[elDedo.fila,c].casillica.vacia){
								primeraFilaLibre = false;
							}
						}
						if(primeraFilaLibre){
							continue;
						}
					}
					// Si estoy en el tutorial miro si toca mover
					if(GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria){
						// While any tutorial step is active, only horizontal drags on the row that
						// step asks for are accepted. A tie between the X and Y deltas counts as
						// vertical.
						if(GameManager.instance.estadoTuto != GameManager.EstadoTutorial.NoHayTuto && absDeltaY >= absDeltaX){
							// En el tutorial ignoro verticales
							continue;
						}
						switch(GameManager.instance.estadoTuto){
						case GameManager.EstadoTutorial.PrimerTableroDoses:
							if(elDedo.fila != 3){
								continue;
							}
							break;
						case GameManager.EstadoTutorial.PrimerTableroTreses:
							if(elDedo.fila != 5){
								continue;
							}
							break;
						case GameManager.EstadoTutorial.SegundoTableroSuma:
						case GameManager.EstadoTutorial.SegundoTableroExplosion:
							if(elDedo.fila != 5){
								continue;
							}
							break;
						}
					}
					
					// The first Moved touch that passes every filter becomes the winning finger.
					// The break stops the scan, so other touches are not looked at this frame.
					this.dedoGanador = elDedo;
					this.idDedoGanador = toquecito.fingerId;
					// The drag is measured from the finger's last stored position, so the first
					// move step is not lost.
					this.ultimaPosicionRaton = elDedo.ultimaPosicion;
					this.estadoPartidaActual = EstadoPartida.EstadoPartidaMoviendo;
					this.EstadoMoviendo();
					break;
				}
			}
		}

	}


	////////////////////////////////
	// Estado EstadoPartidaPlayPista...
	////////////////////////////////
	
	private void EstadoPlayPista(){

		// The dedo substate does nothing here. That phase is driven elsewhere.
		switch(this.subestadoPlayPista){
		case SubestadoPlayPista.dedo:
			break;
		case SubestadoPlayPista.efectosFinalDedo:
			this.SubestadoPlayPistaEfectosFinales();
			break;
		case SubestadoPlayPista.gravityDown:
			this.SubestadoPlayPistaGravityDown();
			break;
		}

	}

	private void SubestadoPlayPistaEfectosFinales(){
		// The future must be set before this runs, because both counts are read without a null
		// check.
		bool hayFusiones = this.futuroActual.fusiones.Count > 0;
		bool hayComidas = this.futuroActual.sumas.Count > 0;

		if(hayComidas && !this.sonidoFlipIndicado){
			this.sonidoFlipIndicado = true;
			// 1 o 2
			int numRand = UnityEngine.Random.Range(1,3);
			AudioManager.SharedInstance.PonerAudio("Audio/flip_ficha" + numRand,1);
		}

		// OK Vamos a mirar si es la última animación molona...
		int filaFusiones = 0;
		// Fusions play first. When the last fusion is reached, either the sums take over or the
		// hint move ends if there are none.
		if(!this.turnoDeSumasEnAnimacionesMolonas){
			foreach(FuturoCasillas.Fusion fusionActual in this.futuroActual.fusiones){
				if(filaFusiones == this.futuroActual.fusiones.Count - 1){
					if(hayComidas){
						// Si hay comidas ellas siguen con el turno de las anims molonas
						this.turnoDeSumasEnAnimacionesMolonas = true;
					} else {
						// Si no hay comidas terminamos el movimiento de la pista
						this.AplicarGravedadSiHaceFaltaYTerminarMovimientoPista();
					}
				}
				filaFusiones ++;
			}
		}
		if(!hayFusiones){
			this.turnoDeSumasEnAnimacionesMolonas = true;
		}
		if(!this.turnoDeSumasEnAnimacionesMolonas){
			return;
		}
		
		// Paso a la vueltecita de pergamino de las comidas
		int filaComidas = 0;
		foreach(FuturoCasillas.Suma sumaActual in this.futuroActual.sumas){
			Ficha fichaAAnimar = this.futuroActual.DameFichaEnIndiceSuma(sumaActual.indice);
			fichaAAnimar.MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnAnimacionesFinMovimiento;
			// The flip has two halves. Up to 90° the tile shows the last frame of eating the other
			// tile. Past 90° it shows the summed type, mirrored with flipX so it reads correctly
			// while seen from behind.
			if(fichaAAnimar.transform.rotation.eulerAngles.y <= 90){
				// Pongo último frame de animación...
				fichaAAnimar.PonerUltimoFrameAnimacionComer((Casilla.TipoCasilla)sumaActual.valorDelOtro,this.futuroActual.tipoMov);
			} else {
				// Si ya la he girado cambio la skin con un Flip
				fichaAAnimar.GetComponent<SpriteRenderer>().flipX = true;
				// The new type is the sum of the two values cast to TipoCasilla. This assumes the
				// enum values line up with tile values.
				fichaAAnimar.DefinirTipo((Casilla.TipoCasilla)(sumaActual.valorDelOtro+sumaActual.valorEnIndice));
			}
			// Y la giro...
			fichaAAnimar.transform.Rotate((Vector3.up)*500*Time.deltaTime);
			// Once past 180° the tile is reset to no flip and zero rotation. The move only ends
			// when the last sum in the list finishes.
			if(fichaAAnimar.transform.rotation.eulerAngles.y > 180){
				// Acabo con la animación quitando el flip y dejando la rotación a cero
				fichaAAnimar.GetComponent<SpriteRenderer>().flipX = false;
				fichaAAnimar.transform.rotation = Quaternion.Euler(new Vector3(0,0,0));
				fichaAAnimar.PonerHello();
				if(filaComidas == this.futuroActual.sumas.Count - 1){
					// Finalizo movimiento porque es la última...
					this.AplicarGravedadSiHaceFaltaYTerminarMovimientoPista();
				}
			}
			filaComidas++;
		}
	
	}
	
	private void SubestadoPlayPistaGravityDown(){
		float factorVelocidadCaida = 1;

		Ficha[,] fichones = GeneradorTablero.instance.casillas;
		int numMovimientos = this.solucion.movimientos.Count;
		// This needs at least one move in the solution. The last one is taken with Count - 1.
		Movimiento ultimoMovimiento = this.solucion.movimientos[numMovimientos-1];
		// When the user interrupts, every tile snaps to its centred cell and the next hint is
		// chained at once, with no waiting for the fall.
		if(this.deboInterrumpirPlayDePista){
			this.deboInterrumpirPlayDePista = false;
			// FINALIZO aquí...
			for(int f=0;f<6;f++){
				for(int c=0;c<6;c++){
					fichones[f,c].transform.position = GeneradorTablero.instance.posicionesFichasBienCentraditas[f,c];
				}
			}
			
			// Actualizar nextBack y nextPlay...
			this.EncadenarSiguientePistaPorInterrupcionUsuario();

			return;
		}
		
		// Miramos si han caido todas
		bool todasHanLlegado = true;
		foreach(ColumnaConLerps columnaConLerps in this.MovimientoActualConsiderandoBacks().columnasConLerpsGravedad){
			foreach(LerpParaColumna lerpActual in columnaConLerps.lerps){

				// The percentage is elapsed time × speed / distance. For example, 0.5 s × 4
				// units/s over a 2-unit fall gives 1.0, which means it has landed. Lerp clamps
				// anything above 1, so late frames stay at the destination.
				float tiempoTranscurridoCaida = (Time.time - lerpActual.tiempoInicioCaida)*this.VelocidadCaidaFinMovimiento*factorVelocidadCaida;
				float porcentajeCaida = tiempoTranscurridoCaida / lerpActual.distancia;
				Vector3 posActualFichita = Vector3.Lerp(lerpActual.pInicioCaida,lerpActual.pDestinoCaida,porcentajeCaida);
				fichones[lerpActual.fila,columnaConLerps.columna].transform.position = posActualFichita;
				if(porcentajeCaida < 1.0f){
					todasHanLlegado = false;
				}
			}
		}
		if(todasHanLlegado){
			// Aseguramos que estén bien colocados...
			for(int f=0;f<6;f++){
				for(int c=0;c<6;c++){
					fichones[f,c].transform.position = GeneradorTablero.instance.posicionesFichasBienCentraditas[f,c];
				}
			}
			
			this.PistaInstantanea();
			
			// Fin movimiento
			this.estadoPartidaActual = EstadoPartida.EstadoPartidaEsperandoMovimiento;
			

			// The end-of-game check runs after the state is set back to waiting, so an end screen
			// can take over from there.
			this.MirarSiDeboFinalizarPartidaPorPista();


			this.ActualizarTipoIdlesDelTablero();

			// This second cat message is shown only once per request, because the flag is cleared
			// before it is shown.
			if(this.deboMostrarSegundoMensajeGatoDespuesPlayPista){
				this.deboMostrarSegundoMensajeGatoDespuesPlayPista = false;
				this.oscuritoGatoHabla.SetActive(true);
				this.CambiarTextoTuto(LanguageManager.instance.DameTexto("helpGatoPulsaMasLlave"));
				this.top.transform.Find("bocataTutorial").gameObject.SetActive(true);
				this.top.transform.Find("btnPistas/fichaMax").GetComponent<LatidoScaleBicho>().Animar = true;
				this.estoyMostrandoSegundoMensajeGatoDespuesPlayPista = true;
			}
		}
	}

	////////////////////////////////
	// Estado EstadoPartidaPlayBack...
	////////////////////////////////
	
	private void EstadoGravityUp(){
		float factorVelocidadCaida = 1;
		Ficha[,] fichones = GeneradorTablero.instance.casillas;
		int numMovimientos = this.solucion.movimientos.Count;
		if(this.deboInterrumpirPlayDeBack){
			this.deboInterrumpirPlayDeBack = false;
			// FINALIZO aquí...
			for(int f=0;f<6;f++){
				for(int c=0;c<6;c++){
					// Todo en su sitio
					fichones[f,c].transform.position = GeneradorTablero.instance.posicionesFichasBienCentraditas[f,c];
					// On interruption, the tile types are restored from the last move's board as
					// it was before gravity, undoing the fall both visually and in type.
					fichones[f,c].DefinirTipo(this.solucion.movimientos[numMovimientos-1].datosTableroAntesGravedad[f,c].miTipoCasilla);
				}
			}
			this.estadoPartidaActual = EstadoPartida.EstadoPartidaEsperandoMovimiento;
			this.StartCoroutine(this.EncadenarSiguienteBackPorInterrupcionUsuario());
			return;
		}
		
		// Miramos si han vuelto todas
		bool todasHanLlegado = true;
		foreach(ColumnaConLerps columnaConLerps in this.MovimientoActualConsiderandoBacks().columnasConLerpsGravedad){
			foreach(LerpParaColumna lerpActual in columnaConLerps.lerps){
				
				float tiempoTranscurridoCaida = (Time.time - lerpActual.tiempoInicioCaida)*this.VelocidadCaidaFinMovimiento*factorVelocidadCaida;
				float porcentajeCaida = tiempoTranscurridoCaida / lerpActual.distancia;
				// The Lerp runs in reverse, from the fall destination back to the start, so tiles
				// rise.
				Vector3 posActualFichita = Vector3.Lerp(lerpActual.pDestinoCaida,lerpActual.pInicioCaida,porcentajeCaida);
				// La ficha está en su fila original más las casillas que cayó
				fichones[lerpActual.fila + lerpActual.casillasCaida,columnaConLerps.columna].transform.position = posActualFichita;
				if(porcentajeCaida < 1.0f){
					todasHanLlegado = false;
				}
			}
		}
		if(todasHanLlegado){
			// Aseguramos que estén bien colocados...
			for(int f=0;f<6;f++){
				for(int c=0;c<6;c++){
					// Todo en su sitio
					fichones[f,c].transform.position = GeneradorTablero.instance.posicionesFichasBienCentraditas[f,c];
					fichones[f,c].DefinirTipo(this.solucion.movimientos[numMovimientos-1].datosTableroAntesGravedad[f,c].miTipoCasilla);
				}
			}
			
			this.estadoPartidaActual = EstadoPartida.EstadoPartidaEsperandoMovimiento;

			// PlayBack is only called after every tile is back in place and the types are
			// restored.
			this.PlayBack();
		}
	}

	////////////////////////////////
	// Estado EstadoPartidaFinMovimiento...
	////////////////////////////////
	
	private void EstadoFinMovimiento(){
		
		// This flag is set once per move, and only on the Home board. In the tutorial, the end of
		// the tutorial is checked instead of updating the history.
		if(!this.deboIntentarActualizarHistorial && GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria){
			if(GameManager.instance.estadoTuto == GameManager.EstadoTutorial.NoHayTuto){
				// Marca para que más adelante intente actualizar el historial
				this.deboIntentarActualizarHistorial = true;
			}else {
				// Esta marca es para que detecte que se ha acabado el tutorial
				this.deboIntentarDetectarFinTuto = true;
			}
		}
				
		// Ocultamos halo...
		this.EliminarSeleccion();
		
		// Seteamos el estado de las fichas que se fusionan...
		if(this.futuroActual != null && !this.fichasQueSeFusionanEnFuturoActualCalculadas){
			this.fichasQueSeFusionanEnFuturoActualCalculadas = true;
			// Llamada única para saber las fichas que se fusionarán...
			this.fichasQueSeFusionanEnElFuturoActual = this.futuroActual.DameTodasLasFichasQueSeFusionan();
		}

		bool volvemosAtableroRealAntiguo;
		// FinMovimiento runs only when a drag produced both starting positions and a future.
		// Otherwise the board stays as it was.
		if(this.posicionesIniciales != null && this.futuroActual != null){
			volvemosAtableroRealAntiguo = FinMovimiento();
		} else {
			volvemosAtableroRealAntiguo = true;
		}
		if(volvemosAtableroRealAntiguo){
			
			if(this.futuroActual != null){
				// The history is saved only on Home, when the move changes the board and it is not
				// an undo replay. Free moves also store how far they slid and a copy of the iman
				// future.
				if(GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria && this.imanCambiaraTablero && !this.estoyEnPlayDeBack){
					// Guardamos el Futuro de esto en el historial...
					if(this.futuroActual.EsMovimientoLibre()){
						this.futuricoActual.avanzeCasillasMovimientoLibre = this.ultimoAvanzeCasillasMovimientoLibre;
						this.futuricoActual.subFuturoParaMovimientoLibre = new FuturoCasillas(this.futuroIman);
					}
					movimientoActual.futuricos.Add(new Movimiento.FuturoGuardado(this.futuricoActual));
					movimientoActual.CopiarDatosFusiones(this.futuroIman.fusiones);
				}
				bool huboMatematicas = (this.futuroActual.sumas.Count > 0 || this.futuroActual.fusiones.Count > 0);
				// With no sums or fusions, or a board that won't change, the effects phase is
				// skipped. It goes to gravity in Arcade or gravity mode, otherwise straight back
				// to waiting.
				if(!huboMatematicas || !this.imanCambiaraTablero){
					this.ResetearFlagsParaSiguienteMovimiento();
					if(GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade || GeneradorTablero.instance.gravedad){
						this.estadoPartidaActual = EstadoPartida.EstadoPartidaGravedadFinMovimiento;
					} else {
						this.ActualizarTipoIdlesDelTablero();
						this.estadoPartidaActual = EstadoPartida.EstadoPartidaEsperandoMovimiento;
					}						
				} else {
					// Configuramos variables de control de escalado de fusiones
					this.tiempoInicialEscaladoFusion = Time.time;
					// Mathf.Lerp(1, 0.7, 0.6) = 0.82. The start scale is (0.82, 1, 1), and its
					// distance to zero is √(0.82² + 1 + 1) ≈ 1.63. That distance is the length the
					// shrink runs over.
					float valorExtra = Mathf.Lerp(1.0f,0.7f,0.6f);
					this.escaladoInicialFichasFusionadas = new Vector3(valorExtra,1.0f,1.0f);
					this.distanciaTotalEscalado = Vector3.Distance(escaladoInicialFichasFusionadas,Vector3.zero);
					this.turnoDeSumasEnAnimacionesMolonas = false;
					this.estadoPartidaActual = EstadoPartida.EstadoPartidaEfectosDespuesFinMovimiento;
				}
			} else {
				// Si es una posición vacía -> ya no hago nada
				this.ResetearFlagsParaSiguienteMovimiento();
				if(GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade || GeneradorTablero.instance.gravedad){
					this.estadoPartidaActual = EstadoPartida.EstadoPartidaGravedadFinMovimiento;
				} else {
					this.ActualizarTipoIdlesDelTablero();
					this.estadoPartidaActual = EstadoPartida.EstadoPartidaEsperandoMovimiento;
				}
			}
		}

	}
	
	private void EstadoAnimacionesMolonasDespuesMovimiento(){
		
		// Here a null future alone counts as no math. The counts are checked below.
		bool huboMatematicas = (this.futuroActual != null);
		
		if(!huboMatematicas){
			if(GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade || GeneradorTablero.instance.gravedad){
				this.estadoPartidaActual = EstadoPartida.EstadoPartidaGravedadFinMovimiento;
			} else {
				this.ActualizarTipoIdlesDelTablero();
				this.estadoPartidaActual = EstadoPartida.EstadoPartidaEsperandoMovimiento;
			}
			return;
		}
		
		// Ok
		float factorVelocidadCaida = 1;
		
		bool hayFusiones = this.futuroActual.fusiones.Count > 0;
		bool hayComidas = this.futuroActual.sumas.Count > 0;

		if(hayComidas && !this.sonidoFlipIndicado){
			this.sonidoFlipIndicado = true;
			// 1 o 2
			int numRand = UnityEngine.Random.Range(1,3);
			AudioManager.SharedInstance.PonerAudio("Audio/flip_ficha" + numRand,1);
		}
		
		// Miramos si es la última animación molona...
		int filaFusiones = 0;
		if(!this.turnoDeSumasEnAnimacionesMolonas){
			foreach(FuturoCasillas.Fusion fusionActual in this.futuroActual.fusiones){
				Ficha[] fichasFusionadas = this.futuroActual.DameFichasDeFusion(fusionActual);
				// Indicamos fusiones...
				if(!this.fusionesIndicadas[filaFusiones]){
					this.fusionesIndicadas[filaFusiones] = true;
					
					Vector3 centroFusion = this.CoordenadasCentroFusion(fichasFusionadas);
					
					if(GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade){
						// In Arcade, each fusion adds its points and restarts the countdown clock
						// and its sound.
						this.puntosArcade += this.PuntosPorFusion(fusionActual.valorFusion);
						this.textoScore.text = this.puntosArcade.ToString();
						
						// Si estamos en cuenta atrás el sonido también cambia...
						if(this.estoyEnCuentaAtrasArcade){
							AudioManager.SharedInstance.DetenerAudio();
							AudioManager.SharedInstance.PonerAudio("Audio/cuentaAtras_ArcadeMode",1);
							this.imagenCierreRelojArcade.fillAmount = 0;
							this.framesSaltadosRelojitoArcade = 0;
							this.tiempoInicioCuentaAtras = Time.time;
						}
					}
					
					// Si estamos en el tutorial también hacemos las representaciones...
					switch(GameManager.instance.estadoTuto){
					case GameManager.EstadoTutorial.PrimerTableroDoses:
						Vector3 v = Camera.main.WorldToScreenPoint(GeneradorTablero.instance.posicionesFichasBienCentraditas[5,2]);
						this.MostrarManoEn(v);
						GameManager.instance.estadoTuto = GameManager.EstadoTutorial.PrimerTableroTreses;
						Destroy(this.top.transform.Find("bocataTutorial/txtTuto").GetComponent<TextTyping>());
						string textoTuto = LanguageManager.instance.DameTexto("tuto1_line1") + "\n\n✓ " + LanguageManager.instance.DameTexto("tuto1_line2") + "\n☐ " + LanguageManager.instance.DameTexto("tuto1_line3");
						instance.CambiarTextoTuto(textoTuto);
						break;
					case GameManager.EstadoTutorial.PrimerTableroTreses:
						Destroy(this.ultimaMano);
						GameManager.instance.estadoTuto = GameManager.EstadoTutorial.SegundoTableroSuma;
						textoTuto = LanguageManager.instance.DameTexto("tuto1_line1") + "\n\n✓ " + LanguageManager.instance.DameTexto("tuto1_line2") + "\n✓ " + LanguageManager.instance.DameTexto("tuto1_line3");
						instance.CambiarTextoTuto(textoTuto);
						break;
					case GameManager.EstadoTutorial.SegundoTableroSuma:
						break;
					case GameManager.EstadoTutorial.SegundoTableroExplosion:
						Destroy(this.ultimaMano);						
						break;
					}
					
					// Pongo Sound...
					this.ultimoValorFusion = fusionActual.valorFusion;
					AudioManager.SharedInstance.PonerAudio("Audio/fusion_"+fusionActual.valorFusion, 1);
					// The explosion prefab and its text texture are chosen by the fusion value. A
					// value with no prefab under that name would make Load return null.
					GameObject explosionActual = (GameObject)Instantiate(
						Resources.Load("Prefabs/fromFXMegaPack/explosion" + fusionActual.valorFusion),
						centroFusion, 
						new Quaternion(0,0,0,0)
					);
					GameObject txtFX = explosionActual.transform.Find("Toon Splatt 01 PS/Text PS").gameObject;
					
					string nombreTexturaTxtFx = Ficha.DameNombraTexturaTextoFusion(fusionActual.valorFusion);
					Texture texturaExplosion = Resources.Load<Texture>("Textures/" + nombreTexturaTxtFx);
					txtFX.GetComponent<Renderer>().material.mainTexture = texturaExplosion;

				}
				foreach(Ficha fichaEnFusion in fichasFusionadas){
					float distanciaRecorrida = (Time.time - this.tiempoInicialEscaladoFusion)*this.VelocidadCaidaFinMovimiento*factorVelocidadCaida;
					float porcentajeDistancia = distanciaRecorrida / this.distanciaTotalEscalado;
					// All fused tiles shrink together from the start scale to zero at the same
					// speed as falling tiles, so about 1.63 units of distance.
					Vector3 escaladoActualFichita = Vector3.Lerp(this.escaladoInicialFichasFusionadas,Vector3.zero,porcentajeDistancia);
					fichaEnFusion.transform.localScale = escaladoActualFichita;
				}
				// Vamos a considerar fin cuando la escala de la primera es 0...
				if(filaFusiones == this.futuroActual.fusiones.Count - 1 && Vector3.Distance(fichasFusionadas[0].transform.localScale, Vector3.zero) < 0.01){
					// Releer Tablero para dejar en posiciones correctas, sin confiarnos de los datos del tablero...
					if(!this.heActualizadoTableroConFuturoDejandoPiezasBien){
						this.heActualizadoTableroConFuturoDejandoPiezasBien = true;
						this.ActualizarTableroConFuturoDejandoPiezasBien(1);
						this.turnoDeSumasEnAnimacionesMolonas = true;
					}
					// With no sums the move ends here, and the sum flip never starts.
					if(!hayComidas){
						this.ResetearFlagsParaSiguienteMovimiento();
						return;
					}
				}
				filaFusiones ++;
			}
		}
		if(!hayFusiones){
			this.turnoDeSumasEnAnimacionesMolonas = true;
		}
		if(!this.turnoDeSumasEnAnimacionesMolonas){
			return;
		}
		
		// Paso a la vueltecita de pergamino de las comidas
		int filaComidas = 0;
		foreach(FuturoCasillas.Suma sumaActual in this.futuroActual.sumas){
			Ficha fichaAAnimar = this.futuroActual.DameFichaEnIndiceSuma(sumaActual.indice);
			fichaAAnimar.MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnAnimacionesFinMovimiento;
			if(fichaAAnimar.transform.rotation.eulerAngles.y <= 90){
				// Pongo último frame de animación...
				fichaAAnimar.PonerUltimoFrameAnimacionComer((Casilla.TipoCasilla)sumaActual.valorDelOtro,this.futuroActual.tipoMov);
			} else {
				// Si ya la he girado cambio la skin con un Flip
				fichaAAnimar.GetComponent<SpriteRenderer>().flipX = true;
				fichaAAnimar.DefinirTipo((Casilla.TipoCasilla)(sumaActual.valorDelOtro+sumaActual.valorEnIndice));
			}
			// Y la giro...
			fichaAAnimar.transform.Rotate((Vector3.up)*500*Time.deltaTime);
			if(fichaAAnimar.transform.rotation.eulerAngles.y > 180){
				// Acabo con la animación quitando el flip y dejando la rotación a cero
				fichaAAnimar.GetComponent<SpriteRenderer>().flipX = false;
				fichaAAnimar.transform.rotation = Quaternion.Euler(new Vector3(0,0,0));
				fichaAAnimar.PonerHello();
				if(filaComidas == this.futuroActual.sumas.Count - 1){
					// Finalizo movimiento porque es la última...
					if(GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade){
						// Si estamos en cuenta atrás el sonido también cambia...
						if(this.estoyEnCuentaAtrasArcade){
							AudioManager.SharedInstance.DetenerAudio();
							AudioManager.SharedInstance.PonerAudio("Audio/cuentaAtras_ArcadeMode",1);
							this.imagenCierreRelojArcade.fillAmount = 0;
							this.framesSaltadosRelojitoArcade = 0;
							this.tiempoInicioCuentaAtras = Time.time;
						}
						// Arcade adds one point per sum, once, when the last flip ends.
						this.puntosArcade += this.futuroActual.sumas.Count * kPuntosPorSuma;
						
						this.textoScore.text = this.puntosArcade.ToString();
					}
					
					// A sum in the second tutorial board moves on to the explosion step and points
					// the hand at row 5, column 4.
					if(GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria && GameManager.instance.estadoTuto == GameManager.EstadoTutorial.SegundoTableroSuma){
						Vector3 v = Camera.main.WorldToScreenPoint(GeneradorTablero.instance.posicionesFichasBienCentraditas[5,4]);
						this.CambiarTextoTuto(LanguageManager.instance.DameTexto("tuto2_line2"));
						this.MostrarManoEn(v);
						GameManager.instance.estadoTuto = GameManager.EstadoTutorial.SegundoTableroExplosion;
					}

					this.ResetearFlagsParaSiguienteMovimiento();
				}
			}
			filaComidas++;
		}
	
	}
	
	private void EstadoMoviendo(){
		
		// MARCA PARA DETECTAR ERRORES...
		if(!this.deboDetectarDatosInconsistentes && GeneradorTablero.instance.gravedad){
			this.deboDetectarDatosInconsistentes = true;
		}
		
		if(DedoGanadorSoltado()){
			this.HeSoltadoRaton();
			return;
		}
		
		// Si han añadido otro dedo... parada de movimiento
		// Any other finger touching down ends the drag as a move that does not change the board.
		// The new finger is kept so DetectarMovimiento can adopt it next frame.
		for (var i = 0;i < Input.touchCount;i++) {
			Touch toquecito = Input.GetTouch(i);
			if(toquecito.fingerId == this.dedoGanador.identificadorDedo){
				continue;
			} else if(toquecito.phase == TouchPhase.Began) {
				// Marco al nuevo dedo para que me lo haga válido en el análisis de toquecitos...
				this.dedoQueHaCanceladoMovimiento = new Dedo();
				this.dedoQueHaCanceladoMovimiento.identificadorDedo = toquecito.fingerId;
				this.dedoQueHaCanceladoMovimiento.ultimaPosicion = toquecito.position;
				this.ExaminarDedoYAsignarCoordenadas(ref this.dedoQueHaCanceladoMovimiento);
				
				bool hanHabidoCoincidencias = true;
				// Si es Arcade miro que no corra su pieza si se mueve de forma libre
				if(GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade){
					Ficha[,] fichones = GeneradorTablero.instance.casillas;
					int columnaCaidaProvisional = this.columnaCaidaActual - 1;
					// In Arcade, a new finger on the blocked falling column does not cancel the
					// drag.
					if(columnaCaidaProvisional == this.dedoQueHaCanceladoMovimiento.columna && !fichones[1,columnaCaidaProvisional].casillica.vacia){
						hanHabidoCoincidencias = false;
					}
				}
				if(hanHabidoCoincidencias){
					this.nuevoDedoMeHaCanceladoMovimiento = true;
					this.imanCambiaraTablero = false;
					this.estadoPartidaActual = EstadoPartida.EstadoPartidaFinMovimiento;
					return;
				}
			}
		}
		Vector3 p1Con = Camera.main.ScreenToWorldPoint(DamePosicionDedoGanador());
		Vector3 p2Con = Camera.main.ScreenToWorldPoint(ultimaPosicionRaton);
		Vector3 deltaCon = p1Con - p2Con;
		deltaCon = new Vector3(deltaCon.x*1.0f,deltaCon.y*1.0f,deltaCon.z*1.0f);
		this.deltaXDeseado = deltaCon.x;
		this.deltaYDeseado = deltaCon.y;
		
		// Each frame the target delta closes 10% of the gap to the finger. For example, a 1-unit
		// gap becomes 0.9, then 0.81.
		this.deltaObjetivoX += (this.deltaXDeseado - this.deltaObjetivoX) * 0.1f;
		this.deltaObjetivoY += (this.deltaYDeseado - this.deltaObjetivoY) * 0.1f;
		
		this.DesplazarSegunMovimiento(deltaCon);
	}
	
	private void HeSoltadoRaton(){
		this.estadoPartidaActual = EstadoPartida.EstadoPartidaFinMovimiento;
	}
	
	private void ExaminarDedoYAsignarCoordenadas(ref Dedo dedito){
		// Miramos si el dedo está dentro del tablero y guardamos sus coordenadas en el dedo...
		dedito.fila = -1;
		dedito.columna = -1;

		// YO PUEDO HABER PULSADO EL UI, MIRO ESO PRIMERO
		// CREO UN EVENTO CON MI POSICIÓN Y LO ENVIO.. Y LUEGO MIRO SI HE PILLADO UI
		bool hanHabidoCoincidenciasUI = false;
		GraphicRaycaster gr = this.canvasInGame.GetComponent<GraphicRaycaster>();
		UnityEngine.EventSystems.PointerEventData data = new UnityEngine.EventSystems.PointerEventData(null);
		data.position = dedito.ultimaPosicion;
		List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();
		gr.Raycast(data,results);
		foreach(UnityEngine.EventSystems.RaycastResult resultado in results){
			// Only UI elements tagged botoncito block the board touch. Other UI under the finger
			// lets the board raycast go ahead.
			if(String.Equals("botoncito", resultado.gameObject.tag)){
				hanHabidoCoincidenciasUI = true;
				break;
			}
		}
		if(hanHabidoCoincidenciasUI){
			// He tocado un botón hago nada...
			if(this.logsDedos && Debugs.Logs){
				Debug.Log("He tocado botón UI:" + dedito.identificadorDedo);
			}
			return;
		}

		RaycastHit hit;
		Ray ray = Camera.main.ScreenPointToRay (dedito.ultimaPosicion);
		
		// Only a collider with a Suelo component gives coordinates. Any other hit leaves the row
		// and column at -1.
		if (Physics.Raycast(ray, out hit)) {
			if(hit.collider != null){
				GameObject colision = hit.transform.gameObject;
				Suelo suelo = colision.GetComponent<Suelo>();
				if(suelo != null){
					if(this.logsDedos && Debugs.Logs){
						Debug.Log("Dedito pone fila y columna:" + suelo.fila + "," + suelo.columna);
					}
					dedito.fila = suelo.fila;
					dedito.columna = suelo.columna;
				}					
			} else {
				// No ha detectado colision...
				return;
			}
		}
	}

	////////////////////////////////
	// Estado...UI y Menús
	////////////////////////////////

	private void PonerEstadoBotonesAudioHome(){
		// Botón audio...
		string nombreBotonAudio = string.Empty;
		string nombreBotonAudioON = string.Empty;
		if(AudioManager.SharedInstance.SonidoPermitido){
			nombreBotonAudio = "BotonAudio";
			nombreBotonAudioON = "BotonAudio_ON";
		} else {
			nombreBotonAudio = "BotonAudioTachado";
			nombreBotonAudioON = "BotonAudioTachado_ON";
		}
		SpriteState sstBotonAudio = new SpriteState();
		// Only the pressed sprite is set. The normal image is set directly on the Image.
		sstBotonAudio.pressedSprite = SpritesManager.instance.interfaz[nombreBotonAudioON];
		this.botonSonido.GetComponent<Button>().spriteState = sstBotonAudio;
		this.botonSonido.GetComponent<Image>().sprite = SpritesManager.instance.interfaz[nombreBotonAudio];
		
		// Botón música...
		if(AudioManager.SharedInstance.MusicaPermitida){
			nombreBotonAudio = "BotonMusica";
			nombreBotonAudioON = "BotonMusica_ON";
		} else {
			nombreBotonAudio = "BotonMusicaTachado";
			nombreBotonAudioON = "BotonMusicaTachado_ON";
		}
		sstBotonAudio = new SpriteState();
		sstBotonAudio.pressedSprite = SpritesManager.instance.interfaz[nombreBotonAudioON];
		this.botonMusica.GetComponent<Button>().spriteState = sstBotonAudio;
		this.botonMusica.GetComponent<Image>().sprite = SpritesManager.instance.interfaz[nombreBotonAudio];
	}

	// **************************
	// Estados e Interfaz

	private void UpdateDeInterfaz(){
		// The UI refreshes once every framesUINoCalculados + 1 frames. For example, a value of 2
		// means every third frame.
		if(this.frameUIActual < this.framesUINoCalculados){
			this.frameUIActual ++;
			return;
		}
		this.frameUIActual = 0;
		
		this.UpdateInterfazParaHome();

		this.UpdateInterfazParaClear();
		
		this.UpdateParaCuentaAtrasArcade();	
		
		this.UpdateInterfazParaTutoArcade();		
	}

	// Reloj de cada movimiento en el tiempo extra: una suma o fusión lo reinicia; si se acaba, fin de partida.
	private void UpdateParaCuentaAtrasArcade(){
		if(!this.estoyEnCuentaAtrasArcade){
			return;
		}
		if(this.framesSaltadosRelojitoArcade < this.framesQueMeDeboSaltarDeRelojitoArcade){
			this.framesSaltadosRelojitoArcade ++;
			return;
		}
		this.framesSaltadosRelojitoArcade = 0;
		// Con el menú abierto el reloj se queda donde estaba.
		if(this.estadoPartidaActual == EstadoPartida.EstadoPartidaMenuHome){
			this.tiempoInicioCuentaAtras = Time.time - this.imagenCierreRelojArcade.fillAmount * kTiempoMovimientoArcade;
			return;
		}
		float tiempoPasado = Time.time - this.tiempoInicioCuentaAtras;
		this.imagenCierreRelojArcade.fillAmount = tiempoPasado / kTiempoMovimientoArcade;
		// Un movimiento en curso tiene un margen para terminar en suma o fusión.
		bool moviendo = this.estadoPartidaActual != EstadoPartida.EstadoPartidaEsperandoMovimiento;
		if(tiempoPasado < kTiempoMovimientoArcade + (moviendo ? kMargenTiempoParaTerminarMovimientoConSumaOFusion : 0f)){
			return;
		}
		this.estoyEnCuentaAtrasArcade = false;
		AudioManager.SharedInstance.DetenerAudio();
		this.estadoPartidaActual = EstadoPartida.EstadoPartidaLevelClear;
		this.MostrarLevelClear();
	}

	// Tablero lleno: el gato colgado baja, habla, sube y empieza la cuenta atrás del tiempo extra.
	private void UpdateInterfazParaTutoArcade(){
		float tiempo = Time.time - this.tiempoInicioEstadoActualTutoArcadeParteDos;
		switch(this.estadoTutoArcadeParteDos){
		case EstadoTutoArcadeParteDos.entradaGatoColgado:
			this.gatoColgado.transform.position = Vector3.Lerp(this.posicionInicioGatoTutoBaja, this.posicionFinalGatoTutoBaja, tiempo / 0.5f);
			if(tiempo >= 0.5f){
				this.fondoTableroAGris = true;
				this.tiempoInicioTableroAGris = Time.time;
				this.tiempoInicioEstadoActualTutoArcadeParteDos = Time.time;
				this.estadoTutoArcadeParteDos = EstadoTutoArcadeParteDos.gatoHabla;
			}
			break;
		case EstadoTutoArcadeParteDos.gatoHabla:
			if(tiempo >= 2f){
				this.tiempoInicioEstadoActualTutoArcadeParteDos = Time.time;
				this.estadoTutoArcadeParteDos = EstadoTutoArcadeParteDos.salidaGatoColgado;
			}
			break;
		case EstadoTutoArcadeParteDos.salidaGatoColgado:
			this.gatoColgado.transform.position = Vector3.Lerp(this.posicionFinalGatoTutoBaja, this.posicionInicioGatoTutoBaja, tiempo / 0.5f);
			if(tiempo >= 0.5f){
				this.mascaraGatoExtraTime.SetActive(false);
				this.estoyMostrandoTutoArcade = false;
				this.puedoClickarUnBoton = true;
				this.imagenCierreRelojArcade.fillAmount = 0;
				this.framesSaltadosRelojitoArcade = 0;
				this.tiempoInicioCuentaAtras = Time.time;
				this.estoyEnCuentaAtrasArcade = true;
				AudioManager.SharedInstance.PonerAudio("Audio/cuentaAtras_ArcadeMode",1);
				this.estadoTutoArcadeParteDos = EstadoTutoArcadeParteDos.idle;
			}
			break;
		}
	}

	// Una fusión de v fichas de valor v vale lo que suman sus fichas; una suma vale kPuntosPorSuma.
	private int PuntosPorFusion(int valorFusion){
		return valorFusion * valorFusion;
	}

	// Bonus por fichas sobrantes (PantallaHelpArcade): 9 fichas +10% ... 1 ficha +90%, tablero vacío +100%.
	private int ValorBonusConseguido(){
		return this.piezasSobrantes > 9 ? 0 : (10 - this.piezasSobrantes) * 10;
	}

	private int PuntosDeBonusConseguidos(){
		return this.puntosArcade * this.ValorBonusConseguido() / 100;
	}
 }
