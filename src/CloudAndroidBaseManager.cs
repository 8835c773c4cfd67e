using UnityEngine;
using System;

/// <summary>
/// Esta clase abstracta define las funcionalidades que debe de tener un manejador del cloud.
/// 
/// Las funciones definidas en esta clase:
/// 	CargarDatosDeCloud() = se trae los datos de la nube a local.
/// 	
/// 	GrabarDatosEnCloud() = graba los datos del usuario en la nube.
/// 
/// Las variables definidas en esta clase:
/// 	Action (String datos) DatosDelCloudRx = es un callback que se llamará cuando se reciban los datos que hemos
/// 	pedido con CargarDatosDeCloud().
/// 
/// </summary>
public abstract class CloudAndroidBaseManager : MonoBehaviour 
{
	/// <summary>
	/// Public field that starts null, so any component can replace or clear it.
	/// </summary>
	public Action<string> DatosDelCloudRx;

	/// <summary>
	/// Loaded data arrives through DatosDelCloudRx, not through a return value.
	/// </summary>
	public abstract void CargarDatosDeCloud();

	public abstract void GrabarDatosEnCloud();

	void Start ()
	{
	}

	void Update ()
	{
	}
}
