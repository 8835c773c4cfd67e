/*
 * Drives, frame by frame, GameScene's level-clear results panel and the home menu's entry
 * animation. UpdateInterfazParaClear is a state machine on estadoLevelClear. The panels slide in,
 * then the clear points and XP count up while the XP bar fills. An optional bonus or perfect round
 * may follow, then an optional ranking block, and last the closing buttons, after which input is
 * handed back. Each step measures elapsed Time.time from a start-time field set by the step
 * before, so every transition must store its start time before changing state. SetupHome records
 * the resting and off-screen positions that UpdateInterfazParaHome interpolates between.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public partial class GameScene : MonoBehaviour
{
    /// <summary>
    /// Advances the clear panel by one frame. Each case turns elapsed time into a fraction, lerps
    /// UI elements with it, and changes state once every fraction in that case reaches 1.
    /// Vector3.Lerp and Mathf.Lerp clamp the fraction to 0..1, so frames past arrival, or before a
    /// start time set in the future, leave elements at their end points. Default does nothing;
    /// Final returns the machine there once it finishes.
    /// </summary>
    private void UpdateInterfazParaClear()
    {
        switch (estadoLevelClear)
        {
            case EstadoLevelClear.Default:
                break;
            case EstadoLevelClear.Entrada:
                // These locals are declared in the first case but used by later ones too, since
                // all cases share one switch scope; each case assigns them before reading them.
                float tiempoActual = 0;
                float posicionEnMvtoX;
                float posicionEnMvtoY;
                bool haFinalizadoLaEntrada = true;
                tiempoActual = Time.time - tiempoInicialLevelClearInicio;
                // Elapsed seconds times 3000 is the distance covered at 3000 units per second, and
                // dividing by the travel distance gives the fraction. For example, with a distance
                // of 1500 the points block arrives after 0.5 s.
                tiempoActual *= 3000f;

                posicionEnMvtoX = tiempoActual / distanciaAnimacionLevelClearBloquePuntos;
                if (posicionEnMvtoX < 1f) haFinalizadoLaEntrada = false;
                bloquePuntos.GetComponent<RectTransform>().position = Vector3.Lerp(posicionOutBloquePuntos, posicionInicialBloquePuntos, posicionEnMvtoX);


                // The clear and perfect texts and the ranking block are timed from a second start
                // time, so they can begin later than the points block. The texts move at 800 units
                // per second and the ranking block at 1200.
                tiempoActual = Time.time - tiempoInicialLevelClearPrteDos;
                tiempoActual *= 800f;

                posicionEnMvtoX = tiempoActual / distanciaAnimacionLevelClearClear;
                if (posicionEnMvtoX < 1f) haFinalizadoLaEntrada = false;
                txtClear.GetComponent<RectTransform>().position = Vector3.Lerp(posicionOutTextoClear, posicionInicialTextoClear, posicionEnMvtoX);


                tiempoActual = Time.time - tiempoInicialLevelClearPrteDos;
                tiempoActual *= 800f;

                posicionEnMvtoX = tiempoActual / distanciaAnimacionLevelClearClear;
                if (posicionEnMvtoX < 1f) haFinalizadoLaEntrada = false;
                txtPerfect.GetComponent<RectTransform>().position = Vector3.Lerp(posicionOutTextoPerfect, posicionInicialTextoPerfect, posicionEnMvtoX);

                tiempoActual = Time.time - tiempoInicialLevelClearPrteDos;
                tiempoActual *= 1200f;

                posicionEnMvtoX = tiempoActual / distanciaAnimacionLevelClearClear;
                if (posicionEnMvtoX < 1f) haFinalizadoLaEntrada = false;
                bloqueRanking.GetComponent<RectTransform>().position = Vector3.Lerp(posicionOutBloqueRango, posicionInicialBloqueRango, posicionEnMvtoX);

                // Only true once all four elements have reached their resting positions; until
                // then the state stays Entrada.
                if (haFinalizadoLaEntrada)
                {

                    switch (tipoAnimacionLevelClear)
                    {
                        case TipoAnimacionLevelClear.Default:
                            // An arcade run with zero points skips counting and the bonus entirely
                            // and goes straight to the hold step. That step's arcade branch leaves
                            // the scale alone when puntosArcade is 0.
                            if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade)
                            {
                                if (puntosArcade == 0)
                                {
                                    tiempoInicialScale = Time.time;
                                    estadoLevelClear = EstadoLevelClear.PausaScaleExtraDown;
                                }
                                else
                                {
                                    // The counter sound starts together with the bar fill and the
                                    // count-up in BaileBase.
                                    tiempoInicioRellenoBarraXP = Time.time;
                                    estadoLevelClear = EstadoLevelClear.BaileBase;
                                    AudioManager.SharedInstance.PonerAudio("Audio/contador_15");
                                }
                            }
                            else
                            {
                                tiempoInicioRellenoBarraXP = Time.time;
                                estadoLevelClear = EstadoLevelClear.BaileBase;
                                AudioManager.SharedInstance.PonerAudio("Audio/contador_15");
                            }
                            break;
                        // SoloExtra skips the base count and goes straight to BaileExtra, so the
                        // bar's start and end are worked out here from the XP before the clear
                        // plus the perfect bonus only.
                        case TipoAnimacionLevelClear.SoloExtra:
                            float xPosicionBarraXPLlena = posicionBarraXPLlena.x;
                            float xPosicionBarraXPVacia = posicionBarraXPVacia.x;

                            // Both shares are fractions of the current rank's span. For example,
                            // with a rank running from 1000 to 2000, xpAntesClear 1500 and a bonus
                            // of 600, repartoActual is 0.5 and repartoSegunPuntos is 1.1.
                            float repartoActual = (float)(xpAntesClear - puntosInicioRangoActual) / (float)(puntosInicioRangoSiguiente - puntosInicioRangoActual);
                            float repartoSegunPuntos = (float)((xpAntesClear - puntosInicioRangoActual) + kPuntosPorPerfect) / (float)(puntosInicioRangoSiguiente - puntosInicioRangoActual);

                            // Reaching or passing the next rank's threshold flags the
                            // congratulations screen that Final may open.
                            if (repartoSegunPuntos >= 1f) deboMostrarCongratulations = true;

                            // Mathf.Lerp clamps its fraction, so an overflow such as 1.1 leaves
                            // the bar end at the full position rather than beyond it.
                            float posicionXActual = Mathf.Lerp(xPosicionBarraXPVacia, xPosicionBarraXPLlena, repartoActual);
                            float posicionXFinalSegunPuntos = Mathf.Lerp(xPosicionBarraXPVacia, xPosicionBarraXPLlena, repartoSegunPuntos);

                            posicionActualBarraXP = new Vector3(posicionXActual, posicionBarraXPVacia.y, posicionBarraXPVacia.z);
                            posicionFinalSegunPuntosBarraXP = new Vector3(posicionXFinalSegunPuntos, posicionBarraXPVacia.y, posicionBarraXPVacia.z);

                            tiempoInicioRellenoBarraXP = Time.time;
                            estadoLevelClear = EstadoLevelClear.BaileExtra;
                            AudioManager.SharedInstance.PonerAudio("Audio/contador_15");

                            break;
                        // Both no-dance types go straight to the hold step, and that step's
                        // non-arcade branch skips shrinking the perfect text for exactly these two
                        // types.
                        case TipoAnimacionLevelClear.SinBaileAlgunoConSoloPuntosClear:
                        case TipoAnimacionLevelClear.SinBaileAlgunoConMaximoDePuntos:
                            tiempoInicialScale = Time.time;
                            estadoLevelClear = EstadoLevelClear.PausaScaleExtraDown;
                            break;
                    }
                }

                // Keeps the bar pinned at its current fill while the panels enter. In the
                // SoloExtra branch this already uses the value computed just above.
                barraXP.transform.position = posicionActualBarraXP;

                break;
            // The bar and both counters animate over the same 1.5 s, so each fraction below is the
            // same number and the state ends after 1.5 s.
            case EstadoLevelClear.BaileBase:
                haFinalizadoLaEntrada = true;

                tiempoActual = Time.time - tiempoInicioRellenoBarraXP;
                posicionEnMvtoY = tiempoActual / 1.5f;
                if (posicionEnMvtoY < 1f) haFinalizadoLaEntrada = false;
                // The bar slides between the two bar positions held in the fields; the fill is
                // shown by the bar's x position.
                barraXP.GetComponent<RectTransform>().position = Vector3.Lerp(posicionActualBarraXP, posicionFinalSegunPuntosBarraXP, posicionEnMvtoY);

                tiempoActual = Time.time - tiempoInicioRellenoBarraXP;
                posicionEnMvtoY = tiempoActual / 1.5f;
                if (posicionEnMvtoY < 1f) haFinalizadoLaEntrada = false;
                if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade)
                {
                    // The (int) cast truncates, so the exact total appears only when the fraction
                    // reaches 1. For example, 250 points at 0.75 s gives Lerp 125 and shows "125".
                    txtClearPuntos.text = ((int)Mathf.Lerp(0, puntosArcade, posicionEnMvtoY)).ToString();
                }
                else
                {
                    txtClearPuntos.text = ((int)Mathf.Lerp(0, kPuntosPorClear, posicionEnMvtoY)).ToString();
                }

                tiempoActual = Time.time - tiempoInicioRellenoBarraXP;
                posicionEnMvtoY = tiempoActual / 1.5f;
                if (posicionEnMvtoY < 1f) haFinalizadoLaEntrada = false;

                if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade)
                {
                    // XP counts up from its value before the clear to that value plus the points
                    // just earned.
                    txtClearXP.text = ((int)Mathf.Lerp(xpAntesClear, xpAntesClear + puntosArcade, posicionEnMvtoY)).ToString();
                }
                else
                {
                    txtClearXP.text = ((int)Mathf.Lerp(xpAntesClear, xpAntesClear + kPuntosPorClear, posicionEnMvtoY)).ToString();
                }

                // Once the count ends, the points text gets its pop animation.
                if (haFinalizadoLaEntrada)
                {
                    tiempoInicialScale = Time.time;
                    estadoLevelClear = EstadoLevelClear.PausaScaleBaseUp;
                }

                break;
            // Pops the points text from scale 1 to 1.4 over 0.2 s.
            case EstadoLevelClear.PausaScaleBaseUp:
                haFinalizadoLaEntrada = true;
                tiempoActual = Time.time - tiempoInicialScale;
                posicionEnMvtoY = tiempoActual / 0.2f;

                if (posicionEnMvtoY < 1f) haFinalizadoLaEntrada = false;
                float escala = Mathf.Lerp(1f, 1.4f, posicionEnMvtoY);
                txtClearPuntos.transform.localScale = new Vector3(escala, escala, escala);

                if (haFinalizadoLaEntrada)
                {
                    tiempoInicialScale = Time.time;
                    estadoLevelClear = EstadoLevelClear.PausaScaleBaseDown;
                }

                break;
            // Shrinks the text back to 1 over 0.2 s, but the state ends on total elapsed time
            // instead. With the default 0.8 the text sits at scale 1 for a further 0.6 s as a
            // pause before the next phase.
            case EstadoLevelClear.PausaScaleBaseDown:
                haFinalizadoLaEntrada = true;
                tiempoActual = Time.time - tiempoInicialScale;
                posicionEnMvtoY = tiempoActual / 0.2f;

                escala = Mathf.Lerp(1.4f, 1f, posicionEnMvtoY);
                txtClearPuntos.transform.localScale = new Vector3(escala, escala, escala);

                float duracionDelBaileConExtra = 0.8f;
                // The short 0.2 s hold applies only when no bonus follows and a ranking block
                // comes next.
                if (ValorBonusConseguido() == 0 && GameManager.instance.datosRankingDisponibles)
                {
                    duracionDelBaileConExtra = 0.2f;
                }

                haFinalizadoLaEntrada = (Time.time - tiempoInicialScale) > duracionDelBaileConExtra;
                if (haFinalizadoLaEntrada)
                {
                    if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade)
                    {
                        // An arcade bonus stores its points and percentage in fields so that
                        // BaileExtra can count them.
                        if (ValorBonusConseguido() > 0)
                        {
                            puntosBonusArcade = PuntosDeBonusConseguidos();
                            porcentajeBonusArcade = ValorBonusConseguido();
                            float xPosicionBarraXPLlena = posicionBarraXPLlena.x;
                            float xPosicionBarraXPVacia = posicionBarraXPVacia.x;

                            // The bar now starts from the XP that already includes the arcade
                            // points. For example, in a 1000–2000 rank with xpAntesClear 1200, 300
                            // arcade points and a 150 bonus, the bar runs from 0.5 to 0.65 of
                            // full.
                            float repartoActual = (float)((xpAntesClear + puntosArcade) - puntosInicioRangoActual) / (float)(puntosInicioRangoSiguiente - puntosInicioRangoActual);
                            float repartoSegunPuntos = (float)((xpAntesClear - puntosInicioRangoActual) + puntosArcade + puntosBonusArcade) / (float)(puntosInicioRangoSiguiente - puntosInicioRangoActual);

                            if (repartoSegunPuntos >= 1f) deboMostrarCongratulations = true;

                            float posicionXActual = Mathf.Lerp(xPosicionBarraXPVacia, xPosicionBarraXPLlena, repartoActual);
                            float posicionXFinalSegunPuntos = Mathf.Lerp(xPosicionBarraXPVacia, xPosicionBarraXPLlena, repartoSegunPuntos);

                            posicionActualBarraXP = new Vector3(posicionXActual, posicionBarraXPVacia.y, posicionBarraXPVacia.z);
                            posicionFinalSegunPuntosBarraXP = new Vector3(posicionXFinalSegunPuntos, posicionBarraXPVacia.y, posicionBarraXPVacia.z);

                            tiempoInicioRellenoBarraXP = Time.time;
                            estadoLevelClear = EstadoLevelClear.BaileExtra;
                            AudioManager.SharedInstance.PonerAudio("Audio/contador_15");
                        }
                        else
                        {
                            // Without a bonus, the ranking block follows if ranking data is
                            // available; otherwise the panel goes straight to Final.
                            if (GameManager.instance.datosRankingDisponibles)
                            {
                                tiempoInicialEstadoBloquePosiciones = Time.time;
                                estadoLevelClear = EstadoLevelClear.MostrarPosiciones;
                            }
                            else
                            {
                                tiempoInicialFinalLevelClear = Time.time;
                                estadoLevelClear = EstadoLevelClear.Final;
                            }
                        }
                    }
                    else
                    {
                        // Outside arcade only a perfect clear earns the extra round, valued at the
                        // fixed kPuntosPorPerfect.
                        if (heHechoPerfect)
                        {
                            float xPosicionBarraXPLlena = posicionBarraXPLlena.x;
                            float xPosicionBarraXPVacia = posicionBarraXPVacia.x;

                            // Same shares as the arcade branch, but built from the fixed clear and
                            // perfect constants instead of run points.
                            float repartoActual = (float)((xpAntesClear + kPuntosPorClear) - puntosInicioRangoActual) / (float)(puntosInicioRangoSiguiente - puntosInicioRangoActual);
                            float repartoSegunPuntos = (float)((xpAntesClear - puntosInicioRangoActual) + kPuntosPorClear + kPuntosPorPerfect) / (float)(puntosInicioRangoSiguiente - puntosInicioRangoActual);

                            if (repartoSegunPuntos >= 1f) deboMostrarCongratulations = true;

                            float posicionXActual = Mathf.Lerp(xPosicionBarraXPVacia, xPosicionBarraXPLlena, repartoActual);
                            float posicionXFinalSegunPuntos = Mathf.Lerp(xPosicionBarraXPVacia, xPosicionBarraXPLlena, repartoSegunPuntos);

                            posicionActualBarraXP = new Vector3(posicionXActual, posicionBarraXPVacia.y, posicionBarraXPVacia.z);
                            posicionFinalSegunPuntosBarraXP = new Vector3(posicionXFinalSegunPuntos, posicionBarraXPVacia.y, posicionBarraXPVacia.z);

                            tiempoInicioRellenoBarraXP = Time.time;
                            estadoLevelClear = EstadoLevelClear.BaileExtra;
                            AudioManager.SharedInstance.PonerAudio("Audio/contador_15");
                        }
                        else
                        {
                            if (GameManager.instance.datosRankingDisponibles)
                            {
                                tiempoInicialEstadoBloquePosiciones = Time.time;
                                estadoLevelClear = EstadoLevelClear.MostrarPosiciones;
                            }
                            else
                            {
                                tiempoInicialFinalLevelClear = Time.time;
                                estadoLevelClear = EstadoLevelClear.Final;
                            }
                        }

                    }
                }

                break;
            // Bonus round: the bar and the counters move from the post-clear values to the bonus
            // totals over 1.5 s.
            case EstadoLevelClear.BaileExtra:
                haFinalizadoLaEntrada = true;
                tiempoActual = Time.time - tiempoInicioRellenoBarraXP;
                posicionEnMvtoY = tiempoActual / 1.5f;
                if (posicionEnMvtoY < 1f) haFinalizadoLaEntrada = false;
                barraXP.GetComponent<RectTransform>().position = Vector3.Lerp(posicionActualBarraXP, posicionFinalSegunPuntosBarraXP, posicionEnMvtoY);

                tiempoActual = Time.time - tiempoInicioRellenoBarraXP;
                posicionEnMvtoY = tiempoActual / 1.5f;
                if (posicionEnMvtoY < 1f) haFinalizadoLaEntrada = false;

                if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade)
                {
                    // Arcade shows the bonus as a percentage with a plus sign. For example, a
                    // bonus of 20 shows "+10%" halfway through.
                    txtPerfectPuntos.text = "+" + ((int)Mathf.Lerp(0, porcentajeBonusArcade, posicionEnMvtoY)).ToString() + "%";
                }
                else
                {
                    txtPerfectPuntos.text = ((int)Mathf.Lerp(0, kPuntosPorPerfect, posicionEnMvtoY)).ToString();
                }

                if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade)
                {
                    // In arcade both the panel's points text and the in-game score count up by the
                    // bonus points.
                    txtClearPuntos.text = ((int)Mathf.Lerp(puntosArcade, puntosArcade + puntosBonusArcade, posicionEnMvtoY)).ToString();
                    textoScore.text = ((int)Mathf.Lerp(puntosArcade, puntosArcade + puntosBonusArcade, posicionEnMvtoY)).ToString();
                }

                tiempoActual = Time.time - tiempoInicioRellenoBarraXP;
                posicionEnMvtoY = tiempoActual / 1.5f;
                if (posicionEnMvtoY < 1f) haFinalizadoLaEntrada = false;

                if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade)
                {
                    txtClearXP.text = ((int)Mathf.Lerp(xpAntesClear + puntosArcade, xpAntesClear + puntosArcade + puntosBonusArcade, posicionEnMvtoY)).ToString();
                }
                else
                {
                    // Non-arcade XP continues from where BaileBase stopped, the clear value, up to
                    // that value plus the perfect bonus.
                    txtClearXP.text = ((int)Mathf.Lerp(xpAntesClear + kPuntosPorClear, xpAntesClear + kPuntosPorClear + kPuntosPorPerfect, posicionEnMvtoY)).ToString();
                }

                if (haFinalizadoLaEntrada)
                {
                    tiempoInicialScale = Time.time;
                    estadoLevelClear = EstadoLevelClear.PausaScaleExtraUp;
                }
                break;
            // Same pop as PausaScaleBaseUp, applied to the bonus text.
            case EstadoLevelClear.PausaScaleExtraUp:
                haFinalizadoLaEntrada = true;
                tiempoActual = Time.time - tiempoInicialScale;
                posicionEnMvtoY = tiempoActual / 0.2f;

                if (posicionEnMvtoY < 1f) haFinalizadoLaEntrada = false;
                escala = Mathf.Lerp(1f, 1.4f, posicionEnMvtoY);
                txtPerfectPuntos.transform.localScale = new Vector3(escala, escala, escala);

                if (haFinalizadoLaEntrada)
                {
                    tiempoInicialScale = Time.time;
                    estadoLevelClear = EstadoLevelClear.PausaScaleExtraDown;
                }

                break;
            // Reached from PausaScaleExtraUp, and directly from Entrada for arcade runs with zero
            // points and for the no-dance types. The text is shrunk only in the cases where it was
            // grown first.
            case EstadoLevelClear.PausaScaleExtraDown:
                haFinalizadoLaEntrada = true;
                if (GeneradorTablero.instance.miEscenaJuego == GeneradorTablero.EscenaJuego.EscenaJuegoArcade)
                {
                    if (puntosArcade != 0)
                    {
                        tiempoActual = Time.time - tiempoInicialScale;
                        posicionEnMvtoY = tiempoActual / 0.2f;

                        escala = Mathf.Lerp(1.4f, 1f, posicionEnMvtoY);
                        txtPerfectPuntos.transform.localScale = new Vector3(escala, escala, escala);
                    }
                }
                else
                {
                    if (tipoAnimacionLevelClear != TipoAnimacionLevelClear.SinBaileAlgunoConMaximoDePuntos
                        && tipoAnimacionLevelClear != TipoAnimacionLevelClear.SinBaileAlgunoConSoloPuntosClear)
                    {
                        tiempoActual = Time.time - tiempoInicialScale;
                        posicionEnMvtoY = tiempoActual / 0.2f;

                        escala = Mathf.Lerp(1.4f, 1f, posicionEnMvtoY);
                        txtPerfectPuntos.transform.localScale = new Vector3(escala, escala, escala);
                    }
                }

                // Hold before the ranking or the final step: 0.2 s when ranking data is available,
                // otherwise 0.8 s.
                float duracionBaile = 0.8f;
                if (GameManager.instance.datosRankingDisponibles)
                {
                    duracionBaile = 0.2f;
                }

                haFinalizadoLaEntrada = (Time.time - tiempoInicialScale) > duracionBaile;
                if (haFinalizadoLaEntrada)
                {
                    if (GameManager.instance.datosRankingDisponibles)
                    {
                        tiempoInicialEstadoBloquePosiciones = Time.time;
                        estadoLevelClear = EstadoLevelClear.MostrarPosiciones;
                    }
                    else
                    {
                        tiempoInicialFinalLevelClear = Time.time;
                        estadoLevelClear = EstadoLevelClear.Final;
                    }
                }

                break;
            // Ranking block with its own sub-states: the block slides in, an optional fast fake
            // scroll plays, then the real rows slide.
            case EstadoLevelClear.MostrarPosiciones:
                switch (subestadoMostrarPos)
                {
                    case SubestadoMostrarPosicion.entrada:
                        // The block slides in at 3000 units per second, timed from the moment the
                        // previous state chose MostrarPosiciones.
                        tiempoActual = Time.time - tiempoInicialEstadoBloquePosiciones;
                        tiempoActual *= 3000f;

                        posicionEnMvtoX = tiempoActual / distanciaAnimacionBloquePosicion;
                        bloquePosicion.GetComponent<RectTransform>().position = Vector3.Lerp(posicionOutBloquePosicion, posicionInicialBloquePosicion, posicionEnMvtoX);

                        // PrepararAnimacionPosiciones moves subestadoMostrarPos off entrada, so it
                        // runs once. It also moves the start time into the future to give a short
                        // wait.
                        if (posicionEnMvtoX >= 1f)
                        {
                            PrepararAnimacionPosiciones();
                        }

                        break;

                    case SubestadoMostrarPosicion.moverPosicionConBloqueFake:

                        // The fake phase lasts one second in total, measured from the delayed
                        // start. The value is negative during the wait, so nothing below changes
                        // until the wait ends.
                        float duracionTotal = 1f;
                        float tiempoActualEnTotal = (Time.time - tiempoInicialEstadoBloquePosiciones) / duracionTotal;

                        float tiempoActualEnMvtoFake = Time.time - tiempoInicialMovimientoFake;
                        // Fraction of the current single-row loop of the fake block.
                        float repartoFake = tiempoActualEnMvtoFake / duracionMoverUnaPosicionFake;

                        bloqueFakePos.GetComponent<RectTransform>().position = Vector3.Lerp(posicionInicialBloqueFake, posicionFinalBloqueFake, repartoFake);

                        // At the end of each loop within the total second, the loop timer
                        // restarts, so the next frame snaps the block back to its start. Its lines
                        // are relabelled one position better at the same time, which reads as
                        // continuous scrolling.
                        if (repartoFake >= 1f && tiempoActualEnTotal < 1f)
                        {
                            tiempoInicialMovimientoFake = Time.time;

                            float repartoReal = tiempoActualEnTotal;

                            // The shown position falls in proportion to total time toward ten
                            // places short of the target. For example, going from 500 toward 100,
                            // halfway through gives (int)Lerp(500, 110, 0.5) = 305.
                            posicionMiaActual = (int)Mathf.Lerp(posicionAnterior, nuevaPosicion + 10, repartoReal);

                            string textoNuevo = posicionMiaActual + ".   <color=#26C9C1FF>" + GameManager.instance.MiNombreUsuario() + "</color>";
                            textoMiPosicion.text = textoNuevo;

                            // The four fake rows surround the player's number with placeholder
                            // loading labels.
                            posFakeLin1.text = (posicionMiaActual + 1) + ".   <color=white>" + LanguageManager.instance.DameTexto("loading") + "...</color>";
                            posFakeLin2.text = posicionMiaActual + ".   <color=white>" + LanguageManager.instance.DameTexto("loading") + "...</color>";
                            posFakeLin3.text = (posicionMiaActual - 1) + ".   <color=white>" + LanguageManager.instance.DameTexto("loading") + "...</color>";
                            posFakeLin4.text = (posicionMiaActual - 2) + ".   <color=white>" + LanguageManager.instance.DameTexto("loading") + "...</color>";
                        }

                        // Switches only after the second is over and the current loop has
                        // finished. posicionAnterior takes the last number shown, so the real
                        // phase counts down from there.
                        if (tiempoActualEnTotal >= 1f && repartoFake >= 1f)
                        {
                            posicionAnterior = posicionMiaActual;
                            bloqueFakePos.SetActive(false);
                            bloqueOtros.SetActive(true);
                            // The real phase's timer restarts now, with no extra wait.
                            tiempoInicialEstadoBloquePosiciones = Time.time;
                            subestadoMostrarPos = SubestadoMostrarPosicion.moverPosicionConBloqueReal;
                        }

                        break;
                    case SubestadoMostrarPosicion.moverPosicionConBloqueReal:

                        float tiempoActualReal = Time.time - tiempoInicialEstadoBloquePosiciones;
                        float repartoReal2 = tiempoActualReal / duracionAnimacionBloqueOtros;

                        bloqueOtros.GetComponent<RectTransform>().position = Vector3.Lerp(posicionInicialScoreOtros, posicionFinalScoreOtros, repartoReal2);

                        // When the position did not improve, the new position is shown at once
                        // rather than counted.
                        if (posicionAnterior > nuevaPosicion)
                        {
                            posicionMiaActual = (int)Mathf.Lerp(posicionAnterior, nuevaPosicion, repartoReal2);
                        }
                        else
                        {
                            posicionMiaActual = nuevaPosicion;
                        }

                        string textoNuevo2 = posicionMiaActual + ".   <color=#26C9C1FF>" + GameManager.instance.MiNombreUsuario() + "</color>";
                        textoMiPosicion.text = textoNuevo2;

                        // Once the real rows stop, the closing step starts.
                        if (repartoReal2 >= 1f)
                        {
                            tiempoInicialFinalLevelClear = Time.time;
                            estadoLevelClear = EstadoLevelClear.Final;
                        }
                        break;
                }

                break;
            // Closing step: the points block slides out to its second off-screen position while
            // retry and continue slide in, all at 3000 units per second.
            case EstadoLevelClear.Final:
                haFinalizadoLaEntrada = true;
                tiempoActual = Time.time - tiempoInicialFinalLevelClear;
                tiempoActual *= 3000f;

                posicionEnMvtoX = tiempoActual / distanciaAnimacionLevelClearBloquePuntos;
                if (posicionEnMvtoX < 1f) haFinalizadoLaEntrada = false;
                bloquePuntos.GetComponent<RectTransform>().position = Vector3.Lerp(posicionInicialBloquePuntos, posicionOut2BloquePuntos, posicionEnMvtoX);

                // The XP text and its label are snapped back to their stored positions each frame
                // of this step.
                txtClearXP.transform.position = posicionInicialTextoXP;
                txtLabelClearXP.transform.position = posicionInicialLabelXP;

                tiempoActual = Time.time - tiempoInicialFinalLevelClear;
                tiempoActual *= 3000f;

                posicionEnMvtoX = tiempoActual / distanciaAnimacionLevelClearRetry;
                if (posicionEnMvtoX < 1f) haFinalizadoLaEntrada = false;
                retryClear.GetComponent<RectTransform>().position = Vector3.Lerp(posicionOutRetryClear, posicionInicialRetryClear, posicionEnMvtoX);

                // Retry is shown only outside arcade; continue is shown in every mode.
                if (GeneradorTablero.instance.miEscenaJuego != GeneradorTablero.EscenaJuego.EscenaJuegoArcade)
                {
                    retryClear.SetActive(true);
                }

                tiempoActual = Time.time - tiempoInicialFinalLevelClear;
                tiempoActual *= 3000f;

                posicionEnMvtoX = tiempoActual / distanciaAnimacionLevelClearContinue;
                if (posicionEnMvtoX < 1f) haFinalizadoLaEntrada = false;
                continueClear.GetComponent<RectTransform>().position = Vector3.Lerp(posicionOutContinueClear, posicionInicialContinueClear, posicionEnMvtoX);

                continueClear.SetActive(true);

                // Once all three have arrived, state returns to Default so this case does not run
                // again. The clear panel becomes interactive and the in-game canvas stops taking
                // input.
                if (haFinalizadoLaEntrada)
                {
                    estadoLevelClear = EstadoLevelClear.Default;
                    canvasClear.GetComponent<CanvasGroup>().interactable = true;
                    canvasClear.transform.Find("btnCerrar").gameObject.SetActive(true);

                    canvasInGame.GetComponent<CanvasGroup>().blocksRaycasts = false;
                    canvasInGame.GetComponent<CanvasGroup>().interactable = false;

                    // A beaten arcade record is refreshed in the top bar once and the flag is
                    // cleared.
                    if (heSuperadoMiRecord)
                    {
                        heSuperadoMiRecord = false;
                        top.transform.Find("valueRecord").GetComponent<Text>().text = GameManager.instance.DameMiRecordArcade().ToString();
                    }
                    // Congratulations opens when the XP crossed a rank threshold and the player is
                    // not at the top rank. Buttons become clickable only from its closing
                    // callback.
                    if (deboMostrarCongratulations && !GameManager.instance.TengoRangoMaximo())
                    {
                        //mostrar pantalla congratulations
                        canvasCongratulations.SetActive(true);
                        estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoCongratulations;
                        canvasCongratulations.GetComponent<PantallaCongratulations>().MostrarPantalla(() => { puedoClickarUnBoton = true; estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal; });
                    }
                    else
                    {
                        // With no congratulations screen, buttons are clickable at once and the
                        // music volume is set through AudioManager.
                        puedoClickarUnBoton = true;
                        AudioManager.SharedInstance.ModificarVolumenDeLaMusica(1, true);
                    }
                    if (GeneradorTablero.instance.miEscenaJuego != GeneradorTablero.EscenaJuego.EscenaJuegoArcade)
                    {
                        // Outside arcade the rating cat screen may open; HeMostradoRate is called
                        // before it is shown.
                        if (GameManager.instance.DeboMostrarGatito())
                        {
                            GameManager.instance.HeMostradoRate();
                            estadoPantallaParaBack = EstadoPantallaParaBackAndroid.mostrandoGatito;
                            canvasGatito.GetComponent<PantallaGatito>().MostrarPantalla(() => { estadoPantallaParaBack = EstadoPantallaParaBackAndroid.normal; });
                        }
                    }

                    // Records are uploaded and the Android back button is enabled on every
                    // finished clear.
                    GameManager.instance.social.SubirTodosLosRecords();
                    puedoPulsarBackAndroid = true;
                }

                break;
        }
    }

    /// <summary>
    /// Called from the positions block's arrival: reads the server's answer to the result
    /// (GameManager.jsonRanking: posicionAnterior, nuevaPosicion, idUsuario and the ranking rows
    /// around the new position) and sets up the dance, which starts kEsperaBailePosiciones later.
    /// A jump of more than kTotalPosicionesAvanzarParaActivarModoRapido places runs the fake block
    /// first, down to nuevaPosicion + 10; the real block then covers the rest.
    /// </summary>
    private void PrepararAnimacionPosiciones()
    {
        SimpleJSON.JSONNode respuesta = GameManager.instance.jsonRanking;
        // The previous and new positions are read as ints, and the counter starts from the
        // previous one.
        posicionAnterior = respuesta["posicionAnterior"].AsInt;
        nuevaPosicion = respuesta["nuevaPosicion"].AsInt;
        posicionMiaActual = posicionAnterior;
        textoMiPosicion.text = posicionMiaActual + ".   <color=#26C9C1FF>" + GameManager.instance.MiNombreUsuario() + "</color>";

        // The real block holds the rows the server sent, best first. The player's own row is left
        // blank, because miPos shows it counting.
        bloqueOtros = bloquePosicion.transform.Find("mascaraResultados/bloqueOtros").gameObject;
        int linea = 1;
        foreach (SimpleJSON.JSONNode fila in respuesta["ranking"].AsArray)
        {
            string texto = fila["posicion"].AsInt + ".   <color=white>" + fila["nick"].Value + "</color>";
            // The player's row is matched by comparing idUsuario strings from the row and the
            // response root.
            if (fila["idUsuario"].Value == respuesta["idUsuario"].Value) texto = string.Empty;
            // Rows are written to lin1, lin2 and so on, in the order the server sent them.
            bloqueOtros.transform.Find("lin" + linea + "/pos_nick").GetComponent<Text>().text = texto;
            linea++;
        }

        // One row is the gap between two lines of the fake block. The players passed start above
        // the player's row and slide below it; two rows fit under it.
        float altoLinea = Mathf.Abs(bloqueFakePos.transform.Find("lin1").position.y - bloqueFakePos.transform.Find("lin2").position.y);
        // Positive when the player improved. For example, moving from 120 to 95 gives 25.
        int posicionesGanadas = posicionAnterior - nuevaPosicion;
        posicionFinalScoreOtros = bloqueOtros.transform.position;
        // With 25 places gained the block starts two rows up; with 1 it starts one row up; with 0
        // or a worse position it starts in place and does not slide.
        posicionInicialScoreOtros = posicionFinalScoreOtros + Vector3.up * altoLinea * Mathf.Max(0, Mathf.Min(posicionesGanadas, 2));
        bloqueOtros.transform.position = posicionInicialScoreOtros;

        // kDuracionMoverUnaPosicion per place, for the last 10 places at most; a position that did
        // not improve is still shown for one step.
        duracionAnimacionBloqueOtros = Mathf.Max(1, Mathf.Min(posicionesGanadas, GameManager.kPosicionesPorDebajoQueIndicaServer)) * kDuracionMoverUnaPosicion;
        // Setting the start in the future makes elapsed time negative during the wait, and the
        // clamped Lerps hold the blocks at their starts until it ends.
        tiempoInicialEstadoBloquePosiciones = Time.time + kEsperaBailePosiciones;

        if (posicionesGanadas > kTotalPosicionesAvanzarParaActivarModoRapido)
        {
            // Each loop of the fake block slides one row down; the more places to pass, the
            // shorter the loop, from kDuracionMoverUnaPosicionFakeMax down to ...FakeMin.
            posicionInicialBloqueFake = bloqueFakePos.transform.position;
            posicionFinalBloqueFake = posicionInicialBloqueFake - Vector3.up * altoLinea;
            // For example, with 60 places left beyond those the server lists and a pass time of 3,
            // each loop lasts 3 / 60 = 0.05 s before the min/max clamp.
            duracionMoverUnaPosicionFake = Mathf.Max(kDuracionMoverUnaPosicionFakeMin, Mathf.Min(kDuracionMoverUnaPosicionFakeMax, kDuracionPasePosicionesFake / (posicionesGanadas - GameManager.kPosicionesPorDebajoQueIndicaServer)));
            // The first fake loop begins at the same delayed moment as the whole phase.
            tiempoInicialMovimientoFake = tiempoInicialEstadoBloquePosiciones;
            bloqueFakePos.SetActive(true);
            bloqueOtros.SetActive(false);
            subestadoMostrarPos = SubestadoMostrarPosicion.moverPosicionConBloqueFake;
        }
        else
        {
            // A small jump skips the fake scroll, and the real rows start after the wait.
            bloqueFakePos.SetActive(false);
            bloqueOtros.SetActive(true);
            subestadoMostrarPos = SubestadoMostrarPosicion.moverPosicionConBloqueReal;
        }
    }

    /// <summary>
    /// Home menu entry, in two phases while entradaHome is set. First six buttons slide in from
    /// their off-screen positions; then the cat rises behind continue, and only after that does the
    /// menu accept input.
    /// </summary>
    private void UpdateInterfazParaHome()
    {
        if (entradaHome)
        {
            float tiempoActual = 0;
            float posicionEnMvtoX;

            if (entradaGatitoHome)
            {
                // The cat is switched on the first time it is needed, since SetupHome hides it.
                if (!gatitoHome.activeSelf)
                {
                    gatitoHome.SetActive(true);
                }

                tiempoActual = Time.time - tiempoInicialSalirGatito;
                // The cat rises at 500 units per second over half its height, as set by SetupHome.
                tiempoActual *= 500f;

                posicionEnMvtoX = tiempoActual / distanciaSalidaGatito;

                // On arrival the cat is snapped to its exact resting position, entry ends, and the
                // home canvas becomes interactive.
                if (posicionEnMvtoX >= 1)
                {
                    entradaHome = false;
                    canvasHome.GetComponent<CanvasGroup>().interactable = true;
                    puedoClickarUnBoton = true;

                    gatitoHome.GetComponent<RectTransform>().position = posicionGatitoInicial;
                }
                else
                {
                    gatitoHome.GetComponent<RectTransform>().position = Vector3.Lerp(posicionGatitoEscondido, posicionGatitoInicial, posicionEnMvtoX);
                }
            }
            else
            {

                // Each button has its own start time and moves at 5000 units per second. The two
                // side buttons divide by a different distance field than the four central blocks.
                bool haFinalizadoLaEntrada = true;

                tiempoActual = Time.time - tiempoInicialSalirAudio;
                tiempoActual *= 5000f;

                posicionEnMvtoX = tiempoActual / distanciaAnimacionBotonesIzdaHome;
                if (posicionEnMvtoX < 1f) haFinalizadoLaEntrada = false;
                botonSonido.GetComponent<RectTransform>().position = Vector3.Lerp(posicionOutAudio, posicionInicialAudio, posicionEnMvtoX);

                tiempoActual = Time.time - tiempoInicialSalirContinue;
                tiempoActual *= 5000f;

                posicionEnMvtoX = tiempoActual / distanciaAnimacionBotonesCentralesHome;
                if (posicionEnMvtoX < 1f) haFinalizadoLaEntrada = false;
                bloqueContinue.GetComponent<RectTransform>().position = Vector3.Lerp(posicionOutContinue, posicionInicialContinue, posicionEnMvtoX);

                tiempoActual = Time.time - tiempoInicialSalirRetry;
                tiempoActual *= 5000f;

                posicionEnMvtoX = tiempoActual / distanciaAnimacionBotonesCentralesHome;
                if (posicionEnMvtoX < 1f) haFinalizadoLaEntrada = false;
                bloqueRetry.GetComponent<RectTransform>().position = Vector3.Lerp(posicionOutRetry, posicionInicialRetry, posicionEnMvtoX);

                tiempoActual = Time.time - tiempoInicialSalirMenu;
                tiempoActual *= 5000f;

                posicionEnMvtoX = tiempoActual / distanciaAnimacionBotonesCentralesHome;
                if (posicionEnMvtoX < 1f) haFinalizadoLaEntrada = false;
                bloqueMenu.GetComponent<RectTransform>().position = Vector3.Lerp(posicionOutMenu, posicionInicialMenu, posicionEnMvtoX);

                tiempoActual = Time.time - tiempoInicialSalirHelp;
                tiempoActual *= 5000f;

                posicionEnMvtoX = tiempoActual / distanciaAnimacionBotonesCentralesHome;
                if (posicionEnMvtoX < 1f) haFinalizadoLaEntrada = false;
                bloqueHelp.GetComponent<RectTransform>().position = Vector3.Lerp(posicionOutHelp, posicionInicialHelp, posicionEnMvtoX);

                tiempoActual = Time.time - tiempoInicialSalirMusica;
                tiempoActual *= 5000f;

                posicionEnMvtoX = tiempoActual / distanciaAnimacionBotonesIzdaHome;
                if (posicionEnMvtoX < 1f) haFinalizadoLaEntrada = false;
                botonMusica.GetComponent<RectTransform>().position = Vector3.Lerp(posicionOutMusica, posicionInicialMusica, posicionEnMvtoX);

                // The cat phase starts only after all six buttons have arrived.
                if (haFinalizadoLaEntrada)
                {
                    tiempoInicialSalirGatito = Time.time;
                    entradaGatitoHome = true;
                }
            }
        }
    }

    /// <summary>
    /// Localises the home labels, then records the resting and off-screen positions that
    /// UpdateInterfazParaHome animates between, and finally hides the canvas.
    /// </summary>
    private void SetupHome()
    {
        textoContinue.text = LanguageManager.instance.DameTexto("continue");
        textoMenu.text = LanguageManager.instance.DameTexto("menu");
        textoRetry.text = LanguageManager.instance.DameTexto("retry");
        textoHelp.text = LanguageManager.instance.DameTexto("help");

        var scaleCanvasComponent = canvasHome.GetComponent<CanvasScaler>();
        // The reference x is divided by Screen.width and the reference y by Screen.height, and the
        // two are blended by matchWidthOrHeight (0 matches the width, 1 the height).
        float horizontalRatio = scaleCanvasComponent.referenceResolution.x / Screen.width;
        float verticalRatio = scaleCanvasComponent.referenceResolution.y / Screen.height;
        // For example, a reference of 1080×1920 on a 540×960 screen with match 0.5 gives ratios 2
        // and 2, so masterRatio is 2.
        float masterRatio = horizontalRatio * (1f - scaleCanvasComponent.matchWidthOrHeight) +
                                    verticalRatio * scaleCanvasComponent.matchWidthOrHeight;

        // The current positions become the resting targets of the entry animation.
        posicionInicialContinue = new Vector3(bloqueContinue.transform.position.x, bloqueContinue.transform.position.y, bloqueContinue.transform.position.z);
        posicionInicialRetry = new Vector3(bloqueRetry.transform.position.x, bloqueRetry.transform.position.y, bloqueRetry.transform.position.z);
        posicionInicialMenu = new Vector3(bloqueMenu.transform.position.x, bloqueMenu.transform.position.y, bloqueMenu.transform.position.z);
        posicionInicialHelp = new Vector3(bloqueHelp.transform.position.x, bloqueHelp.transform.position.y, bloqueHelp.transform.position.z);
        posicionInicialAudio = new Vector3(botonSonido.transform.position.x, botonSonido.transform.position.y, botonSonido.transform.position.z);
        posicionInicialMusica = new Vector3(botonMusica.transform.position.x, botonMusica.transform.position.y, botonMusica.transform.position.z);

        // Rect widths are in canvas units; dividing by masterRatio converts them to screen units.
        // For example, 400 with a ratio of 2 gives 200.
        float anchoBloqueContinue = bloqueContinue.GetComponent<RectTransform>().rect.width / masterRatio;
        float anchoBloqueRetry = bloqueRetry.GetComponent<RectTransform>().rect.width / masterRatio;
        float anchoBloqueMenu = bloqueMenu.GetComponent<RectTransform>().rect.width / masterRatio;
        float anchoBloqueHelp = bloqueHelp.GetComponent<RectTransform>().rect.width / masterRatio;
        float anchoBloqueAudio = botonSonido.GetComponent<RectTransform>().rect.width / masterRatio;
        float anchoBloqueMusica = botonMusica.GetComponent<RectTransform>().rect.width / masterRatio;

        // Central blocks start diagonally right and down by half the screen width plus their own
        // width. Screen.width / 2 is integer division, so an odd width of 1081 gives 540.
        posicionOutContinue = new Vector3(posicionInicialContinue.x + ((Screen.width / 2) + anchoBloqueContinue), posicionInicialContinue.y - ((Screen.width / 2) + anchoBloqueContinue), posicionInicialContinue.z);
        posicionOutRetry = new Vector3(posicionInicialRetry.x + ((Screen.width / 2) + anchoBloqueRetry), posicionInicialRetry.y - ((Screen.width / 2) + anchoBloqueRetry), posicionInicialRetry.z);
        posicionOutMenu = new Vector3(posicionInicialMenu.x + ((Screen.width / 2) + anchoBloqueMenu), posicionInicialMenu.y - ((Screen.width / 2) + anchoBloqueMenu), posicionInicialMenu.z);
        posicionOutHelp = new Vector3(posicionInicialHelp.x + ((Screen.width / 2) + anchoBloqueHelp), posicionInicialHelp.y - ((Screen.width / 2) + anchoBloqueHelp), posicionInicialHelp.z);
        // The sound and music buttons start only their own width away, to the left and up.
        posicionOutAudio = new Vector3(posicionInicialAudio.x - anchoBloqueAudio, posicionInicialAudio.y + anchoBloqueAudio, posicionInicialAudio.z);
        posicionOutMusica = new Vector3(posicionInicialMusica.x - anchoBloqueMusica, posicionInicialMusica.y + anchoBloqueMusica, posicionInicialMusica.z);

        // The cat is a child of the continue block and stays hidden until the second phase of the
        // home entry.
        gatitoHome = bloqueContinue.transform.Find("gatico").gameObject;
        gatitoHome.SetActive(false);
        float altoGato = gatitoHome.GetComponent<RectTransform>().rect.height;
        posicionGatitoInicial = new Vector3(gatitoHome.transform.position.x, gatitoHome.transform.position.y, gatitoHome.transform.position.z);
        // The hidden position is half the cat's height, in screen units, below its resting
        // position.
        posicionGatitoEscondido = new Vector3(posicionGatitoInicial.x, posicionGatitoInicial.y - (altoGato / masterRatio * 0.5f), posicionGatitoInicial.z);

        // This distance is that half-height offset, which the cat phase divides by.
        distanciaSalidaGatito = Mathf.Abs(Vector3.Distance(posicionGatitoInicial, posicionGatitoEscondido));
        fondoGrisHome = canvasHome.transform.Find("FondoGris").gameObject;
        // The canvas is hidden only after every position above has been read.
        canvasHome.SetActive(false);
    }

    /// <summary>
    /// Caches the shop canvas's grey background and hides the shop canvas.
    /// </summary>
    private void SetupCanvasPistas()
    {
        fondoGrisPistas = canvasTienda.transform.Find("FondoGris").gameObject;
        canvasTienda.SetActive(false);
    }
}
