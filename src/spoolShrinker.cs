/*
 * Shrinks this spool's X and Y scale each frame toward the share of tape left on one side, keeping
 * its starting Z scale.
 */
using UnityEngine;

public class spoolShrinker : MonoBehaviour
{
    Vector3 originalScale;
    public prototypeScript tapeManager;
    float targetScale;
    public bool isLeftSpool;
    [Range(0, 1)]
    public float smoothAmount;
    // Start is called before the first frame update
    void Start()
    {
        originalScale = transform.localScale;
    }

    // Update is called once per frame
    void Update()
    {
        float realTargetScale = 0;

        if (isLeftSpool)
        {
            targetScale = tapeManager.getLeftProgress();
        }
        else
        {
            targetScale = tapeManager.getRightProgress();
        }

        // Keeps smoothAmount of the old X scale each frame, so at 0.8 going from 1 toward 0.5 it
        // reaches 0.9, then 0.82.
        realTargetScale = (transform.localScale.x * smoothAmount) + (1 - smoothAmount) * targetScale;

        transform.localScale = new Vector3(realTargetScale, realTargetScale, originalScale.z);
    }
}
