// Stands in for EZ GUI: the scroll list and its items. The list holds its items in order; snapping to an item
// (ScrollToItem) calls the item-snapped delegates with it.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
	List<IUIListObject> m_items = new List<IUIListObject>();
	ItemSnappedDelegate m_itemSnappedDelegate;

	public void AddItemSnappedDelegate(ItemSnappedDelegate del)
	{
		m_itemSnappedDelegate += del;
	}

	public IUIListObject CreateItem(GameObject prefab)
	{
		return CreateItem(prefab, m_items.Count);
	}

	// Clones the prefab under the list and inserts its list object at position (at the end when past it).
	public IUIListObject CreateItem(GameObject prefab, int position)
	{
		GameObject go = Instantiate(prefab) as GameObject;
		go.transform.parent = transform;
		IUIListObject item = go.GetComponent(typeof(IUIListObject)) as IUIListObject;
		if (item != null)
		{
			m_items.Insert(Mathf.Clamp(position, 0, m_items.Count), item);
		}
		return item;
	}

	public void ScrollToItem(int index, float scrollTime)
	{
		if (index < 0 || index >= m_items.Count)
		{
			return;
		}
		if (scrollTime > 0f)
		{
			StartCoroutine(SnapAfter(m_items[index], scrollTime));
		}
		else
		{
			Snap(m_items[index]);
		}
	}

	IEnumerator SnapAfter(IUIListObject item, float scrollTime)
	{
		yield return new WaitForSeconds(scrollTime);
		Snap(item);
	}

	void Snap(IUIListObject item)
	{
		if (m_itemSnappedDelegate != null)
		{
			m_itemSnappedDelegate(item);
		}
	}
}

public class UIListItem : UIButton, IUIListObject
{
}

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	bool m_controlIsEnabled = true;
	object m_data;
	string m_text = "";

	public bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public object Data
	{
		get { return m_data; }
		set { m_data = value; }
	}

	// Also shown by the first SpriteText among the container's children.
	public string Text
	{
		get { return m_text; }
		set
		{
			m_text = value;
			SpriteText label = GetComponentInChildren<SpriteText>();
			if (label != null)
			{
				label.Text = value;
			}
		}
	}
}
