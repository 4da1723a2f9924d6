/*
 * Acts as a tab bar: each child toggle shows or hides the page at the same index. A page named
 * page_map or map also shows or hides the mini/full map object and sets the controller's
 * ShowingMap flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class BottomToggleGroup : MonoBehaviour
{
    public GameObject miniFullMap;

    public GameObject[] pages;

    Toggle[] toggles;

    private void Start()
    {
        // Toggles are paired with pages by child order.
        toggles = GetComponentsInChildren<Toggle>();
        for (int i = 0; i < toggles.Length; i++)
        {
            Toggle toggle = toggles[i];

            toggle.onValueChanged.AddListener(HandleToggleChanged);
        }

        UpdatePages();
    }

    /// <summary>
    /// Runs for any toggle's change, ignores isOn and rereads every toggle.
    /// </summary>
    void HandleToggleChanged(bool isOn)
    {
        if (GameController.SharedController())
        {
            GameController.SharedController().soundManager.PlayButtonClickSound();
        }
        UpdatePages();
    }

    void UpdatePages()
    {
        for (int i = 0; i < pages.Length; i++)
        {
            // Pages beyond the number of toggles are left untouched.
            if (i >= toggles.Length)
            {
                break;
            }

            pages[i].SetActive(toggles[i].isOn);
            if (pages[i].name.Equals("page_map") || pages[i].name.Equals("map"))
            {
                miniFullMap.gameObject.SetActive(pages[i].activeSelf);
                if (GameController.SharedController())
                {
                    GameController.SharedController().ShowingMap = pages[i].activeSelf;
                }
            }
        }
    }
}
