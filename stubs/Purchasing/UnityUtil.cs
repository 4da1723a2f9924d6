// Stand-in for Unity IAP: the hidden object whose frames deliver the store's answers.
using System.Collections;

namespace UnityEngine.Purchasing
{
    public class UnityUtil : MonoBehaviour
    {
        static UnityUtil instance;

        internal static void NextFrame(System.Action action)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("IAPUtil");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<UnityUtil>();
            }
            instance.StartCoroutine(Deliver(action));
        }

        static IEnumerator Deliver(System.Action action)
        {
            yield return null;
            action();
        }
    }
}
