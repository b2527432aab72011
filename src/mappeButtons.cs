/*
 * Handles the end-of-round keys: R reloads the active scene and M loads the menu scene. gameOver
 * in gameController activates this object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class mappeButtons : MonoBehaviour
{

    public Text returnToMenuText, restartText;
    private bool returnInput, restartInput;

    void checkForInput()
    {
        if(Input.GetKeyDown(KeyCode.R))
        {
            restartLevel();
        }
        if (Input.GetKeyDown(KeyCode.M))
        {
            returnToMenu();
        }
    }

    void returnToMenu()
    {
        SceneManager.LoadScene("machine_menu");
    }

    void restartLevel()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }


	// Update is called once per frame
	void Update ()
    {
        checkForInput();
	}
}
