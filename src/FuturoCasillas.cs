/*
 * Holds one predicted six-cell line after a move in one direction: the cells before the move
 * (`entrada`), the cells after it (`resultado`), a per-cell `TipoMovimiento`, and lists of fusions
 * and sums. Instances are built from JSON, copied, or created empty, and `Serializame` writes the
 * same keys the JSON constructor reads, so a future can round-trip. The fusion and sum indices are
 * in the move's own frame, where index 0 is the trailing end. `DameFichasDeFusion`,
 * `DameFichaEnIndiceSuma` and `ResultadoSinGirar` turn those indices back into board coordinates
 * using `GeneradorTablero.instance.casillas` and the direction.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class FuturoCasillas {

	public enum DireccionMovimiento {
		derecha,
		izquierda,
		arriba,
		abajo
	}

	public enum TipoMovimiento {nulo, pegarse, normal, comer, fusion, victima };

	/// <summary>
	/// Left at -1 unless set; horizontal moves use `fila` to pick the board row and vertical moves
	/// use `columna` to pick the board column.
	/// </summary>
	public int fila = -1;
	public int columna = -1;
	public DireccionMovimiento tipoMov;
	public List<Fusion> fusiones;
	public List<Suma> sumas;
	/// <summary>
	/// Each array has six slots, one per cell of the line, in move order rather than board order.
	/// </summary>
	public Casilla[] entrada;
	public Casilla[] resultado;
	public TipoMovimiento[] tiposMovimiento;
	/// <summary>
	/// A run of `valorFusion` pieces that ends at `indice`; `DameFichasDeFusion` walks back from
	/// `indice` toward the trailing end.
	/// </summary>
	public struct Fusion{
		public int indice;
		public int valorFusion;
	}

	public struct Suma{
		public int indice;
		public int valorEnIndice;
		public int valorDelOtro;
	}

	public bool algunCambio = false;


	/// <summary>
	/// Absent "fusiones" or "sumas" keys give empty lists, matching `Serializame`, which leaves
	/// them out when empty.
	/// </summary>
	public FuturoCasillas (JSONNode jsonFuturo) {

		this.fila = jsonFuturo["fila"].AsInt;
		this.columna = jsonFuturo["col"].AsInt;
		this.tipoMov = (DireccionMovimiento)jsonFuturo["tipoMov"].AsInt;

		this.fusiones = new List<FuturoCasillas.Fusion>();
		if (jsonFuturo["fusiones"] != null){
			foreach (JSONNode jFusion in (JSONArray)jsonFuturo["fusiones"]) {
				FuturoCasillas.Fusion fusion = new FuturoCasillas.Fusion();
				fusion.indice = jFusion["indice"].AsInt;
				fusion.valorFusion = jFusion["valor"].AsInt;
				this.fusiones.Add(fusion);
			}
		}

		this.sumas = new List<FuturoCasillas.Suma>();
		if (jsonFuturo["sumas"] != null) {
			foreach (JSONNode jSuma in (JSONArray)jsonFuturo["sumas"]) {
				FuturoCasillas.Suma suma = new FuturoCasillas.Suma();
				suma.indice = jSuma["indice"].AsInt;
				suma.valorEnIndice = jSuma["valorEnIdx"].AsInt;
				suma.valorDelOtro = jSuma["valorOtro"].AsInt;
				this.sumas.Add(suma);
			}
		}

		// Lists shorter than six leave the trailing slots null, and lists longer than six overrun
		// the fixed array.
		int i = 0;
		this.entrada = new Casilla[6];
		foreach (JSONNode jCas in (JSONArray)jsonFuturo["entrada"]){
			this.entrada[i] = new Casilla(jCas.Value);
			i++;
		}

		i= 0;
		this.resultado = new Casilla[6];
		foreach (JSONNode jCas in (JSONArray)jsonFuturo["resultado"]) {
			this.resultado[i] = new Casilla(jCas.Value);
			i++;
		}
	
		i = 0;
		this.tiposMovimiento = new TipoMovimiento[6];
		foreach (JSONNode jCas in (JSONArray)jsonFuturo["tiposMov"]) {
			// The value is parsed from its string form because `Serializame` writes each type as
			// the string of its integer.
			this.tiposMovimiento[i] = (TipoMovimiento)(int.Parse(jCas.Value));
			i++;
		}

		this.algunCambio = jsonFuturo["cambio"].AsBool;
	}

	/// <summary>
	/// Makes a deep copy, so changing the copy leaves `f` untouched: `Fusion` and `Suma` are
	/// structs copied by value into the new lists, each non-null `Casilla` is rebuilt, and null
	/// slots stay null.
	/// </summary>
	public FuturoCasillas (FuturoCasillas f) {

		this.fila = f.fila;
		this.columna = f.columna;
		this.tipoMov = f.tipoMov;

		this.fusiones = new List<FuturoCasillas.Fusion>(f.fusiones);
		this.sumas = new List<FuturoCasillas.Suma>(f.sumas);

		this.resultado = new Casilla[6];
		for (int i = 0; i < 6; i++) {
			if (f.resultado[i] != null){
				this.resultado[i] = new Casilla(f.resultado[i]);
			}
		}

		this.entrada = new Casilla[6];
		for (int i = 0; i < 6; i++) {
			if (f.entrada[i] != null){
				this.entrada[i] = new Casilla(f.entrada[i]);
			}
		}

		this.tiposMovimiento = (TipoMovimiento[])f.tiposMovimiento.Clone();

		this.algunCambio = f.algunCambio;
	}

	/// <summary>
	/// `fila` and `columna` stay -1, the direction is the enum's first value `derecha`, and
	/// `algunCambio` is false.
	/// </summary>
	public FuturoCasillas () {
		this.fusiones = new List<FuturoCasillas.Fusion>();
		this.sumas = new List<FuturoCasillas.Suma>();
		this.resultado = new Casilla[6];
		this.entrada = new Casilla[6];
		this.tiposMovimiento = new TipoMovimiento[6];
	}

	public JSONClass Serializame (){

		JSONClass jClase = new JSONClass();

		jClase["fila"].AsInt = this.fila;
		jClase["col"].AsInt = this.columna;
		jClase["tipoMov"].AsInt = (int)this.tipoMov;

		JSONArray jArrayFusiones = new JSONArray();
		foreach (FuturoCasillas.Fusion fusion in this.fusiones) {
			JSONClass jFusion = new JSONClass();
			jFusion["indice"].AsInt = fusion.indice;
			jFusion["valor"].AsInt = fusion.valorFusion;

			jArrayFusiones.Add(jFusion);
		}
		// An empty list is left out rather than written as [], and the JSON constructor reads a
		// missing key back as an empty list.
		if (jArrayFusiones.Count > 0){
			jClase["fusiones"] = jArrayFusiones;
		}

		JSONArray jArraySumas = new JSONArray();
		foreach (FuturoCasillas.Suma suma in this.sumas) {
			JSONClass jSuma = new JSONClass();
			jSuma["indice"].AsInt = suma.indice;
			jSuma["valorEnIdx"].AsInt = suma.valorEnIndice;
			jSuma["valorOtro"].AsInt = suma.valorDelOtro;

			jArraySumas.Add(jSuma);
		}
		if (jArraySumas.Count > 0){
			jClase["sumas"] = jArraySumas;
		}

		JSONArray jArrayEntrada = new JSONArray();
		foreach (Casilla cas in this.entrada) {
			if (cas != null){
				jArrayEntrada.Add(cas.tipo);
			}else{
				// A null input slot is written as "X" so the array still has six entries.
				jArrayEntrada.Add("X");
			}
		}
		jClase["entrada"] = jArrayEntrada;



		JSONArray jArrayResultado = new JSONArray();
		foreach (Casilla cas in this.resultado) {
			jArrayResultado.Add(cas.tipo);
		}
		jClase["resultado"] = jArrayResultado;


		JSONArray jArrayTipoMov = new JSONArray();
		foreach (TipoMovimiento tiMov in this.tiposMovimiento) {
			int tipoInt = (int)tiMov;
			jArrayTipoMov.Add(tipoInt.ToString());
		}
		jClase["tiposMov"] = jArrayTipoMov;
		jClase["cambio"].AsBool = this.algunCambio;

		return jClase;
	}


	/// <summary>
	/// Compares only the direction, the row, the column and each result cell's `tipo`; `entrada`,
	/// the fusions, the sums and the movement types are not compared.
	/// </summary>
	public bool EsMismoFuturo (FuturoCasillas other) {
    if (other == null) {
			return false;
		}
		// Optimization for a common success case.
    if (object.ReferenceEquals(this, other)) {
      return true;
    }

     if (other.tipoMov != this.tipoMov){
			return false;
		 }

		if (other.fila != this.fila || other.columna != this.columna){
			return false;
		}
		int i = 0;
		foreach (Casilla casilla in this.resultado) {
			if (!string.Equals(casilla.tipo, other.resultado[i].tipo)){
				return false;
			}
			i++;
		}
		return true;
	}

	public List<Ficha> DameTodasLasFichasQueSeFusionan(){
		List<Ficha> lista = new List<Ficha>();
		foreach (FuturoCasillas.Fusion fusion in this.fusiones) {

			Ficha[] fichasFusion = DameFichasDeFusion(fusion);
			foreach (Ficha f in fichasFusion) {
				lista.Add(f);
			}
		}
		return lista;
	}

	/// <summary>
	/// Example for `izquierda`, indice 4, valorFusion 2: columns 6-4-1+0 = 1 and 2. For `derecha`
	/// with the same fusion, the columns are 4 and 3. `abajo` and `arriba` apply the same mapping
	/// to rows.
	/// </summary>
	public Ficha[] DameFichasDeFusion(FuturoCasillas.Fusion fusion){
		Ficha[] fichasFusion = new Ficha[fusion.valorFusion];
		Ficha[,] casillasTablero =  GeneradorTablero.instance.casillas;

		switch (this.tipoMov) {

			case DireccionMovimiento.derecha :
				for (int i = 0; i < fusion.valorFusion; ++i) {
					fichasFusion[i] = casillasTablero[this.fila, fusion.indice - i];		
				}
				break;
			case DireccionMovimiento.izquierda :
				for (int i = 0; i < fusion.valorFusion; i++){
					fichasFusion[i] = casillasTablero[this.fila, 6 - fusion.indice - 1 + i];		
				}
				break;
			case DireccionMovimiento.abajo :
				for (int i = 0; i < fusion.valorFusion; i++){	
					fichasFusion[i] = casillasTablero[fusion.indice - i, this.columna];		
				}
				break;
			case DireccionMovimiento.arriba :
				for (int i = 0; i < fusion.valorFusion; i++){	
					fichasFusion[i] = casillasTablero[6 - fusion.indice - 1 + i, this.columna];		
				}
				break;
		}
		return fichasFusion;
	}

	/// <summary>
	/// Maps a move-frame index to one board cell. For example, `izquierda` with index 0 gives
	/// column 5, the rightmost cell, and `derecha` with index 0 gives column 0.
	/// </summary>
	public Ficha DameFichaEnIndiceSuma(int indiceSuma){
		Ficha ficha = null;
		Ficha[,] casillasTablero = GeneradorTablero.instance.casillas;

		switch (this.tipoMov) {

			case DireccionMovimiento.derecha :
				ficha = casillasTablero[this.fila, indiceSuma];		
				break;
			case DireccionMovimiento.izquierda :
				ficha = casillasTablero[this.fila, 6 - indiceSuma - 1];		
				break;
			case DireccionMovimiento.abajo :
				ficha = casillasTablero[indiceSuma, this.columna];		
				break;
			case DireccionMovimiento.arriba :
				ficha = casillasTablero[6 - indiceSuma - 1, this.columna];		
				break;
		}
		return ficha;
	}

	public override string ToString()
	{
	    string strMiFuturo = string.Empty;
	    for (int i = 0; i < 6; i++) {
		    strMiFuturo += resultado[i].tipo;
		    strMiFuturo += " ";
	    }
	    return strMiFuturo;
	}

	/// <summary>
	/// True only when the move changed something and produced no fusions and no sums.
	/// </summary>
	public bool EsMovimientoLibre(){
		bool hayFusiones = (this.fusiones.Count > 0) || (this.sumas.Count> 0);
		return (this.algunCambio && !hayFusiones);
	}

	/// <summary>
	/// Returns `resultado` in board order. For `izquierda` and `arriba` the line is stored
	/// reversed, so slot 0 here takes `resultado[5]`. The `Casilla` objects are shared, not copied.
	/// </summary>
	public Casilla[] ResultadoSinGirar(){
		Casilla[] resSinGirar = new Casilla[6];

		switch (this.tipoMov) {

			case DireccionMovimiento.derecha :
			case DireccionMovimiento.abajo :
				for (int i = 0; i < 6; i++) {
					resSinGirar[i] = this.resultado[i];
				}
				break;
			case DireccionMovimiento.izquierda :
			case DireccionMovimiento.arriba :
				for (int i = 0; i < 6; i++) {
					resSinGirar[i] = this.resultado[5 - i];
				}
				break;
		}
		return resSinGirar;
	}

}
