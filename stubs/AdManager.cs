// Stand-in for the rewarded-ad service: it shows no ad. The music is muted for one frame, as while
// an ad runs, then the video is reported as watched.
using System.Collections;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public void ShowRewardedVideo(string type)
    {
        StartCoroutine(ShowVideo(type));
    }

    private IEnumerator ShowVideo(string type)
    {
        ButtonController buttonController = GetComponent<ButtonController>();
        buttonController.audioMuteOnAd();
        yield return null;
        buttonController.videoShowed(type);
    }
}
