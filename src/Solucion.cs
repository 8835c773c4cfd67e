/*
 * Holds the ordered moves of a solution, serializes them into a JSONArray with one element per
 * move, and counts their fusions by size.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class Solucion
{
	public List<Movimiento> movimientos;

	public Solucion()
	{
		movimientos = new List<Movimiento>();
	}

	public JSONArray Serializame()
	{
		JSONArray miArray = new JSONArray();
		foreach (Movimiento m in movimientos)
		{
			JSONClass aux = m.Serializame();
            miArray.Add(aux);
        }
		return miArray;
	}

	public struct Agrupaciones
	{	
		public int totalFusionesDos, totalFusionesDeTres, totalFusionesDeCuatro, totalFusionesDeCinco, totalFusionesDeSeis;
	} 

	public Agrupaciones CalculaAgrupaciones()
	{
		Agrupaciones objeto = new Agrupaciones();
		foreach (Movimiento m in movimientos)
		{
			// Puñeteo por nulls.
			if (m.fusiones == null)
			{
				continue;
			}
			foreach (FuturoCasillas.Fusion f in m.fusiones)
			{
				// Only fusion values 2 to 6 are counted; other values are ignored, and moves with
				// null fusiones are skipped.
				switch(f.valorFusion)
				{
					case 2:
						objeto.totalFusionesDos ++;
						break;
					case 3:
						objeto.totalFusionesDeTres ++;
						break;
					case 4:
						objeto.totalFusionesDeCuatro ++;
						break;	
					case 5:
						objeto.totalFusionesDeCinco ++;
						break;	
					case 6:
						objeto.totalFusionesDeSeis ++;
						break;	
				}
			}
		}
		return objeto;
	}
}
