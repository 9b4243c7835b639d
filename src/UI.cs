/*
 * Drives a three-screen UI (menu, item choice, game) plus a top bar that fades in and out with the
 * game screen. Start wires every item button: pressing spins its "icon" child, and also "icon (1)"
 * for indices in twoSpinL. Releasing stops the tweens, resets the rotations and calls btnChoose.
 * game stays null until init takes Game.instance, and btnChoose, showChoose and the cheat hold all
 * read it. A locked item is opened through game.rxPopup. A finished ad result saves "item<n>" to
 * PlayerPrefs, marks the item open and refreshes the lock icons. Screen changes are crossfades
 * tagged "screen", and Escape maps to the visible screen's back action.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class UI : MonoBehaviour
{
    private Game game;
    [Header("Экраны")]
    public CanvasGroup menuCanvasGroup;
    public CanvasGroup chooseCanvasGroup;
    public CanvasGroup gameCanvasGroup;
    public CanvasGroup topCanvasGroup;
    [Header("Меню")]
    public Text policyText;
    public Text playText;
    public Text moreGamesText;
    [Header("Выбор итема")]
    public List<Button> btnList;
    public int chooseItem;
    public List<int> twoSpinL;
    [Header("Прочее")]
    public string urlMoreGames;
    public string urlMoreGamesiOS;
    public string urlPolicy;
    /// <summary>
    /// Holds the one popup-result subscription; it is cleared before each new offer so only one
    /// result handler is ever waiting.
    /// </summary>
    private CompositeDisposable adsDisposible;

    private void Awake()
    {
    }

    private void Start()
    {
        adsDisposible = new CompositeDisposable();
        for (var i = 0; i < btnList.Count; i++)
        {
            // A per-iteration copy, because the for variable is shared by all lambdas and would
            // read btnList.Count by the time they run.
            var ii = i;
            btnList[i].OnPointerDownAsObservable().Subscribe(_ =>
            {
                // A full turn every 1.5 s at constant speed, looping without end until the
                // pointer-up handler kills it.
                IxbeVel.findChildObj(btnList[ii].transform, "icon").transform.DORotate(Vector3.forward * 360, 1.5f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
                //крутить два спина
                if (twoSpin(ii))
                {
                    IxbeVel.findChildObj(btnList[ii].transform, "icon (1)").transform.DORotate(Vector3.forward * 360, 1.5f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
                }
            });
            btnList[i].OnPointerUpAsObservable().Subscribe(_ =>
            {
                // Ends every active tween but the screen fades, not only the spins started on press.
                DOTween.KillAll(false, "screen");
                for (var j = 0; j < btnList.Count; j++)
                {
                    // Every button's icons are reset, not only the pressed one, since killing the
                    // tweens leaves them at whatever angle they reached.
                    IxbeVel.findChildObj(btnList[j].transform, "icon").transform.localRotation = Quaternion.identity;
                    if (twoSpin(j))
                    {
                        IxbeVel.findChildObj(btnList[j].transform, "icon (1)").transform.localRotation = Quaternion.identity;
                    }
                }
                btnChoose(ii);
            });
        }
    }

    //Инициализация (однaжды)
    public void init()
    {
        game = Game.instance;
        showChoose();
        rxSubscribe();
        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            this.policyText.text = "Политика Конфиденциальности";
            this.playText.text = "ИГРАТЬ";
            this.moreGamesText.text = "ДРУГИЕ ИГРЫ";
        }
    }
    //Rx подключения
    private void rxSubscribe()
    {
        //читтер: если зажать иконку игры на 5 секунд - откроются для покупки все предметы
        var cd = new CompositeDisposable();
        // The cheat is wired only if an object named "cheatBtn" exists when init runs.
        if (GameObject.Find("cheatBtn"))
        {
            var image = GameObject.Find("cheatBtn").GetComponent<Image>();
            image.OnPointerDownAsObservable().Subscribe(_ =>
            {
                // Releasing the press clears cd, which disposes the pending timer, so the hold
                // must last the full 5 s. This unlock changes only the in-memory list and writes
                // nothing to PlayerPrefs.
                Observable.Timer(System.TimeSpan.FromSeconds(5)).Subscribe(__ =>
                {
                    for (var i = 0; i < game.openItemList.Count; i++)
                    {
                        game.openItemList[i] = true;
                    }
                }).AddTo(cd);
            });
            image.OnPointerUpAsObservable().Subscribe(_ =>
            {
                cd.Clear();
            });
        }
    }

    //кнопка запуска игры
    public void btnPlay()
    {
        VSound.Tap();
        // Mode 1 crossfades from the menu to the choice screen.
        changeScreen(chooseCanvasGroup, menuCanvasGroup, 1);
    }

    //еще игры
    public void btnMoreGames()
    {
        Application.OpenURL(urlMoreGames);
    }

    //конфиденциальность
    public void btnPolicy()
    {
        Application.OpenURL(urlPolicy);
        
    }

    //выбор объекта IAPITEM
    public void btnChoose(int num)
    {
        VSound.Tap();
        chooseItem = num;
        // An open item goes straight to the game screen; applyChoose currently does nothing.
        if (game.openItemList[num])
        {
            applyChoose();
            changeScreen(gameCanvasGroup, chooseCanvasGroup, 1);
        }
        else
        {
            //покажем рекламу и откроем предмет
            adsDisposible.Clear();
            game.rxPopup.init(0, 0);
            //Получает ответ от плашки, если все прошло хорошо - открывает предмет, если нет - просто закрывает плашку
            game.rxPopup.getResult.Take(1).Select(r =>
                r == UnityEngine.Advertisements.ShowResult.Finished
            ).Subscribe(finished =>
            {   
                // Take(1) makes this run once per offer; the popup is hidden whatever the result,
                // and any result but Finished leaves the item locked.
                game.rxPopup.gameObject.SetActive(false);
                if (!finished)
                {
                    return;
                }
                // chooseItem is read when the result arrives, not when the ad was offered; for
                // item 3 the key is "item3" with value 1.
                PlayerPrefs.SetInt("item" + Game.instance.ui.chooseItem, 1);
                Game.instance.openItemList[Game.instance.ui.chooseItem] = true;
                Game.instance.ui.showChoose();
            }).AddTo(adsDisposible);
        }
    }
 
    //вернуться из игры в главное меню
    public void btnBack()
    {
        VSound.Tap();
        changeScreen(menuCanvasGroup, gameCanvasGroup, 1);
    }
    
    //вернуться в главное меню из выбора предмета
    public void btnBack2()
    {
        VSound.Tap();
        changeScreen(menuCanvasGroup, chooseCanvasGroup, 1);
    }

    //Улучшеная функция плавного перемещени окон
    public void changeScreen(CanvasGroup show, CanvasGroup hide, int mode = 0)
    {
        AdmobController.Instance.SceneLoading();
        // Jumps any running "screen" fade to its end, so a quick second change starts from settled
        // alphas.
        DOTween.Complete("screen");
        switch (mode)
        {
            // Mode 0 swaps the screens instantly with no tween.
            case 0:
                hide.alpha = 0;
                show.alpha = 1;
                hide.gameObject.SetActive(false);
                show.gameObject.SetActive(true);
                break;
            case 1:
                show.alpha = 0;
                // Every screen except hide goes to alpha 0, so show fades in from 0 while hide
                // fades out from 1; e.g. show game, hide choose gives menu 0, choose 1, game 0.
                menuCanvasGroup.alpha = (hide != menuCanvasGroup) ? 0 : 1;
                chooseCanvasGroup.alpha = (hide != chooseCanvasGroup) ? 0 : 1;
                gameCanvasGroup.alpha = (hide != gameCanvasGroup) ? 0 : 1;
                show.gameObject.SetActive(true);
                show.DOFade(1, 1).SetId("screen");
                // The top bar fades in over 1 s with the game screen and out over 0.5 s when the
                // game screen is hidden.
                if (show == gameCanvasGroup) {
                    topCanvasGroup.alpha = 0;
                    topCanvasGroup.gameObject.SetActive(true);
                    topCanvasGroup.DOFade(1, 1).SetId("screen");
                }
                // hide is deactivated only after its 0.5 s fade completes.
                hide.DOFade(0, .5f).OnComplete(() =>
                {
                    hide.gameObject.SetActive(false);
                }).SetId("screen");
                if (hide == gameCanvasGroup)
                {
                    topCanvasGroup.DOFade(0, .5f).OnComplete(() =>
                    {
                        topCanvasGroup.gameObject.SetActive(false);
                    }).SetId("screen");
                }
                break;
        }
    }

    //включает или выключает замки объектов
    public void showChoose()
    {
        for(var i = 0; i < game.openItemList.Count; i++)
        {
            // Each button needs an "iconLock" child, and btnList needs at least as many entries as
            // openItemList; moving the lock to the last sibling draws it on top.
            var locObj = IxbeVel.findChildObj(btnList[i].transform, "iconLock");
            locObj.SetActive(!game.openItemList[i]);
            locObj.transform.SetAsLastSibling();
        }
    }

    //является ли объект двухспиновым
    public bool twoSpin(int num)
    {
        // Linear check of whether num appears in twoSpinL.
        return twoSpinL.Any(x => x == num);
    }
    
    //Применение выбранного объекта
    private void applyChoose()
    {

    }

    //Действия при нажатии кнопки назад на андроиде
    private void Update()
    {
        // The menu screen quits. The other two screens act only when fully faded in (alpha 1), so
        // a press during a fade does nothing.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (menuCanvasGroup.gameObject.activeSelf)
            {
                Application.Quit();
            }
            if (chooseCanvasGroup.gameObject.activeSelf&&chooseCanvasGroup.GetComponent<CanvasGroup>().alpha==1)
            {
                btnBack2();
                // Backing out of the choice screen also hides any open ad popup.
                game.rxPopup.gameObject.SetActive(false);
            }
            if(gameCanvasGroup.gameObject.activeSelf&&gameCanvasGroup.GetComponent<CanvasGroup>().alpha == 1)
            {
                btnBack();
            }
        }
    }

}
