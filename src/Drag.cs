/*
 * Scrolls a horizontal strip of eight big levels and two background layers. InitPosition in Awake
 * fills the node arrays that every other method indexes, so it must run first. While the pointer
 * is held, Update moves the strip with it, clamps the strip and places the backgrounds by the same
 * fraction of travel. On release it picks a level and hands it to MoveTo, which the Left and Right
 * buttons also use. MoveTo tweens the strip through Inertiaing, tweens both backgrounds at their
 * own speeds and writes BigLevel.instance.curBigLevel.
 */
using UnityEngine;
using PI;

public class Drag : MonoBehaviour
{
    private bool canUpdate;
    private bool startTouch;
    /// <summary>
    /// Depth of the first hit, reused every frame so the pointer is always projected onto the same
    /// plane.
    /// </summary>
    private float hitDistance;
    /// <summary>
    /// World point under the pointer when the drag caught layer 13; later frames measure the
    /// pointer's x against it.
    /// </summary>
    private Vector3 startTouchPos;
    /// <summary>
    /// Strip x at the start of the current drag; Inertiaing, Position and release keep it in step.
    /// </summary>
    public float startItemPositionX;
    private float xx2;
	private Transform _transform;
	
	public Transform trBackground1; 
	public Transform trBackground2;
	public Transform[] trBigLevels;
	
	//关卡移动的速度
	private float speed1 = 15;
	
	public static int bigLevelNum {
		get { return 8;}
	}
	
	/// <summary>
	/// iTween speeds are in units per second, so a longer jump takes longer: the strip moves at 15,
	/// the near background at 8 and the far background at 4.
	/// </summary>
	private float speed2 = bigLevelNum;
	private float speed3 = 4;
	
	//关卡坐标点
	private float[] nodes1 = new float[bigLevelNum];
	//背景坐标点
	private float[] nodes2 = new float[bigLevelNum];
	/// <summary>
	/// Positions of the far background layer, one per level, filled the same way as nodes2.
	/// </summary>
	private float[] nodes3 = new float[bigLevelNum];
	
	//按钮
	public UIButton btn_Left;
	public UIButton btn_Right;
	
	private bool isRun;
	
	private float touchStartTime;
	private float touchStartX;
	void Awake()
	{
		_transform = transform;
        InitPosition();
	}
	
    void Start()
    {
        canUpdate = false;
        startTouch = false;
        startItemPositionX = 0;
		
		//修正按钮位置
		Vector3 v1 = btn_Left.transform.position;
		// Pins the buttons 0.3 units inside the x of StaticFunctions.leftTop and rightBottom.
		v1.x = StaticFunctions.leftTop.x + 0.3f;
		btn_Left.transform.position = v1;
		
		v1 = btn_Right.transform.position;
		v1.x = StaticFunctions.rightBottom.x - 0.3f;
		btn_Right.transform.position = v1;
		
		//给左右按钮添加点击事件
		btn_Left.AddInputDelegate(new EZInputDelegate(Left));
		btn_Right.AddInputDelegate(new EZInputDelegate(Right));
		// Button alpha pulses between 0.5 and 0 every 1.5 seconds through ChangeColor, with no
		// end.
		iTween.ValueTo(gameObject,iTween.Hash("from",0.5f,"to",0,"time",1.5f,"easetype","linear","looptype","pingPong","onupdate","ChangeColor"));
		HideLeftRight();
	}
	
	public void HideLeftRight()
	{
		//合成中隐藏左右关卡按钮
		if(BigLevel.instance.isLeveling) {
			
			// Zero scale hides a button but keeps it in the scene.
			btn_Left.transform.localScale = Vector3.zero;btn_Right.transform.localScale = Vector3.zero;
			return ;
		}
		
		//根据关卡位置隐藏左右关卡按钮
		if(BigLevel.instance.curBigLevel==0) {
			btn_Left.transform.localScale = Vector3.zero;
		} else {
			btn_Left.transform.localScale = Vector3.one;
		}
		if(BigLevel.instance.curBigLevel==(bigLevelNum-1)) {
			btn_Right.transform.localScale = Vector3.zero;
		} else {
			btn_Right.transform.localScale = Vector3.one;
		}
	}
	
	void ChangeColor(float var)
	{
		btn_Left.SetColor(new Color(1,1,1,var));
		btn_Right.SetColor(new Color(1,1,1,var));
	}
	
