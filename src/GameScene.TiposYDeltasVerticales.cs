using System.Collections.Generic;

using System.Linq;

using UnityEngine;
using UnityEngine.EventSystems;

using UnityEngine.UI;

using UnityEngine.SceneManagement;

using SimpleJSON;






#pragma warning disable 1591

public partial class GameScene : MonoBehaviour
{
	public struct Historialete
	{
		public int movimientos;
		public string representacion;
	}
	public struct ColumnaConLerps
	{
		public int columna;
		public List<LerpParaColumna> lerps;

		public ColumnaConLerps (JSONNode jsonPertinente)
		{
			this.columna = jsonPertinente["col"].AsInt;
			this.lerps = new List<LerpParaColumna>();
			// An empty or missing lerps array leaves the list empty but not null.
			foreach(JSONNode lerpJSON in jsonPertinente["lerps"].AsArray)
			{
				LerpParaColumna unLerpParaColumna = new LerpParaColumna();
				unLerpParaColumna.fila = lerpJSON["fila"].AsInt;
				unLerpParaColumna.pInicioCaida = new Vector3(float.Parse(lerpJSON["pInicio"][0]),float.Parse(lerpJSON["pInicio"][1]),float.Parse(lerpJSON["pInicio"][2]));
				unLerpParaColumna.pDestinoCaida = new Vector3(float.Parse(lerpJSON["pDestino"][0]),float.Parse(lerpJSON["pDestino"][1]),float.Parse(lerpJSON["pDestino"][2]));
				unLerpParaColumna.distancia = lerpJSON["dist"].AsFloat;
				unLerpParaColumna.casillasCaida = lerpJSON["casillas"].AsInt;

				this.lerps.Add(unLerpParaColumna);
			}
		}

		public JSONClass Serializame()
		{
			JSONClass serializado = new JSONClass();

			// Floats in pInicio and pDestino are written as strings with ToString and read back
			// with float.Parse. Both sides must use the same number format for the round trip to
			// hold.
			serializado["col"].AsInt = this.columna;

			JSONArray listaLerpsSerializados = new JSONArray();

			// tiempoInicioCaida is not written, so a lerp rebuilt by the constructor has it at 0.
			foreach(LerpParaColumna lerpActual in lerps)
			{
				JSONClass lerpSerializado = new JSONClass();

				lerpSerializado["fila"].AsInt = lerpActual.fila;
				JSONArray inicioCaida = new JSONArray();
				inicioCaida.Add(lerpActual.pInicioCaida.x.ToString());
				inicioCaida.Add(lerpActual.pInicioCaida.y.ToString());
				inicioCaida.Add(lerpActual.pInicioCaida.z.ToString());
				lerpSerializado["pInicio"] = inicioCaida;

				JSONArray destinoCaida = new JSONArray();
				destinoCaida.Add(lerpActual.pDestinoCaida.x.ToString());
				destinoCaida.Add(lerpActual.pDestinoCaida.y.ToString());
				destinoCaida.Add(lerpActual.pDestinoCaida.z.ToString());
				lerpSerializado["pDestino"] = destinoCaida;

				lerpSerializado["dist"].AsFloat = lerpActual.distancia;
				lerpSerializado["casillas"].AsInt = lerpActual.casillasCaida;

				listaLerpsSerializados.Add(lerpSerializado);
			}
				
			serializado["lerps"] = listaLerpsSerializados;

			return serializado;
		}
	}
	public struct LerpParaColumna
	{
		public int fila;
		public Vector3 pInicioCaida;
		public Vector3 pDestinoCaida;
		public float distancia;
		public float tiempoInicioCaida;
		public int casillasCaida;

		/// <summary>
		/// This copies every field, including tiempoInicioCaida, which serialization drops.
		/// </summary>
		public void CopiarOtroLerp(LerpParaColumna l)
		{
			this.casillasCaida = l.casillasCaida;
			this.fila = l.fila;
			this.pInicioCaida = l.pInicioCaida;
			this.pDestinoCaida = l.pDestinoCaida;
			this.distancia = l.distancia;
			this.tiempoInicioCaida = l.tiempoInicioCaida;
		}
	}
		
