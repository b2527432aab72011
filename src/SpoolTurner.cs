/*
 * Turns a spool around its local Y axis in fixed steps: arrow keys or stepForward/stepBackwards
 * calls change a step count, the target angle is count times degreesPerStep, and every frame eases
 * the spool toward it.
 */
using UnityEngine;

public class SpoolTurner : MonoBehaviour
{
    //A simple script that can update spool based on key presses without variable values
    public GameObject spoolToTurn;

    public float degreesPerStep;
    public int currentStep;
    public float targetRotation;

    Vector3 targetRot;

    [Range(0, 1)] //How much should animation be smoothed?
    public float smoothAmount;

    public void stepForward()
    {
        currentStep += 1;

        updateTarget();
    }

    public void stepBackwards()
    {
        currentStep -= 1;

        updateTarget();
    }

    void updateTarget()
    {
        targetRotation = currentStep * degreesPerStep;
    }

    void Update()
    {
        play();
    }

    void play()
    {
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            stepBackwards();
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            stepForward();
        }

        Vector3 currentRotation = spoolToTurn.transform.localRotation.eulerAngles;

        // Each frame closes a smoothAmount share of the gap, the shorter way round: at 0.5 from 0
        // toward 90 it reaches 45, then 67.5; 1 snaps, 0 never moves.
        spoolToTurn.transform.localEulerAngles = new Vector3(currentRotation.x, Mathf.LerpAngle(currentRotation.y,targetRotation, smoothAmount), currentRotation.z);
    }
}
