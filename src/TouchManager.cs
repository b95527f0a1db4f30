/*
 * Turns left mouse input in battle into actions on heroes, towers, monsters, gold pickups and
 * empty ground. Update ignores input while paused, disabled or replaying. A press raycasts the
 * layers in a fixed priority and acts on the first hit, holding collects gold under the pointer,
 * and release moves a selected hero to the ground point. The selected tower is kept so its range
 * and sell button can be hidden when something else is pressed. Pressing ground while a tower
 * button is active places a tower.
 */
using UnityEngine;

public class TouchManager : MonoBehaviour
{
	/// <summary>
	/// preTowerScript keeps the previous selection so HitTower can hide its range when a different
	/// tower is pressed.
	/// </summary>
	private TowerManager2 preTowerScript;
	private TowerManager2 curTowerScript;
	/// <summary>
	/// With isLimitCombine, only the tower in objNewCombineTower may combine; isLimitSell
	/// suppresses the sell button.
	/// </summary>
	public static bool isLimitCombine=false;
	public static bool isLimitSell=false;

	public static TouchManager instance;
	public bool canHit=false;
	public static GameObject objNewCombineTower = null;

	LayerMask shieldLayer;
	LayerMask towerLayer;
	LayerMask heroLayer;
	LayerMask planeLayer;
	LayerMask monsterLayer;
	
	Ray ray;
	RaycastHit hit;
	Hero heroScript;
	
	Vector3 hitPos=Vector3.zero;
	
	void Awake()
	{
		// Masks are built once from layer names; each raycast tests a single mask.
		shieldLayer=(1<<LayerMask.NameToLayer("Shield"));
		towerLayer=(1<<LayerMask.NameToLayer("Placed"));
		heroLayer=(1<<LayerMask.NameToLayer("Hero"));
		planeLayer=(1<<LayerMask.NameToLayer("Plane"));
		monsterLayer=(1<<LayerMask.NameToLayer("Monster_Attack"));
		gearLayer = (1 << LayerMask.NameToLayer("Gear"));
		instance = this;
	}

	void OnEnable()
	{
		canHit=true;
		//这里加判断是所有新合成的塔都经过这里，加上判断，只对新合成的进行处理，否则战抖方式会出问题（经过startskill）
		objNewCombineTower = null;
	}

	void Update()
	{
		if(Global.isPaused || ! canHit)
		{
			return;
		}
		if(StaticFunctions.isReplaying)
		{
			return;
		}
		
		ray=Camera.main.ScreenPointToRay(Input.mousePosition);
		
		if(Input.GetMouseButtonDown(0)){
			MouseDownManager();
		}
		if(Input.GetMouseButton(0))
        {
			MouseManager();
		}
		if(Input.GetMouseButtonUp(0)){
			MouseUpManager();
		}
	}
	
	void MouseDownManager()
	{
		// A Shield hit swallows the press before any other layer is tested.
		if(Physics.Raycast(ray.origin,ray.direction,out hit,100,shieldLayer))
        {
			return;
		}

		//技能界面时候不响应 塔  英雄  怪物
		//复活界面点击英雄
		if (UIButtonManager.ubm.isSkillGemPlane || UIButtonManager.ubm.isShowResurrection)
		{
			return;
		}

 // After that the priority is hero, tower, monster, then ground; hitPos keeps z at 0 for hero
 // movement or placement.
 if(Physics.Raycast(ray.origin,ray.direction,out hit,100,heroLayer))
{
			hitPos=new Vector3(hit.point.x,hit.point.y,0);
			HitHero(hit.collider.gameObject);
			return;
		}
		
		if(Physics.Raycast(ray.origin,ray.direction,out hit,100,towerLayer))
        {
			HitTower(hit.collider.gameObject);
			return;
		}
		
		if(Physics.Raycast(ray.origin,ray.direction,out hit,100,monsterLayer))
        {
			HitMonster(hit.collider.gameObject);
			return;
		}
		
		if(Physics.Raycast(ray.origin,ray.direction,out hit,100,planeLayer))
		{
			hitPos=new Vector3(hit.point.x,hit.point.y,0);
			HitPlane();
			return;
		}
	}

	LayerMask gearLayer;
	void MouseManager () 
	{
		// Runs every frame the button is held, so dragging over gold collects it; the Gear
		// component sits on the collider's parent.
		if(Physics.Raycast(ray.origin,ray.direction,out hit,100,gearLayer))
		{
			hit.transform.parent.GetComponent<Gear>().GetGear();
		}
	}

