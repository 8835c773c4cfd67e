/*
 * Models one board cell by turning a text code into a numeric value, a cell kind, and wall and
 * empty flags. Other code can reset a cell to empty or copy another cell's data into it. The
 * parameterless constructor and the copy constructor go through those two methods, so they share
 * their field rules.
 */
using UnityEngine;
using System.Collections.Generic;


public class Casilla
{
	public enum TipoCasilla
	{
		zero = 0,
		uno,
		dos,
		tres,
		cuatro,
		cinco,
		seis,
		vacio,
		pared,
		
	}
	public TipoCasilla miTipoCasilla;
	public string tipo;
	public int valor;
	public bool piedra;
	public bool vacia;
	public bool fichaNuevaQueCae;
	public bool fichaQueCaeDetenidaParaMovimientoVerticalTerminando;
	public bool fichaQueHaCaidoMientrasEstabaMoviendo;

	public Casilla (Casilla c)
	{
		CopiarDatosDeOtraCasilla (c);
	}

	/// <summary>
	/// Digits "0" to "6" give the same number as valor and the matching kind. "V" and "_" give an
	/// empty cell with valor -1, and "X" gives a wall with piedra set and valor 0. Any other code
	/// sets only tipo and leaves the defaults: valor 0, kind zero and both flags false.
	/// </summary>
	public Casilla (string tipo)
	{
		this.tipo = tipo;
		switch (tipo) {
		case "0":
			this.valor = 0;
			this.miTipoCasilla = TipoCasilla.zero;
			this.piedra = false;
			this.vacia = false;
			break;
		case "1":
			this.valor = 1;
			this.miTipoCasilla = TipoCasilla.uno;
			this.piedra = false;
			this.vacia = false;
			break;
		case "2":
			this.valor = 2;
			this.miTipoCasilla = TipoCasilla.dos;
			this.piedra = false;
			this.vacia = false;
			break;
		case "3":
			this.valor = 3;
			this.miTipoCasilla = TipoCasilla.tres;
			this.piedra = false;
			this.vacia = false;
			break;
		case "4":
			this.valor = 4;
			this.miTipoCasilla = TipoCasilla.cuatro;
			this.piedra = false;
			this.vacia = false;
			break;
		case "5":
			this.valor = 5;
			this.miTipoCasilla = TipoCasilla.cinco;
			this.piedra = false;
			this.vacia = false;
			break;
		case "6":
			this.valor = 6;
			this.miTipoCasilla = TipoCasilla.seis;
			this.piedra = false;
			this.vacia = false;
			break;
			
		case "V":
		case "_":
			this.valor = -1;
			this.miTipoCasilla = TipoCasilla.vacio;
			this.piedra = false;
			this.vacia = true;
			break;
			
		case "X":
			this.valor = 0;
			this.miTipoCasilla = TipoCasilla.pared;
			this.piedra = true;
			this.vacia = false;
			break;
			
		}
	}

	public Casilla ()
	{
		ConvertirmeEnVacia ();
	}

	/// <summary>
	/// Resets kind, code, value and the wall, empty and new-falling flags. The two other
	/// falling-state flags keep their current values.
	/// </summary>
	public void ConvertirmeEnVacia ()
	{
		this.miTipoCasilla = TipoCasilla.vacio;
		this.tipo = "_";
		this.valor = -1;
		this.piedra = false;
		this.vacia = true;
		this.fichaNuevaQueCae = false;
	}

	/// <summary>
	/// Copies kind, code, value and the wall, empty and new-falling flags from c. The two other
	/// falling-state flags of this cell stay as they were.
	/// </summary>
	public void CopiarDatosDeOtraCasilla (Casilla c)
	{
		this.miTipoCasilla = c.miTipoCasilla;
		this.tipo = c.tipo;
		this.valor = c.valor;
		this.piedra = c.piedra;
		this.vacia = c.vacia;
		this.fichaNuevaQueCae = c.fichaNuevaQueCae;
	}
}
