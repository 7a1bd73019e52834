/*
 * Plays the workshop reward effects. For an aircraft bonus it fades in an effects panel, clones
 * the unlocked object into it and runs a timed sequence of stripes, particle burst, banner and
 * button, which a click on that button undoes. For research-dollar and dollar bonuses it flies a
 * particle emitter from the unlocked object to the matching resource counter, and for other
 * rewards it plays one burst at the object. Each start method records the bonus type first and
 * acts only when the type matches its own case. The static flag is raised by the three one-time
 * start methods and lowered when their effect completes or this component is destroyed.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using System.Collections;

/**
* This class handle most of the particle effect for the WorkshopScene
* Effect on reward
**/
public class WorkshopEffectHandler : MonoBehaviour
{
    /// <summary>
    /// Its alpha is tweened from its current value to 1 when an aircraft animation starts and back
    /// to 0 when it stops.
    /// </summary>
    public UIPanel panelEffects;
    /// <summary>
    /// Used as the ease of both panel fades.
    /// </summary>
    public AnimationCurve panelEffectAlphaCurve;

    public enum BonusType
    {
        Aircraft,
        Dollars,
        RDollars,
        Default
    }

    /// <summary>
    /// Static, so it is shared by every instance and readable without a reference to one.
    /// </summary>
    public static bool WaitForEndAnimBeforeUpdateResources = false;

    // ---------------------------------------------------------------------------------------------------------------//
    // EFFECT FOR AIRCRAFT BONUS                                                                                      //
    // ---------------------------------------------------------------------------------------------------------------//
    #region EffectForAircraft

    public GameObject StripesObject;
    public GameObject ExplosionsObject;
    public GameObject AircraftExplosions;

    public GameObject R_DExplosion;
    public GameObject R_DEffects;

    public GameObject DollarsExplosion;
    public GameObject DollarsEffect;

    public GameObject DefaultExplosion;

    /// <summary>
    /// Holds the sequence started by EnableParticleEffectsForAircraft.
    /// </summary>
    private IEnumerator ExplodeCoroutine;
    /// <summary>
    /// Clone of the unlocked object parented under the effects panel; created by
    /// StartAnimationForAircraft and destroyed by StopAnimationForAircraft.
    /// </summary>
    private GameObject BonusUnlocked;
    private float launchedTime;

    public GameObject Button;
    public GameObject BaniereObject;
    public UILabel BaniereText;

    /// <summary>
    /// EnableBonus reads this half a second after the effects start, so a start call with another
    /// type in that window skips the aircraft text fade and the button hookup.
    /// </summary>
    private BonusType LastBonusType;
    private string LastHubName;

    /// <summary>
    /// Param = Gameobject showed in the bonus animation
    /// Init and Call the particle effect for aircraft
    /// </summary>
    /// <param name="objectUnlocked"></param>
    public void StartAnimationForAircraft(GameObject objectUnlocked, BonusType bonusType, string hubName = "")
    {
        // Stored before the type check, so a call with a non-matching type still overwrites the
        // value EnableBonus later reads.
        LastBonusType = bonusType;
        if (LastBonusType == BonusType.Aircraft)
        {
            AudioManager.Instance.PlayOneShot("event:/Specials/achat_avion");
            LastHubName = hubName;
            // The #IATAHUB placeholder in the localized message is replaced with the hub name,
            // which defaults to an empty string.
            BaniereText.text = ScriptLocalization.Get("Popup/PopupBoutique/Atelier/ParticleEffect/Message").Replace("#IATAHUB", LastHubName);

			// The 0.3 second fade completes on a later frame, so by the time
			// EnableParticleEffectsForAircraft runs, the clone built below already exists.
			DOTween.To(() => panelEffects.alpha, x => panelEffects.alpha = x, 1, 0.3f).SetEase(panelEffectAlphaCurve).OnComplete(EnableParticleEffectsForAircraft);

            // Prepare the Bonus found actor
            BonusUnlocked = NGUITools.AddChild(panelEffects.cachedGameObject, objectUnlocked);
            // Raises the clone's widget depths by 2 so it draws above the panel's other widgets.
            NGUITools.AdjustDepth(BonusUnlocked, 2);

            var label = BonusUnlocked.transform.Find("Label");
            if (label != null)
            {
                label.gameObject.SetActive(false);
            }
            // Assumes the clone carries a BoxCollider; disabling it keeps the clone from taking
            // clicks meant for the dismiss button.
            BonusUnlocked.GetComponent<BoxCollider>().enabled = false;

            // Set aircraft
            BonusUnlocked.transform.localPosition = AMTools.isHD ? new Vector3(0f, 186f, 0f) : new Vector3(0f, 93f, 0f);
            // Destroy is deferred to the end of the frame, so the widget is still attached while
            // the lines below run.
            Destroy(BonusUnlocked.GetComponent<UIWidget>());
            BonusUnlocked.SetActive(false);

            // Worked out, HD scale is 1.5 and standard scale is 3.
            BonusUnlocked.transform.localScale = AMTools.isHD ? Vector3.one * 2 * 0.75f : Vector3.one * 2 * 1.5f;
            // Starts invisible; EnableBonus fades it to full alpha over one second.
            BonusUnlocked.transform.Find("AircraftText").GetComponent<UIWidget>().alpha = 0;

            var btn = BonusUnlocked.transform.Find("Btn");
            if (btn != null)
            {
                btn.gameObject.SetActive(false);
            }
        }
    }

