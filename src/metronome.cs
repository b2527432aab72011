/*
 * Plays the audio source and flashes every light once per beat, as Update compares the time since
 * the last beat with an interval that Start computes from bpm.
 */
using UnityEngine;

public class metronome : MonoBehaviour
{
    public AudioSource audioSource;
    public int bpm;
    public float beatDeltaTime;
    float lastBeat;
    public float deltaProgress;
    public LightBlinker[] lights;
    
    public void beat()
    {
        lastBeat = Time.time;
        audioSource.Play();
        foreach (LightBlinker light in lights)
        {
            light.flash();
        }
    }
    void Start()
    {
        // Seconds per beat: bpm 120 gives 1 / 2 = 0.5 seconds.
        beatDeltaTime = 1.0f / (bpm / 60f);
         
    }

    // Update is called once per frame
    void Update()
    {
        deltaProgress = Time.time - lastBeat;
        if (deltaProgress >= beatDeltaTime)
        {
            beat();
        }

    }

    public float getLastBeatTime()
    {
        return lastBeat;
    }
}
