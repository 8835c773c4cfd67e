/*
 * Abstract MonoBehaviour listing the social operations every subclass must implement: nick,
 * achievement and record screens, score and progress reports, record upload, sign-in with bool
 * callback, sign-out, authentication check.
 */
using UnityEngine;
using System;

public abstract class SocialBaseManager : MonoBehaviour
{
	public abstract string MiNick();

	public abstract void MostrarUILogros();
	public abstract void MostrarUIRecords();
	public abstract void ReportScore(long score, string board);
	public abstract void ReportProgress(string achievId, double progress);
	public abstract void SubirTodosLosRecords();
	public abstract void SignOut();
	public abstract void SignIn(Action<bool> callback);
	public abstract bool Authenticated();
	public abstract void ArranqueGameCenter();

	void Start ()
	{
	}

	void Update ()
	{
	}
}
