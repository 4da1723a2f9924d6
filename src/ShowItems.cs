/*
 * Activates each object listed in items, in array order, when Show is called.
 */
using UnityEngine;

public class ShowItems : MonoBehaviour
{
    public GameObject[] items;

    public void Show()
    {
        for (int i = 0; i < items.Length; i++)
        {
            items[i].SetActive(true);
        }
    }
}
