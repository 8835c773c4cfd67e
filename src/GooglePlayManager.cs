/*
 * Connects the game to Google Play Games through Unity's Social API and syncs local progress after
 * sign-in. ArranqueGameCenter configures, activates and authenticates the platform. After a
 * successful sign-in, from it or from SignIn, SincronizarInformacion stores the user name, marks
 * earned rank achievements complete, refreshes the main menu name, uploads records and requests
 * cloud data. Score and achievement reports, sign-out and the UI calls do nothing unless the local
 * user is authenticated.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GooglePlayManager : SocialBaseManager
{

    /// <summary>
    /// Set while an authentication request is pending, so repeated ArranqueGameCenter calls return
    /// early instead of initializing again.
    /// </summary>
    bool authenticating;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Uploads the arcade records for leagues 4, 5 and 6 and the story-mode XP, each to its own
    /// board; ReportScore drops them when not authenticated.
    /// </summary>
    public override void SubirTodosLosRecords(){

        int recordLiga4 = GameManager.instance.DameMiRecordArcade(4);
        int recordLiga5 = GameManager.instance.DameMiRecordArcade(5);
        int recordLiga6 = GameManager.instance.DameMiRecordArcade(6);
        int xp = GameManager.instance.MiXP;

        ReportScore(recordLiga4, GameManager.instance.IdBoardParaLigaArcade(4));
        ReportScore(recordLiga5, GameManager.instance.IdBoardParaLigaArcade(5));
        ReportScore(recordLiga6, GameManager.instance.IdBoardParaLigaArcade(6));
        ReportScore(xp, GameManager.instance.IdBoardParaModoHistoria());
    }
    public override void ArranqueGameCenter()
    {

        if (Social.Active.localUser.authenticated)
        {
            return;
        }
        if (authenticating)
        {
            return;
        }

        authenticating = true;

        PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration
           .Builder()
           .EnableSavedGames()
           .Build();

        // The configuration, with saved games enabled, is initialized before Activate makes Play
        // Games the active Social platform.
        PlayGamesPlatform.InitializeInstance(configuration);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        Social.Active.localUser.Authenticate((bool ok) =>
        {

            // Cleared whatever the outcome, so a failed attempt can be retried.
            authenticating= false;

            if (ok)
            {
                SincronizarInformacion();
            }

        });
    }



    public override string MiNick()
    {
        string nick = string.Empty;

        if (Social.Active.localUser.authenticated)
        {
            nick = Social.Active.localUser.userName;
        }

        return nick;
    }

    public override void MostrarUILogros()
    {

        if (Social.Active.localUser.authenticated)
        {
            Social.Active.ShowAchievementsUI();
        }
    }

    public override void MostrarUIRecords()
    {
        if (Social.Active.localUser.authenticated)
        {
            Social.Active.ShowLeaderboardUI();
        }
    }


    public override void ReportScore(long score, string board)
    {

        if (Social.Active.localUser.authenticated)
        {

            // The report's success result is ignored.
            Social.Active.ReportScore(score, board, (bool ok) =>
            {
            });
        }
    }

    public override void ReportProgress(string achievId, double progress)
    {

        if (Social.Active.localUser.authenticated)
        {
            Social.Active.ReportProgress(achievId, progress, (bool ok) =>
            {
            });
        }
    }

    public override void SignOut()
    {
        if (Social.Active.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.SignOut();
        }
    }

    /// <summary>
    /// Unlike ArranqueGameCenter, this neither initializes nor activates the platform and has no
    /// pending-request guard; the callback gets the result only after syncing on success.
    /// </summary>
    public override void SignIn(Action<bool> callback)
    {
        Social.Active.localUser.Authenticate((bool ok) =>
        {
            if (ok)
            {
                SincronizarInformacion();
            }
            callback(ok);
        });
    }

    public override bool Authenticated()
    {
        return Social.Active.localUser.authenticated;
    }
    private void SincronizarInformacion()
    {
        // Only the first signed-in name is saved; later sign-ins keep it.
        if (!PlayerPrefs.HasKey("username"))
        {
            PlayerPrefs.SetString("username", Social.localUser.userName);
        }

        // Rank achievements from 2 up to the current rank are reported complete; for example, rank
        // 4 reports ranks 2, 3 and 4, while rank 1 or lower reports none.
        int rango = GameManager.instance.CalcularRango12Actual();
        if (rango > 1)
        {
            for (int k = 2; k <= rango; k++)
            {
                string idLogro = GameManager.instance.IdLogroParaRango(k);
                ReportProgress(idLogro, 100);
            }
        }


        if (GameManager.instance.estoyEnMenuPrincipal)
        {
            MenuPrincipalScene.instance.ActualizarNombreUsuario();
        }

        SubirTodosLosRecords();
        CloudManager.instance.ObtenerDatosDeCloud();
    }
}
