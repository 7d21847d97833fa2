using UnityEngine;

/// <summary>
/// The player's coins, shared by every scene; scoreController saves them under PlayerPrefs "score".
/// </summary>
public static class Data
{
    private static int score = PlayerPrefs.GetInt("score", 0);

    public static int Score
    {
        get => score;
        set => score = value;
    }
}
