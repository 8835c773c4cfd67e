/*
 * Holds the record of one player move on a 6×6 board: the saved step futures (futuricos), the
 * merge values and, when gravity moved tiles, a snapshot of the board before gravity plus the
 * per-column lerps. A Movimiento is built empty, from JSON, or as a copy of another, and
 * Serializame writes the same keys the JSON constructor reads, so a saved move can be rebuilt.
 * EliminarFuturicosAbsurdos trims futuricos to the chain of steps linking the first step's input
 * to the last step, and CalcularDeltasFuturicos then fills each step's target distance.
 */
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;


public class Movimiento {

	/// <summary>
	/// One step of a move: the future being animated, the inner future used when the step is a free
	/// move, and the signed distance the piece should travel.
	/// </summary>
	public class FuturoGuardado
	{
		public FuturoCasillas futuro;
		public FuturoCasillas subFuturoParaMovimientoLibre;
		public float deltaObjetivo;
		public int avanzeCasillasMovimientoLibre;  // indica cuántas casillas debo avanzar, si el futuro es un movimiento libre.

		public FuturoGuardado()
		{

		}

		/// <summary>
		/// Both futures are rebuilt through FuturoCasillas' copy constructor and a null subfuture
		/// stays null; f.futuro must not be null.
		/// </summary>
		public FuturoGuardado (FuturoGuardado f)
		{
			avanzeCasillasMovimientoLibre = f.avanzeCasillasMovimientoLibre;
			deltaObjetivo = f.deltaObjetivo;
			futuro = new FuturoCasillas(f.futuro);
			if (f.subFuturoParaMovimientoLibre != null)
				subFuturoParaMovimientoLibre = new FuturoCasillas(f.subFuturoParaMovimientoLibre);
		}

		/// <summary>
		/// Right and up give positive distances, left and down negative; horizontal moves use
		/// casillaOffsetH, vertical ones casillaOffsetV, and a free move multiplies by
		/// avanzeCasillasMovimientoLibre. Each result is pulled 0.02 toward zero, e.g. a free move
		/// right of 3 cells gives 3 * casillaOffsetH - 0.02. Any other direction leaves
		/// deltaObjetivo as it was.
		/// </summary>
		public void CalcularDeltaObjetivo()
		{
			if (futuro.tipoMov == FuturoCasillas.DireccionMovimiento.derecha )
			{
				if (futuro.EsMovimientoLibre())
					deltaObjetivo = GeneradorTablero.casillaOffsetH * avanzeCasillasMovimientoLibre - 0.02f;  
				else
					deltaObjetivo = GeneradorTablero.casillaOffsetH - 0.02f;
			}
			else if (futuro.tipoMov == FuturoCasillas.DireccionMovimiento.izquierda )
			{
				if (futuro.EsMovimientoLibre())
					deltaObjetivo = -GeneradorTablero.casillaOffsetH * avanzeCasillasMovimientoLibre + 0.02f;
				else
					deltaObjetivo = -GeneradorTablero.casillaOffsetH + 0.02f;
			}
			else if (futuro.tipoMov == FuturoCasillas.DireccionMovimiento.abajo )
			{
				if (futuro.EsMovimientoLibre())
					deltaObjetivo = -GeneradorTablero.casillaOffsetV * avanzeCasillasMovimientoLibre + 0.02f;
				else
					deltaObjetivo = -GeneradorTablero.casillaOffsetV + 0.02f;
			}
			else if (futuro.tipoMov == FuturoCasillas.DireccionMovimiento.arriba )
			{
				if (futuro.EsMovimientoLibre())
					deltaObjetivo =  GeneradorTablero.casillaOffsetV * avanzeCasillasMovimientoLibre - 0.02f;
				else
					deltaObjetivo = GeneradorTablero.casillaOffsetV - 0.02f;
			}

			if (Debugs.Logs)
			    Debug.Log("Calculado delta objetivo:" + deltaObjetivo + " para futurico:" + futuro);
		}
	}

