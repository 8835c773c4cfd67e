/*
 * Holds static switches for debug behaviour. Each switch is read through a property that returns
 * the stored value only while Debugs.debug is true, and false or 0 otherwise, so turning debug off
 * hides every switch at once without changing the stored values. Every switch starts false or 0.
 * Only a few properties have setters, and those write the stored field whatever debug is, so a
 * value set while debug is off is kept but stays hidden until debug is turned on.
 */
using UnityEngine;

// esta clase contiene variables para los debugs
public class Debugs
{
	/// <summary>
	/// Master switch checked by every getter below. It is public and writable, so other code can
	/// reveal or hide all switches at runtime.
	/// </summary>
	public static bool debug = false;
	private static bool grabarMegaJSONSoluciones = false;
	public static bool GrabarMegaJSONSoluciones {
		get {
			if (Debugs.debug) {
				return grabarMegaJSONSoluciones;
			} else {
				return false;
			}
		}
	}

	private static bool labelMovsRojo = false;
	public static bool LabelMovsRojo {
		get {
			if (Debugs.debug) {
				return labelMovsRojo;
			} else {
				return false;
			}
		}
	}

	private static bool textosFusiones = false;
	public static bool TextosFusiones {
		get {
			if (Debugs.debug) {
				return textosFusiones;
			} else {
				return false;
			}
		}
	}

	private static bool aboutBorraPlayerPrefs = false;
	public static bool AboutBorraPlayerPrefs {
		get {
			if (Debugs.debug) {
				return aboutBorraPlayerPrefs;
			} else {
				return false;
			}
		}
	}

	private static bool mostrarSiempreRate = false;
	public static bool MostrarSiempreRate {
		get {
			if (Debugs.debug) {
				return mostrarSiempreRate;
			} else {
				return false;
			}
		}
	}

	private static bool mostrarSiemprePubliCruzada = false;
	public static bool MostrarSiemprePubliCruzada {
		get {
			if (Debugs.debug) {
				return mostrarSiemprePubliCruzada;
			} else {
				return false;
			}
		}
	}

	private static bool mostrarSiempreTuto = false;
	public static bool MostrarSiempreTuto {
		get {
			if (Debugs.debug) {
				return mostrarSiempreTuto;
			} else {
				return false;
			}
		}
	}

	private static bool todasLasLigasAbiertas = false;
	public static bool TodasLasLigasAbiertas {
		get {
			if (Debugs.debug) {
				return todasLasLigasAbiertas;
			} else {
				return false;
			}
		}
		// Writes the stored flag directly, without checking debug. With debug off the new value
		// has no visible effect until debug is enabled.
		set {	
			todasLasLigasAbiertas = value;
		}
	}

	private static bool escribirDatosEmailEnDisco = false;
	public static bool EscribirDatosEmailEnDisco {
		get {
			if (Debugs.debug) {
                return escribirDatosEmailEnDisco;
			} else {
				return false;
			}
		}
	}

	private static bool mePasoNivelAlApretarMenuHome = false;
	public static bool MePasoNivelAlApretarMenuHome {
		get {
			if (Debugs.debug) {
				return mePasoNivelAlApretarMenuHome;
			} else {
				return false;
			}
		}
	}

	private static bool indicarBotonesDebug = false;
	public static bool IndicarBotonesDebug {
		get {
			if (Debugs.debug) {
				return indicarBotonesDebug;
			} else {
				return false;
			}
		}
		set {	
			indicarBotonesDebug = value;
		}
	}

	private static bool juegoTerminado = false;
	public static bool JuegoTerminado {
		get {
			if (Debugs.debug) {
				return juegoTerminado;
			} else {
				return false;
			}
		}
		set {	
			juegoTerminado = value;
		}
	}

	private static bool indicarNivelesCreados = false;
	public static bool IndicarNivelesCreados {
		get {
			if (Debugs.debug) {
				return indicarNivelesCreados;
			} else {
				return false;
			}
		}
		set {	
			indicarNivelesCreados = value;
		}
	}

	private static bool indicarInfoMundo = false;
	public static bool IndicarInfoMundo {
		get {
			if (Debugs.debug) {
				return indicarInfoMundo;
			} else {
				return false;
			}
		}
	}

	private static bool logs = false;
	public static bool Logs {
		get {
			if (Debugs.debug) {
				return logs;
			} else {
				return false;
			}
		}
	}

	/// <summary>
	/// These fields have no setters, so the shown code never changes their starting values of false
	/// or 0. Their getters therefore return false or 0 whether debug is on or off.
	/// </summary>
	private static int forzarAnimacionIdle = 0;
	private static bool leerSiempreJSON = false;
	private static bool usarDatosAlgoritmo = false;
	private static bool mostrarFPS = false;
	/// <summary>
	/// The getter also returns 0 when debug is off, so a caller reading 0 cannot tell that case
	/// from a stored 0.
	/// </summary>
	private static int forzarNivel = 0;
	public static int ForzarNivel {
		get {
			if (Debugs.debug) {
				return forzarNivel;
			} else {
				return 0;
			}
		}
	}

	/// <summary>
	/// One of the settable switches. The setter stores the value even while debug is off, and the
	/// getter reports it once debug is on.
	/// </summary>
	public static bool MostrarFPS {
		get {
			if (Debugs.debug) {
				return mostrarFPS;
			} else {
				return false;
			}
		}
		set {	
			mostrarFPS = value;
		}
	}

	public static bool UsarDatosAlgoritmo {
		get {
			if (Debugs.debug) {
				return usarDatosAlgoritmo;
			} else {
				return false;
			}
		}
	}

	/// <summary>
	/// Returns 0 when debug is off, the same as the field's starting value.
	/// </summary>
	public static int ForzarAnimacionIdle {
		get {
			if (Debugs.debug) {
				return forzarAnimacionIdle;
			} else {
				return 0;
			}
		} 
	}

	public static bool LeerSiempreJSON {
		get {
			if (Debugs.debug) {
				return leerSiempreJSON;
			} else {
				return false;
			}
		}
	}
}
