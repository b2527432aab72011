/*
 * Each frame, fades a light toward zero with SmoothDamp, unless constantLight holds it at the
 * intensity it had at Start. flash restores that intensity and switches the light back to fading.
 */
using UnityEngine;

public class LightBlinker : MonoBehaviour
{
    public bool constantLight;
    [Header("Fading")]
    public float smoothTime;
    private float currentVelocity;

    public Light light;
    private float intensity;


    // Use this for initialization
    void Start ()
    {
        light = GetComponent<Light>();
        // This starting intensity is both the steady level and the peak that each flash jumps back
        // to.
        intensity = light.intensity;
	}
	

    public void flash()
    {
        constantLight = false;
        light.intensity = intensity;
    }


	// Update is called once per frame
	void Update ()
    {
		if(constantLight)
        {
            light.intensity = intensity;
        }
        else
        {
            light.intensity = Mathf.SmoothDamp(light.intensity, 0.0f, ref currentVelocity, smoothTime);
        }
	}
}
