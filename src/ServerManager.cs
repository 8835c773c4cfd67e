using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ServerManager : MonoBehaviour
{
	#region urls
	const string kUrlGetInfo = "http://backend.example/Yumbers/getInfoAndroid.php";
	const string kUrlEnvioXP = "http://backend.example/Yumbers/xpsuperada.php";
	const string kUrlVerificarPromocode = "http://promos.example/promocode.php";
	const string kUrlAlta = "http://backend.example/ws/alta.php";
	const string kUrlLogin = "https://backend.example/ws/login.php";
	#endregion

	/// <summary>
	/// Callback for the busy-guarded requests; each such call overwrites it, and the coroutine
	/// reads it only after the response arrives.
	/// </summary>
	Action<bool, string> delegado;
	/// <summary>
	/// Set before a guarded coroutine starts and cleared as soon as its request returns, before the
	/// callback runs, so the callback itself may start another guarded request.
	/// </summary>
	bool ocupado;

	private static ServerManager instance = null;

	void Start ()
	{
	}

	void Update ()
	{
	
	}

	/// <summary>
	/// Sums, for each character of every string in list order, its char code plus the code of a key
	/// character. The key index keeps running across strings and wraps to 0 at the key's end. For
	/// example, strings "a" and "b" give 97 + key[0] + 98 + key[1]. The int sum wraps on overflow
	/// in the default unchecked context and is returned as decimal text.
	/// </summary>
	string CalcularCRC(List<string> param)
	{
		string palabra = "CRC_SALT_PLACEHOLDER";
		int cont = 0;
		int crc = 0;
		foreach(string s in param)
		{
			for(int i = 0; i < s.Length; i++)
			{
				crc += s[i] + palabra[cont];
				cont++;
				if(cont >= palabra.Length)
				{
					cont = 0;
				}
			}
		}
		return crc.ToString();
	}


	public static ServerManager SharedInstance
	{
		get
		{
			// Start never assigns instance, so only an object created here is ever returned.
			if(ServerManager.instance == null)
			{
				GameObject serverManager = new GameObject("ServerManager");
				serverManager.AddComponent<ServerManager>();
				// Keeps the object, and the coroutines it runs, alive across scene loads.
				DontDestroyOnLoad(serverManager);
				ServerManager.instance = serverManager.GetComponent<ServerManager>();
			}
			return ServerManager.instance;
		}
	}

	public void VerificarPromocode(string promocode, Action<bool, string> delegado)
	{
		// While a request is in flight the call returns at once and the given callback is never
		// invoked.
		if(ocupado)
		{
			if(Debugs.Logs)
			{
				Debug.Log("*** Manager ocupado! - No se verificará promocode!");
			}
			return;
		}
		ocupado = true;
		
		this.delegado = delegado;
		StartCoroutine(CoPromocode(promocode));
	}

	public void Info(Action<bool, string> delegado)
	{
		if(ocupado)
		{
			if(Debugs.Logs)
			{
				Debug.Log("*** Manager ocupado! - No se pedirá info!");
			}
			return;
		}
		ocupado = true;
		
		this.delegado = delegado;
		StartCoroutine(CoInfo());
	}

	/// <summary>
	/// Alta and Login do not touch ocupado or the shared delegado, so several can run at once, each
	/// with its own callback.
	/// </summary>
	public void Alta(string nick, Action<bool, string> delegado)
	{
		StartCoroutine(CoAlta(nick, delegado));
	}

	public void Login(string user, string pass, Action<bool, string> delegado)
	{
		StartCoroutine(CoLogin(user, pass, delegado));
	}

	public void EnviarResultado(string iduser, string idLiga, string nick, string puntos, string nivelMejorado, string idNivel, string movimientos, string idgamecenter, Action<bool, string> delegado)
	{
		if(ocupado)
		{
			if(Debugs.Logs)
			{
				Debug.Log("*** Manager ocupado! - No se enviará resultado");
			}
			return;
		}
		if(Debugs.Logs)
		{
			Debug.Log("*** Enviando resultado a server!");
		}
		
		ocupado = true;
		
		this.delegado = delegado;
		StartCoroutine(CoEnviarResultado(iduser, idLiga, nick, puntos, nivelMejorado, idNivel, movimientos, idgamecenter));
	}

	IEnumerator CoPromocode(string codigo)
	{
		WWWForm form = new WWWForm();
		form.AddField("promocode", codigo);

		WWW www = new WWW(kUrlVerificarPromocode, form);
		yield return www;

		ocupado = false;
		
		if (www.error != null) 
		{
			if(Debugs.Logs)
			{
				Debug.Log("*** Error al intentar enviar el resultado al servidor...");
			}
			if(delegado != null) 
			{
				delegado(false, string.Empty);
			}
		}
		else
		{
			if(Debugs.Logs)
			{
				Debug.Log("*** respuesta obtenida al enviar resultado al servidor...");
			}
			if(delegado != null) 
			{
				delegado(true, www.text);
			}
		}
	}

	IEnumerator CoInfo()
	{
		WWWForm form = new WWWForm();
		form.AddField("language", LanguageManager.instance.IdiomaActualParaGetInfo());
		
		WWW www = new WWW(kUrlGetInfo, form);
		yield return www;
		
		ocupado = false;
		
		if (www.error != null) 
		{
			if(Debugs.Logs)
			{
				Debug.Log("*** Error al intentar enviar el resultado al servidor...");
			}
			if(delegado != null) 
			{
				delegado(false, string.Empty);
			}
		}
		else
		{
			if(Debugs.Logs)
			{
				Debug.Log("*** respuesta obtenida al enviar resultado al servidor...");
			}
			if(delegado != null) 
			{
				delegado(true, www.text);
			}
		}
	}

	IEnumerator CoEnviarResultado(string iduser, string idLiga, string nick, string puntos, string nivelMejorado, string idNivel, string movimientos, string idgamecenter)
	{
		WWWForm form = new WWWForm();

		List<string> crcList = new List<string>();
		crcList.Add(iduser);
		crcList.Add(idLiga);
		crcList.Add(nick);
		crcList.Add(puntos);
		// Only iduser, idLiga, nick and puntos, in that order, go into the checksum; the optional
		// fields are sent but not covered.
		string crc = CalcularCRC(crcList);

		form.AddField("usuario_id",iduser);
		form.AddField("liga_id", idLiga);
		form.AddField("nick",nick);
		form.AddField("puntos",puntos);

		// idNivel and movimientos are sent only when nivelMejorado is non-null, and then each only
		// if it is non-null itself.
		if(nivelMejorado != null)//datos mejora obtendidos de la lista libro
		{
			form.AddField("nivel_mejorado", nivelMejorado);
			if(idNivel!= null)
			{
				form.AddField("idNivel", idNivel);
			}
			
			if(movimientos != null)
			{
				form.AddField("movimientos", movimientos);
			}
			if(Debugs.Logs)
			{
				Debug.Log("*** Nivel mejorado => idNivel:" + idNivel + " movs:" + movimientos + " sol:" + nivelMejorado );
			}
		}

		// gamecenter_id is left out only when the value equals string.Empty.
		if(idgamecenter != string.Empty)
		{
			form.AddField("gamecenter_id", idgamecenter);
		}

		form.AddField("crc", crc);

		WWW www = new WWW(kUrlEnvioXP, form);
		yield return www;

		ocupado = false;
		
		if (www.error != null) 
		{
			if(Debugs.Logs)
			{
				Debug.Log("*** Error al intentar enviar el resultado al servidor...");
			}
			if(delegado != null) 
			{
				delegado(false, string.Empty);
			}
		}
		else
		{
			if(Debugs.Logs)
			{
				Debug.Log("*** respuesta obtenida al enviar resultado al servidor...");
			}
			if(delegado != null) 
			{
				delegado(true, www.text);
			}
		}
	}

	IEnumerator CoAlta(string nick, Action<bool, string> delegado)
	{
		WWWForm form = new WWWForm();
		form.AddField("nick", nick);
		
		WWW www = new WWW(kUrlAlta, form);
		yield return www;
		
		if (www.error != null) 
		{
			if(delegado != null) 
			{
				delegado(false, string.Empty);
			}
		}
		else
		{
			if(delegado != null) 
			{
				delegado(true, www.text);
			}
		}
	}

	IEnumerator CoLogin(string user, string pass, Action<bool, string> delegado)
	{
		WWWForm form = new WWWForm();
		form.AddField("nick", user);
		form.AddField("password", pass);
		
		WWW www = new WWW(kUrlLogin, form);
		yield return www;
		
		if (www.error != null) 
		{
			if(delegado != null) 
			{
				delegado(false, string.Empty);
			}
		}
		else
		{
			if(delegado != null) 
			{
				delegado(true, www.text);
			}
		}
	}
}
