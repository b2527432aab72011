using UnityEngine;

public class prototypeScript : MonoBehaviour
{
    //The basic principle of tapeTamer is a bunch of letter tiles with n length and a position
    //0 1 2 3 4 5
    //
    //S S N I U I
    //^
    //
    //If the desired key is pressed, the position is updated and the tile moved along
    //
    //
    //S S N I U I
    //  ^
    
    [Header ("Setup")]
    public Transform tapeSpawnLeft; //The spawnpoint of leftside tiles
    public Transform tapeSpawnRight; //The spawnpoint of rightside tiles
    public GameObject tilePrefab; //The tile prefab. Must contain the script letterTile.cs
    public GameObject leftTapeContainer; //A parent object that will comntain the leftside tiles
    public GameObject rightTapeContainer; //A parent object that will comntain the rightside tiles

    [Header("Letters")]
    public string possibleLeftLetters; //Determines which letters that will be in the left strng
    public string possibleRightLetters; //Determines which letters that will be in the right string
    public int numberOfLetters; //Determines how long the two strings are, must be equal
    public int numberOfLetterPairs; //Defines how many combos to generate
    public string letterPairLeft; //The combo string that is visible, to help the player
    public string letterPairRight; //The combo string that is visible, to help the player
    public string leftString; //Self generated
    public string rightString; //Self generated
    

    [Header("Tile variables")]
    public int preShownTiles; //How many tiles to pre-spawn. Max amount for a smooth game experience, max + 1 visual glitch
    public float stepLength; //How far is a tile moved when the key is pressed. Better to not change unless there's bad scaling
    public Vector3 tileScale; //The scale of the tile

    public GameObject tapeLeft; //A variable to connect the script to the tape roll object
    public GameObject tapeRight; //A variable to connect the script to the tape roll object
    int leftPos = 0; //The starting pos of the tape tiles
    int rightPos = 0; //The starting pos of the tape tiles

    [Header("Smoothing")]
    float leftYTarget; //The y target of the left tape, which global y will be mixed with the local y to smooth the animation
    float rightYTarget; //The y target of the right tape, which global y will be mixed with the local y to smooth the animation
    [Range(0, 1)] //How much should animation be smoothed?
    public float smoothAmount;

    [Header("Fast forward")]
    float nextFastForward; //The target to target for tape movement time
    public bool fastForward; //Is fast forward enabled?
    public float fastForwardIntervall; //The intervall to wait before continious movement after you hold spacebar
    bool fastForwardInput; //Is space held down right now

    void Awake()
    {
        generateLeftString();
        generateRightString();
        generateLetterPairs();
    }

    void generateLetterPairs()
    {
        for (int i = 0; i < numberOfLetterPairs; i++)
        {
            // Integer division happens before rounding, so the spacing is floored. With 10 letters
            // and 3 pairs the step is 3, picking indices 0, 3 and 6. numberOfLetterPairs must be
            // above zero and no larger than the string length.
            int pair = Mathf.RoundToInt(leftString.Length/numberOfLetterPairs * i); //Pairs are spread evenly along the string. Total / pairs * i

            letterPairLeft += leftString[pair];
            letterPairRight += rightString[pair];
        }

        // Requires a KeyGenerator in the scene. The pair strings are appended to, so they should
        // start empty in the inspector.
        FindObjectOfType<KeyGenerator>().setKeyStrings(letterPairLeft, letterPairRight);
    }

    void generateLeftString()
    {
        for (int i = 0; i < numberOfLetters; i++)
        {
            // The upper bound of Random.Range for ints is exclusive, so every index into
            // possibleLeftLetters can be picked. An empty letter set would make the index out of
            // range.
            int randomLetter = Random.Range(0, possibleLeftLetters.Length);
            leftString += possibleLeftLetters[randomLetter];
        }
    }

    void generateRightString()
    {
        for (int i = 0; i < numberOfLetters; i++)
        {
            int randomLetter = Random.Range(0, possibleRightLetters.Length);
            rightString += possibleRightLetters[randomLetter];
        }
    }

