/*
 * Runs the game from the console. Main plays the category given as the first argument, then reads
 * one command per line (click, key, play, login) until quit or the end of input. Each command acts
 * through Host, SceneManager, FB or PlayerPrefs, and Show then advances the player loop and prints
 * the visible state. Play and Show both work on the one scene held in Host.objects.
 */
using System;
using System.Linq;
using Facebook.Unity;
using Firebase.Database;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the host's part (the menu's pick, the scene loads, the player loop) and, after
/// each typed command, runs frames until the round settles and prints what a player would see.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Console.WriteLine("game server at " + GameServer.Url);
        // args[0] is required: with no argument it throws IndexOutOfRangeException before the loop
        // starts.
        Play(args[0]);
        string line;
        while ((line = Console.ReadLine()) != null && line != "quit")
        {
            string[] words = line.Split(' ');
            // A click that succeeds makes this condition false and matches no later branch, so it
            // falls through to Show. A failed click prints the message and still shows the state.
            if (words[0] == "click" && !Host.Click(words[1]))
            {
                Console.WriteLine(words[1] + " is not shown or can't be pressed");
            }
            else if (words[0] == "key")
            {
                // Enum.Parse throws on a name that KeyCode lacks. The key counts only during the
                // next frame, which Show's run supplies.
                Host.Press(Enum.Parse<KeyCode>(words[1]));
            }
            else if (words[0] == "play")
            {
                Play(words[1]);
                // Play has already called Show, so skipping the shared Show below avoids running
                // frames and printing twice.
                continue;
            }
            else if (words[0] == "login")
            {
                FB.IsLoggedIn = true;
                PlayerPrefs.SetString("user_id", words[1]);
                PlayerPrefs.SetString("user_name", words[2]);
                PlayerPrefs.SetString("user_email", words[3]);
            }

            Show();
        }
    }

    /// <summary>
    /// The menu's pick: the category, with blank placeholder images, then the Game scene.
    /// </summary>
    private static void Play(string category)
    {
        // int.Parse throws FormatException when the id is not a number.
        GameController.choosedCategory = new CategoryItem(int.Parse(category), "Category " + category, "", "", 0)
        {
            Texture1 = new Texture { name = "disc " + category },
            TextureName1 = new Texture { name = "title " + category }
        };
        // LoadScene drops every object not kept on load, so the old ButtonController goes while
        // GameMusic stays. It then builds a fresh Game scene.
        SceneManager.LoadScene("Game");
        Show();
    }

    private static void Show()
    {
        // 200 frames at 0.02 s move the frame clock on by 4 s, so downloads, waits and clip
        // lengths can run out before the state is printed.
        Host.Run(200);
        ButtonController game = GameObject.Find("ButtonController")?.GetComponent<ButtonController>();
        // Find skips inactive objects, and a scene other than Game builds none, so a missing
        // controller is reported as the menu.
        if (game == null)
        {
            Console.WriteLine("Menu: type play <category id>");
            return;
        }

        GameObject[] panels = { game.loadingPanel, game.GamePanel, game.correctAnswerPanel, game.LevelComplete,
            game.EmptyCoinPanel, game.ErrorPanel };
        // This uses activeSelf, not activeInHierarchy, so a panel is listed by its own flag even
        // while its parent is hidden.
        Console.WriteLine("panels: " + string.Join(", ", panels.Where(p => p.activeSelf).Select(p => p.name)));
        Console.WriteLine("level: " + game.currentLevelText.text + " | score: " + game.ScoreText.text +
                          " | loading: " + game.LoadignSlider.value + "/" + game.LoadignSlider.maxValue +
                          " | images: " + game.disc_img.texture?.name + ", " + game.cat_name_img.texture?.name);
        if (game.GamePanel.activeSelf)
        {
            // The answers are sorted by descending y, and Build puts Answer1 at y -1 down to
            // Answer4 at -4, so they read 1 to 4. Hidden answers drop out.
            Console.WriteLine("answers: " + string.Join(" | ", game.AnswersButtonArray
                .Where(b => b.gameObject.activeSelf).OrderBy(b => -b.transform.position.y)
                .Select(b => b.gameObject.name + " " + b.GetComponent<Text>().text + (b.interactable ? "" : " (x)"))));
        }

        if (game.correctAnswerPanel.activeSelf)
        {
            Console.WriteLine("song: " + game.MusicNameText.text);
        }

        string[] buttons = { "Play", "Replay", "Half", "Next", "Reload", "TryAgain", "WatchAd", "Sound", "Share", "Menu" };
        // Find returns only objects active in the hierarchy, so a button under a hidden panel is
        // left out. (x) marks a button that cannot be pressed.
        Console.WriteLine("buttons: " + string.Join(", ", buttons.Select(GameObject.Find).Where(b => b != null)
            .Select(b => b.name + (b.GetComponent<Button>().interactable ? "" : " (x)"))));
        AudioSource audio = game.GetComponent<AudioSource>();
        Console.WriteLine("clip: " + audio.clip?.name + (audio.isPlaying ? " (playing)" : " (ended)") + " | music volume: " +
                          GameObject.Find("GameMusic").GetComponent<Singleton>().audioLoop.volume + " | sound icon: " +
                          game.AudioImage.sprite.name);
        DatabaseReference user = FirebaseDatabase.DefaultInstance.RootReference.Child("users")
            .Child(PlayerPrefs.GetString("user_id"));
        // .Result blocks until the read completes. The leaderboard line appears only once a score
        // has been written under the current user_id.
        if (user.Child("score").GetValueAsync().Result.Value != null)
        {
            Console.WriteLine("leaderboard: " + string.Join(", ", new[] { "name", "email", "score" }
                .Select(field => user.Child(field).GetValueAsync().Result.Value)));
        }

        if (AndroidJavaObject.startedActivity != null)
        {
            Console.WriteLine("shared: " + AndroidJavaObject.startedActivity);
            // Cleared so that each share is printed once.
            AndroidJavaObject.startedActivity = null;
        }
    }
}
