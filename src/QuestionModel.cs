using UnityEngine;

/// <summary>
/// One question of a category: the song, its audio URLs, the four answers and the right one
/// (1-based); the clips are set once their audio has downloaded.
/// </summary>
public class QuestionModel
{
    private string musicName;
    private int index;
    private string musicUrl;
    private string whistleUrl;
    private string[] answersArray;
    private int correctAnswerNum;
    private AudioClip whistleAudio;
    private AudioClip musicAudio;


    public QuestionModel(string musicName, int index, string musicUrl, string whistleUrl, string[] answersArray,
        int correctAnswerNum)
    {
        this.musicName = musicName;
        this.index = index;
        this.musicUrl = musicUrl;
        this.whistleUrl = whistleUrl;
        this.answersArray = answersArray;
        this.correctAnswerNum = correctAnswerNum;
    }

    public string MusicName1 => musicName;

    public string MusicUrl1 => musicUrl;

    public string WhistleUrl => whistleUrl;

    public string[] AnswersArray1 => answersArray;

    public int CorrectAnswerNum => correctAnswerNum;

    public AudioClip whistleAudio1
    {
        get => whistleAudio;
        set => whistleAudio = value;
    }

    public AudioClip musicAudio1
    {
        get => musicAudio;
        set => musicAudio = value;
    }
}
