// Ayudas de los tests: una partida nueva como la arranca la consola, con su carpeta de datos,
// el servidor sustituto en un puerto libre de 127.0.0.1 y las órdenes del jugador.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Partida
{
	static Process servidor;
	public static int puerto;

	static Partida()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		puerto = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		// El WWW del juego llega al servidor sustituto a través del proxy, como en la consola.
		System.Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + puerto);
		AppDomain.CurrentDomain.ProcessExit += (s, e) => Parar();
	}

	/// <summary>Arranca el servidor sustituto (una vez por ejecución de los tests).</summary>
	public static void Servidor()
	{
		if (servidor != null) {
			return;
		}
		string raiz = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(raiz, "Game.sln"))) {
			raiz = Path.GetDirectoryName(raiz.TrimEnd('/'));
		}
		string config = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/')).Parent.Name;
		string dll = Path.Combine(raiz, "stubs", "Server", "bin", config, "net10.0", "Server.dll");
		servidor = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --urls http://127.0.0.1:" + puerto) {
			RedirectStandardOutput = true, UseShellExecute = false });
		for (int i = 0; i < 100; i++) {
			try {
				using (TcpClient c = new TcpClient("127.0.0.1", puerto)) {
					return;
				}
			} catch (SocketException) {
				System.Threading.Thread.Sleep(100);
			}
		}
		throw new Exception("the server stand-in did not start: " + dll);
	}

	public static void Parar()
	{
		if (servidor != null && !servidor.HasExited) {
			servidor.Kill();
		}
		servidor = null;
	}

	/// <summary>Un jugador nuevo: carpeta de datos vacía, el juego arrancado y la intro vista hasta el menú.</summary>
	public static void Nueva(bool conServidor = true)
	{
		string datos = Path.Combine(Path.GetTempPath(), "partida-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(datos);
		System.Environment.SetEnvironmentVariable("GAME_DATA", datos);
		if (conServidor) {
			Servidor();
		}
		Escenas.Arrancar();
	}

	public static string Orden(string linea) { return Consola.Ejecutar(linea); }
	public static string Pantalla() { return Consola.Pantalla(); }

	/// <summary>Las pantallas (lienzos) que el jugador ve ahora.</summary>
	public static string Lienzos() { return Consola.Pantalla().Split('\n')[1]; }

	/// <summary>Deja pasar el tiempo hasta que se cargue la escena pedida.</summary>
	public static void HastaEscena(string escena, float maximo = 30f)
	{
		for (float t = 0; t < maximo && Engine.escenaActual != escena; t += 0.5f) {
			Engine.Esperar(0.5f);
		}
		Assert.Equal(escena, Engine.escenaActual);
	}

	/// <summary>Arrastra una fila o columna una casilla: "fila 4 izquierda", "col 0 abajo".</summary>
	public static void Mover(string movimiento)
	{
		string[] p = movimiento.Split(' ');
		int k = int.Parse(p[1]);
		Vector3[,] centros = GeneradorTablero.instance.posicionesFichasBienCentraditas;
		Vector3 desde = Camera.main.WorldToScreenPoint(p[0] == "fila" ? centros[k, 2] : centros[2, k]);
		Vector3 paso = Camera.main.WorldToScreenPoint(centros[3, 3]) - Camera.main.WorldToScreenPoint(centros[2, 2]);
		Vector3 hasta = desde + (p[2] == "derecha" ? new Vector3(paso.x, 0) : p[2] == "izquierda" ? new Vector3(-paso.x, 0)
			: p[2] == "abajo" ? new Vector3(0, paso.y) : new Vector3(0, -paso.y));
		Orden(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", desde.x, desde.y, hasta.x, hasta.y));
		Engine.Esperar(2.5f);
	}

	/// <summary>Un jugador de rango 2 va del menú al selector de ligas.</summary>
	public static void ASelectorLiga()
	{
		Nueva();
		HastaEscena("MenuPrincipal");
		GameManager.instance.MiXP = 4000;
		Engine.Esperar(2.5f);
		Orden("press MenuPrincipalScene AccionUsuario JugarConGravedad");
		HastaEscena("SelectorLiga");
		Engine.Esperar(1f);
	}

	/// <summary>Abre la liga 4 y calla con un toque al gato que explica la primera partida.</summary>
	public static void ALiga4()
	{
		ASelectorLiga();
		Orden("press SelectorLiga AccionUsuario liga4");
		HastaEscena("GameArcade");
		Engine.Esperar(1.5f);
		Assert.Contains("bocataTutoArcade/txtTuto", Pantalla());
		Orden("tap 360 100");
		Engine.Esperar(0.5f);
		Assert.DoesNotContain("bocataTutoArcade/txtTuto", Pantalla());
	}

	/// <summary>Un jugador nuevo va del menú al mapa de mundos (el tutorial, visto salvo que se pida).</summary>
	public static void AlMapa(bool conTutorial = false)
	{
		Nueva();
		HastaEscena("MenuPrincipal");
		if (!conTutorial) {
			GameManager.instance.MarcarTutorialMostrado();
		}
		Engine.Esperar(2.5f);
		Orden("press MenuPrincipalScene AccionUsuario Jugar");
		HastaEscena("SelectorNiveles");
		Engine.Esperar(0.5f);
	}

	/// <summary>Abre un nivel desde el mapa de mundos.</summary>
	public static void Abrir(int mundo, int nivel)
	{
		Orden("press SelectorNiveles ClickEnMundo " + mundo);
		Engine.Esperar(0.5f);
		Orden("press SelectorNiveles ClickEnNivel " + nivel);
		HastaEscena("Game");
		Engine.Esperar(1f);
	}

	/// <summary>Vacía el tablero del nivel 1-1 con la solución que se entrega, como lo haría una persona.</summary>
	public static void Resolver11()
	{
		Mover("col 3 abajo");
		Engine.Esperar(10f);
	}

	/// <summary>Lo que los sustitutos escriben en la consola mientras pasa lo dado.</summary>
	public static string Salida(Action accion)
	{
		StringWriter salida = new StringWriter();
		TextWriter antes = Console.Out;
		Console.SetOut(salida);
		try {
			accion();
		} finally {
			Console.SetOut(antes);
		}
		return salida.ToString();
	}

	public static T Componente<T>() where T : Component
	{
		return Engine.Objetos.SelectMany(o => o.GetComponents<T>()).FirstOrDefault();
	}
}