    private void EnableParticleEffectsForAircraft()
    {
        BonusUnlocked.SetActive(true);

        // Launch!
        Invoke("EnableBonus", 0.5f);
        ExplosionsObject.SetActive(true);

        ExplodeCoroutine = Explode();
        this.launchedTime = Time.time;
        StartCoroutine(this.ExplodeCoroutine);
    }

    private void EnableBonus()
    {
        if (this.LastBonusType == BonusType.Aircraft)
        {
            // Start Tween aircraft position and fade text
            TweenAlpha.Begin(this.BonusUnlocked.transform.Find("AircraftText").gameObject, 1f, 1f);
            this.BonusUnlocked.transform.Find("AircraftText").localScale = Vector3.one;
            this.BonusUnlocked.transform.Find("AircraftText").GetComponent<UIWidget>().width = AMTools.isHD ? 840 : 420; //change the specific aircraft name label

            // StopAnimationForAircraft clears this click list, so each run adds exactly one
            // callback and repeated runs do not stack them.
            EventDelegate.Add(Button.GetComponent<UIButton>().onClick, new EventDelegate.Callback(StopAnimationForAircraft));
        }
    }

    /// <summary>
    /// Start all effects animation
    /// </summary>
    IEnumerator Explode()
    {
        // Timings are measured from the end of the panel fade: stripes and burst at 0.5 s, banner
        // at 2.2 s, button at 3.7 s.
        yield return new WaitForSeconds(0.5f);
        this.StripesObject.GetComponent<TweenScale>().PlayForward();
        this.AircraftExplosions.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
        // Each render queue modifier in the burst is tied to the aircraft text widget and set to
        // draw in front of it.
        foreach (RenderQueueModifier rqMod in this.AircraftExplosions.GetComponentsInChildren<RenderQueueModifier>())
        {
            rqMod.widget = this.BonusUnlocked.transform.Find("AircraftText").GetComponent<UIWidget>();
            rqMod.mode = RenderQueueModifier.RenderQueueMode.InFront;
        }

        yield return new WaitForSeconds(1.7f);
        this.BaniereObject.GetComponent<TweenScale>().PlayForward();
        this.BaniereObject.GetComponent<TweenWidth>().PlayForward();
        yield return new WaitForSeconds(1.5f);
        this.Button.GetComponent<TweenScale>().PlayForward();
    }

