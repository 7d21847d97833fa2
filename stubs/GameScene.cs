// Stand-in for the Game scene (Game.unity) and Unity's SceneManager: no scene file is loaded; the
// Game scene's objects are built in code, as the editor holds them, and its buttons are wired.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Clears the scene but for the objects kept on load, then builds the named scene; the Menu
        /// scene is not part of this code and stays empty.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            // Unity's LoadScene completes on the next frame. Here the old objects go and the new
            // scene is built before LoadScene returns.
            Host.objects.RemoveAll(o => !o.kept);
            // Any name other than Game only clears the scene, whereas Unity reports an error for a
            // scene that is not in the build.
            if (sceneName == "Game")
            {
                GameScene.Build();
            }
        }
    }
}

public static class GameScene
{
    /// <summary>
    /// Builds the objects that ButtonController's public fields name, under their parents, with the
    /// answer buttons at four different positions, and points serverUrl at the stand-in server.
    /// </summary>
    public static void Build()
    {
        if (GameObject.Find("GameMusic") == null)
        {
            GameObject music = new GameObject("GameMusic");
            Singleton singleton = music.AddComponent<Singleton>();
            singleton.audioLoop = music.AddComponent<AudioSource>();
            singleton.audioStart = music.AddComponent<AudioSource>();
            singleton.setAudioVolume(0.1f);
        }

        GameObject controllerObject = new GameObject("ButtonController");
        controllerObject.AddComponent<AudioSource>();
        ButtonController controller = controllerObject.AddComponent<ButtonController>();
        AdManager adManager = controllerObject.AddComponent<AdManager>();
        controller.serverUrl = GameServer.Url;
        controller.firebase = new GameObject("Firebase").AddComponent<SampleScript>();

        controller.Canvas = new GameObject("Canvas");
        Transform canvas = controller.Canvas.transform;
        controller.loadingPanel = Make("LoadingPanel", canvas);
        controller.LoadignSlider = Make("LoadingBar", controller.loadingPanel.transform).AddComponent<Slider>();
        controller.GamePanel = Make("GamePanel", canvas);
        controller.correctAnswerPanel = Make("CorrectPanel", canvas);
        controller.LevelComplete = Make("LevelComplete", canvas);
        controller.ErrorPanel = Make("ErrorPanel", canvas);
        controller.EmptyCoinPanel = Make("EmptyCoinPanel", canvas);
        controller.coinPanel = Make("CoinPanel", canvas).transform;
        controller.coinsPos = Make("CoinsPos", canvas).transform;
        controller.coinsPos.position = new Vector3(0, 6, 0);
        controller.ScoreText = Make("Score", canvas).AddComponent<Text>();

        Transform game = controller.GamePanel.transform;
        controller.disc_img = Make("Disc", game).AddComponent<RawImage>();
        controller.cat_name_img = Make("CategoryName", game).AddComponent<RawImage>();
        controller.currentLevelText = Make("Level", game).AddComponent<Text>();
        controller.MusicNameText = Make("MusicName", controller.correctAnswerPanel.transform).AddComponent<Text>();
        controller.AnswersButtonArray = new Button[4];
        controller.ButtonTextArray = new Text[4];
        for (int i = 0; i < 4; i++)
        {
            int buttonNum = i + 1;
            controller.AnswersButtonArray[i] = MakeButton("Answer" + buttonNum, game, () => controller.ButtonClick(buttonNum));
            controller.AnswersButtonArray[i].transform.position = new Vector3(0, -buttonNum, 0);
            controller.AnswersButtonArray[i].gameObject.AddComponent<Image>();
            controller.ButtonTextArray[i] = controller.AnswersButtonArray[i].gameObject.AddComponent<Text>();
        }

        controller.MusicPlayButton = MakeButton("Play", game, controller.PlayMusicWhistle);
        controller.MusicRePlayButton = MakeButton("Replay", game, () => adManager.ShowRewardedVideo("playAgain"));
        controller.halfAnswers = MakeButton("Half", game, () => adManager.ShowRewardedVideo("half"));
        controller.AudioImage = MakeButton("Sound", canvas, controller.AudioButtonOnOff).gameObject.AddComponent<Image>();
        controller.SoundOn = new Sprite { name = "SoundOn" };
        controller.SoundOff = new Sprite { name = "SoundOff" };
        controller.NextButtonObj = MakeButton("Next", controller.correctAnswerPanel.transform, controller.NextButton).gameObject;
        MakeButton("Share", canvas, controller.Share);
        MakeButton("Menu", canvas, controller.GoToMenu);
        MakeButton("Reload", controller.LevelComplete.transform, controller.ReloadScene);
        MakeButton("TryAgain", controller.ErrorPanel.transform, controller.ReloadScene);
        MakeButton("WatchAd", controller.EmptyCoinPanel.transform, () => adManager.ShowRewardedVideo("increaseScore"));

        GameObject coinSound = Prefab("CoinSound");
        controller.Coin = Prefab("Coin");
        controller.Coin.AddComponent<CoinMoveScript>().audioCoin = coinSound;
        controller.IncorrCoin = Prefab("IncorrCoin");
        controller.IncorrCoin.AddComponent<CoinMoveScript>().increase = false;
    }

    private static GameObject Make(string name, Transform parent)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        return gameObject;
    }

    private static Button MakeButton(string name, Transform parent, UnityAction onClick)
    {
        Button button = Make(name, parent).AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// A prefab is not a scene object: only its copies run.
    /// </summary>
    private static GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        Object.Destroy(prefab);
        return prefab;
    }
}
