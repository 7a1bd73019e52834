/*
 * Drives a fixed set of particles along two animation curves and attaches a trail object to each
 * one. BeginEffect builds the per-particle state, the particle buffer and the trails, all sized
 * wantedParticles; setParticlePos then moves particles and trails every frame while isRunning is
 * set. A DOTween sequence fades particleColor in, and a coroutine gives the trails a gradient
 * taken from that color. StopEffect destroys the trails and zeroes the alpha, so a later
 * BeginEffect fades in from transparent again.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CardHolderFreeParticleSystem : MonoBehaviour
{
    /// <summary>
    /// Per-particle animation state: baseState is the particle's starting offset along the curves,
    /// currentState its current position along them, and startTime the time it was started.
    /// </summary>
    public struct ParticleAnimation
    {
        public ParticleSystem.Particle particle;

        public float baseState;

        public float currentState;

        public float startTime;
    }

    public AnimationCurve xPosCurve;

    public AnimationCurve yPosCurve;

    /// <summary>
    /// Seconds taken to advance one unit along the curves.
    /// </summary>
    public float animationDuration = 2f;

    public ParticleSystem freeCardHolderPSystem;

    /// <summary>
    /// Kept index-aligned with particles and trails; setParticlePos reads all three at the same
    /// index.
    /// </summary>
    public ParticleAnimation[] freeCardHolderParticles;

    private ParticleSystem.Particle[] particles;

    public TrailRenderer trailRenderer;

    public float trailLength = 0.15f;

    public float particleSize = 0.15f;

    /// <summary>
    /// Number of particles and trails built by BeginEffect.
    /// </summary>
    public int wantedParticles;

    public List<TrailRenderer> trails;

    public Color particleColor;

    public Color[] particleColors;

    public Gradient particleGradient;

    public Gradient trailGradient;

    private float timer;

    /// <summary>
    /// Cached from AMTools.IsHd when BeginEffect runs, whereas the curve scaling reads AMTools.IsHd
    /// afresh on each evaluation.
    /// </summary>
    private bool isHD;

    private float xHDOffset;

    private float yHDOffset;

    /// <summary>
    /// Curve outputs are multiplied by this vector, and by twice its value when AMTools.IsHd is
    /// true.
    /// </summary>
    public Vector2 maxPosition;

    public bool isRunning { get; private set; }

    private Sequence seq;

    public void BeginEffect()
    {
        isHD = AMTools.IsHd;
        // Waits 1 second, then tweens the alpha of particleColor to 1 over 0.5 seconds;
        // setParticlePos copies that color onto the particles each frame.
        seq = DOTween.Sequence();
        seq.PrependInterval(1f);
        seq.Append(DOTween.To(() => particleColor.a, delegate (float x)
        {
            particleColor.a = x;
        }, 1f, 0.5f));
        freeCardHolderParticles = new ParticleAnimation[wantedParticles];
        particles = new ParticleSystem.Particle[wantedParticles];
        trails = new List<TrailRenderer>();
        for (int i = 0; i < freeCardHolderParticles.Length; i++)
        {
            freeCardHolderParticles[i].particle = default(ParticleSystem.Particle);
            // Spaces the particles evenly along the curves: with 4 particles the offsets are 0,
            // 0.25, 0.5 and 0.75.
            freeCardHolderParticles[i].baseState = (float)i / (float)wantedParticles;
            freeCardHolderParticles[i].currentState = freeCardHolderParticles[i].baseState;
            freeCardHolderParticles[i].startTime = Time.time;
        }
        for (int j = 0; j < freeCardHolderParticles.Length; j++)
        {
            particles[j] = freeCardHolderParticles[j].particle;
            float x = xPosCurve.Evaluate(freeCardHolderParticles[j].currentState) * (AMTools.IsHd ? (maxPosition.x * 2f) : maxPosition.x);
            float y = yPosCurve.Evaluate(freeCardHolderParticles[j].currentState) * (AMTools.IsHd ? (maxPosition.y * 2f) : maxPosition.y);
            Vector3 position = new Vector3(x, y);
            // Adds a slot so index j exists, then replaces it with the instantiated trail, which
            // is parented to this transform and placed at the particle's starting curve position.
            trails.Add(new TrailRenderer());
            trails[j] = Object.Instantiate(trailRenderer, position, Quaternion.identity, base.transform);
            trails[j].Clear();
            // Trails start fully transparent until InitTrailsColor assigns their gradient.
            trails[j].startColor = Color.clear;
            trails[j].endColor = Color.clear;
            UIWidget widget = base.transform.parent.GetComponent<UIWidget>();
            // Each trail's RenderQueueModifier receives the UIWidget found on this object's
            // parent.
            trails[j].gameObject.GetComponent<RenderQueueModifier>().widget = widget;
        }
        isRunning = true;
        setParticlePos(freeCardHolderPSystem, particles);
        // Unity cannot start a coroutine on an inactive object; the gradient is then applied by
        // OnEnable instead.
        if (base.gameObject.activeInHierarchy)
        {
            StartCoroutine(InitTrailsColor());
        }
    }

    private IEnumerator InitTrailsColor()
    {
        // Waits at most one frame, not until the fade tween finishes, so the gradient may capture
        // a partly faded particleColor.
        if (seq.IsPlaying())
        {
            yield return null;
        }
        Gradient gradient = new Gradient();
        GradientColorKey[] colorKeys = new GradientColorKey[2]
        {
            new GradientColorKey
            {
                color = particleColor,
                time = 0f
            },
            new GradientColorKey
            {
                color = particleColor - new Color(0f, 0f, 0f, 1f),
                time = 1f
            }
        };
        // Trails fade along their length from fully opaque to fully transparent.
        GradientAlphaKey[] alphaKeys = new GradientAlphaKey[2]
        {
            new GradientAlphaKey
            {
                alpha = 1f,
                time = 0f
            },
            new GradientAlphaKey
            {
                alpha = 0f,
                time = 1f
            }
        };
        gradient.SetKeys(colorKeys, alphaKeys);
        for (int i = 0; i < trails.Count; i++)
        {
            trails[i].colorGradient = gradient;
        }
    }

    private void OnEnable()
    {
        if (isRunning)
        {
            // An empty trail list while running means nothing was built, so the whole effect is
            // rebuilt.
            if (trails.Count == 0)
            {
                BeginEffect();
                return;
            }
            // Re-enabling restarts the gradient coroutine, since Unity stops a component's
            // coroutines when its object is deactivated.
            setParticlePos(freeCardHolderPSystem, particles);
            StartCoroutine(InitTrailsColor());
        }
    }

    public void StopEffect()
    {
        if (!isRunning)
        {
            return;
        }
        isRunning = false;
        freeCardHolderPSystem.Clear(withChildren: true);
        // Reset so that the next BeginEffect fade starts from transparent.
        particleColor.a = 0f;
        for (int i = 0; i < trails.Count; i++)
        {
            Object.Destroy(trails[i].gameObject);
        }
        trails.Clear();
    }

    private void Update()
    {
        if (isRunning)
        {
            setParticlePos(freeCardHolderPSystem, particles);
            // Advances timer by half the elapsed time and wraps it to 0 after it passes 1, so one
            // cycle takes about two seconds.
            timer += Time.deltaTime / 2f;
            if (timer > 1f)
            {
                timer = 0f;
            }
        }
    }

    private void setParticlePos(ParticleSystem freeCardHolderPSystem, ParticleSystem.Particle[] particles)
    {
        // Fills the buffer from the system before the positions, sizes and colors are overwritten
        // and written back by SetParticles.
        freeCardHolderPSystem.GetParticles(particles);
        if (particles != null)
        {
            for (int i = 0; i < particles.Length; i++)
            {
                // Position along the curve grows by 1/animationDuration per second from the
                // particle's offset: with duration 2, base 0.25 and 1 second elapsed it is 0.75;
                // values past 1 follow the curves' wrap modes.
                freeCardHolderParticles[i].currentState = (Time.time - freeCardHolderParticles[i].startTime) / animationDuration + freeCardHolderParticles[i].baseState;
                float x = xPosCurve.Evaluate(freeCardHolderParticles[i].currentState) * (AMTools.IsHd ? (maxPosition.x * 2f) : maxPosition.x);
                float y = yPosCurve.Evaluate(freeCardHolderParticles[i].currentState) * (AMTools.IsHd ? (maxPosition.y * 2f) : maxPosition.y);
                // TransformVector applies this transform's rotation and scale but not its
                // position, whereas the trails below are placed by local position.
                particles[i].position = base.transform.TransformVector(new Vector3(x, y));
                particles[i].startSize = particleSize;
                particles[i].startColor = particleColor;
                trails[i].time = trailLength;
                if (isHD)
                {
                    // In HD the trail is shifted down and left by the absolute values of the
                    // stored offsets.
                    trails[i].gameObject.transform.localPosition = new Vector3(x - Mathf.Abs(xHDOffset), y - Mathf.Abs(yHDOffset));
                }
                else
                {
                    trails[i].gameObject.transform.localPosition = new Vector3(x, y);
                }
            }
        }
        freeCardHolderPSystem.SetParticles(particles, particles.Length);
    }
}
