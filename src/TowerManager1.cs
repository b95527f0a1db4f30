using UnityEngine;

public class TowerManager1 : BaseAsset
{
	public PackedSprite attackRangeSprite;
	public PackedSprite animSprite;
	/// <summary>
	/// 子弹发射点
	/// </summary>
	public Transform trFirePoint;
	/// <summary>
	/// 底部中心点
	/// </summary>
	public Transform trBottomCenter;
	/// <summary>
	/// 子弹抛出位置
	/// </summary>
	public Vector3[] vecFirePoint;
	/// <summary>
	/// 子物体Image对象,用于旋转方向使用
	/// </summary>
	public GameObject childImage;
	/// <summary>
	/// 塔灰刺对象
	/// </summary>
	public GameObject objPoison;
	/// <summary>
	/// 层次
	/// </summary>
	public int curIndex;
	/// <summary>
	/// 当前等级
	/// </summary>
	public int level;
	/// <summary>
	/// 当前最大等级
	/// </summary>
	public int maxLevel;
	public float preTime;

	/// <summary>
	/// 塔ID
	/// </summary>
	public int towerID;

	/// <summary>
	/// 伤害类型
	/// </summary>
	public DamageType damageType;
	/// <summary>
	/// 攻击力
	/// </summary>
	public float attackForce;
	public int attackForceU;
	/// <summary>
	/// 额外增加的攻击力
	/// </summary>
	public int attackForceAdditional;
	/// <summary>
	/// 额外增加的攻击力，战斗中增加
	/// </summary>
	public int attackForceB;
	/// <summary>
	/// 攻击范围
	/// </summary>
	public float attackRange;
	/// <summary>
	/// 攻击速度
	/// </summary>
	public float rateOfFire;
	/// <summary>
	/// 出售塔获得的金币数量
	/// </summary>
	public int towerGold;

	/// <summary>
	/// 发射计时器
	/// </summary>
	public float fireTimer;

	/// <summary>
	/// 技能相关参数，主要是减速
	/// </summary>
	public float slowPer,slowDuration,jiansheRange;

	/// <summary>
	/// 发射子弹的帧，用于动画表现 
	/// </summary>
	public float fireFramePer;
	/// <summary>
	/// 等待发射的间隔，用于平型塔发射子弹的表现
	/// </summary>
	public float fireWaitTime;
	/// <summary>
	/// 升级按钮脚本
	/// </summary>
	public TowerSkillButton proButtonScript;
	/// <summary>
	/// 技能ID
	/// </summary>
	public string skillIDs;
	/// <summary>
	/// 炸弹数量 
	/// </summary>
	public int ProjectileNum;

	public bool stopFire;

	public Transform _transform;
	public GameObject objAttackBuff;
	public GameObject objSkillLogo;
	/// <summary>
	/// 用于技能控制隐藏的物体
	/// </summary>
	public GameObject objTowerBottom;

	/// <summary>
	/// 塔原始的射击速度
	/// </summary>
	public float orgRateOfFire;
	/// <summary>
	/// 被加速获取
	/// </summary>
	public bool isAddSpeed = false;
	/// <summary>
	/// 被强化了攻击力
	/// </summary>
	public bool isAddForce = false;
	/// <summary>
	/// 是否正在升级
	/// </summary>
	public bool isSpeedUping = false;
	/// <summary>
	/// 加速了
	/// </summary>
	public bool isSpeedUped=false;
	
	/// <summary>
	/// 即将合体的物体的个数，到3个就合体
	/// </summary>
	public int willCombineNumber;
	/// <summary>
	/// 正在进行合体
	/// </summary>
	public bool isCombineMoving=false;
	public ActionEffect aeWillCombine;
	/// <summary>
	/// 激光武器
	/// </summary>
	public Projectile laserProjectile;
	/// <summary>
	/// 激光武器的目标
	/// </summary>
	public MonsterOne laserTarget;
	
	/// <summary>
	/// 分支路线,非差异化的设置为-1
	/// </summary>
	public int branch=-1;

	public TowerInfo ti;
	/// <summary>
	/// 枪械对象的基本属性
	/// </summary>
	public GunnerInfo towerSumProperty;
	/// <summary>
	/// 是否正在发射
	/// </summary>
	public bool isFiring = false;
	/// <summary>
	/// 塔发射的次数
	/// </summary>
	public int fireTapCount;

	public int hashKey;

	public System.Collections.Generic.List<int> hadChecked = new System.Collections.Generic.List<int>();

	void Awake()
	{
		// Cached once so later code can skip the transform lookup.
		_transform = base.transform;
	}
	/// <summary>
	/// 设置塔Button按钮信息
	/// </summary>
	/// <param name="buttonScript"></param>
	public void SetButton(TowerSkillButton buttonScript)
	{
		proButtonScript = buttonScript;
	}
	/// <summary>
	/// 检查索引区块是否为空，用于移动建筑物
	/// </summary>
	/// <returns></returns>
	/// <param name="index">Index.</param>
	public bool CheckCanPlace(int index)
	{
		if (PlaneGrid.freeSpace.Contains(index))
		{
			return true;
		}

		return false;
	}
	/// <summary>
	/// 回调，移除建筑物
	/// </summary>
	/// <param name="index">Index.</param>
	public void OnComplete(int index)
	{
		GameObject tempObj=null;
		// A tower is freed from the placed map, free space and roadblocks before it goes back to
		// the pool. An index with no placed tower does nothing.
		if(Global.placedTower.TryGetValue(index,out tempObj))
		{
			
			Global.placedTower.Remove(index);
			PlaneGrid.freeSpace.Add(index);
			PlaneGrid.roadblocks.Remove(index);
			PI.PoolManager.Despawn(tempObj);
		}
	}
	/// <summary>
	/// 当前对象销毁，从对象池获取
	/// </summary>
	public void OnCompleteDestroySelf()
	{
		PI.PoolManager.Despawn(gameObject);
	}

	/// <summary>
	/// 进入新的层次
	/// </summary>
	public void DepthCheck(GameObject obj,System.Collections.Generic.List<int> list)
	{
		TowerManager2 tm2 = obj.GetComponent<TowerManager2>();
		// The loop starts only if list already holds two or more entries. An empty or single-entry
		// list returns unchanged.
		int needNum = list.Count;
		string orgTag = obj.tag;
		int orgLevel =tm2.level;

		string curTag=null;
		int curLevel=-1;
		int tempCount=0;
		while(needNum>=2)
		{
			curTag=obj.tag;
			curLevel=tm2.level;
			tm2.level++;
			// Going past maxLevel undoes this step and ends the loop.
			if(tm2.level>tm2.maxLevel)
			{
				tm2.level = curLevel;
				obj.tag = curTag;
				needNum=0;
			}else
			{
				// The new tag is the name without its last character plus the new level, e.g.
				// Tower1 at level 2 becomes Tower2. Unity throws if that tag is not defined.
				obj.tag = tm2.name.Substring(0,tm2.name.Length-1)+tm2.level.ToString();
				tempCount=list.Count;
				// CheckAll appends to list, so growth past tempCount is what this level found.
				PlaneGrid.planeGrid.CheckAll(curIndex,obj,list);
				needNum = list.Count-tempCount;
				// Fewer than two matches drops the entries just added, so list keeps only matches
				// from levels that qualified.
				if(needNum<2)
				{
					for(int i=1;i<=needNum;i++)
						list.RemoveAt(list.Count - i);
				}
			}
		}
		tm2.level = orgLevel;
		obj.tag = orgTag;
	}
}
