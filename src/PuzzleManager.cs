using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every direction is reduced to a rightward move on a line of N cells, so index N-1 is always the
/// edge the cells move toward.
/// </summary>
public class PuzzleManager : MonoBehaviour 
{
	/// <summary>
	/// Many indices below are written as the literals 5 and 6 (N-1 and N), so changing N also means
	/// changing those literals.
	/// </summary>
	public const int N = 6; // Construimos un puzzle N x N

	public static PuzzleManager instance;
	void Awake ()
	{
		// The last instance to wake wins; the static field is never cleared.
		instance = this;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// This method checks if the cell in index "i" from the given array has a pebble on the right, or the equivalent to a pebble
	/// (a line of filled cells up to the edge or up to a pebble)
	/// </summary>
	/// <returns><c>true</c>, if have a pebble or pebble equivalent to me, <c>false</c> otherwise.</returns>
	/// <param name="resultado">The row.</param>
	/// <param name="i">The index.</param>
	bool tengoPiedraOEquivalenteAMiDerecha(Casilla[] resultado, int i)
	{
		// Primero miramos si estamos al borde directo
		if(i == 0)
		{
			// i counts cells from the right edge, so i = 0 is index 5, which already touches the
			// wall.
			return true;
		}
		// Si la siguiente casilla es piedra, no hay que mirar más
		bool soyPiedra = resultado[ 6-i ].piedra;
		if(soyPiedra)
		{
			return true;
		}
		// Si no estamos en el borde directo y nuestra casilla no es piedra miramos si el camino es valido hasta la piedra o al borde:
		bool pedirParar = false;
		// Walks from the right neighbour (6-i) to index 5. An empty cell first means no anchor; a
		// stone first, or a full run to the wall, means anchored. Example: i = 2 with indices 4
		// and 5 filled returns true; with 5 empty it returns false.
		for(int j = i, k = 0; k < j; k++)
		{
			// Si encontramos alguna casilla vacia, pararemos porque no habrá camino hasta el borde o pedra del final
			if(resultado[ 6-i+k ].vacia)
			{
				pedirParar = true;
				break;
			}
			// Si encontramos alguna piedra, también habrá que parar por la misma razón
			else if(resultado[ 6-i+k ].piedra)
			{
				pedirParar = false;
				break;
			}
		}
		if(!pedirParar)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// One pass from the right. It returns false right after performing a single sum, so the caller
	/// reruns it on the changed line. It returns true once a pass ends without a sum, even if it
	/// recorded fusions.
	/// </summary>
	bool MirarFusiones(Casilla[] resultado, FuturoCasillas futuro, Casilla[] fila)
	{
		// Vamos a intentar fusionar dos en dos, hasta que no se pueda fusionar mas
		for(int i = 0; i < N; i++)
		{
			// Miramos mientras haya algo que mirar
			Casilla c = resultado[ 5-i ];
			// Value 1 is excluded because its run check below would loop zero times, so a lone 1
			// would fuse by itself.
			if(c.valor > 1)
			{
				bool tengoPiedraOEquivalenteADerecha = tengoPiedraOEquivalenteAMiDerecha(resultado, i);
				if(!tengoPiedraOEquivalenteADerecha)
				{
					continue;
				}

				// Primero miramos si el numero de casillas por detras de esta casilla del mismo numero es suficiente para fusionar
				int x = 5 - i;
				// A fusion needs c.valor equal cells: this one plus c.valor-1 to its left.
				// Example: a 3 at index 5 fuses only if indices 4 and 3 also hold 3.
				if(x < c.valor-1)
				{
					// el numero de casillas del mismo numero no es suficiente para fusionarse, miramos la siguiente casilla
					continue;
				}
				else
				{
					bool estoyVallado = true;
					for(int j = 0; j < c.valor-1; j++)
					{
						if(resultado[ 4-i-j ].valor != c.valor)
						{
							estoyVallado = false;
							break;
						}
					}
					if(!estoyVallado) 
					{
						// el numero de casillas del mismo numero no es suficiente para fusionarse, miramos la siguiente casilla
						continue;
					}
				}

				// Ahora toca comprobar si por detras, alguna casilla se puede fusionar, y entonces no toca fusionar esta casilla
				// porque la que se fusiona es esa otra
				int n = i;
				bool pedirBreak = false;
				// Only cells nearer the edge (j < i) are checked, and a sum found there takes
				// priority over this fusion.
				for(int j = 0; j < n; j++)
				{
					Casilla c2 = resultado[ 5-j ];
					if(c2.valor > 0)
					{
						bool tengoPiedraOCasillaEquivalenteADerecha = tengoPiedraOEquivalenteAMiDerecha(resultado, j);
						if(!tengoPiedraOCasillaEquivalenteADerecha)
						{
							continue;
						}

						int valorOtra = resultado[ 4-j ].valor;
						// Values below 1 are colour cells or empty (-1). A pair of 2s is not taken
						// as a sum here, because two 2s already make a fusion of size 2.
						if(valorOtra < 1)
						{
							continue; // es casilla de color
						}
						else if(c2.valor + resultado[ 4-j ].valor <= GeneradorTablero.instance.numeroObjetivo && ( c2.valor != 2 || c2.valor + resultado[ 4-j ].valor != 4))
						{
							// hay una casilla por tras de esta que se fusionaría
							pedirBreak = true;
							FuturoCasillas.Suma suma = new FuturoCasillas.Suma();
							suma.indice = 5-j;
							suma.valorEnIndice = c2.valor;
							suma.valorDelOtro = resultado[ 4-j ].valor;
							futuro.sumas.Add(suma);
							// Hacemos la suma
							int nuevoValor = c2.valor + resultado[ 4-j ].valor; 
							resultado[ 5-j ].miTipoCasilla = (Casilla.TipoCasilla)nuevoValor;
							resultado[ 5-j ].tipo = nuevoValor.ToString();
							resultado[ 5-j ].valor = nuevoValor;

							// The eaten cell becomes empty with valor -1; its piedra flag is left
							// as it was.
							resultado[ 4-j ].miTipoCasilla = Casilla.TipoCasilla.vacio;
							resultado[ 4-j ].tipo = "_";
							resultado[ 4-j ].valor = -1;
							resultado[ 4-j ].vacia = true;

							break; // Ya hemos hecho lo que podíamos hacer, no hay que seguir mirando
						}
					}
				}

				if(pedirBreak)
				{
					// Restarting lets the fusion checks see the line as it is after this sum.
					return false;
				}

				// comprobado que esta casilla es la que debemos de fusionar porque no hay otra fusion detras posible, se procede
				// a destruir las casillas que lo van a hacer posible para recalcularlas mas tarde (por si hay que hacer mas fusiones)
				FuturoCasillas.Fusion fusion = new FuturoCasillas.Fusion();
				fusion.indice = 5-i;
				fusion.valorFusion = c.valor;
				futuro.fusiones.Add(fusion);

				// Empties the c.valor cells of the run from index 5-i leftward. The pass then
				// continues, so one pass can record several fusions.
				for(int j = c.valor, k = 0; k < j; k++)
				{
					resultado[ 5-i-k ].miTipoCasilla = Casilla.TipoCasilla.vacio;
					resultado[ 5-i-k ].tipo = "_";
					resultado[ 5-i-k ].valor = -1;
					resultado[ 5-i-k ].piedra = false;
					resultado[ 5-i-k ].vacia = true;
				}
			}
		}
		return true;
	}


	/// <summary>
	/// fila must hold N cells ordered so the move goes toward index N-1. Later steps read fila as
	/// the state before the move, so only resultado is written. Order: fusions, then sums, then a
	/// one-square slide, then animation tags.
	/// </summary>
	public FuturoCasillas FuturoSiMuevoFilaHaciaDerecha(Casilla[] fila)
	{
		FuturoCasillas futuro = new FuturoCasillas();
		// futuro.resultado must already hold N slots; it is filled here in place.
		Casilla[] resultado = futuro.resultado;
		for(int i = 0; i < N; i++)
		{
			resultado[i] = new Casilla(fila[i]);
		}

		bool escapeFusiones = false;
		// Each pass that returns false empties one more cell, so with N = 6 the loop ends within a
		// few passes; the cap of 100 is a fallback.
		int seguroBucle = 100;
		while(!escapeFusiones && seguroBucle > 0)
		{
			escapeFusiones = MirarFusiones(resultado, futuro, fila);
			seguroBucle--;
		}

		if(!escapeFusiones && Debugs.Logs)
		{
			Debug.LogError("Ha saltado el seguro de bucle para mirar fusiones... WTF ?!?!");
		}

		// Vamos a intentar hacer todas las sumas que podamos
		for(int i = 0; i < N; i++)
		{
			// Miramos mientras haya algo que mirar
			Casilla c = resultado[ 5-i ];
			// This is a single pass from the edge. Once a cell eats its left neighbour, that
			// neighbour is empty, so no cell takes part in two sums in one move. Unlike the fusion
			// pass, 2 + 2 is allowed here.
			if(c.valor > 0)
			{
				bool tengoPiedraOEquivalenteADerecha = tengoPiedraOEquivalenteAMiDerecha(resultado, i);
				if(!tengoPiedraOEquivalenteADerecha)
				{
					continue;
				}

				int x = 5 - i;
				// Miramos pos si podemos hacer una suma
				if(x < 1)
				{
					continue;
				}
				// Sums above numeroObjetivo are skipped. With a target of 5, 2 + 3 happens and 3 +
				// 3 does not.
				int valorOtra = resultado[ 4-i ].valor;
				if(valorOtra < 1)
				{
					continue; // es casilla de color
				}
				else if(c.valor + resultado[ 4-i ].valor > GeneradorTablero.instance.numeroObjetivo)
				{
					continue;
				}
				else
				{
					// Podemos hacer una suma... cogemos la casilla contigua y nos la "comemos"
					FuturoCasillas.Suma suma = new FuturoCasillas.Suma();
					suma.indice = 5-i;
					suma.valorEnIndice = c.valor;
					suma.valorDelOtro = resultado[ 4-i ].valor;
					futuro.sumas.Add(suma);
					// Hacemos la suma
					int nuevoValor = c.valor + resultado[ 4-i ].valor; 
					// Casting the number to TipoCasilla makes the cell type follow the new value.
					resultado[ 5-i ].miTipoCasilla = (Casilla.TipoCasilla)nuevoValor;
					resultado[ 5-i ].tipo = nuevoValor.ToString();
					resultado[ 5-i ].valor = nuevoValor;

					resultado[ 4-i ].miTipoCasilla = Casilla.TipoCasilla.vacio;
					resultado[ 4-i ].tipo = "_";
					resultado[ 4-i ].valor = -1;
					resultado[ 4-i ].vacia = true;
				}
			}
		}

		// Ahora intentamos mover todas las casillas normales hacia la derecha
		for(int i = 0; i < N; i++)
		{
			Casilla c = resultado[ 5-i ];
			// Each cell moves at most one square per move. Because the scan runs from the edge,
			// the square vacated at 5-i lets the next cell to its left follow in the same pass, so
			// a whole run shifts by one. Index 5 has nowhere to go.
			if( i == 0 )
			{
				continue;
			}
			if( c.piedra || c.vacia )
			{
				continue;
			}
			// Miramos si hay sitio para avanzar:
			if(resultado[ 6-i ].vacia)
			{
				resultado[ 6-i ].miTipoCasilla = c.miTipoCasilla;
				resultado[ 6-i ].tipo = c.tipo;
				resultado[ 6-i ].valor = c.valor;
				resultado[ 6-i ].piedra = false;
				resultado[ 6-i ].vacia = false;

				resultado[ 5-i ].miTipoCasilla = Casilla.TipoCasilla.vacio;
				resultado[ 5-i ].tipo = "_";
				resultado[ 5-i ].valor = -1;
				resultado[ 5-i ].piedra = false;
				resultado[ 5-i ].vacia = true;
			}
		}

		// Calculamos los tipos de movimiento
		for(int i = 0; i < N; i++)
		{
			// Tags are taken from fila, the line before the move: anchored cells get pegarse, free
			// ones normal, and stones and empties nulo.
			if(!fila[ 5-i ].vacia && !fila[ 5-i ].piedra)
			{
				FuturoCasillas.TipoMovimiento tipoMovimiento_DesdeIzq = FuturoCasillas.TipoMovimiento.normal;
				if(tengoPiedraOEquivalenteAMiDerecha(fila, i))
				{
					tipoMovimiento_DesdeIzq = FuturoCasillas.TipoMovimiento.pegarse;
				}
				futuro.tiposMovimiento[ 5-i ] = tipoMovimiento_DesdeIzq;
			}
			else
			{
				futuro.tiposMovimiento[ 5-i ] = FuturoCasillas.TipoMovimiento.nulo;
			}
		}

		// Marcamos las casillas intermedias (vacias) entre las sumas para animarlas de forma fluída
		for(int i = 0; i < futuro.sumas.Count; i++)
		{
			int pos = futuro.sumas[i].indice;
			// Cells to the left of each sum or fusion, up to a stone, are retagged normal so they
			// slide along; this overrides pegarse.
			MarcarCasillasLibresALaIzquierdaHastaPiedra(fila, futuro, pos);
		}
		for(int i = 0; i < futuro.fusiones.Count; i++)
		{
			int pos = futuro.fusiones[i].indice;
			MarcarCasillasLibresALaIzquierdaHastaPiedra(fila, futuro, pos);
		}

		// Marcamos el movimiento comedor en su posicion
		for(int i = 0; i < futuro.sumas.Count; i++)
		{
			// These are written after those marks, so they win. The cell at indice-1, whose value
			// is merged away, gets comer, and the one at indice, which keeps the sum, gets
			// victima.
			int posSuma = futuro.sumas[i].indice;
			futuro.tiposMovimiento[ posSuma-1 ] = FuturoCasillas.TipoMovimiento.comer;
			futuro.tiposMovimiento[ posSuma ] = FuturoCasillas.TipoMovimiento.victima;
		}

		// Marcamos el movimiento de fusión en las celdas de las filas de fusión
		for(int i = 0; i < futuro.fusiones.Count; i++)
		{
			int posDerecha = futuro.fusiones[i].indice;
			int tammanoFusion = futuro.fusiones[i].valorFusion;
			// Fusion tags go last and override all others, on valorFusion cells from indice
			// leftward. Example: indice 5 with value 3 tags 5, 4 and 3.
			for(int j = tammanoFusion, k = 0; k < j; k++)
			{
				futuro.tiposMovimiento[ -k + posDerecha ] = FuturoCasillas.TipoMovimiento.fusion;
			}
		}


		// Ahora hay que ver si hubo cambios despues de los cálculos
		int cont = 0;
		// Only miTipoCasilla is compared, index by index, against the line before the move.
		futuro.algunCambio = false;
		foreach (Casilla c in fila) 
		{
			if(c.miTipoCasilla != futuro.resultado[cont].miTipoCasilla)
			{
				futuro.algunCambio = true;
			}
			cont++;
		}

		return futuro;
	}

	/// <summary>
	/// Walks left from posicion over the line before the move. Empties are skipped, a stone stops
	/// the walk, and any other cell is tagged normal.
	/// </summary>
	void MarcarCasillasLibresALaIzquierdaHastaPiedra(Casilla[] fila, FuturoCasillas futuro, int posicion)
	{
		// Miramos hasta donde llega la animación (hasta encontrarnos otra casilla o piedra), y marcamos las vacias con animacion
		for(int i = posicion, j = 0; j < i; j++)
		{
			// Si encontramos alguna casilla vacia seguimos explorando hacia atras
			if(fila[ posicion-1-j ].vacia)
			{
				continue;
			}
			// Si encontramos alguna piedra nos tenemos que parar ya y no tocar mas
			else if(fila[ posicion-1-j ].piedra)
			{
				break;
			}
			// Hemos encontrado alguna casilla que animamos con animación del tipo normal
			else
			{
				futuro.tiposMovimiento[ posicion-1-j ] = FuturoCasillas.TipoMovimiento.normal;
			}
		}
	}

	/// <summary>
	/// Calcula el futuro si se moviera la fila indicada hacia la derecha/izquierda
	/// </summary>
	/// <returns>El computado.</returns>
	/// <param name="fila">Fila.</param>
	/// <param name="haciaDerecha">If set to <c>true</c> hacia derecha.</param>
	public FuturoCasillas futuroSiMuevoFila(int fila, bool haciaDerecha)
	{
		FuturoCasillas futuro = new FuturoCasillas();
		Casilla[] filaTemporal = new Casilla[N];

		// Copiamos en un array temporal de datos la fila a la que se le mirara el futuro,
		// para no causar efectos colaterales en el original
		Ficha[,] arrayDeFichas = GeneradorTablero.instance.casillas;

		// A left move reverses the row so the rightward simulation applies. Result indices are
		// then mirrored, and the methods that apply the result map them back with N-1-i.
		if(haciaDerecha)
		{
			for(int i = 0; i < N; i++)
			{
				filaTemporal[i] = new Casilla(arrayDeFichas[fila, i].casillica);
			}
			futuro = FuturoSiMuevoFilaHaciaDerecha(filaTemporal);
		}
		else
		{
			for(int i = 0; i < N; i++)
			{
				filaTemporal[i] = new Casilla(arrayDeFichas[fila, N-1-i].casillica);
			}

			futuro = FuturoSiMuevoFilaHaciaDerecha(filaTemporal);
		}

		futuro.tipoMov = haciaDerecha ? FuturoCasillas.DireccionMovimiento.derecha : FuturoCasillas.DireccionMovimiento.izquierda;
		futuro.fila = fila;
		
		return futuro;
	}

	public FuturoCasillas futuroSiMuevoColumna(int columna, bool haciaAbajo)
	{
		FuturoCasillas futuro = null;
		Casilla[] columnaTemporal = new Casilla[N];

		// Copiamos en un array temporal de datos la columna a la que se le mirara el futuro,
		// para no causar efectos colaterales en el original
		Ficha[,] arrayDeFichas = GeneradorTablero.instance.casillas;
		// Down maps the row index onto the rightward direction; up is reversed like a left move.
		if(haciaAbajo)
		{
			for(int i = 0; i < N; i++)
			{
				columnaTemporal[i] = new Casilla(arrayDeFichas[i, columna].casillica);
			}
			futuro = FuturoSiMuevoFilaHaciaDerecha(columnaTemporal);
		}
		else
		{
			for(int i = 0; i < N; i++)
			{
				columnaTemporal[i] = new Casilla(arrayDeFichas[ N-1-i, columna].casillica);
			}
			futuro = FuturoSiMuevoFilaHaciaDerecha(columnaTemporal);
		}

		futuro.tipoMov = haciaAbajo ? FuturoCasillas.DireccionMovimiento.abajo : FuturoCasillas.DireccionMovimiento.arriba;
		futuro.columna = columna;
		
		return futuro;
	}

	public void PonerUltimoFrameAnimacionComerDondeToqueSegunFuturo(FuturoCasillas futuro)
	{
		Ficha[,] arrayDeFichas = GeneradorTablero.instance.casillas;
		// Sum indices follow the simulated line's order. Right and down use them directly, while
		// left and up mirror them with N-1-indice. Only the first Suma that matches a position is
		// used.
		switch(futuro.tipoMov)
		{
			case FuturoCasillas.DireccionMovimiento.derecha:
				for(int j = 0; j < N; j++)
				{
					foreach(FuturoCasillas.Suma suma in futuro.sumas)
					{
						if(suma.indice == j)
						{
							// valorDelOtro is cast to TipoCasilla the same way sums are stored, so
							// the enum value is the eaten tile's number.
							arrayDeFichas[futuro.fila, j].PonerUltimoFrameAnimacionComer((Casilla.TipoCasilla)suma.valorDelOtro, FuturoCasillas.DireccionMovimiento.derecha);
							break;
						}
					}
				}
				break;
			
			case FuturoCasillas.DireccionMovimiento.izquierda:
				for(int j = 0; j < N; j++)
				{
					foreach(FuturoCasillas.Suma suma in futuro.sumas)
					{
						if( N-1-suma.indice == j)
						{
							arrayDeFichas[futuro.fila, j].PonerUltimoFrameAnimacionComer((Casilla.TipoCasilla)suma.valorDelOtro, FuturoCasillas.DireccionMovimiento.izquierda);
							break;
						}
					}
				}
				break;
			
			case FuturoCasillas.DireccionMovimiento.arriba:
				for(int j = 0; j < N; j++)
				{
					foreach(FuturoCasillas.Suma suma in futuro.sumas)
					{
						if(N-1-suma.indice == j)
						{
							arrayDeFichas[j, futuro.columna].PonerUltimoFrameAnimacionComer((Casilla.TipoCasilla)suma.valorDelOtro, FuturoCasillas.DireccionMovimiento.arriba);
							break;
						}
					}
				}
				break;
			
			case FuturoCasillas.DireccionMovimiento.abajo:
				for(int j = 0; j < N; j++)
				{
					foreach(FuturoCasillas.Suma suma in futuro.sumas)
					{
						if(suma.indice == j)
						{
							arrayDeFichas[j, futuro.columna].PonerUltimoFrameAnimacionComer((Casilla.TipoCasilla)suma.valorDelOtro, FuturoCasillas.DireccionMovimiento.abajo);
							break;
						}
					}
				}
				break;
		}
	}

	public void ActualizarTableroConFuturo(FuturoCasillas futuro)
	{
		Ficha[,] arrayDeFichas = GeneradorTablero.instance.casillas;
		// Writes the simulated line back to the board. For left and up, resultado is read
		// mirrored; 5-i equals N-1-i.
		switch(futuro.tipoMov)
		{
			case FuturoCasillas.DireccionMovimiento.derecha:
				for(int i = 0; i < N; i++)
				{
					Casilla c = futuro.resultado[i];
					arrayDeFichas[ futuro.fila, i].DefinirTipo(c.miTipoCasilla);
				}
				break;
			
			case FuturoCasillas.DireccionMovimiento.izquierda:
				for(int i = 0; i < N; i++)
				{
					Casilla c = futuro.resultado[ N-1-i ];
					arrayDeFichas[ futuro.fila, i].DefinirTipo(c.miTipoCasilla);
				}
				break;
			
			case FuturoCasillas.DireccionMovimiento.arriba:
				for(int i = 0; i < N; i++)
				{
					// En el modo arcade, las fichas pueden estar auto-movidas ya y no necesitar reescribir su tipo
					if(GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade)
					{
						// In arcade mode a cell flagged as having already moved or fallen is
						// skipped once. Both flags are cleared here, so the next update writes
						// that cell normally.
						bool condicionEspecial = false;
						if(GameScene.instance.datosTablero[i, futuro.columna].fichaQueCaeDetenidaParaMovimientoVerticalTerminando)
						{
							GameScene.instance.datosTablero[i, futuro.columna].fichaQueCaeDetenidaParaMovimientoVerticalTerminando = false;
							condicionEspecial = true;
						}
						if(GameScene.instance.datosTablero[i, futuro.columna].fichaQueHaCaidoMientrasEstabaMoviendo)
						{
							GameScene.instance.datosTablero[i, futuro.columna].fichaQueHaCaidoMientrasEstabaMoviendo = false;
							condicionEspecial = true;
						}
						if(condicionEspecial)
						{
							continue;
						}
					}
					Casilla c = futuro.resultado[ 5-i ];
					arrayDeFichas[ i, futuro.columna].DefinirTipo(c.miTipoCasilla);
				}
				break;
			
			case FuturoCasillas.DireccionMovimiento.abajo:
				for(int i = 0; i < N; i++)
				{
					// En el modo arcade, las fichas pueden estar auto-movidas ya y no necesitar reescribir su tipo 
					if(GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade)
					{
						bool condicionEspecial = false;
						if(GameScene.instance.datosTablero[i, futuro.columna].fichaQueCaeDetenidaParaMovimientoVerticalTerminando)
						{
							GameScene.instance.datosTablero[i, futuro.columna].fichaQueCaeDetenidaParaMovimientoVerticalTerminando = false;
							condicionEspecial = true;
						}
						if(GameScene.instance.datosTablero[i, futuro.columna].fichaQueHaCaidoMientrasEstabaMoviendo)
						{
							GameScene.instance.datosTablero[i, futuro.columna].fichaQueHaCaidoMientrasEstabaMoviendo = false;
							condicionEspecial = true;
						}
						if(condicionEspecial)
						{
							continue;
						}
					}
					Casilla c = futuro.resultado[ i ];
					arrayDeFichas[ i, futuro.columna].DefinirTipo(c.miTipoCasilla);
				}
				break;
		}
	}
}
