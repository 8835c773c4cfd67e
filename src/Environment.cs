/*
 * Gathers fixed settings as public const fields that this class never reads itself: a version
 * string, web and store addresses, starting and reward amounts, play-count thresholds and ad
 * identifiers. Being const, each value is compiled into the code that uses it, so a change takes
 * effect only after that code is rebuilt.
 */
using UnityEngine;

public class Environment
{

	public const string versionJuego = "1.0";
    
    //Páginas de juegos
    public const string urlYumbersFacebook = "https://www.facebook.com/Example-Community-000000000000000/";
	public const string urlYumbersTwitter = "https://twitter.com/EXAMPLESTUDIO";
	public const string urlWelrilorGames = "http://www.examplestudio.example";
	public const string urlWelrilorGamesEnTiendaApple = "https://itunes.apple.com/developer/example-studio/id000000000?mt=8";
    public const string urlWelrilorGamesEnTiendaGoogle = "https://play.google.com/store/apps/developer?id=Example+Studio";
    public const string urlCompartirJuego = "http://bit.ly/example";
    public const string urlJuegoEnTiendaApple = "https://itunes.apple.com/app/idYOUR_APPLE_APP_ID?ign-mpt=uo%3D8";
    public const string urlJuegoEnTiendaGoogle = "https://play.google.com/store/apps/details?id=YOUR_GOOGLE_PACKAGE_ID";

    //Monedas ===========================================================================================
    public const int pistasQueDamosIniciales = 10;
    public const int pistasPorVideo = 3;
    public const int pistasPorIAP = 50;
    public const int pistasPorPromocodeFB = 25;
    public const int pistasPorPromocodePrensa = 100;
    public const int backsQueDamosIniciales = 100;

	public const float esperaPantallaPremium = 3f;
       

    //Juego ========================================================================================

    public const int partidasQueDejoJugarSinVerVideo = 10;


    /// <summary>
    /// Three rising play counts, 10, 30 and 60; nothing here keeps them in ascending order.
    /// </summary>
    public const int partidasJugadasParaPonerPrimeraVezPantallaRate = 10;
    public const int partidasJugadasParaPonerSegundaVezPantallaRate = 30;
    public const int partidasJugadasParaPonerTerceraVezPantallaRate = 60;
    
    /// <summary>
    /// First and second thresholds for undos (20 then 50) and retries (5 then 10), the second of
    /// each pair being larger.
    /// </summary>
    public const int undosParaRallarConMensajeAtascadoPrimeraVez = 20;
    public const int undosParaRallarConMensajeAtascadoSegundaVez = 50;
    public const int retriesParaRallarConMensajeAtascadoPrimeraVez = 5;
    public const int retriesParaRallarConMensajeAtascadoSegundaVez = 10;

    public const int rangoRequeridoParaYumiverse = 3;

    //Anuncios ===========================================================================================
    public const string unityAdsiOSGameId = "YOUR_UNITY_ADS_IOS_GAME_ID";
    public const string unityAdsAndroidGameId = "YOUR_UNITY_ADS_ANDROID_GAME_ID";
    public const string unityAdsZoneId = "rewardedVideoZone";
    

}
