using UnityEngine;
using Xunit;

public class Deshacer
{
	static string Tablero() { string p = Partida.Pantalla(); return p.Substring(p.IndexOf("board")); }

	[Fact]
	public void DeshacerVuelveAtrasReintentarEmpiezaYElGatoAtascadoSale()
	{
		Partida.AlMapa();
		Partida.Abrir(1, 2);
		string inicio = Tablero();
		Partida.Mover("fila 4 izquierda");
		Assert.NotEqual(inicio, Tablero());
		Assert.Contains("valueMovs: 1", Partida.Pantalla());
		Partida.Orden("press GameScene AccionUsuario AccionUIBack");
		Engine.Esperar(3f);
		Assert.Equal(inicio, Tablero());

		// A partir del quinto reintento del mismo nivel el gato atascado ofrece la llave.
		for (int i = 0; i < 5; i++) {
			Partida.Mover("fila 4 izquierda");
			Partida.Orden("press GameScene AccionUsuario AccionUIMenuHome");
			Engine.Esperar(1f);
			Partida.Orden("press GameScene AccionUsuario AccionUIRetry");
			Engine.Esperar(2f);
		}
		Assert.Equal(inicio, Tablero());
		Assert.Contains("txtTuto: " + LanguageManager.instance.DameTexto("helpGatoAtascado"), Partida.Pantalla());
	}

	// El mundo 1 pasado y los niveles del mundo 2 hasta el dado abiertos; abre ese nivel.
	static void AbrirMundoDos(int nivel)
	{
		Partida.AlMapa();
		for (int n = 1; n <= 9; n++) {
			PlayerPrefs.SetInt("1-" + n, 3);
		}
		for (int n = 1; n < nivel; n++) {
			PlayerPrefs.SetInt("2-" + n, 3);
		}
		PlayerPrefs.SetInt("2-" + nivel, 1);
		Partida.Abrir(2, nivel);
	}

	[Fact]
	public void FueraDelMundoUnoLosDeshacerSeGastan()
	{
		AbrirMundoDos(1);
		int backs = GameManager.instance.backsQueTengo;
		Partida.Mover("fila 5 derecha");
		Partida.Orden("press GameScene AccionUsuario AccionUIBack");
		Engine.Esperar(3f);
		Assert.Equal(backs - 1, GameManager.instance.backsQueTengo);
		Assert.Contains("txtNumBacks_9_16: " + (backs - 1), Partida.Pantalla());

		// Sin deshacer, la pantalla Premium sólo admite un intersticial.
		GameManager.instance.backsQueTengo = 0;
		Partida.Mover("fila 5 derecha");
		string salida = Partida.Salida(() => {
			Partida.Orden("press GameScene AccionUsuario AccionUIBack");
			Engine.Esperar(8f);
		});
		Assert.Equal(100, GameManager.instance.backsQueTengo);
		Assert.Contains("[ads] interstitial", salida);
		Assert.DoesNotContain("[ads] rewarded", salida);
	}

	[Fact]
	public void UnCallejonSinSalidaDelNivelHaceHablarAlGato()
	{
		AbrirMundoDos(7);
		// Fila de abajo 3 4 4 _ 1 4: el 1 ya no llega al 3, y sin él los 4 no son cuatro.
		Partida.Mover("fila 5 derecha");
		Assert.Contains("txtTuto: " + LanguageManager.instance.DameTexto("helpGatoBack"), Partida.Pantalla());
	}
}
