/*
 * Reads the menu keys. P sends the camera to its play pose, hides the menu canvas and loads the
 * gameplay scene after 1.5 seconds, while E quits. takeInput is cleared after either key, so the
 * choice is made once per scene load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayScript : MonoBehaviour
{
    public CameraController camController;
    public GameObject menuCanvas;
    private bool takeInput = true;
	
    public void play()
    {
        menuCanvas.SetActive(false);
        StartCoroutine(playRoutine());
    }

    public IEnumerator playRoutine()
    {
        // The delay lets the camera move, started by the same key press, play out before the scene
        // is replaced.
        yield return new WaitForSeconds(1.5f);
        SceneManager.LoadScene("machine_gameplay");
    }


    public void exit()
    {
        Application.Quit();
    }


    void Start ()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {
        if(takeInput)
        {
            if (Input.GetKeyDown(KeyCode.P))
            {
                camController.goToPlay();
                play();
                takeInput = false;
            }
            else if(Input.GetKeyDown(KeyCode.E))
            {
                exit();
                takeInput = false;
            }
        }
        
	}
}