    /// <summary>
    /// Return to menu side and stop particle effect for aircraft
    /// </summary>
    public void StopAnimationForAircraft()
    {
        // Reversing the tweens plays them back toward their start state instead of snapping, so
        // stripes and banner shrink away.
        this.StripesObject.GetComponent<TweenScale>().PlayReverse();
        this.ExplosionsObject.SetActive(false);

        var currentParticle = this.AircraftExplosions.transform.GetChild(0).GetComponent<ParticleSystem>();
		if (currentParticle.isPlaying) {
			currentParticle.Stop();
		}

        // Destroyed rather than hidden; the next aircraft animation builds a new clone.
        Destroy(this.BonusUnlocked);

        // The button is collapsed at once, so it cannot be clicked again while the banner and
        // panel fade out.
        this.Button.transform.localScale = Vector3.zero;
        this.Button.GetComponent<UIButton>().onClick.Clear();

        this.BaniereObject.GetComponent<TweenScale>().PlayReverse();
        this.BaniereObject.GetComponent<TweenWidth>().PlayReverse();

        // No completion callback here, unlike the fade in.
        DOTween.To(() => panelEffects.alpha, x => panelEffects.alpha = x, 0, 0.3f).SetEase(panelEffectAlphaCurve);
    }
    #endregion
    // ---------------------------------------------------------------------------------------------------------------//
    // EFFECTS FOR ONE TIME BONUS : (r&d,dollars)                                                                     //
    // ---------------------------------------------------------------------------------------------------------------//
    #region EffectsForOneTimeBonuses

    /// <summary>
    /// Param = Gameobject showed in the bonus animation
    /// Init and Call the particle effect for R_Dollars
    /// </summary>
    /// <param name="objectUnlocked"></param>
    public void StartAnimationForR_D(GameObject objectUnlocked, BonusType bonusType)
    {
        // Raised before the type check and lowered only in the tween's completion callback below.
        WaitForEndAnimBeforeUpdateResources = true;
        LastBonusType = bonusType;
        if (LastBonusType == BonusType.RDollars)
        {
            // The sound's end parameter is set to 0 here and to 1 when the flight completes.
            var preventSpam = AudioManager.Instance.PlaySound("event:/Specials/achat_research");
			preventSpam.SetParamValue("end", 0);
            // The trail's render queue is ordered against the widget that parents the
            // research-dollar counter.
            R_DEffects.GetComponent<RenderQueueModifier>().widget = ResourcesUpdater.Instance.R_Dollars.transform.parent.GetComponent<UIWidget>();
            R_DEffects.transform.position = objectUnlocked.transform.position;
            R_DExplosion.transform.position = objectUnlocked.transform.position;

            // The move target comes from passing the counter parent's world position through
            // InverseTransformVector of the effect's own transform; the move waits 0.5 s, then
            // takes 1.5 s, so it finishes about 2 s after the call.
            R_DEffects.transform.DOLocalMove(R_DEffects.transform.InverseTransformVector(ResourcesUpdater.Instance.R_Dollars.transform.parent.position), 1.5f)
                .SetDelay(0.5f).OnStart(() =>
                {
                    ParticleSystem parti = R_DEffects.GetComponent<ParticleSystem>();
                    ParticleSystem.EmissionModule em = parti.emission;
                    // Emission is set to 500 per second while flying and to 0 at the end, so
                    // particles already emitted live out their lifetime instead of vanishing.
                    em.rate = new ParticleSystem.MinMaxCurve(500);
                    parti.Play();

                    parti = R_DExplosion.transform.GetChild(0).GetComponent<ParticleSystem>();
                    parti.Play();
                }).OnComplete(() =>
                {
                    // Lowered at the end of the flight, about 2 s after the start call.
                    WaitForEndAnimBeforeUpdateResources = false;

                    ParticleSystem parti = R_DEffects.GetComponent<ParticleSystem>();
                    ParticleSystem.EmissionModule em = parti.emission;
                    em.rate = new ParticleSystem.MinMaxCurve(0);

                    parti = R_DExplosion.transform.GetChild(0).GetComponent<ParticleSystem>();
                    parti.Stop();

					preventSpam.SetParamValue("end", 1);
                });
        }
    }

