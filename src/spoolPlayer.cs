using UnityEngine;

public class spoolPlayer : MonoBehaviour
{
    public AudioSource source;

    void Start()
    {
        
    }

    void Update() //When key is hel down, play sound, when not, stop
    {
        if(Input.GetKey(KeyCode.Space))
        {
            if(!source.isPlaying)
            {
                source.Play();
            }
        }
        else
        {
            // Stopping on every frame without space is harmless. The isPlaying check above keeps
            // holding space from restarting the clip each frame.
            source.Stop();
        }
    }
}
