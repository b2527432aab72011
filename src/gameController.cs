/*
 * Drives a round. Each frame it checks whether the tape letter at each side's position matches
 * that side's half of the current key. It then reads both tension meters and ends the round when
 * either tape string is nearly used up or the tape breaks. Hits and misses arrive through
 * normalLetterEvent, letterMiss and spoolingEvent, which add score, change tension on the
 * TensionMeter components and play sounds. A combo needs both sides to hit their key letters
 * within comboWindow seconds of the first hit; it scores keyComboScore, eases both meters and
 * advances the KeyGenerator.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class gameController : MonoBehaviour
{
    [Header("Scoring")]
    public float normalLetterScore;
    public float keyComboScore;
    /// <summary>
    /// Factor that addScore applies when the last checkForTiming call found the hit within
    /// timingWindow seconds of the last beat.
    /// </summary>
    public float timingMultiplier;
    public float timingWindow;
    [Header("Scoreboard")]
    public float score;
    public int lettersHit;
    public int perfectHits;
    public int lettersMissed;
    public int combos;

    [Header("Tension variables")]
    public float tapeBreakTime;
    /// <summary>
    /// Set by checkTapeTension once either meter reaches 1.0 and never cleared here, so
    /// checkGameState calls gameOver from then on.
    /// </summary>
    public bool tapeBreak;

    private float tapeTensionLeft;
    private float tapeTensionRight;
    public GameObject leftTensionMeter;
    public GameObject rightTensionMeter;
    public float tensionEasingNormalLetter, tensionEasingCombo, tensionIncreaseMiss;

    [Header("Audio")]
    public AudioSource perfectSFX, comboSFX, correctSFXleft, correctSFXright, wrongSFXleft, wrongSFXright, tapeAlarmSFX;
    
    [Header("Combo")]
    public Color normalColorScreen;
    public Color highLightColorScreen;
    public Renderer leftScreenRenderer, rightScreenRenderer;
    public bool comboActive;
    /// <summary>
    /// Whether each side has hit its key letter in the current combo attempt.
    /// </summary>
    private bool leftCombo, rightCombo;
    public float comboWindow;
    /// <summary>
    /// The time of a combo's first hit. A hit after a finished combo reset it to 0, or after
    /// comboWindow has run out, stamps Time.time and starts a new combo.
    /// </summary>
    private float comboStart = 1.0f;


    private prototypeScript tapeScript;
    public GameObject comboLightLeft, comboLightRight;
    /// <summary>
    /// Copied once from prototypeScript in Start; the positions are refreshed every frame, but the
    /// strings are not.
    /// </summary>
    private string leftString, leftComboString;
    private int leftStringPos;
    private string rightString, rightComboString;
    private int rightStringPos;
    private string currentLeftCombo, currentRightCombo;

    private KeyGenerator key;
    [Header("Metronome")]
    private metronome metro;
    private bool perfectHit;
    private float lastBeat;
    private float deltaBeat;
    private float hitTime;

    public mappeButtons MappeButtonz;

    // Use this for initialization
    void Start()
    {
        metro = FindObjectOfType<metronome>();
        deltaBeat = metro.beatDeltaTime;

        key = FindObjectOfType<KeyGenerator>();
        


        tapeScript = FindObjectOfType<prototypeScript>();
        leftString = tapeScript.getLeftString();
        leftComboString = tapeScript.getLeftComboString();

        rightString = tapeScript.getRightString();
        rightComboString = tapeScript.getRightComboString();
       

    }

    // Update is called once per frame
    void Update()
    {
       
        // checkForComboLetter refreshes leftStringPos and rightStringPos first, so checkGameState
        // compares this frame's positions against the string lengths.
        checkForComboLetter();
        checkTapeTension();
        checkGameState();
    }


    public void startMachine()
    {
        // startMachine and stopMachine switch the metronome, the tape script and every
        // TensionMeter together.
        FindObjectOfType<metronome>().enabled = true;
        FindObjectOfType<prototypeScript>().enabled = true;
        foreach (TensionMeter t in FindObjectsOfType<TensionMeter>())
        {
            t.enabled = true;
        }

    }

    public void stopMachine()
    {
        FindObjectOfType<metronome>().enabled = false;
        FindObjectOfType<prototypeScript>().enabled = false;
        foreach (TensionMeter t in FindObjectsOfType<TensionMeter>())
        {
            t.enabled = false;
        }

    }



    private void checkGameState()
    {
        // Ends the round once a position reaches a string's last index, for example position 199
        // of a 200-letter string.
        if(leftString.Length <= leftStringPos +1 || rightString.Length <= rightStringPos + 1 || tapeBreak)
        {
            gameOver();
        }
    }

    /// <summary>
    /// Activating the end-of-round buttons here also keeps checkTapeTension from restarting the
    /// alarm.
    /// </summary>
    private void gameOver()
    {
       
        FindObjectOfType<RoundSummary>().showSummary();
        FindObjectOfType<CameraController>().goToMenu();
        MappeButtonz.gameObject.SetActive(true);
        tapeScript.enabled = false;
        tapeAlarmSFX.Stop();
       
    }

    private void checkTapeTension()
    {
        tapeTensionLeft = leftTensionMeter.GetComponent<TensionMeter>().currentTension;
        tapeTensionRight = rightTensionMeter.GetComponent<TensionMeter>().currentTension;

        // The alarm sounds while either meter is at 0.7 or more, until the round is over and
        // gameOver shows the end-of-round keys. It stops only when both are below.
        if((tapeTensionLeft >= 0.7f || tapeTensionRight >= 0.7f) && !MappeButtonz.gameObject.activeSelf)
        {
            if (!tapeAlarmSFX.isPlaying)
            {
                tapeAlarmSFX.Play(); 
            }
        }
        else
        {
            tapeAlarmSFX.Stop();
        }

        // Either side alone breaks the tape at full tension 1.0.
        if (tapeTensionLeft >= 1.0f)
        {
            tapeBreak = true;
        }
        if (tapeTensionRight >= 1.0f)
        {
            tapeBreak = true;
        }


    }

    private void checkForComboLetter()
    {
        leftStringPos = tapeScript.getLeftPos();
        rightStringPos = tapeScript.getRightPos();

        currentLeftCombo = key.currentFirstLetter.ToString();
        currentRightCombo = key.currentSecondLetter.ToString();

        // A side's screen is highlighted while the tape letter at its position equals that side's
        // key character. comboActive is true if either side matches, which routes
        // normalLetterEvent to combo handling.
        if(leftString[leftStringPos].ToString() == currentLeftCombo)
        {
            leftScreenRenderer.material.SetColor("_EmissionColor", highLightColorScreen);
            comboLightLeft.SetActive(true);
        }
        else
        {
            leftScreenRenderer.material.SetColor("_EmissionColor", normalColorScreen);
            comboLightLeft.SetActive(false);
        }
        if (rightString[rightStringPos].ToString() == currentRightCombo)
        {
            rightScreenRenderer.material.SetColor("_EmissionColor", highLightColorScreen);
            comboLightRight.SetActive(true);
        }
        else
        {
            rightScreenRenderer.material.SetColor("_EmissionColor", normalColorScreen);
            comboLightRight.SetActive(false);
        }

        if (comboLightLeft.activeSelf || comboLightRight.activeSelf)
        {
            comboActive = true;
        }
        else
        {
            comboActive = false;
        }


    }

    public void comboLetterEvent()
    {
        addScore(keyComboScore);
        leftTensionMeter.GetComponent<TensionMeter>().releaseTension(tensionEasingCombo);
        rightTensionMeter.GetComponent<TensionMeter>().releaseTension(tensionEasingCombo);

        comboSFX.Play();
        FindObjectOfType<KeyGenerator>().getNextKey();
    }




    /// <summary>
    /// Measures distance only to the most recent beat. For example, with beats every 0.5 s and
    /// timingWindow 0.1, a hit 0.05 s after a beat is perfect, but one 0.45 s after is not. The
    /// result is kept in perfectHit for addScore.
    /// </summary>
    private bool checkForTiming()
    {
        lastBeat = metro.getLastBeatTime();
        hitTime = Time.time;

        float diff = Mathf.Abs(lastBeat - hitTime);

        if(diff <= timingWindow)
        {
            perfectSFX.Play();
            perfectHits++;
            perfectHit = true;
            return true;
        }

        perfectHit = false;
        return false;
    }

    public void normalLetterEvent(string side)
    {
        // Runs before scoring so that addScore knows whether this hit was on the beat.
        checkForTiming();
        // Outside a combo, every hit counts as a normal letter for its side and clears any
        // half-finished combo.
        if (!comboActive)
        {
            leftCombo = false;
            rightCombo = false;
            lettersHit++;
            if (side == "l")
            {

                addScore(normalLetterScore);
                leftTensionMeter.GetComponent<TensionMeter>().releaseTension(tensionEasingNormalLetter);
                correctSFXleft.Play();
            }
            if (side == "r")
            {
                addScore(normalLetterScore);
                rightTensionMeter.GetComponent<TensionMeter>().releaseTension(tensionEasingNormalLetter);
                correctSFXright.Play();
            }
        }
        else
        {
            // Opens a new attempt if the last one finished or the window ran out. For example,
            // with comboWindow 1, a left hit at 10.0 and a right hit at 10.8 complete a combo. A
            // right hit at 11.2 instead starts over and needs the left again.
            if(comboStart <= 0.0f || Time.time > comboStart + comboWindow)
            {
                comboStart = Time.time;
                leftCombo = false;
                rightCombo = false;
            }

            // A side counts only if its tape letter equals its key character; other hits during a
            // combo neither score nor ease tension.
            if(side == "l" && key.currentFirstLetter == leftString[leftStringPos])
            {
                correctSFXleft.Play();
                leftCombo = true;
            }
            if(side == "r" && key.currentSecondLetter ==  rightString[rightStringPos])
            {
                correctSFXright.Play();
                rightCombo = true;
            }
            
            // Once both sides are done, the combo is counted, scored and the next key is picked.
            // The flags and comboStart are then cleared so the next hit opens a fresh attempt.
            if(leftCombo && rightCombo)
            {
                combos++;
                comboLetterEvent();
                leftCombo = false;
                rightCombo = false;
                comboStart = 0.0f;
            }
        }
    }

    /// <summary>
    /// Eases both meters by the normal-letter amount without scoring.
    /// </summary>
    public void spoolingEvent()
    {
        leftTensionMeter.GetComponent<TensionMeter>().releaseTension(tensionEasingNormalLetter);
        rightTensionMeter.GetComponent<TensionMeter>().releaseTension(tensionEasingNormalLetter);
    }

    public void letterMiss(string side)
    {
        lettersMissed++;
        if(side == "l")
        {
            wrongSFXleft.Play();
            // Passes the miss amount, negated, to the same call that is used for easing.
            leftTensionMeter.GetComponent<TensionMeter>().releaseTension(-tensionIncreaseMiss);
        }
        if (side=="r")
        {
            wrongSFXright.Play();
            rightTensionMeter.GetComponent<TensionMeter>().releaseTension(-tensionIncreaseMiss);
        }
    }

    /// <summary>
    /// On a perfect hit, score gains points times timingMultiplier: for example, 100 with
    /// multiplier 1.5 adds 150, while PointScreen receives the plain 100.
    /// </summary>
    public void addScore(float points)
    {
        if(!perfectHit)
        {
            score += points;
        }
        else
        {
            score += points * timingMultiplier;
        }
        FindObjectOfType<PointScreen>().addPoints(points);
    }

}
