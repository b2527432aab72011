using UnityEngine;

public class TensionMeter : MonoBehaviour
{
    [Header ("Tensions")]
    public float currentTension; //How much tension is there right now?
    float tensionPerSecond; //The speed of which tension increases
    [Header("Time")]
    public float totalTensionTime; //How fast will the tension meter reach maxTension

    [Header("Rotation")]
    public GameObject ObjectToRotate; //What object should be rotated to show tension?
    public float maxRotation; //Rotation when tension is 1
    public float minRotation; //Rotation when tension is 0
    float totalRotation; //maxRot - minRot
    public float rotationSpeed;

    void Start()
    {
        totalRotation = maxRotation - minRotation;
        // totalTensionTime must not be zero. With 60, tension rises by 1/60 per second and takes
        // 60 seconds to go from 0 to 1.
        tensionPerSecond = 1 / totalTensionTime;
    }

    void Update()
    {
        currentTension = Mathf.Clamp01(currentTension + (tensionPerSecond * Time.deltaTime));

        Vector3 currentRot = ObjectToRotate.transform.localRotation.eulerAngles;

        ObjectToRotate.transform.localRotation = Quaternion.Euler(Vector3.MoveTowards
            (currentRot, new Vector3
            (Mathf.Clamp(minRotation + totalRotation * currentTension,minRotation, maxRotation), currentRot.y, currentRot.z), rotationSpeed));
    }

    public void releaseTension(float tension)
    {
        // Tension is kept between 0 and 1, so negative values raise it and large values floor it
        // at 0.
        currentTension = Mathf.Clamp01(currentTension - tension);
    }
}
