using UniRx;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

/// <summary>
/// Offers a rewarded ad for a locked item and publishes how the ad ended.
/// </summary>
public class RxPopup : MonoBehaviour
{
    public Button watchBtn;
    public Button closeBtn;
    public Subject<ShowResult> getResult = new Subject<ShowResult>();

    private void Start()
    {
        watchBtn.OnClickAsObservable().Subscribe(_ =>
        {
            Advertisement.Show("rewardedVideo", new ShowOptions { resultCallback = getResult.OnNext });
        });
        //закрыли плашку без рекламы
        closeBtn.OnClickAsObservable().Subscribe(_ => getResult.OnNext(ShowResult.Skipped));
    }

    //показать плашку
    public void init(int type, int num)
    {
        gameObject.SetActive(true);
    }
}
