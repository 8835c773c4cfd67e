using UnityEngine;
using System.Collections;
using Facebook.Unity;

/// <summary>
/// Start scene: it builds the persistent platform managers, then moves on to the logo after one
/// second.
/// </summary>
public class ComienzoScene : MonoBehaviour {

	void Start () {
        CalidadManager.CalculaResolucionDePantalla();

        // The scene load waits one second, so the setup below still runs in this frame first.
        StartCoroutine(PonerEscenaJuego());
		
		// Reading the Instance property is enough to create the purchases manager early.
		ComprasManager testingObject = ComprasManager.Instance;

		// INSTANCIEMOS EL GESTOR DE SOCIAL CON DATOS DE ANDROID
		GameObject motorSocialAndroid;
		motorSocialAndroid = new GameObject ("Social-Android");
		motorSocialAndroid.AddComponent<GooglePlayManager>();
		// Every manager object is kept across scene loads, because GameManager and CloudManager
		// hold references to them.
		DontDestroyOnLoad (motorSocialAndroid);
		GameManager.instance.social = motorSocialAndroid.GetComponent<GooglePlayManager> ();

		
		// INSTANCIEMOS EL GESTOR DE NOTIFICACIONES LOCALES CON DATOS DE ANDROID
		GameObject motorNotificacionesLocalesAndroid;
		motorNotificacionesLocalesAndroid = new GameObject ("LocalNotifications-Android");
		motorNotificacionesLocalesAndroid.AddComponent<LocalNotificationsAndroid>();
		DontDestroyOnLoad (motorNotificacionesLocalesAndroid);
		GameManager.instance.localNotifications = motorNotificacionesLocalesAndroid.GetComponent<LocalNotificationsAndroid> ();
		
		// INSTANCIEMOS EL GESTOR DE LA NUBE (SNAPSHOT + GUARDADO + GUARDADO PRINCIPAL FIREBASE) EN ANDROID
		GameObject motorNubeAndroid;
		motorNubeAndroid = new GameObject ("Cloud-Android");
		motorNubeAndroid.AddComponent<CloudAndroid>();
		DontDestroyOnLoad (motorNubeAndroid);
		CloudManager.instance.cloudAndroid = motorNubeAndroid.GetComponent<CloudAndroid> (); // ASIGNO LA REFERENCIA PARA PODER USARLA EN EL RESTO DE SCRIPTS
		
		// Ahora que ya ha asignado el gameObject que debe tener el CloudManager, lanzo la inicialización
		CloudManager.instance.InitCloudAndroid ();

        // MANAGER DE LA PUBLI
        GameObject objPubli = new GameObject("Publi");
        objPubli.AddComponent<MyAdsManager>();
        DontDestroyOnLoad(objPubli);
        GameManager.instance.publicidad = objPubli.GetComponent<MyAdsManager>();

        // Needs localNotifications set above and LanguageManager to be ready.
        GameManager.instance.localNotifications.ProgramarNotificacionesLocales(20, "Yumbers", LanguageManager.instance.DameTexto("consiguePistasEnFB"));

        //Iniciamos FaceBook
        FB.Init(this.OnInitComplete, this.OnHideUnity, null);

    }
	
	void Update () {
		
	}

    IEnumerator PonerEscenaJuego () {
		yield return new WaitForSeconds(1.0f);
		// PONER LA HOME
        UnityEngine.SceneManagement.SceneManager.LoadScene("LogoAnimado");
	}
	
	private void OnInitComplete()
	{
		// Only sends an app activation once Facebook initialisation has succeeded.
		if (FB.IsInitialized) {
			Debug.Log("FB.Init completed: Activating...");
			FB.ActivateApp();
		}
	}
	private void OnHideUnity(bool isGameShown)
	{
	}
}