	/// <summary>
	/// Null when the move was loaded from JSON without a fusiones key.
	/// </summary>
	public List<FuturoCasillas.Fusion> fusiones;
	public List<FuturoGuardado> futuricos;
	/// <summary>
	/// Indexed [x,y] with both in 0..5; filled only when algunMovimientoGravedad is set or copied
	/// from a move that has it.
	/// </summary>
	public Casilla[,] datosTableroAntesGravedad;
	public List<GameScene.ColumnaConLerps> columnasConLerpsGravedad;
	public bool algunMovimientoGravedad;

	public Movimiento()
	{
		futuricos = new List<FuturoGuardado>();
	}

	/// <summary>
	/// Only valorFusion of each merge is stored, so every loaded merge gets indice 0. The futuros
	/// array must be present; the board and lerp arrays are read only when algunMovG is true.
	/// </summary>
	public Movimiento (JSONNode jsonMovimiento)
	{
		if (jsonMovimiento["fusiones"] != null)
		{
			fusiones = new List<FuturoCasillas.Fusion>();
			JSONArray jsonFusiones = (JSONArray) jsonMovimiento["fusiones"];
			foreach (JSONNode valorFusionNode in jsonFusiones)
		    {
				FuturoCasillas.Fusion nuevaFusion = new FuturoCasillas.Fusion();
				nuevaFusion.indice = 0;
				nuevaFusion.valorFusion = int.Parse(valorFusionNode.Value);
				fusiones.Add(nuevaFusion);
		    }
		}

		JSONArray jsonFuturos = (JSONArray) jsonMovimiento["futuros"];
		futuricos = new List<FuturoGuardado>();
		foreach (JSONNode jsonFuturo in jsonFuturos)
		{
			FuturoGuardado futuro = new FuturoGuardado();
			futuro.avanzeCasillasMovimientoLibre = jsonFuturo["avanzeCasillasLibre"].AsInt;
			futuro.deltaObjetivo = jsonFuturo["deltaObjetivo"].AsFloat;
			futuro.futuro = new FuturoCasillas(jsonFuturo["futuro"]);
			if (jsonFuturo["subfuturo"] != null)
			{
				futuro.subFuturoParaMovimientoLibre = new FuturoCasillas(jsonFuturo["subfuturo"]);
			}

			futuricos.Add(futuro);
		}
			
		algunMovimientoGravedad = jsonMovimiento["algunMovG"].AsBool;
		if (algunMovimientoGravedad)
		{
			datosTableroAntesGravedad = new Casilla[6,6];

			int x=0;
			int y=0;
			JSONArray datosNodo = (JSONArray) jsonMovimiento["datosTableroAntesG"];
			// Cells arrive flat with y running fastest: element k goes to [k/6, k%6], so element 7
			// lands in [1,1]. This matches the x-outer, y-inner order Serializame writes; more
			// than 36 elements would run past the array.
			foreach (JSONNode casillaNode in datosNodo)
		    {
		    	datosTableroAntesGravedad[x,y] = new Casilla(casillaNode.Value);
		    	y++;
		    	if (y>5)
		    	{
		    		y=0;
		    		x++;
		    	}
		    }
						
		}

		if (algunMovimientoGravedad)
		{
			columnasConLerpsGravedad = new List<GameScene.ColumnaConLerps>();
			JSONArray datosColumnaLerps = (JSONArray) jsonMovimiento["columnasConLerpsG"];
			foreach(JSONNode elemento in datosColumnaLerps)
			{
				GameScene.ColumnaConLerps columnaLerps = new GameScene.ColumnaConLerps(elemento);
				columnasConLerpsGravedad.Add(columnaLerps);
			}
		}
	}

	/// <summary>
	/// futuricos, the board and the lerps are copied item by item, but fusiones is the same list
	/// object as m's, so changes to it show in both moves.
	/// </summary>
	public Movimiento(Movimiento m)
	{
		algunMovimientoGravedad = m.algunMovimientoGravedad;
		fusiones = m.fusiones;
		futuricos = new List<FuturoGuardado>(m.futuricos.Count);
		m.futuricos.ForEach( (FuturoGuardado f) =>
		{
			futuricos.Add(new FuturoGuardado(f));
		}
		);

		CopiarDatosTablero(m.datosTableroAntesGravedad);
		if (m.columnasConLerpsGravedad != null)
		{
			CopiarDatosLerpsGravedad(m.columnasConLerpsGravedad);
		}
	}

