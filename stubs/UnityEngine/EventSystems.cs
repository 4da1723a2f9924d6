// Stand-in for Unity's EventSystems: event data and the EventTrigger whose entries a pointer event (sent by the host) calls.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerClick = 4
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
    }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [System.Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        // A tap (sent by the host): calls the PointerClick entries.
        public void OnPointerClick(PointerEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == EventTriggerType.PointerClick)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }
    }
}
