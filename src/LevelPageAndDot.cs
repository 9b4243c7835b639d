/*
 * Builds a horizontal pager. On Start it places the children of pagesRect side by side, one
 * component-width apart. The left and right buttons then step currentPage within 0 to countPage-1.
 * After each step showPage enables or disables the buttons at the ends and gives the current dot
 * the second sprite. It also tweens pagesRect so the chosen page slides into view. countPage is
 * set in the inspector, apart from the number of children, and the dot images come from
 * dotsTrans's descendants in hierarchy order.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

//вертушка по страницам или скролл вариант для уровней либо в меню
public class LevelPageAndDot : MonoBehaviour
{
    [Header("UI и Объекты")]
    public RectTransform pagesRect;
    public Transform dotsTrans;
    public Button leftBtn;
    public Button rightBtn;
    [Header("Ресурсы")]
    public List<Sprite> dotSpriteList;
    [Header("Настройки")]
    public int countPage;
    //размер вкладки
    private float sizeWidth;
    //время перехода
    public float timeSlider = .5f;
    /// <summary>
    /// Starts at 0, so the first showPage call shows the first page.
    /// </summary>
    private int currentPage;
    private List<Image> dotImageList;
    private void Start()
    {
        sizeWidth = GetComponent<RectTransform>().rect.width;
        if (dotsTrans)
        {
            dotImageList = dotsTrans.GetComponentsInChildren<Image>().ToList();
        }
        showPage();
        for (var i  = 0; i < pagesRect.childCount; i++)
        {
            var yy = pagesRect.GetChild(i).localPosition;
            // Example: width 300 puts the children at x 0, 300 and 600, keeping their own y and z.
            pagesRect.GetChild(i).localPosition = new Vector3(i * sizeWidth, yy.y, yy.z);
        }

        leftBtn.OnClickAsObservable().Subscribe(_ =>
        {
            VSound.Tap();
            // Clamp keeps the index valid; pressing left on page 0 computes -1 and stays at 0.
            currentPage = Mathf.Clamp(currentPage - 1, 0, countPage - 1);
            showPage();
        });
        rightBtn.OnClickAsObservable().Subscribe(_ =>
        {
            VSound.Tap();
            currentPage = Mathf.Clamp(currentPage + 1, 0, countPage - 1);
            showPage();
        });
    }

    //активирует кнопку прокрутки уровня
    private void showPage()
    {
        // With countPage 1 the first branch wins, leaving rightBtn enabled while a press clamps
        // back to page 0.
        if (currentPage == 0)
        {
            leftBtn.interactable = false;
            rightBtn.interactable = true;
        }
        else if (currentPage == countPage - 1)
        {
            rightBtn.interactable = false;
            leftBtn.interactable = true;
        }
        else
        {
            leftBtn.interactable = rightBtn.interactable = true;
        }

        if (dotsTrans)
        {
            foreach (var d in dotImageList)
            {
                // Sprite 0 is the normal dot and sprite 1 the current one; dotImageList needs an
                // entry for every page index.
                d.sprite = dotSpriteList[0];
            }
            dotImageList[currentPage].sprite = dotSpriteList[1];
        }
        // Example: page 2 with width 300 moves pagesRect to x -600 over timeSlider seconds.
        pagesRect.DOLocalMoveX(-sizeWidth * currentPage, timeSlider);
    }
}
