using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts the game: holds the UI, the ad popup and which items are open.
/// </summary>
public class Game : MonoBehaviour
{
    public static Game instance;

    public UI ui;
    public RxPopup rxPopup;
    //открытые предметы, по одному на кнопку
    public List<bool> openItemList;

    private void Awake()
    {
        instance = this;
        //предметы, открытые за рекламу
        for (var i = 0; i < openItemList.Count; i++)
        {
            if (PlayerPrefs.GetInt("item" + i) == 1)
            {
                openItemList[i] = true;
            }
        }
        ui.init();
    }
}
