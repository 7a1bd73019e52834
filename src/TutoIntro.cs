/*
 * Plays the animated tutorial introduction. A DOTween sequence slides the panel in and opens the
 * text bubble; once the bubble's width tween ends, the intro text is typed while a typing sound
 * plays. When typing ends, the next button appears and the sound gets its end parameter. Terminate
 * slides the panel away and stops the sound.
 */
using UnityEngine;
using DG.Tweening;

public class TutoIntro : MonoBehaviour
{
    public static TutoIntro instance;

    public AnimationCurve MaterialCurve;
    public AnimationCurve BouncingCurve;

    public GameObject PanelTutoIntro;
    public UIWidget BackgroundTexte;
    public TypewriterEffect WriteIntro;
    public TweenScale NextButton;
    private KeepLoadedAudioClip WriteMachineSound;

    [FMODUnity.EventRef]
    public string WriteMachineEventName;

    private void Start()
    {
        instance = this;
    }

    public void StartIntro()
    {
        Sequence sequenceStart = DOTween.Sequence();
        //Préparation de l'intro
        sequenceStart.Append(PanelTutoIntro.transform.DOLocalMove(Vector3.zero, 1, true).SetEase(MaterialCurve));
        // Ouverture du bulle
        sequenceStart.Append(BackgroundTexte.transform.DOScale(Vector3.one, .2f).SetEase(MaterialCurve));
        // Width goes to 1008 on HD screens and 504 otherwise; the text only starts once this tween
        // completes.
        sequenceStart.Append(DOTween.To(() => BackgroundTexte.width, x => BackgroundTexte.width = x, (AMTools.isHD ? 1008 : 504), 0.3f).SetEase(BouncingCurve).OnComplete(delegate
        {
            // Apparition du texte
            if (APIJSON.USER.AuthenticatedUser.Instance.multiplier > 1)
            {
                WriteIntro.StartEffect(I2.Loc.ScriptLocalization.Get("MenuRoot/IntroTuto/Speed").Replace("#SPEED#", APIJSON.USER.AuthenticatedUser.Instance.multiplier.ToString()));
            }
            else
            {
                WriteIntro.StartEffect(I2.Loc.ScriptLocalization.Get("MenuRoot/IntroTuto"));
            }
            // Clearing first keeps only these two handlers on finish.
            WriteIntro.onFinished.Clear();
            EventDelegate.Add(WriteIntro.onFinished, PlayTingSound);
            EventDelegate.Add(WriteIntro.onFinished, EndIntro);
            WriteMachineSound = AudioManager.Instance.PlaySound(WriteMachineEventName);
        }));
        
    }
    /// <summary>
    /// Fin du typewriter
    /// </summary>
    public void EndIntro()
    {
        NextButton.PlayForward();
        PlayTingSound();
    }
    /// <summary>
    /// Play ting
    /// </summary>
    void PlayTingSound()
    {
        // Sets the end parameter only when StartIntro has started the typing sound.
        if (WriteMachineSound != null)
        {
            Debug.Log("Play ting sound");
            WriteMachineSound.SetParamValue("end", 1);
        }
    }
    /// <summary>
    /// Montée du texte
    /// </summary>
    public void Terminate()
    {
        // Moves the panel up over one second, to 2048 on HD screens and 1024 otherwise.
        PanelTutoIntro.transform.DOLocalMove(new Vector3(0, (float)(AMTools.isHD ? 2048 : 1024), 0), 1, true).SetEase(MaterialCurve);
        NuageManager.instance.StartSecondMove();
        AudioManager.Instance.StopSound(WriteMachineEventName, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    /// <summary>
    /// Rapidité pour le typewriter
    /// </summary>
    public void Skip()
    {
        WriteIntro.enabled = false;
    }
}
