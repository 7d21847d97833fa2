/*
 * Runs one quiz round for the chosen category. It fetches the category's question list from the
 * server, downloads each question's whistle and music clips a few questions ahead of play, and
 * shows four answers at shuffled positions. Progress is kept in PlayerPrefs under the category id,
 * so a round resumes at the saved question and resets to 0 once every question is answered. A
 * correct answer plays the music clip and starts a FixedUpdate loop that spawns coins, which fly
 * to the score and call scoreController(1) one at a time. A wrong answer costs 10 points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Expects an AdManager and an AudioSource on the same GameObject, and a scene object named
/// GameMusic carrying a Singleton; Start looks up all three.
/// </summary>
public class ButtonController : MonoBehaviour
{
    public List<QuestionModel> AllQuestion = new List<QuestionModel>();

    public GameObject LevelComplete, EmptyCoinPanel, GamePanel, loadingPanel, ErrorPanel,
        correctAnswerPanel;

    public Transform coinPanel;
    public RawImage disc_img, cat_name_img;
    public Slider LoadignSlider;
    public int correctAnswerNum;

    public Text[] ButtonTextArray;
    public Button MusicPlayButton, MusicRePlayButton;

    public Button[] AnswersButtonArray;
    public Button halfAnswers;
    public Text currentLevelText, MusicNameText;
    public GameObject Coin;

    public GameObject NextButtonObj;

    public GameObject IncorrCoin;
    public Transform coinsPos;

    private GameObject CoinObj;

    private string currentAudioUrl = "";
    public GameObject Canvas;
    private int counter = 0;

    /// <summary>
    /// Stays -1 until setNewAnswer reads the saved progress index.
    /// </summary>
    private int currentIndex = -1;
    private int currentSkipIndex = -1;

    public Image AudioImage;
    public Sprite SoundOn;
    public Sprite SoundOff;

    /// <summary>
    /// Set when a clip starts while sound is on and the background music has been muted for it;
    /// Update clears it and restores volume 0.1 once the clip stops.
    /// </summary>
    private bool audioIsPlaying = false;
    private QuestionModel currentQuestion;
    private AudioSource audio;
    private int catId;

    /// <summary>
    /// startGenerateCoin and startGenerateCoinAd switch on coin spawning in FixedUpdate, and both
    /// streams share the counter field.
    /// </summary>
    private bool startMusicCounter,playWhistle, startLoadAudio, startGenerateCoin, startGenerateCoinAd;

    private AdManager adManager;

    /// <summary>
    /// preloadCount counts extra questions preloaded at startup; correctAns drives the "n/total"
    /// level label.
    /// </summary>
    private int correctAns = 0, preloadCount = 0, QuestionsStartCount, startCounter;

    public Text ScoreText;

    /// <summary>
    /// Denominator of the level label, set to the full question count once the list loads.
    /// </summary>
    private int startSize;

    /// <summary>
    /// Scratch lists for randomButtonPositions; each shuffle empties both of them again.
    /// </summary>
    private List<Vector2> startButtonPosition = new List<Vector2>();
    private List<Vector2> startButtonPositionRandom = new List<Vector2>();

    private Singleton singleton;
    public SampleScript firebase;

    /// <summary>
    /// Base address of the game's server; GetText reads the category's question list from it.
    /// </summary>
    public string serverUrl = "https://calreto.example/app/";

    /// <summary>
    /// downloadIndex is the furthest question whose audio download has been started, ahead of
    /// currentIndex.
    /// </summary>
    int randomNumber, downloadIndex = 0;
    /// <summary>
    /// Shared by GetText, DownloadData and DownloadOnlyOne: the first failure retries once, a
    /// second consecutive failure shows ErrorPanel, and any success resets it.
    /// </summary>
    bool tryAgain = false;

    /// <summary>
    /// Counts single-coin gains; when it reaches 5, scoreController writes the score through
    /// firebase.writeNewUser and resets it.
    /// </summary>
    private int coinsSinceWrite;

    private void Awake()
    {
        // Read in Awake so catId is set before Start uses it in the request URL and as the
        // PlayerPrefs progress key.
        catId = GameController.choosedCategory.Cat_id;
    }

    // Start is called before the first frame update
    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        singleton = GameObject.Find("GameMusic").GetComponent<Singleton>();

        // Zero only refreshes the score label from Data.Score.
        scoreController(0);

        adManager = GetComponent<AdManager>();
        audio = GetComponent<AudioSource>();

        // The coroutine runs until its request yields, so the panel setup below still completes
        // before any response is handled.
        StartCoroutine(GetText());

        loadingPanel.SetActive(true);
        GamePanel.SetActive(false);
        ErrorPanel.SetActive(false);
        EmptyCoinPanel.SetActive(false);
        correctAnswerPanel.SetActive(false);
        LevelComplete.SetActive(false);

        disc_img.texture = GameController.choosedCategory.Texture1;
        cat_name_img.texture = GameController.choosedCategory.TextureName1;

        MusicPlayButton.gameObject.SetActive(false);
        MusicRePlayButton.gameObject.SetActive(true);


        randomButtonPositions();

        // The sprite is used throughout as the "sound on" flag, so it is initialised from the
        // current background volume.
        if (singleton.audioLoop.volume == 0)
        {
            AudioImage.sprite = SoundOff;
        }
        else
        {
            AudioImage.sprite = SoundOn;
        }
    }

    /// <summary>
    /// Shuffles the answer buttons among the positions they already occupy. It collects the current
    /// positions, moves them into startButtonPositionRandom in random order, then pops from the end
    /// of that list onto each button, so the set of slots stays the same and only the
    /// button-to-slot mapping changes.
    /// </summary>
    private void randomButtonPositions()
    {
        print("random answers - " + startButtonPosition.Count);
        //set all elements from buttons to startButtonPosition
        for (int i = 0; i < AnswersButtonArray.Length; i++)
        {
            startButtonPosition.Add(AnswersButtonArray[i].transform.position);
        }

        print("random startButtonPosition - " + startButtonPosition.Count);
        //put all elements of startButtonPosition to startButtonPositionRandom
        while (startButtonPosition.Count > 0)
        {
            // The int overload excludes its upper bound, so the index is 0..Count-1; with 4
            // positions the picks come from 4, then 3, 2 and 1 entries.
            randomNumber = UnityEngine.Random.Range(0, startButtonPosition.Count);
            startButtonPositionRandom.Add(startButtonPosition[randomNumber]);
            startButtonPosition.RemoveAt(randomNumber);
        }

        //set positions to buttons
        for (int i = 0; i < AnswersButtonArray.Length; i++)
        {
            AnswersButtonArray[i].transform.position = startButtonPositionRandom[startButtonPositionRandom.Count - 1];
            startButtonPositionRandom.RemoveAt(startButtonPositionRandom.Count - 1);
        }
    }

    /// <summary>
    /// Replays whatever clip the AudioSource currently holds and mutes the background music while
    /// it plays.
    /// </summary>
    public void PlayMusicWhistle()
    {
        MusicPlayButton.gameObject.SetActive(false);
        MusicRePlayButton.gameObject.SetActive(true);


        audio.Play();
        // The sound toggle stays locked while a clip plays; Update unlocks it when the AudioSource
        // stops.
        AudioImage.GetComponent<Button>().interactable = false;

        if (AudioImage.sprite == SoundOn)
        {
            singleton.setAudioVolume(0);
            audioIsPlaying = true;
        }
    }

    /// <summary>
    /// Requests the category's questions as a JSON array. Each element becomes a QuestionModel
    /// whose id is its array index, and downloading then starts at the saved progress index.
    /// </summary>
    IEnumerator GetText()
    {
        var www = UnityWebRequest.Get(serverUrl + "musicItems.php?cat_id=" + catId);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            if (tryAgain)
            {
                ErrorPanel.SetActive(true);
            }
            else
            {
                tryAgain = true;
                StartCoroutine(GetText());
            }
        }
        else
        {
            tryAgain = false;
            // The exact text "[]" means the category has no questions, and the player is sent back
            // to the menu.
            if (www.downloadHandler.text == "[]")
            {
                GoToMenu();
            }
            else
            {
                JSONNode N = JSON.Parse(www.downloadHandler.text);
                for (int i = 0; i < N.Count; i++)
                {
                    JSONNode json = N[i];
                    string music_name = json["music_name"].Value;
                    string track_mus_url = json["track_mus_url"].Value;

                    string track_whistle_url = json["track_whistle_url"].Value;
                    string track_answer_1 = json["track_answer_1"].Value;
                    string track_answer_2 = json["track_answer_2"].Value;
                    string track_answer_3 = json["track_answer_3"].Value;
                    string track_answer_4 = json["track_answer_4"].Value;
                    // This number is 1-based: ButtonClick compares it with the clicked button
                    // number and uses it minus 1 as an array index.
                    int track_correct_num = json["track_correct_num"].AsInt;

                    AllQuestion.Add(new QuestionModel(music_name, i, track_mus_url, track_whistle_url,
                        new[] {track_answer_1, track_answer_2, track_answer_3, track_answer_4}, track_correct_num));
                }

                if (N.Count > 0)
                {
                    QuestionsStartCount = AllQuestion.Count;
                    startSize = AllQuestion.Count;
                    LoadignSlider.minValue = 0;
                    // Each successful DownloadData step adds 1 to the slider.
                    LoadignSlider.maxValue = 6;
                    // Saved progress for this category; preloading starts at this question rather
                    // than at 0.
                    downloadIndex = PlayerPrefs.GetInt(catId.ToString(), 0);
                    if (downloadIndex < AllQuestion.Count)
                    {
                        StartCoroutine(DownloadData(AllQuestion[downloadIndex].WhistleUrl, "w", downloadIndex));
                    }
                    else
                    {
                        // Saved progress is already past the last question, so the round counts as
                        // complete: a cup is added, the score is written if logged in, and
                        // progress resets to 0 for the next visit.
                        LevelComplete.SetActive(true);
                        PlayerPrefs.SetInt("userCup", PlayerPrefs.GetInt("userCup", 0) + 1);
                        if (FB.IsLoggedIn && PlayerPrefs.GetString("user_id") != "noID")
                        {
                            firebase.writeNewUser(PlayerPrefs.GetString("user_id"), PlayerPrefs.GetString("user_name"),
                                PlayerPrefs.GetString("user_email"), Data.Score.ToString());
                        }

                        PlayerPrefs.SetInt(catId.ToString(), 0);
                        GamePanel.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chains downloads: each whistle ("w") is followed by its music ("m"), then by the next
    /// question, until preloadCount reaches 3 or the list ends.
    /// </summary>
    IEnumerator DownloadData(string url, string type, int index)
    {
        // The reachability check runs before a request is made, and the same single-retry rule
        // applies here.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (tryAgain)
            {
                ErrorPanel.SetActive(true);
            }
            else
            {
                tryAgain = true;
                StartCoroutine(DownloadData(url, type, index));
            }
        }
        else
        {
            // The legacy WWW request is disposed when the using block ends, after its clip has
            // been taken.
            using (var www = new WWW(url))
            {
                yield return www;
                if (www.error != null)
                {
                    if (tryAgain)
                    {
                        ErrorPanel.SetActive(true);
                    }
                    else
                    {
                        tryAgain = true;
                        StartCoroutine(DownloadData(url, type, index));
                    }

                    // Ends this attempt so a failed response is never read as a clip.
                    yield break;
                }

                tryAgain = false;
                if (type == "w")
                {
                    AllQuestion[index].whistleAudio1 = www.GetAudioClip();
                    // Follows downloadIndex, not index; the two match because downloadIndex changes
                    // only after a music step.
                    StartCoroutine(DownloadData(AllQuestion[downloadIndex].MusicUrl1, "m", downloadIndex));
                }
                else if(type == "m")
                {
                    AllQuestion[index].musicAudio1 = www.GetAudioClip();
                    // Example: start at 0, preloadCount goes 0→3, so questions 0..3 are loaded
                    // before play starts.
                    if (preloadCount < 3 && downloadIndex < AllQuestion.Count - 1)
                    {
                        preloadCount++;
                        downloadIndex++;
                        StartCoroutine(DownloadData(AllQuestion[downloadIndex].WhistleUrl, "w", downloadIndex));
                    }
                    else
                    {
                        // Preloading has finished, so the first question is shown and the loading
                        // panel is swapped for the game panel.
                        setNewAnswer();
                        GamePanel.SetActive(true);
                        loadingPanel.SetActive(false);
                    }
                }

                LoadignSlider.value += 1;
            }
        }
    }

    /// <summary>
    /// Downloads one question in the background during play, first its music and then its whistle,
    /// with the same single-retry rule; a success also hides ErrorPanel.
    /// </summary>
    IEnumerator DownloadOnlyOne(string url, string type, int index)
    {
        using (var www = new WWW(url))
        {
            yield return www;
            if (www.error != null)
            {
                if (tryAgain)
                {
                    ErrorPanel.SetActive(true);
                }
                else
                {
                    tryAgain = true;
                    StartCoroutine(DownloadOnlyOne(url, type, index));
                }
            }
            else
            {
                tryAgain = false;
                ErrorPanel.SetActive(false);
                if (type == "m")
                {
                    AllQuestion[index].musicAudio1 = www.GetAudioClip();
                    StartCoroutine(DownloadOnlyOne(AllQuestion[index].WhistleUrl, "w", index));
                }
                else if(type == "w")
                {
                    AllQuestion[index].whistleAudio1 = www.GetAudioClip();
                }
            }
        }
    }

    /// <summary>
    /// Shows the question at the saved progress index, plays its whistle and starts downloading one
    /// more question beyond downloadIndex so clips stay ahead of play. When the index is past the
    /// end, or the list is empty, it ends the round: answers are hidden, LevelComplete is shown, a
    /// cup is added, the score is written if logged in and progress resets to 0.
    /// </summary>
    private void setNewAnswer()
    {
        if (AllQuestion.Count > 0)
        {
            // Re-read from PlayerPrefs, which ButtonClick advances on each correct answer, so the
            // shown question follows the saved progress.
            currentIndex = PlayerPrefs.GetInt(catId.ToString(), 0);
            if (currentIndex < AllQuestion.Count) // there is more Questions
            {
                currentQuestion = AllQuestion[currentIndex];


                correctAnswerNum = currentQuestion.CorrectAnswerNum;
                MusicNameText.text = currentQuestion.MusicName1;
                setButtonTexts(currentQuestion.AnswersArray1);
                halfAnswers.interactable = true;
                audio.clip = currentQuestion.whistleAudio1;
                audio.Play();
                AudioImage.GetComponent<Button>().interactable = false;

                    if (AudioImage.sprite == SoundOn)
                    {
                        singleton.setAudioVolume(0);
                        audioIsPlaying = true;
                    }

                    MusicRePlayButton.gameObject.SetActive(true);

                    // correctAns counts correct answers since the scene loaded; after 2 correct
                    // answers in a 10-question category the label ends in "3/10".
                    currentLevelText.text = "სტვენა " + (correctAns + 1) + "/" + startSize;

                    // downloadIndex stops at the last index, so no download is started beyond the
                    // list.
                    if (AllQuestion.Count > 0 && downloadIndex < AllQuestion.Count - 1)
                    {
                        ++downloadIndex;
                        StartCoroutine(DownloadOnlyOne(AllQuestion[downloadIndex].MusicUrl1, "m", downloadIndex));
                    }
            }
            else
            {
                // ButtonTextArray.Length indexes AnswersButtonArray here, so both arrays must have
                // the same length.
                for (int i = 0; i < ButtonTextArray.Length; i++)
                {
                    AnswersButtonArray[i].gameObject.SetActive(false);
                }

                audio.Stop();
                LevelComplete.SetActive(true);
                PlayerPrefs.SetInt("userCup", PlayerPrefs.GetInt("userCup", 0) + 1);
                if (FB.IsLoggedIn && PlayerPrefs.GetString("user_id") != "noID")
                {
                    firebase.writeNewUser(PlayerPrefs.GetString("user_id"), PlayerPrefs.GetString("user_name"),
                        PlayerPrefs.GetString("user_email"), Data.Score.ToString());
                }

                PlayerPrefs.SetInt(catId.ToString(), 0);
                GamePanel.SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < ButtonTextArray.Length; i++)
            {
                AnswersButtonArray[i].gameObject.SetActive(false);
            }

            audio.Stop();
            LevelComplete.SetActive(true);
            PlayerPrefs.SetInt("userCup", PlayerPrefs.GetInt("userCup", 0) + 1);
            if (FB.IsLoggedIn && PlayerPrefs.GetString("user_id") != "noID")
            {
                firebase.writeNewUser(PlayerPrefs.GetString("user_id"), PlayerPrefs.GetString("user_name"),
                    PlayerPrefs.GetString("user_email"), Data.Score.ToString());
            }

            PlayerPrefs.SetInt(catId.ToString(), 0);
            GamePanel.SetActive(false);
        }
    }

    /// <summary>
    /// The passed array needs at least ButtonTextArray.Length entries; GetText always builds four.
    /// Each button is re-enabled and turned white again, undoing the black marking from the
    /// previous question or from the half hint.
    /// </summary>
    private void setButtonTexts(String[] StringTextArray)
    {
        for (int i = 0; i < ButtonTextArray.Length; i++)
        {
            ButtonTextArray[i].text = StringTextArray[i];

            AnswersButtonArray[i].interactable = true;
            AnswersButtonArray[i].GetComponent<Image>().color = Color.white;
        }

        randomButtonPositions();
    }

    /// <summary>
    /// buttonNum is 1-based and matches correctAnswerNum. A right answer plays the music clip,
    /// saves progress and starts the coin animation; a wrong one blacks out that button, shows a
    /// falling coin and takes 10 points.
    /// </summary>
    public void ButtonClick(int buttonNum)
    {
        if (AllQuestion.Count > 0)
        {
            if (buttonNum == correctAnswerNum)
            {
                if (audio.isPlaying)
                {
                    audio.Stop();
                }

                audio.clip = currentQuestion.musicAudio1;
                audio.Play();
                AudioImage.GetComponent<Button>().interactable = false;

                if (AudioImage.sprite == SoundOn)
                {
                    singleton.setAudioVolume(0);
                    audioIsPlaying = true;
                }

                correctAns++;

                // Saved before NextButton calls setNewAnswer, which reads this value to pick the
                // next question; a relaunch also resumes here.
                PlayerPrefs.SetInt(catId.ToString(), currentIndex + 1);
                // Hidden until FixedUpdate's coin stream reaches 50 ticks and shows it again.
                NextButtonObj.SetActive(false);

                if (singleton.audioLoop.volume > 0)
                {
                    if (singleton.audioLoop.isPlaying || singleton.audioStart.isPlaying)
                    {
                        singleton.setAudioVolume(0f);
                    }
                }

                correctAnswerPanel.SetActive(true);
                // Marks the chosen button black and disables it.
                AnswersButtonArray[buttonNum - 1].interactable = false;
                AnswersButtonArray[buttonNum - 1].GetComponent<Image>().color = Color.black;
                startGenerateCoin = true;
            }
            else
            {
                AnswersButtonArray[buttonNum - 1].interactable = false;
                AnswersButtonArray[buttonNum - 1].GetComponent<Image>().color = Color.black;
                CoinObj = Instantiate(IncorrCoin, coinsPos.position, Quaternion.identity);
                CoinObj.transform.SetParent(Canvas.transform);
                CoinObj.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

                // For example, a score of 5 becomes -5, and scoreController clamps it to 0 and
                // shows EmptyCoinPanel.
                scoreController(-10);
            }
        }
        else
        {
            LevelComplete.SetActive(true);
            PlayerPrefs.SetInt("userCup", PlayerPrefs.GetInt("userCup", 0) + 1);
            if (FB.IsLoggedIn && PlayerPrefs.GetString("user_id") != "noID")
            {
                firebase.writeNewUser(PlayerPrefs.GetString("user_id"), PlayerPrefs.GetString("user_name"),
                    PlayerPrefs.GetString("user_email"), Data.Score.ToString());
            }

            PlayerPrefs.SetInt(catId.ToString(), 0);
            GamePanel.SetActive(false);
        }
    }

    /// <summary>
    /// Restores the background volume to 0.1 only when sound is on and neither background source is
    /// playing, then closes the answer panel and loads the next question.
    /// </summary>
    public void NextButton()
    {
        if (AudioImage.sprite == SoundOn && !singleton.audioLoop.isPlaying && !singleton.audioStart.isPlaying)
        {
            singleton.setAudioVolume(0.1f);
        }

        correctAnswerPanel.SetActive(false);
        currentSkipIndex = -1;
        setNewAnswer();
    }

    public void GoToMenu()
    {
        // Restores volume that a playing clip had muted, so the menu does not open silent while
        // sound is on.
        if (AudioImage.sprite == SoundOn && singleton.audioLoop.volume == 0)
        {
            singleton.setAudioVolume(0.1f);
        }

        SceneManager.LoadScene("Menu");
    }

    public void ReloadScene()
    {
        SceneManager.LoadScene("Game");
    }


    /// <summary>
    /// Applies a reward after an ad. "half" disables two random wrong answers, "playAgain" replays
    /// the whistle once and disables the replay button, and "increaseScore" starts a coin stream
    /// that grants 10 points.
    /// </summary>
    public void videoShowed(string type)
    {
        if (singleton.audioLoop.volume == 0)
        {
            if (AudioImage.sprite == SoundOn)
            {
                singleton.setAudioVolume(0.1f);
            }
        }

        if (type == "half")
        {
            halfAnswers.interactable = false;
            List<int> randNums = new List<int>();
            for (int i = 0; i < AnswersButtonArray.Length; i++)
            {
                randNums.Add(i);
            }

            // Removes by value; correctAnswerNum - 1 is the correct button's 0-based index, so
            // only wrong indices remain.
            randNums.Remove(correctAnswerNum - 1);

            // With 4 buttons, 3 wrong indices remain; removing 2 leaves the correct answer and one
            // wrong answer. At least 3 buttons are needed here.
            for (int i = 0; i < 2; i++)
            {
                int randNum = randNums[UnityEngine.Random.Range(0, randNums.Count)];
                randNums.Remove(randNum);

                AnswersButtonArray[randNum].interactable = false;
                AnswersButtonArray[randNum].GetComponent<Image>().color = Color.black;
            }
        }
        else if (type == "playAgain")
        {
            MusicRePlayButton.interactable = false;
            audio.clip = currentQuestion.whistleAudio1;
            audio.Play();

            AudioImage.GetComponent<Button>().interactable = false;
            if (AudioImage.sprite == SoundOn)
            {
                singleton.setAudioVolume(0);
                audioIsPlaying = true;
            }
        }
        else if (type == "increaseScore")
        {
            startGenerateCoinAd = true;
            EmptyCoinPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Zero only refreshes the label. A gain of 1 counts toward a write every 5 coins, while any
    /// other amount sets coinsSinceWrite to 5 so the score is written at once; for example, -10
    /// triggers an immediate write and resets the count to 0. Every non-zero change is saved to
    /// PlayerPrefs under "score".
    /// </summary>
    public void scoreController(int score)
    {
        if (score == 0)
        {
            ScoreText.text = Data.Score.ToString();
        }
        else
        {
            if (score == 1)
                coinsSinceWrite++;
            else
                coinsSinceWrite = 5;

            Data.Score += score;
            ScoreText.text = Data.Score.ToString();
            // This includes exactly 0: the score never stays negative, any playing clip stops, and
            // the empty-coins panel appears.
            if (Data.Score <= 0)
            {
                Data.Score = 0;
                ScoreText.text = Data.Score.ToString();
                audio.Stop();
                EmptyCoinPanel.SetActive(true);
            }

            if (coinsSinceWrite == 5)
            {
                if (FB.IsLoggedIn && PlayerPrefs.GetString("user_id") != "noID")
                {
                    firebase.writeNewUser(PlayerPrefs.GetString("user_id"), PlayerPrefs.GetString("user_name"),
                        PlayerPrefs.GetString("user_email"), Data.Score.ToString());
                }

                coinsSinceWrite = 0;
            }

            PlayerPrefs.SetInt("score", Data.Score);
        }
    }

    /// <summary>
    /// Runs on the fixed timestep and spawns a coin every 10th tick. The correct-answer stream
    /// stops at tick 50 after 5 coins, and the ad stream stops at tick 100 after 10 coins; each
    /// coin adds 1 point on arrival.
    /// </summary>
    private void FixedUpdate()
    {
        if (startGenerateCoin)
        {
            counter++;
            if (counter % 10 == 0)
            {
                // Spawned at the world origin under the answer panel; CoinMoveScript then flies it
                // to coinsPos.
                CoinObj = Instantiate(Coin, new Vector3(0, 0, 0), Quaternion.identity);
                CoinObj.transform.SetParent(correctAnswerPanel.transform);
                CoinObj.GetComponent<CoinMoveScript>().coinsPos = coinsPos;
                CoinObj.GetComponent<CoinMoveScript>().buttonController = this;
                CoinObj.transform.localScale = new Vector3(1f, 1f, 1f);
            }

            if (counter == 50)
            {
                NextButtonObj.SetActive(true);
                startGenerateCoin = false;
                counter = 0;
            }
        }

        if (startGenerateCoinAd)
        {
            counter++;
            if (counter % 10 == 0)
            {
                // Ad coins start 1.5 units above coinsPos and move at speed 5, so they arrive
                // quickly.
                CoinObj = Instantiate(Coin, new Vector3(coinsPos.transform.position.x, coinsPos.transform.position.y + 1.5f, 0), Quaternion.identity);
                CoinObj.transform.SetParent(coinPanel.transform);
                CoinObj.GetComponent<CoinMoveScript>().coinsPos = coinsPos;
                CoinObj.GetComponent<CoinMoveScript>().speed = 5;
                CoinObj.GetComponent<CoinMoveScript>().buttonController = this;
                CoinObj.transform.localScale = new Vector3(1f, 1f, 1f);
            }

            if (counter == 100)
            {
                NextButtonObj.SetActive(true);
                startGenerateCoinAd = false;
                counter = 0;
            }
        }
    }

    /// <summary>
    /// Whenever no clip is playing, this unlocks the sound toggle and restores the background
    /// volume that a clip had muted. The Space key reshuffles the answer positions.
    /// </summary>
    void Update()
    {
        if (!audio.isPlaying)
        {
            if (!AudioImage.GetComponent<Button>().interactable)
            {
                AudioImage.GetComponent<Button>().interactable = true;
            }

            if (audioIsPlaying)
            {
                if (AudioImage.sprite == SoundOn)
                {
                    audioIsPlaying = false;
                    singleton.setAudioVolume(0.1f);
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            randomButtonPositions();
        }
    }

    public void Skip()
    {
    }

    private bool isProcessingShare = false;

    /// <summary>
    /// isProcessingShare blocks a second share until the first one completes.
    /// </summary>
    public void Share()
    {
        if (!isProcessingShare)
        {
            StartCoroutine(ShareScreenShot());
        }
    }

    /// <summary>
    /// Waits for the end of the frame so the capture includes the rendered UI, then waits 0.3 s of
    /// real time for the file to be written under persistentDataPath. Off the editor, it builds an
    /// Android ACTION_SEND intent carrying the PNG file URI and a text line, and opens it through a
    /// chooser.
    /// </summary>
    IEnumerator ShareScreenShot()
    {
        isProcessingShare = true;
        yield return new WaitForEndOfFrame();

        ScreenCapture.CaptureScreenshot("screenshot.png");
    
        string destination = System.IO.Path.Combine(Application.persistentDataPath, "screenshot.png");
        yield return new WaitForSecondsRealtime(0.3f);

        if (!Application.isEditor)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        
        
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "Can YOU beat my score?");
            intentObject.Call<AndroidJavaObject>("setType", "image/png");
        
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        
            AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share your new score");
            currentActivity.Call("startActivity", chooser);
        
            // The one-second wait lets focus drop while the chooser opens, so the WaitUntil below
            // waits for the player to return instead of passing at once.
            yield return new WaitForSecondsRealtime(1f);
        
            yield return new WaitUntil(()=> isFocus);
            isProcessingShare = false;
        }
    }

    /// <summary>
    /// Updated by Unity through OnApplicationFocus and read by ShareScreenShot.
    /// </summary>
    private bool isFocus = false;
    void OnApplicationFocus(bool focus)
    {
        isFocus = focus;
    }

    /// <summary>
    /// Mutes the background music before an ad, but only when sound is on and the music is audible.
    /// </summary>
    public void audioMuteOnAd()
    {
        if (singleton.audioLoop.volume != 0 && AudioImage.sprite == SoundOn)
        {
            singleton.setAudioVolume(0f);
        }
    }

    /// <summary>
    /// Switches the background music between 0 and 0.1 based on its current volume; the sprite
    /// changes with it and serves as the "sound on" flag for the other methods.
    /// </summary>
    public void AudioButtonOnOff()
    {
        if (singleton.audioLoop.volume == 0)
        {
            singleton.setAudioVolume(0.1f);
            AudioImage.sprite = SoundOn;
        }
        else
        {
            singleton.setAudioVolume(0f);
            AudioImage.sprite = SoundOff;
        }
    }
}