	public struct Dedo
	{
		public Vector3 ultimaPosicion;
		public int identificadorDedo;
		public int columna;
		public int fila;

		public string ComoString()
		{
			return "Dedo=> ["+fila+","+columna+"],id:"+identificadorDedo;
		}

	}

	public enum ModoDeJuego
	{
		Clasico,
		ConGravedad
	};

	public enum EstadoPartida
	{
		EstadoPartidaEsperandoMovimiento,
		EstadoPartidaMoviendo,
		EstadoPartidaFinMovimiento,
		EstadoPartidaEfectosDespuesFinMovimiento,
		EstadoPartidaMenuHome,
		EstadoPartidaGravedadFinMovimiento,
		EstadoPartidaLevelClear,
		EstadoPartidaNoHayPistas,
		EstadoPartidaGravityUp,
		EstadoPartidaPlayPista
	};		

	private enum TipoAnimacionLevelClear
	{
		Default,
		SoloExtra,
		SinBaileAlgunoConSoloPuntosClear,
		SinBaileAlgunoConMaximoDePuntos
	};
	public enum EstadoTutoArcadeParteDos
	{
		idle,
		entradaGatoColgado,
		gatoHabla,
		salidaGatoColgado,
	}

	private enum EstadoLevelClear
	{
		Default,
		Entrada,
		BaileBase,
		PausaScaleBaseUp,
		PausaScaleBaseDown,
		BaileExtra,
		PausaScaleExtraUp,
		PausaScaleExtraDown,
		MostrarPosiciones,
		Final
	};

	private enum EstadoPantallaParaBackAndroid
	{
		normal,
		mostrandoGatito,
		mostrandoLevelClear,
		mostrandoTienda,
		mostrandoHelp,
		mostrandoAgrupaciones,
		mostrandoCongratulations,
		mostrandoAlerta,
		mostrandoPremium,
		mostrandoHome,
	}

	public enum AccionUI 
	{
		AccionUIBack,
		AccionUIDebugSiguienteNivel,
		AccionUIDebugAnteriorNivel,
		AccionUIDebugEditor,
		AccionUIMenuHome,
		AccionUIMusica,
		AccionUIAudio,
		AccionUIContinue,
		AccionUIMenu,
		AccionUIRetry,
		AccionUIHelp,
		AccionUIJugarSiguienteNivel,
		AccionUIPistas,
		AccionUICerrarAlerta, 
		AccionUIOKAlerta,
		AccionUIDebugMal
	};

	private enum SubestadoMostrarPosicion
	{
		entrada,
		moverPosicionConBloqueFake,
		moverPosicionConBloqueReal
	};

	/// <summary>
	/// Values start at 1, so a default-zero field matches no member of this enum.
	/// </summary>
	private enum SubestadoPlayPista
	{
		dedo = 1,
		efectosFinalDedo,
		gravityDown
	};

	public enum TipoAlertaActual
	{
		notificacionError,
		finalDeJuego,
		tutorial,
		alertaFB, ninguna
	};



