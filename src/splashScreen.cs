using UnityEngine;
using UnityEngine.SceneManagement;

public class splashScreen : MonoBehaviour
{
    private void Update() //On any key press, enter game
    {
        if(Input.anyKeyDown)
        {
            // The scene name must match a scene included in the build settings.
            SceneManager.LoadScene("machine_menu");
        }
    }
}