	void MouseUpManager()
	{
		// Release moves the hero chosen by an earlier press only if it is still selected and the
		// ray hits ground.
		if(Physics.Raycast(ray.origin,ray.direction,out hit,100,planeLayer) && heroScript != null && heroScript.isSelected)
		{
			heroScript.HitHeroUp(new Vector3(hit.point.x,hit.point.y,0));
		}
	}
	
	void HitTower(GameObject obj)
	{
		preTowerScript=curTowerScript;
		curTowerScript=obj.GetComponent<TowerManager2>();
		
		// Pressing a different tower first hides the old one's range and sell button.
		if(preTowerScript!=null && preTowerScript!=curTowerScript){
			ShowRange(preTowerScript,false);
			UIButtonManager.ubm.HideSellButton();
		}

		// A firing tower takes the tap itself and is not selected.
		if(curTowerScript.isFiring){
			curTowerScript.FireTap();
			return;
		}

		// Under isLimitCombine a tower ready to combine only combines if it is the stored object;
		// otherwise it falls through to selection.
		if (isLimitCombine)
		{
			if(curTowerScript.willCombineNumber>0 && objNewCombineTower == obj) 
			{ 
				curTowerScript.NewCombine2(); 
				return; 
			}
		}
		else
		{
			if(curTowerScript.willCombineNumber>0) 
			{
				curTowerScript.NewCombine2();
				return;
			}
		}
		
		ShowRange(curTowerScript,true);
		// The tower is handed to UIButtonManager as the sell target unless selling is limited or
		// it is moving during a combine.
		if(isLimitSell == false && !curTowerScript.isCombineMoving)
		{
			UIButtonManager.ubm.tmSell = curTowerScript;
			UIButtonManager.ubm.ShowSellButton();
		}
	}

	public void ShowRange(TowerManager2 tm2, bool b)
	{
		if(tm2 == null)
		{
			return;
		}
		tm2.attackRangeSprite.Hide(!b);
	}

	public void UnShowTowerExtra()
	{
		if(curTowerScript != null)
		{
			ShowRange(curTowerScript, false);
			UIButtonManager.ubm.HideSellButton();
			curTowerScript = null;
		}
	}
	
	void HitHero(GameObject obj)
	{
		UnShowTowerExtra (); 

		heroScript=obj.GetComponent<Hero>();
		heroScript.HitHeroDown(hitPos);
	}
	
	void HitMonster(GameObject obj)
	{
		UnShowTowerExtra (); 

		GameObject hitObj=obj.transform.parent.gameObject;
		
		// Only a new target changes the selection: the old monster loses its marker and the hit
		// one, the collider's parent, gains it; pressing the active monster again does nothing.
		if(Global.instance.activeMonster==null || hitObj!=Global.instance.activeMonster.gameObject){
			
			if(Global.instance.activeMonster!=null){
				Global.instance.activeMonster.RemoveAperture();
			}
			
			Global.instance.activeMonster=hitObj.GetComponent<MonsterOne>();
			Global.instance.activeMonster.AddAperture();
		}
	}
	
	void HitPlane() 
	{
		UnShowTowerExtra (); 


		// Placement starts only when nothing is already being placed and a tower button is active.
		if(Global.activeObject==null && TowerSkillButton.activeButton != null){
			SecondPlaceTower();
		}
	}

	void SecondPlaceTower()
	{
		int index = PlaneGrid.AtWhichIndex(hitPos);

		// Tower info ids below 40 need a free grid cell.
		if(TowerSkillButton.activeButton.ti.id<40 && !PlaneGrid.freeSpace.Contains(index)){
			return;
		}

		if (index == 0)
		{
			//超出范围
			return;
		}
		
		// Spawned from the pool at scale zero, moved onto the cell, then given the button's tower
		// info and put into click mode.
		Global.activeObject=PI.PoolManager.Spawn("Tower", new Vector3(0,10,2));
		Global.activeObject.transform.localScale=Vector3.zero;
		Global.activeObject.transform.position= PlaneGrid.gridPos[index];

		ArrowTower at2=Global.activeObject.GetComponent<ArrowTower>();
		Global.activeObject.tag=TowerSkillButton.activeButton.ti.name;
		Global.activeObject.layer = 20;
		at2.SetName(TowerSkillButton.activeButton.ti, null, false);
		
    	at2.SetButton(TowerSkillButton.activeButton);
		at2.SetClickMode(true);
	}
}
