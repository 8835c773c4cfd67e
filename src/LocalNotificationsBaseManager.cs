/*
 * Abstract MonoBehaviour; subclasses implement ProgramarNotificacionesLocales taking semanas,
 * titulo, texto.
 */
using UnityEngine;

public abstract class LocalNotificationsBaseManager : MonoBehaviour 
{
	public abstract void ProgramarNotificacionesLocales(int semanas, string titulo, string texto);

	void Start ()
	{
	}

	void Update ()
	{
	}
}