	private void AplicarDeltaAbajo(FuturoCasillas futuro)
	{
		Ficha[,] fichasActuales = GeneradorTablero.instance.casillas;

		//Aqui guardamos la posiciones iniciales de las fichas pertinentes
		if (posicionesIniciales == null) 
		{
			posicionesIniciales = new Vector3[6];

			for (int i = 0; i < 6; i++)
				posicionesIniciales [i] = fichasActuales [i, futuro.columna].transform.position;

			posicionesImanSiVolvemos = (Vector3[])posicionesIniciales.Clone ();
			posicionesImanSiAvanzamos = (Vector3[])posicionesIniciales.Clone ();

		}
		for (int j = 0; j < 6; j++) 
		{
			if (futuroActual.tiposMovimiento [j] == FuturoCasillas.TipoMovimiento.nulo)
				continue;
			
			float yAntesDelTick = posicionesIniciales [j].y;
			float yDespuesDelTickSinIMan = yAntesDelTick + deltaObjetivoY;

			//Vamos a aplicar animaciones de chafar y comer por el medio
			float lerpAnimacion = -deltaObjetivoY/GeneradorTablero.casillaOffsetV;
			lerpAnimacion = Mathf.Max(lerpAnimacion,0);
			lerpAnimacion = Mathf.Min(lerpAnimacion,1);
			if (futuroActual.tiposMovimiento[j] == FuturoCasillas.TipoMovimiento.comer)
			{
				Ficha fichaQueSeMueve = fichasActuales [j, futuro.columna];

				string nombreAnimacionComer = fichaQueSeMueve.NombreBaseAnimacionComer(FuturoCasillas.DireccionMovimiento.abajo);
				if (nombreAnimacionComer!= null)
				{
					// The frame input can reach 1.6 at full progress, so the eat animation
					// finishes before the tick does.
					float factorVelocidadAnimacionAlComer = 1.6f; //esto es para igualar la velocidad de la animacion de comer a la de la desintegracion

					fichaQueSeMueve.PonerFrameAnimacionComerSegunDelta(lerpAnimacion * factorVelocidadAnimacionAlComer, FuturoCasillas.DireccionMovimiento.abajo);

					//ajustamos la profundidad para que la animacion salga por encima
					SpriteRenderer spriteRendererFicha = fichaQueSeMueve.GetComponent<SpriteRenderer> ();
					// Order 3 draws the eating tile above the tile it swallows.
					spriteRendererFicha.sortingOrder = 3;

					// Moving down, the eaten tile is the next index (j + 1), so a tile at index 5
					// must never be marked comer.
					int indiceFichaComida = j + 1; //es la de arriba que estamos comiendo
					Ficha fichaComida = fichasActuales [indiceFichaComida, futuro.columna];

					if (lerpAnimacion <= 0.4f) 
					{
						//es un poco poco
						fichaComida.transform.localScale = Vector3.one;
					} else if (lerpAnimacion > 0.4f && lerpAnimacion < 0.6f){
						//a medias

						float y = -2.49999976f*lerpAnimacion+0.5f-(-1.49999988f);
						fichaComida.transform.localScale = new Vector3 (y, y, y);

					} else if (lerpAnimacion > deltaParaSerEscaladoACeroCuandoNosComen) {
						fichaComida.transform.localScale = Vector3.zero;
					}
				}

			}//end comiendo

			//si se fusionan, hay k reducir el alto como si se estuviera estirando a partir de un ytemporal
			if (futuroActual.tiposMovimiento [j] == FuturoCasillas.TipoMovimiento.fusion) 
			{
				Ficha fichaSinMulStatico = fichasActuales [j, futuro.columna];
				bool comenzarAEscalarFichas = lerpAnimacion > 0.4f;
				if (comenzarAEscalarFichas) 
				{
					float maxChafar = factorEscalaChafarY * fichaSinMulStatico.MiMultiplicadorEscalaChafar ();

					// Mathf.Lerp clamps t, and t only reaches 0.6 at full progress, so the squash
					// stops short of maxChafar. With a multiplier of 1, maxChafar is 0.7 and the y
					// scale ends at 1 + 0.6 * (0.7 - 1) = 0.82.
					float escalaY = Mathf.Lerp(1f, maxChafar, (lerpAnimacion - 0.4f));
					fichasActuales [j, futuro.columna].transform.localScale = new Vector3 (1f, escalaY, 1f);

				} //end fusionandose

			}

			///////AQUI EMPIEZA EL IMAN
			float yDifIMan = 0;

			if (futuroActual.tiposMovimiento [j] == FuturoCasillas.TipoMovimiento.normal || futuroActual.tiposMovimiento [j] == FuturoCasillas.TipoMovimiento.comer) 
			{
				// Only tiles that travel a whole cell get a magnet target one full tick away.
				// Other types keep a zero offset, so their snap target stays at the start
				// position.
				yDifIMan = -GeneradorTablero.casillaOffsetV;
			}

			float difConIman = yDespuesDelTickSinIMan - yAntesDelTick;
			// The threshold is a quarter of the full tick distance (0.27016288 * 4 = 1.0806515).
			// Once the drag passes it, the magnet is armed, so releasing the drag would snap
			// forward. Below it, the move falls back.
			if (difConIman < -0.27016288f) 
			{
				//inicializaremos el futurico que toca si hay iman
				futuroIman = new FuturoCasillas (futuroActual);
				imanCambiaraTablero = true;

				//es un poco rollo crear un lerp solo asi que vamos en bruto:
				posicionesImanSiAvanzamos [j] = new Vector3 (fichasActuales [j, futuro.columna].transform.position.x, 
					posicionesIniciales [j].y + yDifIMan, fichasActuales [j, futuro.columna].transform.position.z);

			} else 
			{ //es la rama de NO HAY IMÁN

				imanCambiaraTablero = false;

			}

			// The move ends only when the drag overshoots a full tick and the future actually
			// changes something. With no change, the tiles keep following the drag.
			if(deltaObjetivoY < -GeneradorTablero.casillaOffsetV && futuroActual.algunCambio)
			{
				//aqui llegamos cuando el delta excede el final normal del tick
				//nos vamos a estado EstadoPartidaFinMovimiento
				estadoPartidaActual = EstadoPartida.EstadoPartidaFinMovimiento;
				break;//corta ya el bucle
			} else 
			{
				// The drag has gone above the start, so the direction reversed. All six tiles go
				// back to their stored start positions, the future is rebuilt for the opposite
				// direction, and the loop stops so no tile gets a half-applied position this
				// frame.
				if (yDespuesDelTickSinIMan > yAntesDelTick) 
				{
					//si vamos a mover para atras, cortamos en ese mismo instante

					//reseteamos las fichas de la columna y pasamos al proximo futuro
					for (int k = 0; k < 6; k++) 
					{
						ResetearFicha (fichasActuales [k, futuro.columna], posicionesIniciales [k]);
						fichasActuales [k, futuro.columna].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnMovimiento;
					}

					futuroActual = futuroSiguiente (FuturoCasillas.DireccionMovimiento.arriba, futuro.columna);

					if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade) 
					{

						for (int n = 0; n < 6; n++) {

							// In the arcade scene, the falling-tile flags on ultimaColumna are
							// cleared as well. Otherwise they would carry into the rebuilt move.
							instance.datosTablero [n, ultimaColumna].fichaQueCaeDetenidaParaMovimientoVerticalTerminando = false;
							instance.datosTablero [n, ultimaColumna].fichaQueHaCaidoMientrasEstabaMoviendo = false;
						}

					}

					ReiniciarFuturicoActual();

					break;

				} else 
				{
					//animacion de aplastarse una ficha:
					//Si la castilla tiene zombi, pegosa o si hay fusion, cuando llega abajo del todo se aplasta

					//miramos si la casilla tiene zombi/victima/indestructible y si estamos en la casilla
					if (//se pega
						futuroActual.tiposMovimiento [j] == FuturoCasillas.TipoMovimiento.pegarse ||
						//fusiona
						futuroActual.tiposMovimiento [j] == FuturoCasillas.TipoMovimiento.fusion || 
						//casilla victima
						futuroActual.tiposMovimiento [j] == FuturoCasillas.TipoMovimiento.victima) 
					{

						bool fichaParadaComienzaComida = false;
						if(j!=0 && futuroActual.tiposMovimiento [j - 1] == FuturoCasillas.TipoMovimiento.comer)
						{
							fichaParadaComienzaComida = true;
						}

						bool robamosALaSiguienteElyObjetivo = (lerpAnimacion > 0.4f && lerpAnimacion < 0.6f);
						bool llegadaAFalsoDFondo = (lerpAnimacion < 0.4f);
						 
						bool fichaArriba = lerpAnimacion > 0.4f;

						if (!fichaParadaComienzaComida || llegadaAFalsoDFondo) 
						{	
							// This counts the tile itself plus the run of moving tiles after it,
							// and stops at the first one that stays still. Each counted tile
							// allows 0.13 of squash travel, so three moving tiles cap the motion
							// at 0.39 below the start.
							int contemPorDebajo = 1;
							for (int cont = 5 - j, ho = 0; ho < cont; ho++) 
							{
								if (futuroActual.tiposMovimiento [j + 1 + ho] != FuturoCasillas.TipoMovimiento.nulo) 
								{
									contemPorDebajo++;
								} else {
									break;
								}
							}

							bool fusion = futuroActual.tiposMovimiento [j] == FuturoCasillas.TipoMovimiento.fusion;
							float eltope = yAntesDelTick - 0.13f * contemPorDebajo;
							// Past the cap, the tile is held at the cap and shown squashed. Before
							// the cap, it shows its normal sprite.
							if (yDespuesDelTickSinIMan < eltope)
							{
								yDespuesDelTickSinIMan = eltope;
								fichasActuales [j, futuro.columna].PonerSpriteAplastadoSegunFicha (fusion);
						    
							} else {
								//cambia al sprite basico porque esta en movimiento
								fichasActuales [j, futuro.columna].PonerSpriteBasicoSegunFicha ();
							
							} 

						} else if (fichaParadaComienzaComida && robamosALaSiguienteElyObjetivo) { //animación de las pegosas dentro, cambiando la casilla que te has comido a aquella que ahora esta llena
							//o sea de 0.4 a 0.6
							float lerpBase = (lerpAnimacion * 1.9999999f - 0.79999995f);
							yDespuesDelTickSinIMan = posicionesIniciales[j].y - 0.13f + lerpBase;
						} else {
							//si estamos con delta que no nos da para animar zombis, hay que poner el yObjetivo sin mas
							yDespuesDelTickSinIMan = fichasActuales [j, futuro.columna].transform.position.y;
						}

						if (futuroActual.tiposMovimiento [j] == FuturoCasillas.TipoMovimiento.fusion  && fichaArriba) 
						{
							int indiceFusion = 0;
							// This counts how many following tiles share this tile's valor. Each
							// one in the chain adds two more steps of sink.
							for (int z = 0; z < 5 - j; z++) 
							{
								int valorSinMul = fichasActuales [j, futuro.columna].casillica.valor;
								int valorSiguiente = fichasActuales [j + 1 + z, futuro.columna].casillica.valor;
								if (valorSinMul == valorSiguiente) 
								{
									indiceFusion++;
								} else 
								{
									
									break;
								}
							}

							//tiene k estar multiplicado por que las casillas no mideb lo mismo
							float deltaParaLani = 0.7f;
							float mul = fichasActuales [j, futuro.columna].MiMultiplicadorEscalaChafar ();

							// Worked example: mul = 1 gives 0.2 * 0.7 = 0.14. With one equal
							// neighbour, delta = 0.14 + 2 * 0.14 = 0.42. Because t tops out at
							// 0.6, the tile sinks at most 0.252.
							float eldeltilla = deltaCompensarEscaladoChafarEnPuntoFusionV / mul * deltaParaLani;
							float delta = eldeltilla + 2 * indiceFusion * eldeltilla;

							float yTemporal = Mathf.Lerp (0, -delta, (lerpAnimacion - 0.4f));
							yDespuesDelTickSinIMan += yTemporal;

						}


					} //fin de if casilla tiene zombi/pegosa/indestructible

					//mira todas las fusiones y coge el valor max de las fusiones
					int maxFusionActual = 0;

					foreach(FuturoCasillas.Fusion f in futuro.fusiones)
					{
						maxFusionActual = Mathf.Max (f.valorFusion, maxFusionActual);
					}

					// Only fusions whose largest valorFusion is under 3 count. In that case, plain
					// moving tiles travel half a tick instead of the whole tick.
					bool existeFusionRelevante = (futuro.fusiones.Count > 0) && (maxFusionActual < 3);

					if ((futuroActual.tiposMovimiento [j] == FuturoCasillas.TipoMovimiento.normal) && existeFusionRelevante) 
					{

						// -0.54032576 is half the full tick distance, so at full progress these
						// tiles stop midway.
						float yTemporalParaAlturaDeFusion = Mathf.Lerp (0, -0.54032576f, lerpAnimacion);
						yDespuesDelTickSinIMan = yAntesDelTick + yTemporalParaAlturaDeFusion;
					} 

					// Only y is written. x and z are kept from the current transform.
					fichasActuales [j, futuro.columna].transform.position = new Vector3 (fichasActuales [j, futuro.columna].transform.position.x, 
						yDespuesDelTickSinIMan, fichasActuales [j, futuro.columna].transform.position.z);
				}
			}

		}

	}


	private void AplicarDeltaArriba(FuturoCasillas futuro)
	{


		Ficha[,] fichasActuales = GeneradorTablero.instance.casillas;

		//Aqui guardamos la posiciones iniciales de las fichas pertinentes
		if (posicionesIniciales == null) 
		{
			posicionesIniciales = new Vector3[6];

			for (int i = 0; i < 6; i++)
				posicionesIniciales [i] = fichasActuales [i, futuro.columna].transform.position;

			posicionesImanSiVolvemos = (Vector3[])posicionesIniciales.Clone ();
			posicionesImanSiAvanzamos = (Vector3[])posicionesIniciales.Clone ();
		}

		for (int j = 0; j < 6; j++) 		//CASUISTICA DE COMER ARRIBA
		{
			if (futuroActual.tiposMovimiento [5 - j] == FuturoCasillas.TipoMovimiento.nulo)
				continue;

			float yAntesDelTick = posicionesIniciales [j].y;
			// In this method the tile index j counts one way and tiposMovimiento is read at 5 - j,
			// so the movement type for tile j lives at the mirrored slot. Keep the two indexings
			// paired in every check below.
			float yDespuesDelTickSinIMan = yAntesDelTick + deltaObjetivoY;

			//Vamos a aplicar animaciones de chafar y comer por el medio
			float lerpAnimacion = deltaObjetivoY/GeneradorTablero.casillaOffsetV;
			lerpAnimacion = Mathf.Max(lerpAnimacion,0);
			lerpAnimacion = Mathf.Min(lerpAnimacion,1);
			if (futuroActual.tiposMovimiento[5-j] == FuturoCasillas.TipoMovimiento.comer)
			{
				Ficha fichaQueSeMueve = fichasActuales [j, futuro.columna];

				string nombreAnimacionComer = fichaQueSeMueve.NombreBaseAnimacionComer(FuturoCasillas.DireccionMovimiento.arriba);
				if (nombreAnimacionComer!= null)
				{
			
					fichaQueSeMueve.PonerFrameAnimacionComerSegunDelta(lerpAnimacion,FuturoCasillas.DireccionMovimiento.arriba );

					//ajustamos la profundidad para que la animacion salga por encima
					SpriteRenderer spriteRendererFicha = fichaQueSeMueve.GetComponent<SpriteRenderer> ();
					spriteRendererFicha.sortingOrder = 3;
				
					// Moving up, the eaten tile is j - 1, so tile 0 must never be marked comer.
					int indiceFichaComida = j - 1; //es la de abajo que estamos comiendo
					Ficha fichaComida = fichasActuales [indiceFichaComida, futuro.columna];

					if (lerpAnimacion <= 0.4f) 
					{
						//es un poco poco
						fichaComida.transform.localScale = Vector3.one;
					} else if (lerpAnimacion > 0.4f && lerpAnimacion < 0.6f){
						//a medias

						float y = -2.49999976f*lerpAnimacion+0.5f-(-1.49999988f);
						fichaComida.transform.localScale = new Vector3 (y, y, y);

					} else if (lerpAnimacion > deltaParaSerEscaladoACeroCuandoNosComen) {
						fichaComida.transform.localScale = Vector3.zero;
					}
				}

			}//end comiendo

			//si se fusionan, hay k reducir el alto como si se estuviera estirando a partir de un ytemporal
			if (futuroActual.tiposMovimiento [5 - j] == FuturoCasillas.TipoMovimiento.fusion) 
			{
				Ficha fichaSinMulStatico = fichasActuales [j, futuro.columna];
				bool comenzarAEscalarFichas = lerpAnimacion > 0.4f;
				if (comenzarAEscalarFichas) 
				{
					float maxChafar = factorEscalaChafarY * fichaSinMulStatico.MiMultiplicadorEscalaChafar ();

					float escalaY = Mathf.Lerp(1f, maxChafar, (lerpAnimacion - 0.4f));
					fichasActuales [j, futuro.columna].transform.localScale = new Vector3 (1f, escalaY, 1f);

				} //end fusionandose

			}

			///////AQUI EMPIEZA EL IMAN
			float yDifIMan = 0;

			if (futuroActual.tiposMovimiento [5 - j] == FuturoCasillas.TipoMovimiento.normal || futuroActual.tiposMovimiento [5 - j] == FuturoCasillas.TipoMovimiento.comer) 
			{
				yDifIMan = GeneradorTablero.casillaOffsetV;
			}

			float difConIman = yDespuesDelTickSinIMan - yAntesDelTick;
			if (difConIman > 0.27016288f) 
			{
				//inicializaremos el futurico que toca si hay iman
				futuroIman = new FuturoCasillas (futuroActual);
				imanCambiaraTablero = true;

				//es un poco rollo crear un lerp solo asi que vamos en bruto:
				posicionesImanSiAvanzamos [j] = new Vector3 (fichasActuales [j, futuro.columna].transform.position.x, 
					posicionesIniciales [j].y + yDifIMan, fichasActuales [j, futuro.columna].transform.position.z);
			} else 
			{ //es la rama de NO HAY IMÁN

				imanCambiaraTablero = false;

			}

			if(deltaObjetivoY > GeneradorTablero.casillaOffsetV && futuroActual.algunCambio)
			{
				//aqui llegamos cuando el delta excede el final normal del tick
				//nos vamos a estado EstadoPartidaFinMovimiento
				estadoPartidaActual = EstadoPartida.EstadoPartidaFinMovimiento;
				break;//corta ya el bucle
			} else 
			{
				// The drag went below the start, so the move reverses. This mirrors the downward
				// reset, arcade flags included.
				if (yDespuesDelTickSinIMan < yAntesDelTick) 
				{
					for (int k = 0; k < 6; k++) 
					{
						ResetearFicha (fichasActuales [k, futuro.columna], posicionesIniciales [k]);
						fichasActuales [k, futuro.columna].MiEstadoFicha = Ficha.EstadoFicha.EstadoFichaEnMovimiento;
					}

					//si vamos a mover para atras, cortamos en ese mismo instante
					futuroActual = futuroSiguiente (FuturoCasillas.DireccionMovimiento.abajo, futuro.columna);

					if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade) 
					{
						for (int n = 0; n < 6; n++) {
							instance.datosTablero [n, ultimaColumna].fichaQueCaeDetenidaParaMovimientoVerticalTerminando = false;
							instance.datosTablero [n, ultimaColumna].fichaQueHaCaidoMientrasEstabaMoviendo = false;
						}
					}

					ReiniciarFuturicoActual();
					break;

				} else {
					//miramos si la casilla tiene zombi/victima/indestructible y si estamos en la casilla
					if (futuroActual.tiposMovimiento [5 - j] == FuturoCasillas.TipoMovimiento.pegarse ||
						//fusiona
						futuroActual.tiposMovimiento [5 - j] == FuturoCasillas.TipoMovimiento.fusion || 
						//casilla victima
						futuroActual.tiposMovimiento [5 - j] == FuturoCasillas.TipoMovimiento.victima) 
					{

						bool fichaParadaComienzaComida = false;
						if(j!=5 && futuroActual.tiposMovimiento [4 - j] == FuturoCasillas.TipoMovimiento.comer)
						{
							fichaParadaComienzaComida = true;
						}

						bool robamosALaSiguienteElobjetivoIgual = (lerpAnimacion > 0.4f && lerpAnimacion < 0.6f);

						bool llegadaAFalsoDFondo = (lerpAnimacion < 0.4f);
						bool fichaArriba = lerpAnimacion > 0.4f;

						if (!fichaParadaComienzaComida || llegadaAFalsoDFondo) 
						{
							int contemPorDebajo = 1;
							// Moving up, the run is read from the mirrored type slots starting at
							// 6 - j, the mirrored slot just past this tile's own (5 - j). When j
							// is 0, nothing is counted, and the cap stays at 0.13.
							for (int cont = j, ho = 0; ho < cont; ho++) 
							{
								if (futuroActual.tiposMovimiento [6 - j +ho] != FuturoCasillas.TipoMovimiento.nulo) 
								{
									contemPorDebajo++;
								} else {
									break;
								}
							}

							bool fusion = futuroActual.tiposMovimiento [5 - j] == FuturoCasillas.TipoMovimiento.fusion;
							float eltope = yAntesDelTick + 0.13f * contemPorDebajo;
							if (yDespuesDelTickSinIMan > eltope)
							{
								yDespuesDelTickSinIMan = eltope;
								fichasActuales [j, futuro.columna].PonerSpriteAplastadoSegunFicha (fusion);

							} else {
								//cambia al sprite basico porque esta en movimiento
								fichasActuales [j, futuro.columna].PonerSpriteBasicoSegunFicha ();
							}

						} else if (fichaParadaComienzaComida && robamosALaSiguienteElobjetivoIgual) { 
							//animación de las pegosas dentro, cambiando la casilla que te has comido a aquella que ahora esta llena
							//o sea de 0.4 a 0.6
							float lerpBase = (lerpAnimacion * 1.9999999f - 0.79999995f);

							// The sign is flipped so the tile enters the eaten cell above instead
							// of below.
							float lerpBaseAux = -lerpBase;
							//si en vez de q de abajo arriba fuera de arriba a abajo es la inversa
							yDespuesDelTickSinIMan = posicionesIniciales [j].y + 0.13f + lerpBaseAux;
						} else {
							//si estamos con deltas peques, hay que refrescar siempre su yObjetivo
							yDespuesDelTickSinIMan = fichasActuales [j, futuro.columna].transform.position.y;

						}

						if (futuroActual.tiposMovimiento [5 - j] == FuturoCasillas.TipoMovimiento.fusion  && fichaArriba) 
						{
								int indiceFusion = 0;
								// Moving up, equal values are searched toward lower indices, from
								// j - 1 down to 0.
								for (int z = 0; z < j; z++) 
								{
									int valorSinMul = fichasActuales [j, futuro.columna].casillica.valor;
									int valorSiguiente = fichasActuales [j - 1 - z, futuro.columna].casillica.valor;
									if (valorSinMul == valorSiguiente) 
									{
										indiceFusion++;
									} else 
									{

										break;
									}
								}

								//tiene k estar multiplicado por que las casillas no mideb lo mismo
								float deltaParaLani = 0.7f;
								float mul = fichasActuales [j, futuro.columna].MiMultiplicadorEscalaChafar ();
								float eldeltilla = deltaCompensarEscaladoChafarEnPuntoFusionV / mul * deltaParaLani;

								float delta = eldeltilla + 2 * indiceFusion * eldeltilla;

								float yTemporal = Mathf.Lerp (0, delta, (lerpAnimacion - 0.4f));
								yDespuesDelTickSinIMan += yTemporal;

							}

					} //fin de if casilla tiene zombi/pegosa/indestructible

					int maxFusionActual = 0;

					foreach(FuturoCasillas.Fusion f in futuro.fusiones)
					{
						maxFusionActual = Mathf.Max (f.valorFusion, maxFusionActual);
					}

					bool existeFusionRelevante = (futuro.fusiones.Count > 0) && (maxFusionActual < 3);
						
					if ((futuroActual.tiposMovimiento [5 - j] == FuturoCasillas.TipoMovimiento.normal) && existeFusionRelevante) 
					{

						// This is the upward half tick, positive 0.54032576.
						float yTemporalParaAlturaDeFusion = Mathf.Lerp (0, 0.54032576f, lerpAnimacion);
						yDespuesDelTickSinIMan = yAntesDelTick + yTemporalParaAlturaDeFusion;
					}

					fichasActuales [j, futuro.columna].transform.position = new Vector3 (fichasActuales [j, futuro.columna].transform.position.x, 
						yDespuesDelTickSinIMan, fichasActuales [j, futuro.columna].transform.position.z);


				}
			}

		}

	}



}
