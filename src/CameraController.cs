/*
 * Moves the main camera between a menu pose and a play pose. Position eases in with SmoothDamp,
 * and only the X angle turns toward the target while Y and Z stay as they are. goToMenu and
 * goToPlay each cancel any running move, reset the shared velocities and start moveCamera with
 * their pose. Left Shift and Right Shift call the same two methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraController : MonoBehaviour
{

    public Camera mainCamera;
    public float posSmoothTime;
    public float rotSmoothTime;


    [Header("Menu Transform")]
    public Vector3 menuPosition;
    public Vector3 menuRotation;


    [Header("Play Transform")]
    public Vector3 playPosition;
    public Vector3 playRotation;


    /// <summary>
    /// Carried between frames by SmoothDamp and zeroed before each new move, so the speed of a
    /// cancelled move does not leak into the next one.
    /// </summary>
    private Vector3 currentPosVelocity;
    private Vector3 currentRotVelocity;


    public void goToMenu()
    {
        StopAllCoroutines();
        currentPosVelocity = Vector3.zero;
        currentRotVelocity = Vector3.zero;
        StartCoroutine(moveCamera(menuPosition, menuRotation));

    }

    public void goToPlay()
    {
        StopAllCoroutines ();
        currentPosVelocity = Vector3.zero;
        currentRotVelocity = Vector3.zero;
        StartCoroutine(moveCamera(playPosition, playRotation));
    }



    public IEnumerator moveCamera(Vector3 pos, Vector3 rot)
    {
        Debug.Log("gotoplay starts");
        // The loop exits only when the position and all three Euler angles equal pos and rot
        // exactly.
        while (mainCamera.transform.position != pos || mainCamera.transform.rotation.eulerAngles != rot)
        {
            Debug.Log("gotoplay move");
            mainCamera.transform.position = Vector3.SmoothDamp(mainCamera.transform.position, pos, ref currentPosVelocity, posSmoothTime);
            // LerpAngle takes the short way around 360 degrees. For example, with rotSmoothTime 5
            // at 60 fps, each frame covers about 8% of the remaining X gap.
            float newXRot = Mathf.LerpAngle(mainCamera.transform.rotation.eulerAngles.x, rot.x, rotSmoothTime * Time.deltaTime);
            Vector3 oldRot = mainCamera.transform.rotation.eulerAngles;
            mainCamera.transform.rotation = Quaternion.Euler(new Vector3(newXRot, oldRot.y, oldRot.z));
            yield return null;
        }
    }













    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            goToPlay();
        }
        else if (Input.GetKeyDown(KeyCode.RightShift))
        {
            goToMenu();
        }
	}
}
