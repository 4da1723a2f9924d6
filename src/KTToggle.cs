/*
 * Sets up one option button: its icon, its on state, its lock icon and a click handler. The
 * handler reports the index and lock state given to Init to whoever is subscribed to
 * onClickCallback. Init can run again when a list is rebuilt, and each call replaces the click
 * trigger.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class KTToggle : MonoBehaviour
{
    public Action<int, bool> onClickCallback;

    private Toggle toggle;

    public void Init(Sprite sprite, int index, bool isOn, bool isUnlocked)
    {
        this.toggle = this.GetComponent<Toggle>();
        this.toggle.interactable = true;
        this.toggle.isOn = isOn;

        // The lock icon is optional and is only changed if a child named "ico_locked" exists.
        Transform lockedIco = this.transform.Find("ico_locked");

        if ( lockedIco)
        {
            lockedIco.gameObject.SetActive( !isUnlocked );
        }
        
        Image icon = this.transform.GetChild(0).GetComponent<Image>();
        icon.sprite = sprite;

        if (this.gameObject.GetComponent<EventTrigger>())
        {
            Destroy(this.gameObject.GetComponent<EventTrigger>());
        }
        EventTrigger trigger = this.gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerClick;

        // The lambda captures this call's index and isUnlocked, so a click reports the lock state
        // from the last Init until Init runs again.
        entry.callback.AddListener((data) => {
            if (this.onClickCallback != null)
            {
                this.onClickCallback(index, isUnlocked);
            }
        });

        trigger.triggers.Add(entry);

        this.gameObject.SetActive(true);
    }
}
