using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public partial class GameScene : MonoBehaviour
{
	void Update()
	{
		if (!GameManager.instance.heApretadoBackAndroidHacePoco)
		{
			LogicaAndroidBack();
		}

		// Only one leaf-fall coroutine is scheduled at a time. The flag is set before
		// StartCoroutine so the next frame does not start a second one.
		if (!hojitaProgramada && GeneradorTablero.instance.gravedad && caidaHojitas)
		{
			hojitaProgramada = true;
			StartCoroutine(CaidaHojita());
		}

		if (Debugs.MostrarFPS)
		{
			// An exponential moving average with weight 0.1 smooths the frame time shown. At a
			// steady 16.7 ms the display reads about 60 fps.
			deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
			float msec = deltaTime * 1000.0f;
			float fps = 1.0f / deltaTime;
			string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
			textoFPS.text = text;
		}

		UpdateDeInterfaz();

		switch(estadoPartidaActual)
		{
			case EstadoPartida.EstadoPartidaPlayPista:
				EstadoPlayPista();
				break;

			case EstadoPartida.EstadoPartidaGravityUp:
				EstadoGravityUp();
				break;

			case EstadoPartida.EstadoPartidaEsperandoMovimiento:

				// While the Android back flow is playing, this state ignores the rest of the
				// frame, including input detection.
				if (estoyEnPlayDeBack)
				{
					return;
				}

				// ----------------------------
				// TUTO ARCADE

				if (estoyMostrandoTutoArcade)
				{
					// Permitimos clickar para saltarnos al gato hablando
					if (dejoCancelarTutoArcade1 && Input.GetMouseButtonUp(0))
					{
		        		StopCoroutine(corutinaEsperarGatoHabla);

						dejoCancelarTutoArcade1 = false;

		                bocataTutoArcade.SetActive(false);

		                estoyMostrandoTutoArcade = false;

			            puedoClickarUnBoton = true;
		        	}
					
					// While the arcade tutorial bubble is up, no completion checks or moves run.
					return;
				}

				if (deboDetectarDatosInconsistentes)
				{
					deboDetectarDatosInconsistentes = false;
					DetectarDatosInconsistentes();
				}

				if (deboIntentarActualizarHistorial)
				{
					deboIntentarActualizarHistorial = false;
					ActualizarHistorialSiEsNecesario();

					// Detectar fin:
					bool nivelCompletado = DetectarNivelCompletado();
					if (nivelCompletado)
					{
						ActualizarSolucionNivelSiEsNecesario();

						// A perfect is scored when the move count does not exceed the level's
						// solution length, so equalling it also counts.
						if (movimientos <= GeneradorTablero.instance.movimientosSolucion)
						{
							heHechoPerfect = true;
						}

						FinPartidaHistoria();
					}
					else
					{
						// Trigger de MENSAJE = ¡GATO RALLA!	
						if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria)
						{
							bool estamosEnEstadoMalo = MirarSiEstamosEnEstadoMalo();
							if (estamosEnEstadoMalo)
							{
								if (Debugs.LabelMovsRojo)
								{
									top.transform.Find("labelMovs").GetComponent<Text>().color = Color.red;	
								}

								Ficha[,] misFichas = GeneradorTablero.instance.casillas;
			                    // The board is always handled as 6x6 here. Every cell gets the cry
			                    // or stop-crying call, so LlorarSiPuedo decides per tile.
			                    for (int erow = 0; erow < 6; erow++)
			                    {
			                        for (int ecol = 0; ecol < 6; ecol++)
			                        {
										misFichas[erow, ecol].LlorarSiPuedo();
									}
								}

								// The back prompt is shown at most once, until something sets
								// puedoPonerMensajeGatoRallaPorBack again.
								if (puedoPonerMensajeGatoRallaPorBack)
								{
									puedoPonerMensajeGatoRallaPorBack = false;

									GameManager.instance.MarcarHePulsadoBackEnNivelActualConGatoRallando();

									MostrarBocadilloTuto();
									instance.CambiarTextoTuto(LanguageManager.instance.DameTexto("helpGatoBack"));

									// Gato se queda oscuro.
									oscuritoGatoHabla.SetActive(true);

									// La mano se anima.
									canvasInGame.transform.Find("btnBack").GetComponent<LatidoScaleBicho>().Animar = true;
									manoLatirBack.SetActive(true);

									// Quitamos aspa.
									canvasInGame.transform.Find("btnCruz").gameObject.SetActive(false);

									// Bloqueamos botón pistas.
									top.transform.Find("btnPistas").GetComponent<Button>().interactable = false;
								}
							}
							else
							{
								if (Debugs.LabelMovsRojo)
								{
									top.transform.Find("labelMovs").GetComponent<Text>().color = Color.white;
								}

								Ficha[,] misFichas = GeneradorTablero.instance.casillas;
			                    for (int erow = 0; erow < 6; erow++)
			                    {
			                        for (int ecol = 0; ecol < 6; ecol++)
			                        {
										misFichas[erow, ecol].DejarDeLlorar();
									}
								}
							}
						}
					}
				}

				if (deboIntentarDetectarFinTuto)
				{
					deboIntentarDetectarFinTuto = false;

					// Detectar fin:
					bool nivelCompletado = DetectarNivelCompletado();
					if (nivelCompletado)
					{
						FinPartidaTuto();
					}
				}

				if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade)
				{
					if (mirarSiTableroEstaLimpio)
					{
						mirarSiTableroEstaLimpio = false;

						// Detectar fin:
						bool nivelCompletado = DetectarNivelCompletado();
						if (nivelCompletado)
						{
							puntosArcade += kBonusPorLimpiarTableroEnArcade;
							textoScore.text = puntosArcade.ToString();

							textoBonusClearArcade.MostrarBonusClear();
						}
					}
				}

				// Modo histoyria:
				// Ahora bien, mientras tengamos el plántame estaré esperando el "click".
				if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria &&
				 	oscuritoGatoHabla.activeSelf)
				{
					return;
				}

				DetectarMovimiento();
			break;

			case EstadoPartida.EstadoPartidaMoviendo:

				// Any move arms the arcade clear-board check. The check then runs once the state
				// returns to waiting.
				if (!mirarSiTableroEstaLimpio)
				{
					mirarSiTableroEstaLimpio = true;
				}
				EstadoMoviendo();

			break;

			case EstadoPartida.EstadoPartidaFinMovimiento:

				EstadoFinMovimiento();

			break;

			case EstadoPartida.EstadoPartidaEfectosDespuesFinMovimiento:

				EstadoAnimacionesMolonasDespuesMovimiento();

			break;

			case EstadoPartida.EstadoPartidaMenuHome:
			break;

			case EstadoPartida.EstadoPartidaNoHayPistas:
			break;

			case EstadoPartida.EstadoPartidaGravedadFinMovimiento:
				
				EstadoGravedadFinMovimiento();
			break;
		}
	
		// The arcade piece keeps falling in every match state; CaidaPiezaNueva filters states on
		// its own.
		if (GeneradorTablero.instance != null && 
			GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade &&
			!estoyMostrandoTutoArcade)
		{
			CaidaPiezaNueva();
		}

		if (fondoTableroAGris)
		{
			// Fades the floor from 255 to 220 over 1.5 s. After 0.75 s each channel is 237.5/255,
			// about 0.93. Lerp clamps the value past the end.
			float pctTabAGris = (Time.time - tiempoInicioTableroAGris) / 1.5f;
			float fondoTableroLerpColor = Mathf.Lerp(255f, 220f, pctTabAGris) / 255f;

			SpriteRenderer[,] misSuelos = GeneradorTablero.instance.suelos;
			for (int row = 0; row < 6; row++)
			{
				for (int col = 0; col < 6; col++)
				{
					misSuelos[row, col].color = new Color(fondoTableroLerpColor, fondoTableroLerpColor, fondoTableroLerpColor, 1f);
				}
			}
		}
	}
	// ================================================

	void LateUpdate()
	{
		if (GeneradorTablero.instance != null && GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade)
		{
			// While the falling piece is backing out of a moved row, the collision checks are
			// skipped. Otherwise they would act on the piece a second time.
			if (!fichaQueCaeDebeRecularPorCoincidirConFilaMovida)
			{
				MirarSiPiezaQueCaeConectaConMovimientoActual();
				MirarSiPiezaQueCaeInvadeMovimientoVerticalTerminando();
				MirarSiPiezaQueCaeInvadeMovimientoHorizontalTerminando();
			}
		}
	}

	void MirarSiPiezaQueCaeInvadeMovimientoVerticalTerminando()
	{
		if (nuevaPieza == null)
		{
			return;
		}

		if (ultimaColumna == -1)
		{
			return;
		}

		if (tramoCaidaPiezaActual == -1)
		{
			return;
		}

		if (estadoPartidaActual != EstadoPartida.EstadoPartidaFinMovimiento && estadoPartidaActual != EstadoPartida.EstadoPartidaEfectosDespuesFinMovimiento)
		{
			return;
		}

		// Todo OK.
		// Vamos a determinar si se ha detenido delante de la pieza en ultimaColumna
		int col0Based = columnaCaidaActual - 1;
		if (col0Based != ultimaColumna)
		{
			return;
		}

		Ficha[,] misFichas = GeneradorTablero.instance.casillas;
		for (int row = 0; row < 6; row++)
		{
			Ficha ficha = misFichas[row, ultimaColumna];

			if (ficha.casillica.vacia)
			{
				continue;
			}

			float distancia = Vector3.Distance(nuevaPieza.transform.position, ficha.transform.position);
			// 1.0806515 is the cell pitch used throughout. A tile within one cell of the piece
			// counts as touching it.
			if (distancia <= GeneradorTablero.casillaOffsetV)
			{
				// Detenemos la pieza 
				// Animar destrucción nuevaPieza
				Destroy(nuevaPieza);

				nuevaPieza = null;
				tiempoFinCaidaPieza = Time.time;

				// Dejamos la ficha en la posición que iba a hacerlo antes.
				int rowATapar = tramoCaidaPiezaActual;
				// If no cell is marked fichaNuevaQueCae, the piece is placed with the type of a
				// default-constructed Casilla.
				Casilla fichaConvertida = new Casilla();
				for (int fila = 0; fila < 6; fila++)
				{
					if (datosTablero[fila, col0Based].fichaNuevaQueCae)
					{
						fichaConvertida = new Casilla(datosTablero[fila, col0Based]);
						fichaConvertida.fichaNuevaQueCae = false;
						datosTablero[fila, col0Based].ConvertirmeEnVacia();
						break;
					}
				}

				misFichas[rowATapar, ultimaColumna].DefinirTipo(fichaConvertida.miTipoCasilla);
				datosTablero[rowATapar, ultimaColumna] = new Casilla(misFichas[rowATapar, ultimaColumna].casillica);

				// Se nos hace imposible saber a que fila va, así que marcamos esto para que no ponga más fichas en esta columna hasta que
				// terminen este movimiento.
				datosTablero[rowATapar, ultimaColumna].fichaQueCaeDetenidaParaMovimientoVerticalTerminando = true;
				
				break;
			}
		}
	}

	void MirarSiPiezaQueCaeInvadeMovimientoHorizontalTerminando()
	{
		if (nuevaPieza == null)
		{
			return;
		}

		if (ultimaFila == -1)
		{
			return;
		}

		if (tramoCaidaPiezaActual == -1)
		{
			return;
		}

		if (estadoPartidaActual != EstadoPartida.EstadoPartidaFinMovimiento && estadoPartidaActual != EstadoPartida.EstadoPartidaEfectosDespuesFinMovimiento)
		{
			return;
		}

		// Todo OK.
		if ((tramoCaidaPiezaActual + 1) != ultimaFila)
		{
			return;
		}

		int col0Based = columnaCaidaActual - 1;

		Ficha[,] misFichas = GeneradorTablero.instance.casillas;

		Vector3 posicionDetencionVirtual = GeneradorTablero.instance.posicionesFichasBienCentraditas[ultimaFila, col0Based];

		for (int col = 0; col < 6; col++)
		{
			Ficha ficha = misFichas[ultimaFila, col];

			if (ficha.casillica.vacia)
			{
				continue;
			}

			float distancia = Vector3.Distance(posicionDetencionVirtual, ficha.transform.position);
			// This uses a tighter threshold than the vertical check. It measures from the virtual
			// stop point in the moved row, not from the piece itself.
			if (distancia <= GeneradorTablero.casillaOffsetH)
			{
				// Detenemos la pieza 
				// Animar destrucción nuevaPieza
				Destroy(nuevaPieza);

				nuevaPieza = null;
				tiempoFinCaidaPieza = Time.time;

				// Dejamos la ficha en la posición que iba a hacerlo antes.
				int rowDondeSeQueda = tramoCaidaPiezaActual;
				Casilla fichaConvertida = new Casilla();
				for (int fila = 0; fila < 6; fila++)
				{
					if (datosTablero[fila, col0Based].fichaNuevaQueCae)
					{
						fichaConvertida = new Casilla(datosTablero[fila, col0Based]);
						fichaConvertida.fichaNuevaQueCae = false;
						datosTablero[fila, col0Based].ConvertirmeEnVacia();
						break;
					}
				}

				misFichas[rowDondeSeQueda, col0Based].DefinirTipo(fichaConvertida.miTipoCasilla);
				datosTablero[rowDondeSeQueda, col0Based] = new Casilla(misFichas[rowDondeSeQueda, 
					col0Based].casillica);
				
				break;
			}
		}
	}

	private void ConectarConFichaQueCaiaEnMovimientoVerticalSiEsNecesario(bool forzarConectar = false)
	{
		Ficha[,] misFichas = GeneradorTablero.instance.casillas;

		int col0Based = columnaCaidaActual - 1;

		bool hayCheck = false;
		int filaPrimeroDesdeArriba = -1;
		Vector3 posicionPrimeroDesdeArriba = Vector3.zero;
		for (int row = 0; row < 6; row++)
		{
			Ficha ficha = misFichas[row, ultimaColumna];

			if (ficha.casillica.vacia)
			{
				continue;
			}

			if (filaPrimeroDesdeArriba == -1)
			{
				filaPrimeroDesdeArriba = row;
				posicionPrimeroDesdeArriba = ficha.transform.position;
			}

			float distancia = Vector3.Distance(nuevaPieza.transform.position, ficha.transform.position);
			if (distancia <= GeneradorTablero.casillaOffsetV)
			{
				hayCheck = true;

				if (Debugs.Logs) Debug.Log("TENEMOS QUE CONECTAR!");

				// Si estaba copiada y el siguiente es fuente, tenemos que hacer que se vaya la fuente parriba... o hacer algo de eso...
				if (futuroActual.tipoMov == FuturoCasillas.DireccionMovimiento.abajo &&
					futuroActual.tiposMovimiento[filaPrimeroDesdeArriba] == FuturoCasillas.TipoMovimiento.victima)
				{
					filaPrimeroDesdeArriba--;
				}

				break;
			}
		}

		if (!hayCheck && !forzarConectar)
		{
			return;
		}

		// Adecentar posición piola.
		posicionPrimeroDesdeArriba = new Vector3(posicionPrimeroDesdeArriba.x, 
			posicionPrimeroDesdeArriba.y, posicionPrimeroDesdeArriba.z);

		// Animar destrucción nuevaPieza
		Destroy(nuevaPieza);

		nuevaPieza = null;
		tiempoFinCaidaPieza = Time.time;

		// Dejamos la ficha en la posición que iba a hacerlo ante.
		Casilla fichaConvertida = new Casilla();
		for (int fila = 0; fila < 6; fila++)
		{
			if (datosTablero[fila, col0Based].fichaNuevaQueCae)
			{
				fichaConvertida = new Casilla(datosTablero[fila, col0Based]);
				fichaConvertida.fichaNuevaQueCae = false;
				datosTablero[fila, col0Based].ConvertirmeEnVacia();
				break;
			}
		}
	
		// The piece goes one row above the topmost tile. With no tile in the column, or the topmost
		// in row 0, it keeps its own row.
		int rowEnQuePondremos = filaPrimeroDesdeArriba > 0 ? filaPrimeroDesdeArriba - 1 : tramoCaidaPiezaActual;
		misFichas[rowEnQuePondremos, ultimaColumna].DefinirTipo(fichaConvertida.miTipoCasilla);
		Vector3 posicionParaCortar = new Vector3(
			posicionPrimeroDesdeArriba.x, 
			posicionPrimeroDesdeArriba.y + GeneradorTablero.casillaOffsetV, posicionPrimeroDesdeArriba.z);

		if (forzarConectar)
		{
			// A forced connect snaps to the exact cell centre instead of one pitch above the top
			// tile.
			posicionParaCortar = GeneradorTablero.instance.posicionesFichasBienCentraditas[rowEnQuePondremos, ultimaColumna];
		}

		misFichas[rowEnQuePondremos, ultimaColumna].transform.position = posicionParaCortar;
		misFichas[rowEnQuePondremos, ultimaColumna].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnMovimiento;


		bool hayFusionesOSumas = futuroActual.fusiones.Count > 0 || futuroActual.sumas.Count > 0;
		bool soloNuevaYAlgunCambio = !hayFusionesOSumas && futuroActual.algunCambio;

		// Only a move with no merges or sums is patched here. The new tile is written into the
		// move's result, indexed from the bottom, and the displacements are recomputed.
		if (soloNuevaYAlgunCambio)
		{
			if (futuroActual.tipoMov == FuturoCasillas.DireccionMovimiento.arriba)
			{
				futuroActual.resultado[5 - rowEnQuePondremos + 1] = new Casilla(misFichas[rowEnQuePondremos, 
					ultimaColumna].casillica);

				futuroActual.tiposMovimiento[5 - rowEnQuePondremos] = FuturoCasillas.TipoMovimiento.normal;

				CalcularLibertadesDeMovimientoYeah();

				// Y ahora mové todo un montón de hastas.
				DesplazarDeltaSinFusionesNiSumas();
			}
			else
			{
				if (Debugs.Logs) Debug.LogError("WTF?! - enganche con movimiento libre hacia abajo");
			}
		}
	}

	private void MirarSiPiezaQueCaeConectaConMovimientoActual()
	{
		if (nuevaPieza == null)
		{
			return;
		}

		if (estadoPartidaActual == EstadoPartida.EstadoPartidaMoviendo)
		{
			if (ultimaColumna != -1)
			{
				int col0Based = columnaCaidaActual - 1;

				if (col0Based == ultimaColumna)
				{
					// Perfecto.
					ConectarConFichaQueCaiaEnMovimientoVerticalSiEsNecesario();
				}
			}
			else if (ultimaFila != -1)
			{
				int col0Based = columnaCaidaActual - 1;

				// COMPRUEBO QUE NO COLISIONE CON FICHAS QUE YA HAYA EN EL TABLERO.
				if ((tramoCaidaPiezaActual + 1) != ultimaFila)
				{
					return;
				}

				Ficha[,] misFichas = GeneradorTablero.instance.casillas;

				// Comprobación de piezas muertas en el camino.
				bool hayAlgunaPiezaVivaEnElCamino = true;
				// Despite its name, the flag ends up true only when the moved row is completely
				// empty, and then there is no collision.
				for (int col = 0; col < 6; col++)
				{
					Ficha ficha = misFichas[ultimaFila, col];
					if (!ficha.casillica.vacia)
					{
						// Está viva.
						hayAlgunaPiezaVivaEnElCamino = false;
					}
				}

				if (hayAlgunaPiezaVivaEnElCamino)
				{
					// no colisionamos.
					return;
				}

				// Estamos bajando una pieza nueva pero se estrella contra la última pieza que se ha movido y patrás bicho.
				if (tramoCaidaPiezaActual == -1)
				{
					estadoPartidaActual = EstadoPartida.EstadoPartidaFinMovimiento;

					return;
				}

				Casilla fichaConvertida = new Casilla();
				for (int fila = 0; fila < 6; fila++)
				{
					if (datosTablero[fila, col0Based].fichaNuevaQueCae)
					{
						fichaConvertida = new Casilla(datosTablero[fila, col0Based]);
						fichaConvertida.fichaNuevaQueCae = false;
						datosTablero[fila, col0Based].ConvertirmeEnVacia();
						break;
					}
				}

				// Tengo que volver a convertir la ficha vieja en la recién caída.
				tipoCasillaFichaQueCaeYDebeRecular = fichaConvertida.miTipoCasilla;
				fichaQueCaeDebeRecularPorCoincidirConFilaMovida = true;

				// Ahora tengo que bajarla... recular pericas.
			}
		}
	}

	private void CaidaPiezaNueva()
	{
		if (tableroLleno)
		{
			return;
		}

		if (datosTablero == null)
		{
			return;
		}

		// tiempoFinCaidaPieza is never later than Time.time in this file, so this wait never
		// triggers here.
		if ((Time.time - tiempoFinCaidaPieza) < tiempoEntreCaidasDeFicha)
		{
			return;
		}

		if (tableroLleno)
		{
			if ((Time.time - tiempoUltimoCheckTableroLleno) < tiempoEntreChecksTableroLleno)
			{
				return;
			}

			tiempoUltimoCheckTableroLleno = Time.time;
		}

		// Vamos a ver si es un nuevo movimiento y la pieza está puesta.
		if (	ultimaColumna != -1 && (ultimaColumna == (columnaCaidaActual - 1)) && 
			(estadoPartidaActual == EstadoPartida.EstadoPartidaGravedadFinMovimiento ||
			estadoPartidaActual == EstadoPartida.EstadoPartidaFinMovimiento))
		{
			if (nuevaPieza != null)
			{
				// Acabamos de mover y en pantalla sigue la pieza caída.... coincide.
				if (tiempoInicioParadaCaidaPieza == -1)
				{
					tiempoInicioParadaCaidaPieza = Time.time;
				}

				return;
			}
		}

		if (fichaQueCaeDebeRecularPorCoincidirConFilaMovida)
		{
			Ficha[,] misFichas = GeneradorTablero.instance.casillas;

			int col0Based = columnaCaidaActual - 1;

			// The piece moves up at 4 units per second and is clamped at the centre of its
			// reserved row. It is placed there once it arrives.
			float yFinal = GeneradorTablero.instance.posicionesFichasBienCentraditas[tramoCaidaPiezaActual, 0].y;

			float velocidad = 4f;
			float yPosMaxSubida = Mathf.Min(nuevaPieza.transform.position.y + velocidad * Time.deltaTime, yFinal);

			nuevaPieza.transform.position = new Vector3(
				nuevaPieza.transform.position.x,
				yPosMaxSubida,
				nuevaPieza.transform.position.z);

			if (yPosMaxSubida >= yFinal)
			{
				fichaQueCaeDebeRecularPorCoincidirConFilaMovida = false;

				// Animar destrucción nuevaPieza
				Destroy(nuevaPieza);

				nuevaPieza = null;
				tiempoFinCaidaPieza = Time.time;

				// Tengo que volver a convertir la ficha tapada en la ficha desplazada.
				misFichas[tramoCaidaPiezaActual, col0Based].DefinirTipo(tipoCasillaFichaQueCaeYDebeRecular);
				datosTablero[tramoCaidaPiezaActual, col0Based] = new Casilla(misFichas[tramoCaidaPiezaActual, 
					col0Based].casillica);
			}

			return;
		}

		if (nuevaPieza == null)
		{
			if (estadoPartidaActual == EstadoPartida.EstadoPartidaEfectosDespuesFinMovimiento || 
				estadoPartidaActual == EstadoPartida.EstadoPartidaFinMovimiento ||
				estadoPartidaActual == EstadoPartida.EstadoPartidaGravedadFinMovimiento ||
				estadoPartidaActual == EstadoPartida.EstadoPartidaNoHayPistas ||
				estadoPartidaActual == EstadoPartida.EstadoPartidaMenuHome)
			{
				return;
			}

			// ----
			// Elegir tipo ficha random	
			int maxValOpciones = 4;

			// Random.Range with ints excludes the upper bound, so pieces are numbered 1 to 3.
			int numAzar = UnityEngine.Random.Range(1, maxValOpciones);

			numeroPiezaQueCae = numAzar;
			tramoCaidaPiezaActual = -1;

			bool existeDestino = DeterminarYReservarDestinoCaidaPieza();
			if (existeDestino)
			{
				tableroLleno = false;

				GameObject plantillaPieza = new GameObject();
				plantillaPieza.name = "fichaQueCae";

				SpriteRenderer rendererPlantilla = plantillaPieza.AddComponent<SpriteRenderer>();
				rendererPlantilla.sortingOrder = 2;
				rendererPlantilla.sprite = SpritesManager.instance.juegoBase["num" + numAzar];

				// ------

				nuevaPieza = (GameObject)Instantiate(plantillaPieza, pInicioCaidaPieza, Quaternion.identity);
				Destroy(plantillaPieza);

				// --------------------------------------------------

				++piezasQueHanCaido;
			}
			else
			{
				estoyMostrandoTutoArcade = true;
				puedoClickarUnBoton = false;

				tiempoInicioEstadoActualTutoArcadeParteDos = Time.time;
				estadoTutoArcadeParteDos = EstadoTutoArcadeParteDos.entradaGatoColgado;
				mascaraGatoExtraTime.SetActive(true);

				tableroLleno = true;

				return;
			}
		}

		if (tiempoInicioParadaCaidaPieza != -1)
		{
			// Shifts the fall start by the pause length so the Lerp continues from where it
			// stopped.
			tiempoInicialCaidaPieza += Time.time - tiempoInicioParadaCaidaPieza;
			tiempoInicioParadaCaidaPieza = -1;
		}

		float velo = VelocidadCaida;

		// Progress is the distance travelled over distanciaCaida for the current segment. On
		// reaching 1, the next segment is reserved, or the piece lands.
		float distancioRecorridoEnMundoPixeles = (Time.time - tiempoInicialCaidaPieza) * velo;
		float porcentajeCaidoPiezaDeDistancia = distancioRecorridoEnMundoPixeles / distanciaCaida;

		Vector3 posicionActualPiezaCayendo = Vector3.Lerp(pInicioCaidaPieza, pDestinoCaidaPieza, 
			porcentajeCaidoPiezaDeDistancia);

		// APPLY
		nuevaPieza.transform.position = posicionActualPiezaCayendo;

		if (porcentajeCaidoPiezaDeDistancia >= 1f)
		{
			// Determinamos la siguiente posición posible... y si no hay entonces hemos acabado...
			++tramoCaidaPiezaActual;
			bool existeDestino = DeterminarYReservarDestinoCaidaPieza();

			if (!existeDestino)
			{
				Ficha[,] misFichas = GeneradorTablero.instance.casillas;
				int col0Based = columnaCaidaActual - 1;

				int localCaida = tramoCaidaPiezaActual;

				// PUES VAMOS A VER SI CUMPLIMOS CON UN CONTRATO QUE HE PACTADO: O SEA: si estamos moviendo y en la
				// columna en la que tenemos que caer (ultimaColumna) resulta que no nos ha bloqueado un paquete
				// que acaba de bajar, entonces tenemos que conectar las piezas todas rapidiqui.
				// A ver:
				if (estadoPartidaActual == EstadoPartida.EstadoPartidaMoviendo && ultimaColumna != -1 && ultimaColumna == col0Based)
				{
					if (futuroActual.tipoMov == FuturoCasillas.DireccionMovimiento.arriba)
					{
						// LELIGO!!!!
						ConectarConFichaQueCaiaEnMovimientoVerticalSiEsNecesario(/* forzar = */ true);

						// Esto optimiza calculos de una forma impresionante.
						instance.datosTablero[localCaida, ultimaColumna].fichaQueHaCaidoMientrasEstabaMoviendo = true;
					}
					else
					{
						// Tenemos el mov hacia abajo. Lerprear no tiene sentido, están unidos ya y se hace la caida natural.
						Destroy(nuevaPieza);
						nuevaPieza = null;
						
						datosTablero[localCaida, col0Based].fichaNuevaQueCae = false;
						datosTablero[localCaida, col0Based].fichaQueHaCaidoMientrasEstabaMoviendo = true;
						misFichas[localCaida, col0Based].DefinirTipo(datosTablero[localCaida, col0Based].miTipoCasilla);

						tiempoFinCaidaPieza = Time.time;
					}
				}
				else
				{
					// Animar destrucción nuevaPieza
					Destroy(nuevaPieza);

					nuevaPieza = null;
					datosTablero[localCaida, col0Based].fichaNuevaQueCae = false;
					
					// Tal vez estemos en medio de un movimiento y no acabamos de terminar... Estamos en el estado
					// de animaciones depués de haber terminado un movimiento.
					bool estamosEnFasesDeFinMovimiento = estadoPartidaActual == EstadoPartida.EstadoPartidaEfectosDespuesFinMovimiento ||
						estadoPartidaActual == EstadoPartida.EstadoPartidaFinMovimiento;
					// A landing during the end-of-move phases in the moved column blocks further
					// drops until the move finishes.
					if (estamosEnFasesDeFinMovimiento && ultimaColumna != -1 && ultimaColumna == col0Based)
					{
						// Se nos hace imposible saber a que fila va, así que marcamos esto para que no ponga más fichas en esta columna hasta que
						// terminen este movimiento.
						datosTablero[localCaida, col0Based].fichaQueCaeDetenidaParaMovimientoVerticalTerminando = true;
					}
					
					misFichas[localCaida, col0Based].DefinirTipo(datosTablero[localCaida, col0Based].miTipoCasilla);

					tiempoFinCaidaPieza = Time.time;
				}
			}
		}
	}

	// ------------------------------------------------------------------------
	private void EstadoGravedadFinMovimiento()
	{
		// In story mode the board data is copied into the current move once, before gravity
		// rewrites datosTablero. This lets undo restore the pre-gravity state.
		if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria &&
			!heCopiadoDatosAntesGravedad)
		{
			heCopiadoDatosAntesGravedad = true;

			if (movimientoActual != null)
			{
				movimientoActual.CopiarDatosTablero(datosTablero);
			}
		}

		// Historia
		if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoHistoria &&
			!GeneradorTablero.instance.gravedad)
		{
			estadoPartidaActual = EstadoPartida.EstadoPartidaEsperandoMovimiento;
			return;
		}

		// While the falling piece is backing up out of a moved row, gravity waits. The piece's
		// target cell must not shift underneath it.
		if (fichaQueCaeDebeRecularPorCoincidirConFilaMovida)
		{
			return;
		}

		Ficha[,] misFichas = GeneradorTablero.instance.casillas;

		// ------------------
		// ------------------
		// ------------------
		// Calcular lerps y demás.
		if (!tengoCurroGravedad)
		{
			bool tenemosMovimientos = CalcularMovimientosGravedad();
			if (tenemosMovimientos)
			{
				// NOTA: Tenemos que especificar en historia si algún movimiento de gravedad ha pasado para evitar un
				// repeat de controles de movimineto infinito.
				if (movimientoActual != null)
				{
					movimientoActual.algunMovimientoGravedad = true;

					// Esto es muy importante para evitar a sangre y fuego que la primera posición de inicio de caida de la primera
					// fila de la primera columna desaparezca.
					movimientoActual.CopiarDatosLerpsGravedad(columnasConLerpsGravedad);
				}
				tengoCurroGravedad = true;
			}
			else
			{
				if (movimientoActual != null)
				{
					movimientoActual.algunMovimientoGravedad = false;
				}
			}
		}
		// Lerps que hacer! Loooop
		if (tengoCurroGravedad)
		{
			bool todasHanLlegado = true;

			foreach(ColumnaConLerps columnaCheck in columnasConLerpsGravedad)
			{
				foreach(LerpParaColumna lerpCheck in columnaCheck.lerps)
				{
					float elapsedTime = (Time.time - lerpCheck.tiempoInicioCaida) * VelocidadCaidaFinMovimiento;
					// The progress can pass 1. Vector3.Lerp clamps it, so a tile that is late for
					// a frame still lands on its target.
					float pctCayendo = elapsedTime / lerpCheck.distancia;

					Vector3 posicionActualCayendo = Vector3.Lerp(lerpCheck.pInicioCaida, 
						lerpCheck.pDestinoCaida, pctCayendo);
			
					Ficha piezaCayendo = misFichas[lerpCheck.fila, columnaCheck.columna];
					piezaCayendo.transform.position = posicionActualCayendo;

					// The state finishes only when every lerp in every column has reached 1. A
					// single slow column keeps the whole board in this state.
					if (pctCayendo < 1f)
					{
						todasHanLlegado = false;
					}
				}
			}

			// ¿Hemos terminado?
			if (todasHanLlegado)
			{
				// Fix lerp depanne... De tanto lerpear, "es posible" que no acaben exactamente donde toquen...

				// También resincronizo aquí los tipos de las casillas.
				for (int row = 0; row < 6; row++)
				{
					for (int col = 0; col < 6; col++)
					{
						 Ficha ficha = misFichas[row, col];
				
						 ficha.transform.position = GeneradorTablero.instance.posicionesFichasBienCentraditas[row,
						 	col];

						 // A cell reserved for the arcade piece still in the air keeps its current
						 // look. It gets its type only when that piece lands.
						 if (!datosTablero[row, col].fichaNuevaQueCae)
						 {
						 	ficha.DefinirTipo(datosTablero[row, col].miTipoCasilla);
						 }
					}
				}
				// ---------------
				if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade &&
					estoyEnCuentaAtrasArcade)
				{
					AudioManager.SharedInstance.DetenerAudio();

					AudioManager.SharedInstance.PonerAudio("Audio/cuentaAtras_ArcadeMode", 1f);
					imagenCierreRelojArcade.fillAmount = 0f;
					framesSaltadosRelojitoArcade = 0;
					tiempoInicioCuentaAtras = Time.time;
				}

				// ---------------
				tengoCurroGravedad = false;
				ActualizarTipoIdlesDelTablero();
				estadoPartidaActual = EstadoPartida.EstadoPartidaEsperandoMovimiento;
				return;
			}
		}
		// FIN PRUE
		if (!tengoCurroGravedad)
		{
			ActualizarTipoIdlesDelTablero();
			estadoPartidaActual = EstadoPartida.EstadoPartidaEsperandoMovimiento;
		}
	}

	private bool HayFichasQueTienenQueCaer()
	{
		bool ret = false;
		foreach(ColumnaConLerps columnaCheck in   columnasConLerpsGravedad)
		{
			if (columnaCheck.lerps.Count > 0)
			{
				ret = true;
				break;
			}
		}
		return ret;
	}

	// Esta función desencadena las caidas.
	// > PREREQUISITOS:
	// - estar usando datosTablero y no cosas de tablero.casillas ni de nada.
	// > ALGORITMO:
	// - Para cada columna, ver si hay eskapa. Si la hay, añadir los pares de:
	// 1) Ficha
	// 2) PosActualGravedad
	// 3) PosDestinoGravedad
	// - Luego, aparte mover la posición de la ficha de datosTablero.
	private bool CalcularMovimientosGravedad()
	{
		// The list is rebuilt on every call, so lerps from a previous gravity pass never carry
		// over. Every column gets an entry even when nothing falls in it.
		columnasConLerpsGravedad = new List<ColumnaConLerps>();

		bool hayAlgunMovimientoIndependizador = false;

		for (int col = 0; col < 6; col++)
		{
			ColumnaConLerps columnaConLerp;
			columnaConLerp = new ColumnaConLerps();

			columnaConLerp.columna = col;
			columnaConLerp.lerps = new List<LerpParaColumna>();

			columnasConLerpsGravedad.Add(columnaConLerp);

			// Scans bottom-up from the second-to-last row, since the last row has nothing below it
			// to fall into. Going upward lets each tile drop into cells already vacated by the
			// tiles below it in this same pass.
			for (int row = 4; row >= 0; row--)
			{
				Casilla ficha = datosTablero[row, col];
				// Empty cells, stones and the arcade piece still falling from the top never move
				// here. A stone therefore also stops the tiles above it.
				if (ficha.vacia || ficha.piedra || ficha.fichaNuevaQueCae)
				{
					continue;
				}

				// Miramos si la casilla de abajo está vacía...
				int casillasAbajoVacias = 0;

				for (int rowAvanzando = row + 1; rowAvanzando < 6; rowAvanzando++)
				{
					Casilla avanzando = datosTablero[rowAvanzando, col];

					// The count stops at the first non-empty cell. Only the contiguous gap
					// directly below the tile counts.
					if (avanzando.vacia)
					{
						++casillasAbajoVacias;
					}
					else
					{
						// Dejar de mirar.
						break;
					}
				}

				if (casillasAbajoVacias == 0)
				{
					continue;
				}

				hayAlgunMovimientoIndependizador = true;

				// SÍ!
				LerpParaColumna nuevoLerpParaEstaFicha;
				nuevoLerpParaEstaFicha = new LerpParaColumna();

				nuevoLerpParaEstaFicha.tiempoInicioCaida = Time.time;
				nuevoLerpParaEstaFicha.fila = row;
				// The fall distance is the number of empty cells times the cell pitch. Two empty
				// cells give 2 * 1.0806515 = 2.161303 world units.
				nuevoLerpParaEstaFicha.distancia = casillasAbajoVacias * GeneradorTablero.casillaOffsetV;

				float yOrigenReal = GeneradorTablero.instance.posicionesFichasBienCentraditas[row, col].y;
				float yFinalReal = yOrigenReal - casillasAbajoVacias * GeneradorTablero.casillaOffsetV;

				float xBien = GeneradorTablero.instance.posicionesFichasBienCentraditas[row, col].x;
				nuevoLerpParaEstaFicha.pInicioCaida = new Vector3(xBien, yOrigenReal, 2f);
				nuevoLerpParaEstaFicha.pDestinoCaida = new Vector3(xBien, yFinalReal, 2f);

				nuevoLerpParaEstaFicha.casillasCaida = casillasAbajoVacias;
				columnaConLerp.lerps.Add(nuevoLerpParaEstaFicha);

				// REQUISITO: CompocicionGravedad sea llamada ANTES de que los datosTablero se pateen...
				// Muevo esta ficha en lugar de la vacía, ya que son iguales a ojos de la casilla y la rojiza están junto a la vacía.
				int rowDestino = row + casillasAbajoVacias;
				// Copies the tile into the lowest empty cell of its run, then blanks the source.
				// Example: a tile in row 2 with rows 3 and 4 empty and row 5 filled lands in row
				// 4.
				datosTablero[rowDestino, col].CopiarDatosDeOtraCasilla(ficha);

				// Después de este copy paste, machacamos a la casilla actual con una casilla vacia.
				ficha.vacia = true;
				ficha.miTipoCasilla = Casilla.TipoCasilla.vacio;
				ficha.tipo = "_";
				ficha.valor = -1;
				ficha.vacia = true;

				ficha.fichaNuevaQueCae = false;
			}
		}

		return hayAlgunMovimientoIndependizador;
	}
}