    /// <summary>
    /// Runs after Awake, so leftString and rightString already exist. numberOfLetters must exceed
    /// preShownTiles, or the loop indexes past the end.
    /// </summary>
    private void Start()
    {
        // A blank tile one step above the spawn is the "tile -1" that stays behind. Each
        // container's first child is this tile, which the childPos offset in updateLeftTape relies
        // on.
        spawnTile(new Vector3(tapeSpawnLeft.localPosition.x, tapeSpawnLeft.position.y + stepLength, tapeSpawnLeft.position.z), string.Empty, "l");
        spawnTile(new Vector3(tapeSpawnRight.localPosition.x, tapeSpawnRight.position.y + stepLength, tapeSpawnRight.position.z), string.Empty, "r");

        //Spawn tiles (+1 for tiles already on view before action is taken)
        for (int i = 0; i <= preShownTiles; i++)
        {
            // Spawns preShownTiles + 1 tiles, indices 0 through preShownTiles. advanceLeftTape
            // continues from index leftPos + preShownTiles + 1.
            spawnTile(new Vector3(tapeSpawnLeft.localPosition.x, tapeSpawnLeft.position.y + -i*stepLength, tapeSpawnLeft.localPosition.z), leftString[i].ToString(), "l");
            spawnTile(new Vector3(tapeSpawnRight.localPosition.x, tapeSpawnRight.position.y + -i * stepLength, tapeSpawnRight.localPosition.z), rightString[i].ToString(), "r");
        }
    }

    void Update()
    {
        // Misses are checked against the current position before any advance this frame. That way
        // the correct key is not counted as a miss.
        checkForMissedKey();
        updateLeftTape();
        updateRightTape();

        fastForwardInput = Input.GetKey(KeyCode.Space);

        // While space is held, letter keys neither advance the tape nor score.
        if (!fastForwardInput)
        {
            if (takeLeftInput())
            {
                FindObjectOfType<gameController>().normalLetterEvent("l");

                advanceLeftTape();
                // Position is clamped to the last index, so on the final letter the player can
                // keep pressing it and the tape keeps stepping. It never goes out of range.
                leftPos = Mathf.Clamp(leftPos + 1, 0, leftString.Length-1);
            }
            if (takeRightInput())
            {
                FindObjectOfType<gameController>().normalLetterEvent("r");

                advanceRightTape();
                rightPos = Mathf.Clamp(rightPos + 1, 0, rightString.Length - 1);
            }
        }
        else
        {
            fastForwardSpool();
        }
    }

    private void fastForwardSpool()
    {
        // One step, then the next one fastForwardIntervall later while space is held.
        if (Time.time > nextFastForward)
        {
            nextFastForward = Time.time + fastForwardIntervall;

            FindObjectOfType<gameController>().spoolingEvent();

            advanceLeftTape();
            leftPos = Mathf.Clamp(leftPos + 1, 0, leftString.Length - 1);
            advanceRightTape();
            rightPos = Mathf.Clamp(rightPos + 1, 0, rightString.Length - 1);
        }
    }

    void spawnTile(Vector3 pos, string letter, string side)
    {
        // Created without a parent and reparented below, so the world position given here becomes
        // the tile's starting spot. Every tile's y is overwritten by the update methods on the
        // next frame.
        GameObject tile = Instantiate(tilePrefab, pos, Quaternion.identity, null);
        tile.GetComponent<letterTile>().setLetter(letter);

        tile.transform.localScale = tileScale;

        if (side == "l")
        {
            tile.transform.parent = leftTapeContainer.transform;
        }
        if (side == "r")
        {
            tile.transform.parent = rightTapeContainer.transform;
        }
    }

    void updateLeftYTarget()
    {
        leftYTarget += stepLength;
    }

    void updateRightYTarget()
    {
        rightYTarget += stepLength;
    }

    void updateRightTape()
    {
        int childPos = -1;
        foreach (Transform child in rightTapeContainer.transform)
        {
            // Exponential smoothing toward the slot's target, where slot k sits at target minus k
            // steps. With smoothAmount 0.8, a tile at 0 heading for 1 reaches 0.2 after one frame.
            child.localPosition = new Vector3(child.localPosition.x, (smoothAmount * child.localPosition.y) + (1-smoothAmount)*(rightYTarget - childPos * stepLength), child.localPosition.z);
            childPos++;
        }
    }

    void updateLeftTape()
    {
        // Starts at -1 so the first child, the blank spawned first in Start, sits one step above
        // the target.
        int childPos = -1; //Tile -1 stays behind
        foreach (Transform child in leftTapeContainer.transform)
        {
            child.localPosition = new Vector3(child.localPosition.x, (smoothAmount * child.localPosition.y) + (1 - smoothAmount) * (leftYTarget - childPos * stepLength), child.localPosition.z);
            childPos++;
        }
    }

