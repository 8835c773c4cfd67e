using UnityEngine;
using System;

/// <summary>
/// Esta clase define las funciones que cada clase PubliManager.cs (iOS y Android) debe de definir obligatoriamente
/// </summary>
public abstract class PubliBaseManager : MonoBehaviour 
{
	public abstract bool AlgunVideoDisponible();

	/// <summary>
	/// Outcomes arrive through a bool callback rather than a return value.
	/// </summary>
	public abstract void PonerVideo(Action<bool> callback);
	/// <summary>
	/// Interstitials report their outcome the same way as videos.
	/// </summary>
	public abstract void PonerInterstitial(Action<bool> callback);

	public abstract void PonerBanner();
	public abstract void OcultarBanner();

	void Start ()
	{
	}

	void Update ()
	{
	}
}