	/// <summary>
	/// New list holding the same Fusion entries as datos; datos must not be null.
	/// </summary>
	public void CopiarDatosFusiones(List<FuturoCasillas.Fusion> datos)
	{
		fusiones = new List<FuturoCasillas.Fusion>();
		datos.ForEach( (FuturoCasillas.Fusion f) =>
		{
			fusiones.Add(f);
		}
		);
	}

	/// <summary>
	/// fusiones is written only when it has entries, as value strings; each futurico becomes an
	/// object with avanzeCasillasLibre, deltaObjetivo, futuro and an optional subfuturo; with
	/// gravity, the 36 cell tipos and the lerp columns follow.
	/// </summary>
	public JSONClass Serializame()
	{
		JSONClass main = new JSONClass();

		if (fusiones != null && fusiones.Count > 0)
		{
			JSONArray jsonFusiones = new JSONArray();
			foreach(FuturoCasillas.Fusion fusion in fusiones)
			{
				jsonFusiones.Add(fusion.valorFusion.ToString());
			}
			main["fusiones"] = jsonFusiones;
		}
		

		JSONArray jsonFuturicos = new JSONArray();
		foreach (FuturoGuardado futurico in futuricos)
		{
			JSONClass jsonFuturico = new JSONClass();
			jsonFuturico["avanzeCasillasLibre"].AsInt = futurico.avanzeCasillasMovimientoLibre;
			jsonFuturico["deltaObjetivo"].AsFloat = futurico.deltaObjetivo;
			jsonFuturico["futuro"] = futurico.futuro.Serializame();
			if (futurico.subFuturoParaMovimientoLibre != null)
			{
				jsonFuturico["subfuturo"] = futurico.subFuturoParaMovimientoLibre.Serializame();
			}
			jsonFuturicos.Add(jsonFuturico);
		}

		main["futuros"] = jsonFuturicos;


		if (algunMovimientoGravedad)
		{
			JSONArray jsonTablero = new JSONArray();
			for (int x=0; x<6; x++)
			{
				for (int y=0; y<6; y++)
				{
					jsonTablero.Add(datosTableroAntesGravedad[x,y].tipo);
				}
			}
			main["datosTableroAntesG"] = jsonTablero;
		}

		main["algunMovG"].AsBool = algunMovimientoGravedad;

		if (algunMovimientoGravedad)
		{
			JSONArray jsonLerps = new JSONArray();
			// Columns with no lerps are dropped, so a reload can hold fewer columns than were
			// saved.
			foreach (GameScene.ColumnaConLerps col in columnasConLerpsGravedad)
			{
				if (col.lerps.Count > 0)
					jsonLerps.Add(col.Serializame());
			}
			main["columnasConLerpsG"] = jsonLerps;
		}
		
		return main;
	}

	/// <summary>
	/// Each column and each of its lerps is rebuilt, so later edits to datos do not reach this
	/// move.
	/// </summary>
	public void CopiarDatosLerpsGravedad(List<GameScene.ColumnaConLerps> datos)
	{
		columnasConLerpsGravedad = new List<GameScene.ColumnaConLerps>();
		foreach (GameScene.ColumnaConLerps columna in datos)
		{
			GameScene.ColumnaConLerps columnaSecundaria = new GameScene.ColumnaConLerps();
			columnaSecundaria.columna = columna.columna;
			columnaSecundaria.lerps = new List<GameScene.LerpParaColumna>();

			foreach (GameScene.LerpParaColumna lerp in columna.lerps)
			{
				GameScene.LerpParaColumna nuevoLerp = new GameScene.LerpParaColumna();
				nuevoLerp.CopiarOtroLerp(lerp);
				columnaSecundaria.lerps.Add(nuevoLerp);
			}
			columnasConLerpsGravedad.Add(columnaSecundaria);
		}
	}

