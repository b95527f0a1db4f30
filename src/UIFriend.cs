using UnityEngine;

public class UIFriend : MonoBehaviour {
	
	public UIScrollList list;
	public GameObject itemObj;
	
	// Use this for initialization
	void Start () {
		{
			UIListItemContainer item;
			// Fills the list with ten items, each labelled with its Data from 1 to 10.
			for(int i=0; i<Mathf.Min(10,10); i++)
			{
				item = list.CreateItem(itemObj, i) as UIListItemContainer;
				item.Data = i+1;
				item.Text = item.Data.ToString();
			}
			
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
