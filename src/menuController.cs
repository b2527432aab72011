/*
 * Shows or hides the menu canvas through showMenu and hideMenu; Start and Update do nothing.
 */
using UnityEngine;

public class menuController : MonoBehaviour
{
    public GameObject menuCanvas;
    


    public Camera Controller;
    

    public void showMenu()
    {
        menuCanvas.SetActive(true);
    }

    public void hideMenu()
    {
        menuCanvas.SetActive(false);
    }

    void Start ()
    {
    

    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
