/*
 * Holds the current combo key: a pair of characters read at the same index from firstLetters and
 * secondLetters, shown on two Text fields. getNextKey advances the index, wrapping by the length
 * of firstLetters, and runs animateKeyChange. That routine plays a sound, blanks both letters,
 * fires the Shuffle triggers and shows the new pair half a second later. Left Control also
 * advances the key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KeyGenerator : MonoBehaviour
{
    public int currentKey;
    public char currentFirstLetter;
    public char currentSecondLetter;
    public string firstLetters, secondLetters;
    public Text firstLetter, secondLetter;

    [Header("Audio")]
    public AudioSource flipflap;

    [Header("Animation")]
    
    public Animator leftAnimator, rightAnimator;
    public float animationTime;

    public void getNextKey()
    {
        // After the last pair the key goes on from the first pair.
        currentKey = (currentKey + 1) % firstLetters.Length;
        currentFirstLetter = firstLetters[currentKey];
        // Uses the same index as firstLetters, so secondLetters needs at least as many characters.
        currentSecondLetter = secondLetters[currentKey];
        StartCoroutine(animateKeyChange());
    }

    public void HideKey()
    {
        firstLetter.text = string.Empty;
        secondLetter.text = string.Empty;
    }

    public void showKey()
    {
        firstLetter.text = currentFirstLetter.ToString();
        secondLetter.text = currentSecondLetter.ToString();
    }

   

	void Start ()
    {
        // currentKey is used as set in the Inspector, so it must be a valid index into both
        // strings.
        currentFirstLetter = firstLetters[currentKey];
        currentSecondLetter = secondLetters[currentKey];
        showKey();
    }
	
    public IEnumerator animateKeyChange()
    {
        flipflap.Play();
        HideKey();
        leftAnimator.SetTrigger("Shuffle");
        rightAnimator.SetTrigger("Shuffle");
        // Both letters stay blank for this half second while the flip animation runs.
        yield return new WaitForSeconds(0.5f);
        showKey();
    }


    /// <summary>
    /// Replaces both strings but leaves currentKey and the shown letters unchanged until the next
    /// getNextKey.
    /// </summary>
    public void setKeyStrings(string leftKeys, string rightKeys)
    {
        firstLetters = leftKeys;
        secondLetters = rightKeys;
    }

	// Update is called once per frame
	void Update ()
    {
		if(Input.GetKeyDown(KeyCode.LeftControl))
        {
            getNextKey();
        }
	}
}