	//向右边跳一级
	void Right(ref POINTER_INFO ptr)
	{
		// Only taps move the strip, and only while a level to the right exists.
		if(ptr.evt==POINTER_INFO.INPUT_EVENT.TAP)
		{
			if(BigLevel.instance.curBigLevel<(bigLevelNum-1))
			{
				MoveTo(BigLevel.instance.curBigLevel+1);
			}
		}
	}
	
	//向左边跳一级
	void Left(ref POINTER_INFO ptr)
	{
		if(ptr.evt==POINTER_INFO.INPUT_EVENT.TAP)
		{
			if(BigLevel.instance.curBigLevel>0)
			{
				MoveTo(BigLevel.instance.curBigLevel-1);
			}
		}
	}
	
	
    void Update()
    {
        // No dragging while dragging is off or a level is in progress; any pending press state is
        // dropped.
        if (!BigLevel.canDrag || BigLevel.self.isLeveling)
        {
            canUpdate = false;
            startTouch = false;
            return;
        }
        // Any object tagged Plane pauses input without resetting a drag already in progress.
        if(GameObject.FindGameObjectsWithTag("Plane").Length>0)
        {
        	return;
        }
        if(Input.GetMouseButtonDown(0)) {
        	canUpdate = true;
			touchStartTime = Time.time;
			touchStartX = Input.mousePosition.x;
        }
        if(Input.GetMouseButtonUp(0)&&canUpdate)
        {
			canUpdate = false;
			startTouch = false;
			startItemPositionX = _transform.position.x;
			xx2 = _transform.position.x;
			int blockS = WhichBlock(xx2);
			
			// A quick swipe can flip one level even when the strip has not crossed halfway.
			// Example: the pointer is released 0.2 s after the press, 50 pixels left of where it
			// went down, and the strip is still nearest the current level 2, so blockS becomes 3.
			// A leftward motion means the next level because the strip moves left with the
			// pointer.
			if(BigLevel.instance.curBigLevel==blockS&&(Time.time-touchStartTime)<0.3f)
			{
				if(Mathf.Abs(Input.mousePosition.x-touchStartX)>30) {
					if(Input.mousePosition.x<touchStartX&&blockS<(nodes1.Length-1))
					{
						blockS++;
					}
					if(Input.mousePosition.x>touchStartX&&blockS>0)
					{
						blockS--;
					}
				}
			}
			
			//左右有余量，转换等级,有惯性滚动
			MoveTo(blockS);
        }            
        if(canUpdate)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        	RaycastHit hit;
            // Only colliders on layer 13 within 100 units start a drag. After the first hit the
            // drag continues even when later rays miss.
            if (Physics.Raycast(ray, out hit, 100, 1 << 13))
            {
                if (!startTouch)
                {
                    hitDistance = hit.distance;
                    startTouchPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, hitDistance));
                	startTouch = true;
                }
            }
            if (startTouch)
            {
                Vector3 v3;
                Vector3 v3_PRWeapon_Cannon;
                    v3 = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, hitDistance));
                    v3_PRWeapon_Cannon = _transform.position;
                	// The strip follows the pointer's world-space x offset from the press point,
                	// not its absolute position.
                	v3_PRWeapon_Cannon.x = startItemPositionX + (v3.x - startTouchPos.x);
                	                    
                   _transform.position = v3_PRWeapon_Cannon;
                //边界判断
                if(_transform.position.x>2) {
                	_transform.position = new Vector3(2,v3_PRWeapon_Cannon.y,v3_PRWeapon_Cannon.z);
                }
                
                if(_transform.position.x<(nodes1[bigLevelNum-1]-2)) {
                	_transform.position = new Vector3((nodes1[bigLevelNum-1]-2),v3_PRWeapon_Cannon.y,v3_PRWeapon_Cannon.z);
                }
                
                //背景也在拖动
                float rat = (_transform.position.x-nodes1[0])/(nodes1[bigLevelNum-1]-nodes1[0]);
                v3_PRWeapon_Cannon = trBackground1.position;
                trBackground1.position = new Vector3(Mathf.Lerp(nodes2[0],nodes2[bigLevelNum-1],rat),v3_PRWeapon_Cannon.y,v3_PRWeapon_Cannon.z);
                if(rat>0.01f) {
                	v3_PRWeapon_Cannon = trBackground2.position;
                	trBackground2.position = new Vector3(Mathf.Lerp(nodes3[0],nodes3[bigLevelNum-1],rat),v3_PRWeapon_Cannon.y,v3_PRWeapon_Cannon.z);
                }
            }
        }
    }
    
    /// <summary>
    /// 定位，用于第一次进入大关卡
    /// </summary>
    /// <param name="block"></param>
    public void Position(int block) {
    	// Jumps straight to a level with no tween and leaves the arrow buttons as they are.
    	Vector3 v3 = _transform.position;
    	v3.x = nodes1[block];
    	_transform.position = v3;
    	//背景层
    	v3 = trBackground1.position;
    	v3.x = nodes2[block];
    	trBackground1.position = v3;
    	//第二层背景层
    	v3 = trBackground2.position;
    	v3.x = nodes3[block];
    	trBackground2.position = v3;
    	
    	if(BigLevel.instance.curBigLevel!=block) {
			BigLevel.instance.curBigLevel=block;
		}
    	startItemPositionX = _transform.position.x;
    }
    
    /// <summary>
    /// 定位，用于转换大关卡
    /// </summary>
    /// <param name="block"></param>
    public void MoveTo(int block) {
    	// The strip's tween runs through Inertiaing so that startItemPositionX follows it; iTween
    	// moves the backgrounds directly.
    	iTween.ValueTo(gameObject,iTween.Hash("from",_transform.position.x,"to",nodes1[block],"speed",speed1,"easetype","linear","onupdate","Inertiaing"));
		iTween.MoveTo(trBackground1.gameObject,iTween.Hash("x",nodes2[block],"speed",speed2,"easetype","linear"));
		iTween.MoveTo(trBackground2.gameObject,iTween.Hash("x",nodes3[block],"speed",speed3,"easetype","linear"));
    	if(BigLevel.instance.curBigLevel!=block) {
			BigLevel.instance.curBigLevel=block;
		}
		HideLeftRight();
    }
    
    void Inertiaing(float val)
    {
    	_transform.position = new Vector3(val,_transform.position.y,_transform.position.z);
    	startItemPositionX = _transform.position.x;
    }
    
    /// <summary>
    /// 初始化关卡坐标
    /// </summary>
    void InitPosition()
    {    	
    	float w1 = -StaticFunctions.screenWidth;
    	float offsetX = 0;
    	for(int i=0;i<bigLevelNum;i++)
    	{
    		// Level i sits at -screenWidth*i, and its child gets the opposite offset so it is
    		// centred when the strip reaches that node. With a width of 10 the nodes are 0, -10,
    		// ..., -70.
    		nodes1[i] = offsetX+w1*i;
    		trBigLevels[i].localPosition = new Vector3(-nodes1[i],0,0);
			
		}
    	//计算背景层
    	nodes2[0] = (trBackground1.GetComponent<PackedSprite>().width-StaticFunctions.screenWidth)/2;
    	nodes2[bigLevelNum-1] = -nodes2[0];
    	w1 = (nodes2[bigLevelNum-1]-nodes2[0])/(bigLevelNum-1);
    	for(int i=1;i<bigLevelNum-1;i++)
    	{
    		nodes2[i] = nodes2[i-1]+w1;
    	}
    	Vector3 v3 = trBackground1.position;
    	trBackground1.position = new Vector3(nodes2[0],v3.y,v3.z);
    	
    	//第二层背景层-------------
    	nodes3[0] = (trBackground2.GetComponent<PackedSprite>().width-StaticFunctions.screenWidth)/2;
    	nodes3[bigLevelNum-1] = -nodes3[0];
    	w1 = (nodes3[bigLevelNum-1]-nodes3[0])/(bigLevelNum-1);
    	for(int i=1;i<bigLevelNum-1;i++)
    	{
    		nodes3[i] = nodes3[i-1]+w1;
    	}
    	v3 = trBackground2.position;
    	trBackground2.position = new Vector3(nodes3[0],v3.y,v3.z);
    }
    
    
    /// <summary>
    /// Returns the level node nearest posX. Nodes decrease with index, so the loop finds the
    /// highest index whose node is still right of posX, then tests the node to its left. With a
    /// width of 10, -14 gives 1 (4 from -10 against 6 from -20) and -16 gives 2. Any posX at or
    /// right of node 0 stays 0.
    /// </summary>
    int WhichBlock(float posX)
    {
    	int lenx = nodes1.Length;
    	int whichBlock = 0;
    	if(posX>nodes1[0])
        {
        	whichBlock = 0; 
        }
        for (int i=lenx-1; i>=0; i--)
        {
            if(posX<nodes1[i])
            {
            	whichBlock =i;
            	break;
            }
        }
        if(whichBlock!=lenx-1) {
        	if(Mathf.Abs(nodes1[whichBlock+1]-posX)<Mathf.Abs(nodes1[whichBlock]-posX))
	        {
	        	whichBlock++;
	        }
        }        
        return whichBlock;
    }
}
