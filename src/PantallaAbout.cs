/*
 * Shows and hides an info panel with a half-second canvas fade and lets the user close it with a
 * single button action. MostrarPantalla runs the given action once the fade-in ends and stores the
 * close callback that OcultarPantalla calls after the fade-out.
 */
using UnityEngine;

public class PantallaAbout : MonoBehaviour
{
  public enum AccionUI {
    cerrar
  };
  private bool puedoClickarUnBoton = false;
  private System.Action accionAlCerrar;
  private System.Action accion;

  void Start ()
  {

  }

  void Update ()
  {

  }

  private void OcultarPantalla ()
  {
    GenericEffectHelpers.Instance.FadeCanvas (this.gameObject, 1f, 0f, 0.5f, (() => {
      this.gameObject.GetComponent<CanvasGroup> ().interactable = false;
      puedoClickarUnBoton = false;
      this.gameObject.SetActive (false);
      accionAlCerrar.Invoke ();
    }));

  }

  /// <summary>
  /// Clicks stay blocked until the fade-in finishes, then accion runs; neither callback is
  /// null-checked, so both must be non-null.
  /// </summary>
  public void MostrarPantalla (System.Action accion, System.Action accionAlCerrar)
  {
    this.accionAlCerrar = accionAlCerrar;
    this.gameObject.SetActive (true);
    this.gameObject.GetComponent<CanvasGroup> ().interactable = true;
    GenericEffectHelpers.Instance.FadeCanvas (this.gameObject, 0f, 1f, 0.5f, (() => {
      puedoClickarUnBoton = true;
      accion.Invoke ();
    }));
  }

  /// <summary>
  /// accion is the enum index sent by the UI button, 0 being cerrar. The flag is cleared before
  /// acting so a second tap during the fade-out is ignored.
  /// </summary>
  public void AccionUsuario (int accion)
  {
    if (!puedoClickarUnBoton)
      return;
    puedoClickarUnBoton = false;

    AccionUI cual = (AccionUI)accion;
    switch (cual) {
    case AccionUI.cerrar:
      AudioManager.SharedInstance.PonerAudio ("Audio/buttonClick_back", 1.0f);
      OcultarPantalla ();
      break;

    }
  }
}