    /// <summary>
    /// Param = Gameobject showed in the bonus animation
    /// Init and Call the particle effect for Dollars
    /// </summary>
    /// <param name="objectUnlocked"></param>
    public void StartAnimationForDollars(GameObject objectUnlocked, BonusType bonusType)
    {
        WaitForEndAnimBeforeUpdateResources = true;
        LastBonusType = bonusType;
        if (LastBonusType == BonusType.Dollars)
        {
			var preventSpam = AudioManager.Instance.PlaySound("event:/Specials/achat_argent");
			preventSpam.SetParamValue("end", 0);
            // The same counter widget is assigned to every render queue modifier under both the
            // trail and the burst.
            foreach(var rqMod in DollarsEffect.GetComponentsInChildren<RenderQueueModifier>())
            {
                rqMod.widget = ResourcesUpdater.Instance.Dollars.transform.parent.GetComponent<UIWidget>();
            }
            DollarsEffect.transform.position = objectUnlocked.transform.position;

			foreach (var rqMod in DollarsExplosion.GetComponentsInChildren<RenderQueueModifier>()) {
				rqMod.widget = ResourcesUpdater.Instance.Dollars.transform.parent.GetComponent<UIWidget>();
			}
            DollarsExplosion.transform.position = objectUnlocked.transform.position;

			DollarsEffect.transform.DOLocalMove(DollarsEffect.transform.InverseTransformVector(ResourcesUpdater.Instance.Dollars.transform.parent.position), 1.5f)
                 .SetDelay(0.5f).OnStart(() =>
                 {
                     // Every particle system under the trail gets the rate change, while Play is
                     // called only on the root system.
                     foreach(var parti in DollarsEffect.GetComponentsInChildren<ParticleSystem>())
                     {
                         ParticleSystem.EmissionModule em = parti.emission;
                         em.rate = new ParticleSystem.MinMaxCurve(500);
                     }
                     DollarsEffect.GetComponent<ParticleSystem>().Play();

                     var parti_ = DollarsExplosion.transform.GetChild(0).GetComponent<ParticleSystem>();
                     parti_.Play();
                }).OnComplete(() =>
                {
                    // Mirrors the research-dollar path: the flag is lowered, emission drops to 0
                    // and the burst is stopped.
                    WaitForEndAnimBeforeUpdateResources = false;
                    foreach(var parti in DollarsEffect.GetComponentsInChildren<ParticleSystem>())
                    {
                        ParticleSystem.EmissionModule em = parti.emission;
                        em.rate = new ParticleSystem.MinMaxCurve(0);
                    }
                    var parti_ = DollarsExplosion.transform.GetChild(0).GetComponent<ParticleSystem>();
                    parti_.Stop();
					preventSpam.SetParamValue("end", 1);
                });
        }
    }

    /// <summary>
    /// Param = Gameobject showed in the bonus animation
    /// Init and Call the particle effect reward
    /// </summary>
    /// <param name="objectUnlocked"></param>
    public void StartAnimationForDefault(GameObject objectUnlocked, BonusType bonusType)
    {
        // Raised before the type check, then lowered by PlayDefaultParticle once the invoke fires.
        WaitForEndAnimBeforeUpdateResources = true;
        LastBonusType = bonusType;
        if (LastBonusType == BonusType.Default)
        {
            foreach(var rqMod in DefaultExplosion.GetComponentsInChildren<RenderQueueModifier>())
            {
                rqMod.widget = ResourcesUpdater.Instance.Dollars.transform.parent.GetComponent<UIWidget>();
            }
			DefaultExplosion.transform.position = objectUnlocked.transform.position;
            // Invoked by method name, so renaming PlayDefaultParticle requires changing this
            // string too.
            Invoke("PlayDefaultParticle", 0.5f);
        }
    }

    private void PlayDefaultParticle()
    {
        var particle = DefaultExplosion.transform.GetChild(0).GetComponent<ParticleSystem>();
        particle.Play();
        // Lowered as soon as the burst starts playing, 0.5 s after the start call, without waiting
        // for the particles to finish.
        WaitForEndAnimBeforeUpdateResources = false;
    }

    private void OnDestroy()
    {
        // Resets the shared static flag so it is not left raised after this component is
        // destroyed.
        WaitForEndAnimBeforeUpdateResources = false;
    }



    #endregion
}
