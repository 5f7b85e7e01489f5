/*
 * Runs a death shake and particle sequence. Once ActivateShake is called, every segment after the
 * first twists around Y each frame, and the particle systems are switched on from particleIndex
 * upward. Win reports Player's castle as destroyed to the win screen.
 */
using UnityEngine;
using Brimerel;

public class Boss2DeathAnimation : MonoBehaviour
{
    public int Player;
    public Transform[] Segments;
    public bool Activ;
    private float ShakeTime;

    [SerializeField] private float ShakeTotalSpeed = 5f;
    [SerializeField] private float ShakeSpeed = 30f;
    [SerializeField] private float ShakeIntensity = 0.4f;
    private System.Collections.Generic.List<float> SegmentShakeIntensity = new System.Collections.Generic.List<float>();
    private System.Collections.Generic.List<Quaternion> SegmentRotationOffsets = new System.Collections.Generic.List<Quaternion>();

    public ParticleSystem[] particleSystems;
    public int particleIndex = 0;

    // Start is called before the first frame update
    void Start()
    {
        // Adds one offset and one intensity per segment, matched by index, so Segments must keep
        // its size after Start.
        foreach (Transform item in Segments)
        {
            SegmentRotationOffsets.Add(Quaternion.identity);
            SegmentShakeIntensity.Add(0);
        }
    }

    public void ActivateShake()
    {
        Activ = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (Activ)
        {
            ShakeTime += Time.unscaledDeltaTime;
            UpdateShakeIntensity();

            for (int idx = 1; idx < Segments.Length; idx++)
            {
                // Offsets multiply into the current rotation, so the twist builds up over frames,
                // and segment 0 stays still.
                Segments[idx].rotation *= SegmentRotationOffsets[idx];
            }
        }
        for (int i = 0; i < particleSystems.Length; i++)
        {
            if(particleSystems[i] != null)
                particleSystems[i].gameObject.SetActive(particleIndex <= i);
        }
    }

    private void UpdateShakeIntensity()
    {
        for (int i = 0; i < SegmentShakeIntensity.Count; i++)
        {
            SegmentShakeIntensity[i] = 0;
        }

        for (int i = 0; i < SegmentShakeIntensity.Count; i++)
        {
            // Every segment gets the same value, the sine of the time since activation, so the
            // shake swells and reverses over about 6.3 seconds.
            SegmentShakeIntensity[i] = Mathf.Sin(ShakeTime);
        }

        for (int i = 0; i < SegmentShakeIntensity.Count; i++)
        {
            SegmentRotationOffsets[i] = new Quaternion(0, Mathf.Sin(Time.time * ShakeSpeed) * SegmentShakeIntensity[i] * ShakeIntensity, 0, 1);
        }
    }

    public void Win()
    {
        WinScreen win = FindObjectOfType<WinScreen>();
        win.CastleIsDestroyed(Player);
    }
}
