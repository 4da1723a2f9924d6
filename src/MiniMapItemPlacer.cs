/*
 * Adds a mini map item that uses the given prefab and icon, with size 10, no interaction and no
 * off-screen display. DestroyMiniMapItem removes that component again and does nothing if none was
 * created.
 */
using UnityEngine;

/// <summary>
/// Puts a remote player's icon on the mini map.
/// </summary>
public class MiniMapItemPlacer : MonoBehaviour
{
	public GameObject graphicPrefab;
	public Sprite icon;

	private bl_MiniMapItem mapItem;

	public void CreateMiniMapItem()
	{
		mapItem = gameObject.AddComponent<bl_MiniMapItem>();
		mapItem.GraphicPrefab = graphicPrefab;
		mapItem.Icon = icon;
		mapItem.Size = 10;
		mapItem.OffScreen = false;
		mapItem.isInteractable = false;
		mapItem.BorderOffScreen = .01f;
		mapItem.OffScreenSize = 10;
		mapItem.m_Effect = ItemEffect.None;
	}

	public void DestroyMiniMapItem()
	{
		if (mapItem != null)
		{
			mapItem.DestroyItem(true);
			Destroy(mapItem);
		}
	}
}
