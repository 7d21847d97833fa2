/*
 * Drives the Game scene as a player would. Each test resets saved prefs, score, login state and
 * reachability, loads the scene for a category, then advances frames through Host and clicks
 * buttons by name. It then checks panels, texts, coins, audio, saved progress and database
 * records. Play builds on Load by waiting for the game panel, and Answer picks a button from
 * correctAnswerNum. The tests share static state: PlayerPrefs, Data.Score, FB.IsLoggedIn and the
 * GameMusic object. That is why the assembly attribute turns off parallel runs and the constructor
 * clears this state before each test.
 */
using System.IO;
using System.Linq;
using Facebook.Unity;
using Firebase.Database;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as a player meets it, through ButtonController as the Game scene joins it, against the
/// stand-in server.
/// </summary>
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this reset runs before every test.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        Data.Score = 0;
        FB.IsLoggedIn = false;
        // One test switches reachability to NotReachable, so it is set back here to keep that from
        // carrying into the next test.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Removes a music object left from an earlier test, so its volume state does not carry
        // into this one.
        UnityEngine.Object.Destroy(GameObject.Find("GameMusic"));
    }

    private static ButtonController Load(int category)
    {
        // Texture1 is set so the start test can check that the disc image shows this exact
        // texture.
        GameController.choosedCategory = new CategoryItem(category, "", "", "", 0) { Texture1 = new Texture() };
        SceneManager.LoadScene("Game");
        return GameObject.Find("ButtonController").GetComponent<ButtonController>();
    }

    /// <summary>
    /// Runs frames until the first question shows, its whistle just started.
    /// </summary>
    private static ButtonController Play(int category)
    {
        ButtonController game = Load(category);
        // The loop is bounded at 50 frames; if the panel never shows, the controller is returned
        // anyway and the caller's asserts fail.
        Host.Frame();
        for (int i = 0; i < 50 && !game.GamePanel.activeSelf; i++)
        {
            Host.Frame();
        }

        return game;
    }

    private static void Answer(ButtonController game, bool right)
    {
        // correctAnswerNum is 1-based, so a value of 3 picks index 2. A wrong pick is the first
        // still-interactable other button, so it still works after a hint or an earlier wrong
        // answer disabled some of them.
        Button button = right
            ? game.AnswersButtonArray[game.correctAnswerNum - 1]
            : game.AnswersButtonArray.First(b => b.interactable && b != game.AnswersButtonArray[game.correctAnswerNum - 1]);
        // Host.Click reports whether the click took effect, and a click that was ignored fails the
        // test here.
        Assert.True(Host.Click(button.gameObject.name));
    }

    /// <summary>
    /// Tests expect this loop volume to be 0 while a clip plays and 0.1 once the clip has ended.
    /// </summary>
    private static float Volume => GameObject.Find("GameMusic").GetComponent<Singleton>().audioLoop.volume;

    /// <summary>
    /// Blocks on the read and yields null when nothing is stored under that user's score.
    /// </summary>
    private static object Record(string userId) => FirebaseDatabase.DefaultInstance.RootReference.Child("users")
        .Child(userId).Child("score").GetValueAsync().Result.Value;

    /// <summary>
    /// The level-complete panel instead of the game, one trophy, and category 1's progress back to 0.
    /// </summary>
    private static void AssertLevelComplete(ButtonController game)
    {
        Assert.True(game.LevelComplete.activeSelf);
        Assert.False(game.GamePanel.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("userCup"));
        // The default of -1 makes a missing key fail the check instead of passing as 0.
        Assert.Equal(0, PlayerPrefs.GetInt("1", -1));
    }

    [Fact]
    public void StartLoadsTheListAndAudioThenShowsQuestionOne()
    {
        ButtonController game = Load(1);
        // Two frames are not enough for the list and audio, so loading still shows.
        Host.Run(2);
        Assert.True(game.loadingPanel.activeSelf);
        Assert.False(game.GamePanel.activeSelf);

        game = Play(1);
        Assert.False(game.loadingPanel.activeSelf);
        Assert.Equal(new[] { "Morning Song", "River Waltz", "Old Town", "Blue Hills" }, game.ButtonTextArray.Select(t => t.text));
        // Four distinct heights show the answer buttons are laid out without overlapping.
        Assert.Equal(4, game.AnswersButtonArray.Select(b => b.transform.position.y).Distinct().Count());
        AudioSource audio = game.GetComponent<AudioSource>();
        Assert.True(audio.isPlaying);
        Assert.EndsWith("1-1-whistle.wav", audio.clip.name);
        Assert.Equal("სტვენა 1/5", game.currentLevelText.text);
        Assert.Equal("0", game.ScoreText.text);
        Assert.Same(GameController.choosedCategory.Texture1, game.disc_img.texture);
        // Five more frames let the later questions' clips finish downloading in the background;
        // index 4 is the fifth question.
        Host.Run(5);
        Assert.NotNull(game.AllQuestion[4].whistleAudio1);
    }

    [Fact]
    public void RightAnswerPlaysTheSongSavesProgressAndBringsFiveCoins()
    {
        ButtonController game = Play(1);
        Answer(game, true);
        Assert.EndsWith("1-1-music.wav", game.GetComponent<AudioSource>().clip.name);
        // Progress is saved under the category id as the key.
        Assert.Equal(1, PlayerPrefs.GetInt("1"));
        Assert.True(game.correctAnswerPanel.activeSelf);
        // Next stays hidden until the coins have been counted, which takes up to 60 frames.
        Assert.False(game.NextButtonObj.activeSelf);
        Host.Run(60);
        Assert.Equal(5, Data.Score);
        Assert.True(game.NextButtonObj.activeSelf);
    }

    [Fact]
    public void WrongAnswerCostsTenNeverBelowZero()
    {
        // Starting at 15, a wrong answer costing 10 leaves 5.
        Data.Score = 15;
        ButtonController game = Play(1);
        Answer(game, false);
        Button wrong = game.AnswersButtonArray.First(b => !b.interactable);
        Assert.Equal(Color.black, wrong.GetComponent<Image>().color);
        Assert.Equal("5", game.ScoreText.text);
        Assert.True(game.GetComponent<AudioSource>().isPlaying);
        Assert.False(game.EmptyCoinPanel.activeSelf);
        // The coin effect spawned on a wrong answer is gone within 40 frames.
        Assert.NotNull(GameObject.Find("IncorrCoin(Clone)"));
        Host.Run(40);
        Assert.Null(GameObject.Find("IncorrCoin(Clone)"));

        // A second wrong answer from 5 would give -5, but the score stops at 0. The saved score
        // also becomes 0, the empty-coin panel opens and playback stops.
        game.PlayMusicWhistle();
        Answer(game, false);
        Assert.Equal(0, Data.Score);
        Assert.Equal(0, PlayerPrefs.GetInt("score", -1));
        Assert.True(game.EmptyCoinPanel.activeSelf);
        Assert.False(game.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void NextShowsTheNextQuestionUntilTheCategoryIsComplete()
    {
        ButtonController game = Play(1);
        for (int question = 1; question <= 5; question++)
        {
            Assert.Equal("სტვენა " + question + "/5", game.currentLevelText.text);
            // The buttons show the question's own answer list in order.
            Assert.Equal(game.AllQuestion[question - 1].AnswersArray1, game.ButtonTextArray.Select(t => t.text));
            Answer(game, true);
            Host.Run(60);
            Assert.True(Host.Click("Next"));
            Assert.False(game.correctAnswerPanel.activeSelf);
        }

        AssertLevelComplete(game);

        // Next while the previous question's background download is still under way.
        game = Load(1);
        Host.Run(2);
        // Adds a sixth entry while the background downloads are running, then checks that the
        // fifth question still ends up with its own clips.
        game.AllQuestion.Add(new QuestionModel("", 5, GameServer.Url + "2-1-music.wav", GameServer.Url + "2-1-whistle.wav", new string[4], 1));
        Host.Run(8);
        Answer(game, true);
        game.NextButton();
        Host.Run(3);
        Assert.EndsWith("1-5-music.wav", game.AllQuestion[4].musicAudio1.name);
        Assert.EndsWith("1-5-whistle.wav", game.AllQuestion[4].whistleAudio1.name);
    }

    [Fact]
    public void SavedProgressStartsAtTheNextQuestionOrCompletesTheCategory()
    {
        // Saved progress of 2 starts the game at the third question, yet the label still counts it
        // as 1 of 5.
        PlayerPrefs.SetInt("1", 2);
        ButtonController game = Play(1);
        Assert.Equal("Summer Rain", game.ButtonTextArray[1].text);
        Assert.Equal("სტვენა 1/5", game.currentLevelText.text);

        // A saved 5 means all five questions are done, so loading goes straight to level complete.
        PlayerPrefs.SetInt("1", 5);
        game = Load(1);
        Host.Run(3);
        AssertLevelComplete(game);
    }

    [Fact]
    public void ServerFaultsAreTriedOnceMoreThenShowTheErrorPanel()
    {
        ButtonController game = Load(1);
        // One frame with a bad URL makes the first request fail. Restoring the URL lets the retry
        // succeed and the game start.
        game.serverUrl = GameServer.Url + "missing/";
        Host.Run(1);
        game.serverUrl = GameServer.Url;
        Host.Run(20);
        Assert.True(game.GamePanel.activeSelf);

        game = Load(1);
        // With the URL still bad, the retry fails too and the error panel opens.
        game.serverUrl = GameServer.Url + "missing/";
        Host.Run(3);
        Assert.True(game.ErrorPanel.activeSelf);
        Assert.True(Host.Click("TryAgain"));
        Assert.True(Play(1).GamePanel.activeSelf);

        game = Load(1);
        Host.Run(2);
        // A missing music file for the fifth question shows the error panel over a game that is
        // already running.
        game.AllQuestion[4] = new QuestionModel("", 4, GameServer.Url + "missing.wav", "", new string[4], 1);
        Host.Run(20);
        Assert.True(game.GamePanel.activeSelf);
        Assert.True(game.ErrorPanel.activeSelf);

        game = Load(1);
        Host.Run(2);
        // A missing whistle file for the second question keeps the game panel from opening.
        game.AllQuestion[1] = new QuestionModel("", 1, GameServer.Url + "1-2-music.wav", GameServer.Url + "missing.wav", new string[4], 1);
        Host.Run(20);
        Assert.False(game.GamePanel.activeSelf);
        Assert.True(game.ErrorPanel.activeSelf);

        Application.internetReachability = NetworkReachability.NotReachable;
        game = Load(1);
        Host.Run(3);
        Assert.True(game.ErrorPanel.activeSelf);

        // Loading category 3 leaves no ButtonController in the scene after three frames.
        Load(3);
        Host.Run(3);
        Assert.Null(GameObject.Find("ButtonController"));
    }

    [Fact]
    public void RewardedAdsGiveHalfReplayAndCoins()
    {
        ButtonController game = Play(1);
        // The first whistle has ended by now, so the music is back at 0.1.
        Host.Run(30);
        Assert.True(Host.Click("Half"));
        // Half mutes the music at once, and it returns on the next frame.
        Assert.Equal(0, Volume);
        Host.Run(1);
        Assert.Equal(0.1f, Volume);
        Assert.False(game.halfAnswers.interactable);
        // Each pass re-enables all buttons and calls videoShowed again. Every time, exactly two
        // buttons are disabled and the correct one stays enabled.
        for (int i = 0; i < 20; i++)
        {
            Assert.True(game.AnswersButtonArray[game.correctAnswerNum - 1].interactable);
            Assert.Equal(2, game.AnswersButtonArray.Count(b => !b.interactable));
            foreach (Button button in game.AnswersButtonArray)
            {
                button.interactable = true;
            }

            game.videoShowed("half");
        }

        Assert.True(Host.Click("Replay"));
        Host.Run(1);
        // Replay works once and then disables itself, muting the music while the clip plays.
        Assert.False(game.MusicRePlayButton.interactable);
        Assert.True(game.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(0, Volume);

        // The score is 0 here, so a wrong answer opens the empty-coin panel. Watching the ad then
        // brings 10 coins within 120 frames.
        Answer(game, false);
        Assert.True(game.EmptyCoinPanel.activeSelf);
        Assert.True(Host.Click("WatchAd"));
        Host.Run(120);
        Assert.False(game.EmptyCoinPanel.activeSelf);
        Assert.Equal(10, Data.Score);
    }

    [Fact]
    public void LeaderboardGetsTheScoreOfASignedInPlayer()
    {
        FB.IsLoggedIn = true;
        PlayerPrefs.SetString("user_id", "8");
        ButtonController game = Play(1);
        Answer(game, true);
        // After 45 frames the coins are still counting at 4 and nothing has been written. After 20
        // more frames the record reads the string 5.
        Host.Run(45);
        Assert.Equal(4, Data.Score);
        Assert.Null(Record("8"));
        Host.Run(20);
        Assert.Equal("5", Record("8"));
        // A wrong answer writes the reduced score of 0 right away.
        Answer(game, false);
        Assert.Equal("0", Record("8"));

        // Loading a completed category writes the current score of 7.
        Data.Score = 7;
        PlayerPrefs.SetInt("1", 5);
        Load(1);
        Host.Run(3);
        Assert.Equal("7", Record("8"));

        // A signed-out player gets no record.
        FB.IsLoggedIn = false;
        PlayerPrefs.SetString("user_id", "9");
        Answer(Play(1), false);
        Assert.Null(Record("9"));
    }

    [Fact]
    public void SoundButtonTogglesTheMusicAndWaitsForTheClip()
    {
        ButtonController game = Play(1);
        Assert.Equal(0, Volume);
        // Sound ignores clicks while the whistle plays and works once the music is back at 0.1.
        Assert.False(Host.Click("Sound"));
        Host.Run(30);
        Assert.Equal(0.1f, Volume);
        Assert.True(Host.Click("Sound"));
        Assert.Equal(0, Volume);
        Assert.Same(game.SoundOff, game.AudioImage.sprite);
        Assert.True(Host.Click("Sound"));
        Assert.Equal(0.1f, Volume);
        Assert.Same(game.SoundOn, game.AudioImage.sprite);
    }

    [Fact]
    public void ShareStartsOneChooserWithTheScreenshot()
    {
        Play(1);
        File.Delete(Path.Combine(Application.persistentDataPath, "screenshot.png"));
        AndroidJavaObject.startedActivity = null;
        Assert.True(Host.Click("Share"));
        Host.Run(20);
        string share = AndroidJavaObject.startedActivity.ToString();
        Assert.Contains("EXTRA_STREAM, parse(file://" + Path.Combine(Application.persistentDataPath, "screenshot.png"), share);
        Assert.Contains("EXTRA_TEXT, Can YOU beat my score?", share);
        Assert.Contains("setType(image/png), Share your new score", share);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "screenshot.png")));

        // A second Share about twenty frames after the first starts no chooser, while one sixty
        // frames later does.
        AndroidJavaObject.startedActivity = null;
        Host.Click("Share");
        Host.Run(20);
        Assert.Null(AndroidJavaObject.startedActivity);
        Host.Run(40);
        Host.Click("Share");
        Host.Run(20);
        Assert.NotNull(AndroidJavaObject.startedActivity);
    }

    [Fact]
    public void MenuLeavesTheGameAndReloadStartsItAgain()
    {
        Play(1);
        Assert.True(Host.Click("Menu"));
        Assert.Null(GameObject.Find("ButtonController"));
        // Leaving for the menu puts the music back at 0.1.
        Assert.Equal(0.1f, Volume);

        // Category 2 with saved progress 2 reloads into a new controller whose third question
        // shows first.
        PlayerPrefs.SetInt("2", 2);
        ButtonController game = Load(2);
        Host.Run(3);
        Assert.True(Host.Click("Reload"));
        Assert.NotSame(game, GameObject.Find("ButtonController").GetComponent<ButtonController>());
        Assert.Equal("Old Friends", Play(2).ButtonTextArray[0].text);
    }

    [Fact]
    public void SpaceShufflesTheAnswersPositions()
    {
        ButtonController game = Play(1);
        float[] start = game.AnswersButtonArray.Select(b => b.transform.position.y).ToArray();
        bool moved = false;
        for (int i = 0; i < 10; i++)
        {
            Host.Press(KeyCode.Space);
            Host.Frame();
            float[] now = game.AnswersButtonArray.Select(b => b.transform.position.y).ToArray();
            // Each press only reorders the same set of heights, and at least one of ten presses
            // has to move something.
            Assert.Equal(start.OrderBy(y => y), now.OrderBy(y => y));
            moved |= !start.SequenceEqual(now);
        }

        Assert.True(moved);
    }

    [Fact]
    public void PlayMusicWhistlePlaysTheClipAndShowsReplay()
    {
        ButtonController game = Play(1);
        // The play button is hidden once the first whistle has started.
        Assert.False(game.MusicPlayButton.gameObject.activeSelf);
        Host.Run(30);
        Assert.Equal(0.1f, Volume);
        game.PlayMusicWhistle();
        Assert.True(game.GetComponent<AudioSource>().isPlaying);
        // Playing a clip mutes the music and swaps the play button for replay.
        Assert.Equal(0, Volume);
        Assert.False(game.MusicPlayButton.gameObject.activeSelf);
        Assert.True(game.MusicRePlayButton.gameObject.activeSelf);
    }
}
