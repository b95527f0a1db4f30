// Stands in for the NGUI infinite-list add-on: InfiniteListPopulator shows its data items as rows (InfiniteItemBehavior) it creates and reuses.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InfiniteListPopulator : MonoBehaviour
{
	public GameObject itemPrefab;	// row prefab; rows are plain objects when unset
	public Transform table;			// rows are placed under it (the populator itself when unset)
	public float cellHeight = 100f;

	protected ArrayList dataList = new ArrayList();
	List<InfiniteItemBehavior> items = new List<InfiniteItemBehavior>();

	protected virtual void Start()
	{
		if (table == null)
			table = transform;
	}

	// Shown again: rows follow the current data count.
	protected virtual void OnEnable()
	{
		Layout();
	}

	// Gives row i the data item i, creating rows as needed and hiding the rows left over.
	public virtual void Init()
	{
		if (table == null)
			table = transform;
		for (int i = 0; i < dataList.Count; i++)
		{
			if (i == items.Count)
				items.Add(NewItem(i));
			items[i].gameObject.SetActive(true);
			items[i].Init(dataList[i]);
		}
		Layout();
	}

	void Layout()
	{
		for (int i = 0; i < items.Count; i++)
		{
			items[i].transform.localPosition = new Vector3(0f, -cellHeight * i, 0f);
			items[i].gameObject.SetActive(i < dataList.Count);
		}
	}

	InfiniteItemBehavior NewItem(int i)
	{
		GameObject go = NGUITools.AddChild(table.gameObject, itemPrefab);
		go.name = "item" + i;
		InfiniteItemBehavior item = go.GetComponent<InfiniteItemBehavior>();
		if (item == null)
			item = go.AddComponent<InfiniteItemBehavior>();
		return item;
	}
}

public class InfiniteItemBehavior : MonoBehaviour
{
	public UILabel label;
	public object itemData;

	public virtual void Init(object obj)
	{
		itemData = obj;
	}
}
