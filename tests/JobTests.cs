/*
 * Tests the game through the console host: each test instance redirects Console output, resets the
 * quit flag, calls Program.begin and runs one empty frame so the splash scene exists. `play` feeds
 * lines exactly as Main does and returns only the text those lines printed. Assertions check that
 * text together with fields of components found by type. Console output, Engine.objects, Time,
 * Input and the scene manager are static, so parallel runs are turned off and the tests run one at
 * a time. At 30 frames per second, a "30" line is one second.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test for each job of the game, through the scenes that example/ builds, played from frames
/// as the start plays them; then the rules that the jobs rest on.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Output accumulates for the whole test; `play` slices off the part printed by its own lines,
    /// while some assertions search the whole text.
    /// </summary>
    private readonly StringWriter output = new StringWriter();

    public JobTests()
    {
        // Debug.Log writes through Console, so every engine and host line lands in this writer.
        System.Console.SetOut(output);
        // The quit flag is static and survives from earlier tests such as menuExitQuits; without
        // the reset, every frame loop would stop at once.
        Application.hasQuit = false;
        Program.begin();
        // The first frame builds the splash scene; before it, Engine.objects is still empty.
        play("");
    }

    /// <summary>
    /// Plays lines of input as the start does and returns what they printed.
    /// </summary>
    private string play(params string[] lines)
    {
        // The length before these lines marks where their output begins.
        int from = output.GetStringBuilder().Length;
        foreach (string line in lines)
        {
            Program.play(line);
        }
        return output.ToString().Substring(from);
    }

    private static T find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    private prototypeScript toGameplay()
    {
        // "A" leaves the splash and "P" starts play in the menu. The menu test sees the gameplay
        // load between 38 and 47 frames after P, so 50 empty frames leave the new scene loaded.
        play("A", "P", "50");
        return find<prototypeScript>();
    }

    private static string letter(prototypeScript tapes, bool left)
    {
        // The letter at the tape's current position, as a one-character string, which is also the
        // KeyCode name to press; the sets ASDF and HJKL are all KeyCode names.
        return (left ? tapes.leftString[tapes.getLeftPos()] : tapes.rightString[tapes.getRightPos()]).ToString();
    }

    private static TensionMeter meter(GameObject tensionMeter)
    {
        return tensionMeter.GetComponent<TensionMeter>();
    }

    /// <summary>
    /// Fast-forwards the tapes a step at a time until done holds, each step seen by gameController.
    /// </summary>
    private void spoolUntil(System.Func<bool> done)
    {
        // The empty frame releases any held key, so the first "Space" line is a fresh press. Each
        // round then presses Space and waits six empty frames, which release it again. The
        // 400-round cap ends the loop if `done` never holds.
        play("");
        for (int i = 0; i < 400 && !done(); i++)
        {
            play("Space", "6");
        }
    }

    [Fact]
    public void splashOpensTheMenuOnAnyKey()
    {
        // Five frames without a key leave the splash in place; any key, here Q, loads the menu.
        Assert.DoesNotContain("scene machine_menu", play("5"));
        Assert.Contains("scene machine_menu", play("Q"));
    }

    [Fact]
    public void menuPlayHidesTheCanvasEasesTheCameraAndLoadsTheGameplayOnce()
    {
        play("A");
        // The second P and the E come after play has started; the test checks that they neither
        // quit nor load the gameplay a second time.
        string first = play("P", "E", "P", "5");
        Assert.Contains("menuCanvas/title gone", first);
        // Four frames after P, the camera is partway from the menu height of 3 toward the play
        // height of 1.
        Assert.InRange(find<Camera>().transform.position.y, 1.01f, 2.9f);
        first += play("33");
        Assert.DoesNotContain("scene machine_gameplay", first);
        // 4 + 33 = 37 frames after P there is no load yet; by 47 frames there is exactly one.
        Assert.Single(Regex.Matches(first + play("10"), "scene machine_gameplay"));
        Assert.False(Application.hasQuit);
    }

    [Fact]
    public void menuExitQuits()
    {
        play("A", "E");
        Assert.True(Application.hasQuit);
        // Once quit, `play` runs no frame and returns false, which is what ends Main.
        Assert.False(Program.play(""));
    }

    [Fact]
    public void shiftKeysEaseTheCameraToThePlayAndMenuPoses()
    {
        // Ninety frames, three seconds, are many times the 0.3 s smoothing, so the pose is within
        // the 0.001 tolerance that Vector3 equality allows.
        play("A", "LeftShift", "90");
        CameraController controller = find<CameraController>();
        Transform camera = controller.mainCamera.transform;
        Assert.True(camera.position == controller.playPosition && camera.rotation.eulerAngles == controller.playRotation);
        play("RightShift", "90");
        Assert.True(camera.position == controller.menuPosition && camera.rotation.eulerAngles == controller.menuRotation);
    }

    [Fact]
    public void tapesAreRandomFromTheirLetterSetsWithPairsSpreadAndTheFirstKeyShown()
    {
        prototypeScript tapes = toGameplay();
        Assert.Equal(40, tapes.leftString.Length);
        Assert.All(tapes.leftString, c => Assert.Contains(c, tapes.possibleLeftLetters));
        Assert.All(tapes.rightString, c => Assert.Contains(c, tapes.possibleRightLetters));
        // With 40 letters and 4 pairs, the pairs fall on every tenth position: 0, 10, 20 and 30.
        Assert.Equal(new string(new[] { 0, 10, 20, 30 }.Select(i => tapes.rightString[i]).ToArray()), tapes.letterPairRight);
        KeyGenerator key = find<KeyGenerator>();
        Assert.Equal(tapes.leftString[0] + " " + tapes.rightString[0], key.firstLetter.text + " " + key.secondLetter.text);
        string[] tiles = tapes.leftTapeContainer.transform.Cast<Transform>().Select(t => t.GetComponent<Text>().text).ToArray();
        // The container's children are read in order: first one whose text is empty, then six
        // tiles holding letters 0 to 5.
        Assert.Equal(new[] { "" }.Concat(tapes.leftString.Take(6).Select(c => c.ToString())), tiles);
    }

    [Fact]
    public void correctLetterStepsThatTapeAndScores()
    {
        prototypeScript tapes = toGameplay();
        gameController game = find<gameController>();
        // The tape starts on a pair letter, where a single key does not score, so the tape is
        // spooled past it first.
        spoolUntil(() => !game.comboActive);
        int pos = tapes.getLeftPos();
        SpoolTurner roll = tapes.tapeLeft.GetComponent<SpoolTurner>();
        int step = roll.currentStep;
        // Starting at 0.5, the eased value must drop below 0.46, which shows the 0.05 easing even
        // after the small rise during the frame.
        meter(game.leftTensionMeter).currentTension = 0.5f;

        string hit = play(letter(tapes, true));
        Assert.Equal(pos + 1, tapes.getLeftPos());
        Assert.Equal(1, game.lettersHit);
        // A hit near a beat scores 10 × 2 = 20 and plays perfectSFX; the test accepts either case
        // because the beat's timing is not fixed here.
        Assert.Equal(game.perfectHits == 1 ? 20 : 10, game.score);
        Assert.Equal(game.perfectHits == 1, hit.Contains("sound perfectSFX"));
        Assert.Contains("sound correctSFXleft", hit);
        Assert.True(meter(game.leftTensionMeter).currentTension < 0.46f);
        Assert.Equal(step + 1, roll.currentStep);

        string after = play("60");
        // After two seconds, the tile for the hit letter is gone, and a new tile at child index
        // pos + 7 shows letter pos + 6; the first, empty child shifts the indices by one.
        Assert.Contains("leftTape/tile(Clone)#" + (pos + 1) + " gone", after);
        Assert.Contains("leftTape/tile(Clone)#" + (pos + 7) + " \"" + tapes.leftString[pos + 6] + "\"", after);
        // The roll's angle reads back in [0, 360), hence the target modulo 360.
        Assert.Equal(roll.targetRotation % 360, roll.transform.localEulerAngles.y, 0.1f);
        Assert.Equal(tapes.getLeftProgress(), roll.transform.localScale.x, 0.01f);
        // Ten points, shown as six spaced digits.
        Assert.Contains("points \"0 0 0 0 1 0\"", after);
    }

    [Fact]
    public void wrongLetterCountsAMissAndRaisesThatTension()
    {
        prototypeScript tapes = toGameplay();
        gameController game = find<gameController>();
        TensionMeter left = meter(game.leftTensionMeter);
        float before = left.currentTension;
        // The first letter of the set that differs from the tape's letter, so the press is always
        // wrong.
        string wrong = tapes.possibleLeftLetters.First(c => c != tapes.leftString[0]).ToString();

        Assert.Contains("sound wrongSFXleft", play(wrong));
        Assert.Equal(1, game.lettersMissed);
        Assert.Equal(0, tapes.getLeftPos());
        // A miss adds 0.1, so the rise must exceed 0.09 even after the frame's easing and growth.
        Assert.True(left.currentTension > before + 0.09f);
        play("10");
        // After ten frames the needle has settled at 10 + 90 × tension degrees.
        Assert.Equal(10 + 90 * left.currentTension, left.ObjectToRotate.transform.localRotation.eulerAngles.x, 0.1f);
    }

    [Fact]
    public void spaceFastForwardsBothTapesButNotLetterKeys()
    {
        prototypeScript tapes = toGameplay();
        gameController game = find<gameController>();
        meter(game.leftTensionMeter).currentTension = 0.5f;
        meter(game.rightTensionMeter).currentTension = 0.5f;

        // Space and a correct letter in the same frame step the tape without scoring the letter.
        // The three Space lines hold Space without release, so only the first is a new press: one
        // step and one spool sound.
        string spooled = play("Space " + letter(tapes, true), "Space", "Space");
        Assert.Equal(1, tapes.getLeftPos());
        Assert.Equal(tapes.getLeftPos(), tapes.getRightPos());
        Assert.Equal(0, game.lettersHit + game.lettersMissed);
        Assert.True(meter(game.leftTensionMeter).currentTension < 0.46f && meter(game.rightTensionMeter).currentTension < 0.46f);
        Assert.Single(Regex.Matches(spooled, "sound spool"));
    }

    [Fact]
    public void comboNeedsBothKeyLettersAndFlipsTheKeyOnFromTheLastPairToTheFirst()
    {
        prototypeScript tapes = toGameplay();
        gameController game = find<gameController>();
        KeyGenerator key = find<KeyGenerator>();
        // A negative window makes no hit perfect, so the combo scores exactly keyComboScore, 100.
        game.timingWindow = -1;
        // At the start of the round, the first pair is active, so the left screen has already
        // printed the highlight colour (1, 0.8, 0).
        Assert.Contains("leftScreen pos (-2.00, 2.00, 0.00) rot (0.00, 0.00, 0.00) scale (1.00, 1.00, 1.00) _EmissionColor (1.00, 0.80, 0.00, 1.00)", output.ToString());
        Assert.True(game.comboLightLeft.activeSelf && game.comboLightRight.activeSelf);
        meter(game.rightTensionMeter).currentTension = 0.5f;

        play(letter(tapes, true));
        Assert.Equal(0, game.combos + game.lettersHit);
        // The right letter completes the pair begun by the left one a frame earlier.
        string flip = play(letter(tapes, false));
        Assert.Equal(1, game.combos);
        Assert.Contains("sound comboSFX", flip);
        Assert.Contains("sound flipflap", flip);
        Assert.Contains("keyLeft Shuffle", flip);
        Assert.Equal(100, game.score);
        Assert.True(meter(game.rightTensionMeter).currentTension < 0.31f);
        // The key is blank just after the combo. Sixteen frames, just over the 0.5 s animation,
        // later it shows the second pair.
        Assert.Equal("", key.firstLetter.text);
        play("16");
        Assert.Equal(tapes.letterPairLeft[1] + " " + tapes.letterPairRight[1], key.firstLetter.text + " " + key.secondLetter.text);
        spoolUntil(() => tapes.getLeftPos() == 10);
        // The two letters are pressed 40 frames apart, more than the 30 frames of the one-second
        // comboWindow, so no second combo counts.
        play(letter(tapes, true), "40", letter(tapes, false));
        Assert.Equal(1, game.combos);

        // LeftControl is pressed twice, released in between so each press is new, and the tests
        // then expect key 3, the last pair.
        play("LeftControl", "", "LeftControl", "");
        Assert.Equal(3, key.currentKey);
        spoolUntil(() => tapes.getLeftPos() == 30);
        // Both letters in one frame complete the last pair's combo, which steps both tapes and
        // turns the key back to 0.
        play(letter(tapes, true) + " " + letter(tapes, false));
        Assert.Equal(2, game.combos);
        Assert.Equal(0, key.currentKey);
        Assert.Equal(31, tapes.getRightPos());
    }

    [Fact]
    public void tensionRisesTurnsTheNeedleSoundsTheAlarmAndBreaksTheTape()
    {
        prototypeScript tapes = toGameplay();
        gameController game = find<gameController>();
        TensionMeter left = meter(game.leftTensionMeter);
        float before = left.currentTension;
        play("30");
        // One second adds 1/60, because a full meter takes totalTensionTime, 60 seconds.
        Assert.Equal(1 / 60f, left.currentTension - before, 0.001f);
        Assert.Equal(10 + 90 * left.currentTension, left.ObjectToRotate.transform.localRotation.eulerAngles.x, 0.1f);

        left.currentTension = 0.69f;
        // The alarm starts at 0.7 tension; 0.69 stays silent.
        Assert.DoesNotContain("sound tapeAlarmSFX", play(""));
        left.currentTension = 0.7f;
        Assert.Contains("sound tapeAlarmSFX", play(""));
        left.currentTension = 1;
        // Full tension breaks the tape, and within 50 frames the summary animator prints
        // Opened=10.
        Assert.Contains("summary Opened=10", play("50"));
        Assert.True(game.tapeBreak);
        Assert.False(tapes.enabled);
    }

    [Fact]
    public void roundEndShowsTheSummaryAndTheEndKeysAndTakesNoMoreKeys()
    {
        prototypeScript tapes = toGameplay();
        gameController game = find<gameController>();
        RoundSummary summary = find<RoundSummary>();
        spoolUntil(() => !tapes.enabled);
        // Spooling stops at index 39, the last of the 40 letters, when the tape script turns off.
        Assert.Equal(39, tapes.getLeftPos());
        // A letter after the end changes neither the position nor the hit count.
        string end = play(letter(tapes, true), "120");
        Assert.Equal(39, tapes.getLeftPos());
        Assert.Equal(0, game.lettersHit);
        Assert.Contains("summary Opened=10", end);
        Assert.True(summary.transform.position == summary.targetPosition);
        Assert.Equal("0 0 0 F", summary.processed.text + " " + summary.cracked.text + " " + summary.total.text + " " + summary.rank.text);
        Assert.Contains("mappe/restart \"R: restart\"", output.ToString());
        // At the round end, the camera has moved up from the play height of 1.
        Assert.True(find<Camera>().transform.position.y > 1.1f);

        SpoolTurner roll = tapes.tapeRight.GetComponent<SpoolTurner>();
        int step = roll.currentStep;
        // UpArrow hides the summary and steps the right roll forward one step; DownArrow steps it
        // back.
        play("UpArrow", "60");
        Assert.True(summary.transform.position == summary.hiddenPosition);
        Assert.Equal(step + 1, roll.currentStep);
        play("DownArrow");
        Assert.Equal(step, roll.currentStep);
    }

    [Fact]
    public void endKeysRestartWithFreshScoresOrReturnToTheMenu()
    {
        toGameplay();
        gameController game = find<gameController>();
        game.score = 50;
        // A full left meter ends the round, which is what makes the R key count.
        meter(game.leftTensionMeter).currentTension = 1;
        play("");
        Assert.Contains("scene machine_gameplay", play("R"));
        // The restart builds a new scene, so a new controller appears with a score of 0.
        Assert.NotSame(game, find<gameController>());
        Assert.Equal(0, find<gameController>().score);
        // The right meter breaks this round, and M then loads the menu.
        meter(find<gameController>().rightTensionMeter).currentTension = 1;
        play("");
        Assert.Contains("scene machine_menu", play("M"));
    }

    [Fact]
    public void pointScreenEasesThePointsIntoSixSpacedDigits()
    {
        toGameplay();
        Assert.Equal("0 0 0 0 0 0", find<PointScreen>().pointField.text);
        // Sixty frames let the eased display settle at 100.
        play("RightArrow", "60");
        Assert.Equal("0 0 0 1 0 0", find<PointScreen>().pointField.text);
    }

    [Fact]
    public void metronomeTicksAndFlashesTheLightsWhichFadeUnlessConstant()
    {
        toGameplay();
        // 100 bpm is 5 beats in the 3 seconds of 90 frames; depending on the phase, 4 or 5 ticks
        // are printed.
        Assert.InRange(Regex.Matches(play("90"), "sound tick").Count, 4, 5);
        // Up to 20 frames are waited for a tick, so the light has just flashed.
        for (int i = 0; i < 20 && !play("").Contains("sound tick"); i++)
        {
        }
        LightBlinker blinker = find<metronome>().lights[0];
        float flashed = blinker.light.intensity;
        Assert.True(flashed > 0.9f);
        // Nine frames, 0.3 s, later the flash has faded below half.
        play("9");
        Assert.True(blinker.light.intensity < flashed / 2);
        blinker.constantLight = true;
        play("");
        Assert.Equal(1, blinker.light.intensity);
    }

    [Fact]
    public void callsForTheScenesWiringWork()
    {
        play("A");
        menuController menu = find<menuController>();
        menu.hideMenu();
        Assert.False(menu.menuCanvas.activeSelf);
        menu.showMenu();
        Assert.True(menu.menuCanvas.activeSelf);

        prototypeScript tapes = toGameplay();
        gameController game = find<gameController>();
        TensionMeter left = meter(game.leftTensionMeter);
        // A stopped machine prints no ticks, leaves the tension unchanged and ignores letters
        // until it is started again.
        game.stopMachine();
        float tension = left.currentTension;
        Assert.DoesNotContain("sound tick", play(letter(tapes, true), "30"));
        Assert.Equal(tension, left.currentTension);
        Assert.Equal(0, tapes.getLeftPos());
        game.startMachine();
        play(letter(tapes, true));
        Assert.Equal(1, tapes.getLeftPos());
        Assert.True(left.currentTension > tension);

        KeyGenerator key = find<KeyGenerator>();
        key.HideKey();
        Assert.Equal("", key.firstLetter.text + key.secondLetter.text);
        key.showKey();
        Assert.Equal(key.currentFirstLetter + "" + key.currentSecondLetter, key.firstLetter.text + key.secondLetter.text);

        // The fourth child of the left tape container.
        letterTile tile = tapes.leftTapeContainer.transform.Cast<Transform>().ElementAt(3).GetComponent<letterTile>();
        tile.swapColor();
        play("");
        Assert.Equal(tile.specialColor, tile.tileLetter.color);
        tile.swapColor();
        play("");
        Assert.Equal(tile.normalColor, tile.tileLetter.color);
        tile.toggleHighlight();
        play("");
        Assert.Equal(tile.highlightColor, tile.tileLetter.color);
    }

    [Fact]
    public void ranksFollowTheLimitsFromEToSs()
    {
        toGameplay();
        gameController game = find<gameController>();
        RoundSummary summary = find<RoundSummary>();
        // The pairs sit on both sides of the limits set in Program: 49 gives F, 50 gives E, 100
        // gives D, 399 gives B, 699 gives S and 700 gives SS.
        foreach ((float score, string rank) in new[] { (49f, "F"), (50f, "E"), (100f, "D"), (399f, "B"), (699f, "S"), (700f, "SS") })
        {
            game.score = score;
            summary.updateSummary();
            Assert.Equal(rank, summary.rank.text);
        }
    }

    [Fact]
    public void hitsWithinTheTimingWindowOfTheLastBeatScoreTimesTheMultiplier()
    {
        prototypeScript tapes = toGameplay();
        gameController game = find<gameController>();
        // A 1000-second window makes any hit perfect: 10 × 2 = 20.
        game.timingWindow = 1000;
        spoolUntil(() => !game.comboActive);
        Assert.Contains("sound perfectSFX", play(letter(tapes, true)));
        Assert.Equal(20, game.score);
        Assert.Equal(10, find<PointScreen>().points);

        // A negative window makes the next hit a plain 10, for a total of 30.
        game.timingWindow = -1;
        spoolUntil(() => !game.comboActive);
        Assert.DoesNotContain("sound perfectSFX", play(letter(tapes, false)));
        Assert.Equal(30, game.score);
    }

    [Fact]
    public void roundEndsOnlyOnTheLastLetterOrWhenEitherTapeBreaks()
    {
        prototypeScript tapes = toGameplay();
        // At position 38, the round still runs; it ends only on the last letter.
        spoolUntil(() => tapes.getLeftPos() == 38);
        play("");
        Assert.True(tapes.enabled);
        spoolUntil(() => !tapes.enabled);
        Assert.Equal(39, tapes.getLeftPos());
        RoundSummary summary = find<RoundSummary>();
        Assert.DoesNotContain("Opened=10", play("UpArrow", "60"));
        Assert.True(summary.transform.position == summary.hiddenPosition);

        play("R", "");
        tapes = find<prototypeScript>();
        TensionMeter right = meter(find<gameController>().rightTensionMeter);
        // At 0.99, one frame keeps the tape running; 30 frames add about 0.017 and break it.
        right.currentTension = 0.99f;
        play("");
        Assert.True(tapes.enabled);
        play("30");
        Assert.False(tapes.enabled);
    }
}
