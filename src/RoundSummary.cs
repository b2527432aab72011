/*
 * Runs the end-of-round summary panel. updateSummary copies hits, combos and the rounded score
 * from gameController into Text fields and picks a rank. The panel slides between hiddenPosition
 * and targetPosition with SmoothDamp. showSummary refreshes the fields on every call but starts
 * the slide-in only once, after a 1.5 second wait and after opening the folder animator.
 * hideSummary closes the folder and slides the panel away; Start calls it so the panel begins
 * hidden. Down Arrow and Up Arrow show and hide the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RoundSummary : MonoBehaviour
{
    public Vector3 targetPosition, hiddenPosition;
    /// <summary>
    /// Shared by both slide routines. Both callers stop all coroutines before starting theirs, so
    /// only one routine moves the panel at a time.
    /// </summary>
    private Vector3 currentVelocity;
    public float smoothTime;
    private bool showingSummary;
    public gameController gameControl;
    public Text processed, cracked, total, rank;
    public Animator folderAnimator;

    [Header("Ranks")]
    public float ELimit;
    public float DLimit, CLimit, BLimit, ALimit,SLimit, SsLimit;

    public void showSummary()
    {
        updateSummary();
        if (!showingSummary)
        {
            StopAllCoroutines();
            StartCoroutine(showRoutine());
            // Set once and never cleared here. After the first show, later calls only refresh the
            // text, even after hideSummary.
            showingSummary = true;
        }
    }


    public void hideSummary()
    {
        folderAnimator.SetInteger("Opened", 0);
        // Stops a show still waiting or sliding, so the two never pull at once.
        StopAllCoroutines();
        StartCoroutine(hideRoutine());
    }

    public IEnumerator showRoutine()
    {
        yield return new WaitForSeconds(1.5f);
        folderAnimator.SetInteger("Opened", 10);
        // Loops until the exact target is reached, taking one SmoothDamp step per frame.
        while (transform.position != targetPosition)
        {
            transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref currentVelocity, smoothTime);
            yield return null;
        }
    }

    public IEnumerator hideRoutine()
    {
        while (transform.position != hiddenPosition)
        {
            transform.position = Vector3.SmoothDamp(transform.position, hiddenPosition, ref currentVelocity, smoothTime);
            yield return null;
        }
    }

    public void updateSummary()
    {
        processed.text = gameControl.lettersHit.ToString();
        cracked.text = gameControl.combos.ToString();
        total.text = Mathf.RoundToInt(gameControl.score).ToString();

        // Checked from the highest limit down, so the first limit the score reaches decides the
        // rank. For example, with SLimit 5000 and SsLimit 8000, a score of 6000 gives S. The
        // limits must rise from E to SS for this order to hold.
        if(gameControl.score >= SsLimit)
        {
            rank.text = "SS";
        }
        else if(gameControl.score >= SLimit)
        {
            rank.text = "S";
        }
        else if (gameControl.score >= ALimit)
        {
            rank.text = "A";
        }
        else if (gameControl.score >= BLimit)
        {
            rank.text = "B";
        }
        else if (gameControl.score >= CLimit)
        {
            rank.text = "C";
        }
        else if (gameControl.score >= DLimit)
        {
            rank.text = "D";
        }
        else if (gameControl.score >= ELimit)
        {
            rank.text = "E";
        }
        else
        {
            // Scores below ELimit fall through to F.
            rank.text = "F";
        }
    }



	// Use this for initialization
	void Start ()
    {
        hideSummary();
	}
	
	// Update is called once per frame
	void Update ()
    {
		if(Input.GetKeyDown(KeyCode.DownArrow))
        {
            showSummary();
        }
        else if(Input.GetKeyDown(KeyCode.UpArrow))
        {
            hideSummary();
        }
	}
}
