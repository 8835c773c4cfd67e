/*
 * Connects the game to Unity's Social API: it authenticates the local user, then saves the
 * username if none is stored, re-reports rank achievements, refreshes the main-menu name and
 * uploads arcade and story scores. Score and achievement reports are skipped unless the user is
 * authenticated.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;


public class GameCenterManager : SocialBaseManager
{
	private bool authenticating = false;
	private static System.Action<bool> cb = null;
	private static System.Action<bool> cbConectar = null;

	public GameCenterManager()
	{
	}

	void Start()
	{
	}

	void Update()
	{
	}


	public override void ArranqueGameCenter()
	{
		if (Social.localUser.authenticated)
			return;

		// Blocks a second Authenticate call while one is pending; the callback clears the flag
		// whether it succeeds or fails.
		if (authenticating)
			return;

		authenticating = true;

		Social.localUser.Authenticate((bool ok) => {
			authenticating = false;
			if (ok) {
				if (!PlayerPrefs.HasKey ("username"))
					PlayerPrefs.SetString ("username", Social.localUser.userName);

				int rango12 = GameManager.instance.CalcularRango12Actual ();
				if (rango12 > 1) {
					// Each rank from 2 up to the current one is reported at 100%; for example,
					// rank 4 reports ranks 2, 3 and 4, and rank 1 or less reports nothing.
					for (int i=2; i<=rango12; i++) {
						string id = GameManager.instance.IdLogroParaRango (i);
						ReportProgress (id, 100.0);
					}
				}

				if (GameManager.instance.estoyEnMenuPrincipal)
					MenuPrincipalScene.instance.ActualizarNombreUsuario ();

				// Runs only after authentication succeeds, so ReportScore does not skip these
				// uploads.
				SubirTodosLosRecords ();
			}
		});
	}

	public override void SubirTodosLosRecords()
	{
		int arcade4 = GameManager.instance.DameMiRecordArcade (4);
		int arcade5 = GameManager.instance.DameMiRecordArcade (5);
		int arcade6 = GameManager.instance.DameMiRecordArcade (6);
		int xp = GameManager.instance.MiXP;
		ReportScore ((long)arcade4, GameManager.instance.IdBoardParaLigaArcade (4));
		ReportScore ((long)arcade5, GameManager.instance.IdBoardParaLigaArcade (5));
		ReportScore ((long)arcade6, GameManager.instance.IdBoardParaLigaArcade (6));
		ReportScore ((long)xp, GameManager.instance.IdBoardParaModoHistoria ());
	}

	public override string MiNick ()
	{
		string nick = string.Empty;

		if (Social.localUser.authenticated) {
			nick = Social.localUser.userName;
		}

		return nick;
	}

	public override void MostrarUILogros()
	{
		Social.ShowAchievementsUI ();
	}

	public override void MostrarUIRecords()
	{
		Social.ShowLeaderboardUI ();
	}

	public override void ReportScore (long score, string board)
	{
		if (Social.localUser.authenticated) {
			// The result of the report is ignored.
			Social.ReportScore (score, board, (bool ok) => {
			});
		}
	}

	public override void ReportProgress (string achievId, double progress)
	{
		if (Social.localUser.authenticated) {
			Social.ReportProgress (achievId, progress, (bool ok) => {
			});
		}
	}

	public override void SignOut()
	{
	}

	public override void SignIn (System.Action<bool> callback)
	{
		// Reports failure to the caller at once, without trying to sign in.
		callback (false);
	}

	public override bool Authenticated ()
	{
		return Social.localUser.authenticated;
	}
}