	/// <summary>
	/// A null board is ignored and datosTableroAntesGravedad keeps what it held; otherwise each of
	/// the 36 cells goes through Casilla's copy constructor.
	/// </summary>
	public void CopiarDatosTablero(Casilla[,] datos)
	{
		if (datos == null)
			return;
		datosTableroAntesGravedad = new Casilla[6, 6];
        for (int x = 0; x < 6; x++)
        {
            for (int y = 0; y < 6; y++)
            {
            	datosTableroAntesGravedad[x,y] = new Casilla(datos[x,y]);
            }
        }
	}

	/// <summary>
	/// Starting from the last step, repeatedly searches the remaining steps for one whose output
	/// (the subfuture's output for free moves) equals the current chain head's input, moves it onto
	/// the chain, and stops once the head's input equals the first step's input. Steps never
	/// matched are dropped. futuricos must hold at least one step.
	/// </summary>
	public void EliminarFuturicosAbsurdos()
	{
		if (Debugs.Logs)
			Debug.Log("Vamos a eliminar futuricos absurdos! :)");

		// The first input is copied out before any removal, since futuricos[0] itself may be taken
		// into the chain.
		Casilla[] entradaAlFinal = new Casilla[6];
		for (int n=0;n<6;n++)
		{
			entradaAlFinal[n] = futuricos[0].futuro.entrada[n];
		}

		List<FuturoGuardado> futuricosOriginales = new List<FuturoGuardado>(futuricos);
		List<FuturoGuardado> futurosRealesRevertidos = new List<FuturoGuardado>();
		futurosRealesRevertidos.Add(new FuturoGuardado(futuricos[futuricos.Count-1]));
		futuricos.RemoveAt(futuricos.Count-1);

		// If the last step already starts from the first input, the chain is that single step.
		bool mismasCasillas = MismasCasillas(futurosRealesRevertidos[0].futuro.entrada, entradaAlFinal);

		int n2 = 0;
		while (!mismasCasillas && n2 < 1000)	//1000 iteraciones seguro, para que no haga bucle infinito en caso de error, algo exagerado este seguro, no?... ;)
		{
			// After a match the scan restarts from index 0 on the next pass; a pass with no match
			// still counts toward the limit.
			for (int i = 0; i < futuricos.Count; i++)
			{
				Casilla[] posiblesEntradasAnteriores = futuricos[i].futuro.ResultadoSinGirar();
				if (futuricos[i].futuro.EsMovimientoLibre())
				{
					posiblesEntradasAnteriores = futuricos[i].subFuturoParaMovimientoLibre.ResultadoSinGirar();
				}
				if (MismasCasillas(futurosRealesRevertidos[futurosRealesRevertidos.Count-1].futuro.entrada, posiblesEntradasAnteriores))
				{
					futurosRealesRevertidos.Add(new FuturoGuardado(futuricos[i]));
					futuricos.RemoveAt(i);
					mismasCasillas = MismasCasillas(futurosRealesRevertidos[futurosRealesRevertidos.Count-1].futuro.entrada, entradaAlFinal);
					break;
				}
			}
			n2++;
		}

		// Only the iteration limit ends here; futuricos is given back all its steps.
		if (n2 >= 1000)
		{
			if (Debugs.Logs)
				Debug.LogError("Ha saltado el seguro del while determinando futuricos absurdos... WTF?!");
			futuricos = futuricosOriginales;
			return;
		}

		// The chain was built newest first; reversing puts it back in play order.
		futurosRealesRevertidos.Reverse();
		futuricos.Clear();
		futurosRealesRevertidos.ForEach( (FuturoGuardado f) =>
		{
			futuricos.Add(new FuturoGuardado(f));
		}
		);
	}

	public void CalcularDeltasFuturicos()
	{
		foreach (FuturoGuardado futurico in futuricos)
		{
			futurico.CalcularDeltaObjetivo();
		}
	}

	/// <summary>
	/// Compares tipo cell by cell over a's length and stops at the first difference; b must have at
	/// least as many entries as a.
	/// </summary>
	public bool MismasCasillas(Casilla[] a, Casilla[] b)
	{
		int n=0;
		foreach (Casilla c in a)
		{
			if (!string.Equals(c.tipo,b[n].tipo))
				return false;
			n++;
		}

		return true;
	}

}
