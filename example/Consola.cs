// El dedo y los ojos del jugador: órdenes de texto que dejan pasar el tiempo, tocan, arrastran,
// pulsan botones o escriben, y la pantalla impresa como texto.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Consola
{
	const string kAyuda = "orders: wait S | tap X Y | drag X1 Y1 X2 Y2 | press Component Method [int] | type TEXT | key escape | pause | resume | screen";

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>Ejecuta una orden y devuelve lo que ve el jugador (o vacío).</summary>
	public static string Ejecutar(string linea)
	{
		string[] p = linea.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (p.Length == 0 || p[0].StartsWith("#")) {
			return "";
		}
		switch (p[0]) {
		case "wait":
			Engine.Esperar(F(p[1]));
			return "";
		case "tap":
			Arrastrar(new Vector2(F(p[1]), F(p[2])), new Vector2(F(p[1]), F(p[2])), 0);
			return "";
		case "drag":
			// El dedo recorre unos 300 píxeles por segundo, como una mano.
			Vector2 desde = new Vector2(F(p[1]), F(p[2])), hasta = new Vector2(F(p[3]), F(p[4]));
			Arrastrar(desde, hasta, Math.Max(8, (int)(Vector3.Distance(desde, hasta) / 10f)));
			return "";
		case "press":
			return Pulsar(p[1], p[2], p.Length > 3 ? p[3] : null);
		case "type":
			return Escribir(linea.Trim().Substring(4).Trim());
		case "key":
			Input.Pulsar(KeyCode.Escape);
			Engine.Fotograma();
			return "";
		case "pause":
		case "resume":
			Engine.Pausar(p[0] == "pause");
			return "";
		case "screen":
			return Pantalla();
		default:
			return kAyuda;
		}
	}

	// El dedo baja, se mueve en unos fotogramas y se levanta, como en el móvil.
	static void Arrastrar(Vector2 desde, Vector2 hasta, int pasos)
	{
		Input.Tocar(desde, TouchPhase.Began);
		Engine.Fotograma();
		for (int i = 1; i <= pasos; i++) {
			Input.Tocar(Vector2.Lerp(desde, hasta, (float)i / pasos), TouchPhase.Moved);
			Engine.Fotograma();
		}
		Input.Tocar(hasta, TouchPhase.Ended);
		Engine.Fotograma();
	}

	static bool Visible(GameObject go)
	{
		if (!go.activeInHierarchy) {
			return false;
		}
		for (Transform t = go.transform; t != null; t = t.parent) {
			if (t.gameObject.TryGetComponent(out CanvasGroup g) && (g.alpha <= 0f || !g.blocksRaycasts)) {
				return false;
			}
		}
		return true;
	}

	// Lo que hace el onClick de un botón de la escena: el método del componente con su argumento.
	// Un botón solo alcanza los componentes de su escena, no los gestores que guarda DontDestroyOnLoad.
	// El argumento es el entero del botón o el nombre de un valor de los enum del componente (AccionUI.cerrar o cerrar).
	static string Pulsar(string componente, string metodo, string arg)
	{
		MonoBehaviour destino = Engine.Objetos.SelectMany(o => o.GetComponents<MonoBehaviour>())
			.FirstOrDefault(c => c.GetType().Name == componente && c.isActiveAndEnabled);
		if (destino == null || !Visible(destino.gameObject) || !Engine.DeLaEscena(destino.gameObject)) {
			return componente + " is not on screen";
		}
		int? argumento = null;
		if (arg != null) {
			argumento = int.TryParse(arg, out int n) ? n : Convert.ToInt32(destino.GetType().GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic)
				.Where(t => t.IsEnum).SelectMany(t => Enum.GetValues(t).Cast<Enum>())
				.First(v => arg == v.ToString() || arg == v.GetType().Name + "." + v));
		}
		MethodInfo m = destino.GetType().GetMethods().FirstOrDefault(x => x.Name == metodo && x.GetParameters().Length == (argumento.HasValue ? 1 : 0));
		if (m == null) {
			return componente + " has no button " + metodo;
		}
		m.Invoke(destino, argumento.HasValue ? new object[] { argumento.Value } : null);
		Engine.Fotograma();
		return "";
	}

	static string Escribir(string texto)
	{
		InputField campo = Engine.Objetos.Where(o => Visible(o)).SelectMany(o => o.GetComponents<InputField>()).FirstOrDefault();
		if (campo == null) {
			return "no input field on screen";
		}
		campo.text = texto;
		Engine.Fotograma();
		return "";
	}

	static string Camino(Transform t)
	{
		return t.parent == null ? t.name : Camino(t.parent) + "/" + t.name;
	}

	/// <summary>La pantalla como texto: escena, pantallas activas, textos visibles y el tablero.</summary>
	public static string Pantalla()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("== scene " + Engine.escenaActual + "  t=" + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + "s");
		var raices = Engine.Objetos.Where(o => o.transform.parent == null && o.activeInHierarchy).ToList();
		sb.AppendLine("screens: " + string.Join(", ", raices.SelectMany(r => r.transform.Cast<Transform>())
			.Where(h => h.gameObject.activeSelf && Visible(h.gameObject) && h.name.StartsWith("canvas")).Select(h => h.name)));
		foreach (GameObject o in Engine.Objetos) {
			if (o.TryGetComponent(out Text t) && t.enabled && !string.IsNullOrEmpty(t.text) && Visible(o)) {
				sb.AppendLine("  " + Camino(o.transform) + ": " + t.text.Replace("\n", " / "));
			}
			if (o.TryGetComponent(out InputField campo) && Visible(o)) {
				sb.AppendLine("  " + Camino(o.transform) + ": [" + campo.text + "]");
			}
			if (o.TryGetComponent(out Image i) && i.sprite != null && Visible(o)) {
				sb.AppendLine("  " + Camino(o.transform) + " [" + i.sprite.name + "]");
			}
		}
		GeneradorTablero g = GeneradorTablero.instance;
		if (g != null && g.casillas != null && g.posicionesFichasBienCentraditas != null && Camera.main != null) {
			sb.Append("board (target " + g.numeroObjetivo + ")   columns x:");
			for (int c = 0; c < 6; c++) {
				sb.Append(" " + (int)Camera.main.WorldToScreenPoint(g.posicionesFichasBienCentraditas[0, c]).x);
			}
			sb.AppendLine();
			for (int f = 0; f < 6; f++) {
				sb.Append("  row " + f + " y=" + (int)Camera.main.WorldToScreenPoint(g.posicionesFichasBienCentraditas[f, 0]).y + ":");
				for (int c = 0; c < 6; c++) {
					Ficha ficha = g.casillas[f, c];
					sb.Append(" " + (ficha == null ? "?" : ficha.casillica.piedra ? "X" : ficha.casillica.vacia ? "_" : ficha.casillica.valor.ToString()));
				}
				sb.AppendLine();
			}
		}
		return sb.ToString();
	}
}
