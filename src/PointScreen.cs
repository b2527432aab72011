/*
 * Shows the score as six digits separated by the space string and counts up smoothly. points is
 * the target, and the shown value eases toward it with SmoothDamp each frame. Right Arrow adds 100
 * points.
 */
using UnityEngine;
using UnityEngine.UI;


public class PointScreen : MonoBehaviour
{
    public Text pointField;
    public string space;
    public string pointString = "0 0 0 0 0 0";
    public float points;
    
    private float currentPointDisplay;
    public float smoothTime;
    private float currentVelocity;
	void Start ()
    {
		
	}

    public void addPoints(float points)
    {
        this.points += points;
    }

    // Update is called once per frame
    void Update ()
    {
		if(Input.GetKeyDown(KeyCode.RightArrow))
        {
            addPoints(100.0f);
        }

        currentPointDisplay = Mathf.SmoothDamp(currentPointDisplay, points, ref currentVelocity, smoothTime);

        int roundedPoints =Mathf.RoundToInt(currentPointDisplay);
        // Pads to six digits. For example, 1234 becomes "001234" and, with space set to one blank,
        // reads 0 0 1 2 3 4. A value of a million or more has seven digits, and only its first six
        // are shown.
        string digits = roundedPoints.ToString("000000");

        pointString = digits[0].ToString() + space + digits[1].ToString() + space + digits[2].ToString() + space + digits[3].ToString() + space + digits[4].ToString() + space + digits[5].ToString();
        pointField.text = pointString;


	}
}
