// Stand-in for UGUI MiniMap: an object's icon, made from GraphicPrefab when the item starts.
using UnityEngine;

public class bl_MiniMapItem : MonoBehaviour
{
    public GameObject GraphicPrefab;
    public Sprite Icon;
    public float Size;
    public bool OffScreen;
    public bool isInteractable;
    public float BorderOffScreen;
    public float OffScreenSize;
    public ItemEffect m_Effect;

    GameObject graphic;

    void Start()
    {
        if (GraphicPrefab != null)
        {
            graphic = Instantiate(GraphicPrefab);
        }
    }

    public void DestroyItem(bool inmediate)
    {
        if (graphic != null)
        {
            Destroy(graphic);
        }
    }
}
