/*
 * Displays one tape letter on a Text. The wanted letter and color are kept in fields and copied to
 * the Text in Update only when they differ from what it shows. setLetter, swapColor and
 * toggleHighlight change only those fields, so their effect appears on the next frame. Once the
 * tile rises above yCutOff, its text and a MeshRenderer found on it or its children are hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class letterTile : MonoBehaviour
{
    [Header("Tile settings:")]
    public Text tileLetter;
    public float yCutOff;

    [Header("Color settings:")]
    public Color normalColor;
    public Color highlightColor, specialColor;
    private Color currentColor;

    private string currentLetter;

    private bool highlighted;
    // Use this for initialization
    void Start ()
    {
        currentColor = normalColor;
        updateLetter();
	}
	
	// Update is called once per frame
	void Update ()
    {
        hideIfOffScreen();
		if(tileLetter.text != currentLetter || tileLetter.color != currentColor)
        {
            updateLetter();
        }
	}

    void hideIfOffScreen()
    {
        if(this.gameObject.transform.position.y > yCutOff)
        {
            tileLetter.enabled = false;
            gameObject.GetComponentInChildren<MeshRenderer>().enabled = false;
        }
    }

    void updateLetter()
    {
        tileLetter.text = currentLetter;
        tileLetter.color = currentColor;
    }


    public void setLetter(string letter)
    {
        currentLetter = letter;
    }

    /// <summary>
    /// Normal goes to special; any other color, highlight included, goes back to normal.
    /// </summary>
    public void swapColor()
    {
        if (currentColor == normalColor)
        {
            currentColor = specialColor;
        }
        else
        {
            currentColor = normalColor;
        }
    }

    /// <summary>
    /// highlighted tracks only this toggle, so after a swapColor the next toggle may set highlight
    /// or normal whatever color is current.
    /// </summary>
    public void toggleHighlight()
    {
        if(highlighted)
        {
            highlighted = false;
            currentColor = normalColor;
        }
        else
        {
            highlighted = true;
            currentColor = highlightColor;
        }
    }
}
