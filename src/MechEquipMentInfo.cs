/*
 * Fills a detail panel for one item from an ObjInfo: the picture animation, the star row, the
 * level text, and either a name or a level suffix depending on isMech. A null info hides the
 * picture's parent object instead. SetStar re-centres the star row after switching stars on or
 * off.
 */
using UnityEngine;

/// <summary>
/// mech详情显示界面
/// </summary>
public class MechEquipMentInfo : MonoBehaviour 
{
	public GameObject[] starObjs;
	// mech图片
	public PackedSprite texMechPs;
	// level等级信息
	public TextMesh levelTm;
	// mech名字
	public TextMesh mechNameTm;
	// 等级显示
	public NumControlText showLevelNt;
	
	public void 
	InitNoData()
	{
		texMechPs.transform.parent.gameObject.SetActive( false );
	}
	
	public void 
	Init( ObjInfo info , bool isMech )
	{
		if ( info == null)
		{
			InitNoData();
			return;
		}
		
		texMechPs.transform.parent.gameObject.SetActive( true );
		texMechPs.PlayAnim( info.animIndex.ToString() );
		SetStar ( starObjs , info.starLevel );
		levelTm.text = "LV"+info.lv+"/"+info.maxLevel;
		if ( isMech == true )
		{
			mechNameTm.text = GlobalTextInfo.GetGlobalText( info.animIndex );
		}
		else
		{
			// Non-mech items leave mechNameTm as it was and show a suffix taken from info.star
			// instead.
			SetShowLevel ( info.star );
		}
	}
	
	private void 
	SetShowLevel ( int star )
	{
		string showLevelStr = string.Empty;
				
		// Only stars 5, 6, 8, 9 and 10 give a suffix. Any other value leaves the string empty, and
		// the number object is hidden.
		switch ( star )
		{
		case 5:
		case 8:
			showLevelStr = "+1";
			break;
		case 6:
		case 9:
			showLevelStr = "+2";
			break;
		case 10:
			showLevelNt.transform.localPosition = new Vector3( 0.2f, showLevelNt.transform.localPosition.y, showLevelNt.transform.localPosition.z );
			showLevelStr = "M";
			break;
		}
		
		if ( showLevelStr == string.Empty )
		{
			showLevelNt.gameObject.SetActive( false );
		}
		else
		{
			showLevelNt.gameObject.SetActive( true );
			showLevelNt.SetNum( showLevelStr );
			showLevelNt.transform.localScale = new Vector3( 0.8f , 0.8f , 0.8f );
		}
	}
	
	// 显示星星
	private void 
	SetStar( GameObject[] starObjArr  , int showNum )
	{	
		for ( int starIndex = 0; starIndex < starObjArr.Length; starIndex++ )
		{
			starObjArr[starIndex].SetActive( starIndex < showNum );			
		}
		
		// The row's parent is read through the first star, so starObjArr must not be empty.
		Vector3 tmp = starObjArr[0].transform.parent.localPosition;
		tmp.x = 0;
		// Each hidden star shifts the row right by 0.07. For example, 5 stars with showNum 3 gives
		// x = 0.14.
		tmp.x += ( starObjArr.Length - showNum ) * 0.07f;
		starObjArr[0].transform.parent.localPosition = tmp;
	}
}