    void advanceLeftTape()
    {
        tapeLeft.GetComponent<SpoolTurner>().stepForward();
        updateLeftYTarget();

        // Spawns the next unseen letter while one remains. Past the end, blank tiles fill the
        // tape, since every remaining branch spawns an empty tile.
        if(leftPos + preShownTiles + 1 < leftString.Length)
        {
            spawnTile(new Vector3(tapeSpawnLeft.position.x, tapeSpawnLeft.position.y - stepLength * preShownTiles, tapeSpawnLeft.position.z), leftString[leftPos + preShownTiles + 1].ToString(), "l");
        }
        else if(leftPos == leftString.Length)
        {
            spawnTile(new Vector3(tapeSpawnLeft.position.x, tapeSpawnLeft.position.y - stepLength * preShownTiles, tapeSpawnLeft.position.z), string.Empty, "l");
        }
        else
        {
            spawnTile(new Vector3(tapeSpawnLeft.position.x, tapeSpawnLeft.position.y - stepLength * preShownTiles, tapeSpawnLeft.position.z), string.Empty, "l");
        }
    }

    void advanceRightTape()
    {
        tapeRight.GetComponent<SpoolTurner>().stepForward();
        updateRightYTarget();

        if (rightPos + preShownTiles + 1 < rightString.Length)
        {
            spawnTile(new Vector3(tapeSpawnRight.position.x, tapeSpawnRight.position.y - stepLength*preShownTiles, tapeSpawnRight.position.z), rightString[rightPos + preShownTiles+1].ToString(), "r");
        }
        else if (rightPos == rightString.Length)
        {
            spawnTile(new Vector3(tapeSpawnRight.position.x, tapeSpawnRight.position.y - stepLength * preShownTiles, tapeSpawnRight.position.z), string.Empty, "r");
        }
        else
        {
            spawnTile(new Vector3(tapeSpawnRight.position.x, tapeSpawnRight.position.y - stepLength * preShownTiles, tapeSpawnRight.position.z), string.Empty, "r");
        }
    }

    void checkForMissedKey()
    {
        string missedLeftKeys = string.Empty;
        string missedRightKeys = string.Empty;

        foreach (char letter in possibleLeftLetters) //for each possible key
        {
            // The expected letter is excluded, so pressing it never counts as a miss. Repeated
            // letters in possibleLeftLetters add repeated entries, and one keypress would then
            // report several misses.
            if (letter != leftString[leftPos]) // If the pressed letter is not the desired letter
            {
                missedLeftKeys += letter.ToString(); //Add the letter
            }
        }

        foreach (char letter in possibleRightLetters) //for each possible key
        {
            if (letter != rightString[rightPos]) // If the pressed letter is not the desired letter
            {
                missedRightKeys += letter.ToString(); //Add the letter
            }
        }

        foreach (char l in missedLeftKeys)
        {
            // Letters must be names of KeyCode members, such as uppercase A to Z. Other characters
            // make Enum.Parse throw every frame.
            KeyCode key = (KeyCode)System.Enum.Parse(typeof(KeyCode), l.ToString());
            if (Input.GetKeyDown(key))
            {
                FindObjectOfType<gameController>().letterMiss("l");
            }
        }

        foreach (char l in missedRightKeys)
        {
            KeyCode key = (KeyCode)System.Enum.Parse(typeof(KeyCode), l.ToString());
            if (Input.GetKeyDown(key))
            {
                FindObjectOfType<gameController>().letterMiss("r");
            }
        }
    }

    bool takeLeftInput()
    {
        KeyCode key = (KeyCode)System.Enum.Parse(typeof(KeyCode), leftString[leftPos].ToString());

        if (Input.GetKeyDown(key))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    bool takeRightInput()
    {
        KeyCode key = (KeyCode)System.Enum.Parse(typeof(KeyCode), rightString[rightPos].ToString());

        if (Input.GetKeyDown(key))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public int getLeftPos() //Returns the key pos
    {
        return leftPos;
    }
    public int getRightPos() //Returns the key pos
    {
        return rightPos;
    }
    public string getLeftString()
    {
        return leftString;
    }
    public string getRightString()
    {
        return rightString;
    }
    public string getLeftComboString()
    {
        return letterPairLeft;
    }
    public string getRightComboString()
    {
        return letterPairRight;
    }

    /// <summary>
    /// Goes from 1 at the start to 1/Length at the last letter, never reaching 0 because leftPos is
    /// clamped. With 20 letters at position 5 it returns 0.75.
    /// </summary>
    public float getLeftProgress() //Returns the remaining share of the tape
    {
        int remaining = leftString.Length - leftPos;

        return (float)remaining / leftString.Length;
    }

    public float getRightProgress() //Returns the remaining share of the tape
    {
        int remaining = rightString.Length - rightPos;

        return (float)remaining / rightString.Length;
    }

}
