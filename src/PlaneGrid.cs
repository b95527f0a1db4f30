/*
 * Builds a row-major grid of cell centres for the board, turns the rows of the freePath text table
 * for the current map into three-lane waypoint paths registered with MyPath, and keeps the set of
 * blocked cells that path finding avoids. Awake must run first: it sizes the grid (seven or eight
 * columns by ten rows), marks every cell as a roadblock, unblocks cells that lie on a path or in
 * the map's free space, and fills the shared static lists and dictionaries. Later calls read that
 * state: CreateRandomPath and AddReversePath build more paths from the same table, AtWhichIndex
 * and RandomPosition map between world positions and cells, CheckAll gathers connected towers of
 * one tag, and AStar and FindPathAStar search over the cells Walkable allows. Cell ids start at 1
 * and run left to right, then top to bottom, and id 0 means no cell.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PlaneGrid : MonoBehaviour {
	/// <summary>
	/// Cell size in world units; the half and quarter values below are derived from it in Common or
	/// Tutorial and stay zero until Awake runs.
	/// </summary>
	public static float cellWidth;
	public static float cellHeight;
	public static float cellWidthHalf;
	public static float cellHeightHalf;
	/// <summary>
	/// Quarter-cell offsets that set the two outer lanes of each three-lane path apart from the
	/// centre lane.
	/// </summary>
	public static float cellWidthHalfHalf;
	public static float cellHeightHalfHalf;
	/// <summary>
	/// Set to 8 by Common or 7 by Tutorial, with rowCount 10 in both; all id arithmetic in this
	/// class depends on these two counts.
	/// </summary>
	public static int columnCount;
	public static int rowCount;

	/// <summary>
	/// Top-left corner of the grid, from which every cell centre is measured.
	/// </summary>
	public static Vector3 leftTopPos;
	/// <summary>
	/// Cell centres for ids 1 to columnCount*rowCount; slot 0 is never written, so it stays at
	/// Vector3.zero.
	/// </summary>
	public static Vector3[] gridPos;
	/// <summary>
	/// Set to the instance whose Awake ran last, so static callers can reach it.
	/// </summary>
	public static PlaneGrid planeGrid;

    /// <summary>
    /// End cells that already have a monster end position, so each end cell is added once.
    /// </summary>
    List<int> listEnd = new List<int>();
	/// <summary>
	/// Cells a route may not enter: every cell at first, minus path cells and free-space cells;
	/// Walkable tests against this list.
	/// </summary>
	public static List<int> roadblocks = new List<int>();
	/// <summary>
	/// Lane picked by the previous CreateRandomPath call; -1 lets the first call pick any lane.
	/// </summary>
	int prePoint = -1;
	int randomPathSerial = 0;
    /// <summary>
    /// The map's free cells, copied from Global.GetFreeInfo in Awake and also taken out of
    /// roadblocks.
    /// </summary>
    public static List<int> freeSpace = new List<int>();
    public static List<int> freeListTest = new List<int>();
    /// <summary>
    /// Tokens of each path row of the current map, keyed by the path name in field 1; the lists
    /// keep the -1 markers and the raw coordinate values.
    /// </summary>
    public static Dictionary<string, List<int>> freePathDic = new Dictionary<string, List<int>>();
    /// <summary>
    /// Hold the StaticFunctions path offsets while ZeroOffset has cleared them, until BackOffset
    /// writes them back.
    /// </summary>
    Vector2 tmpOffsetPathStart;
    Vector2 tmpOffsetPathEnd;
    /// <summary>
    /// Distinct cell ids on any path of the current map, taken only from outside -1 raw sections.
    /// </summary>
    public static List<int> freePathGrids = new List<int>();

    /// <summary>
    /// The grid layout must exist before SetRoadBlocks, which needs the counts, and before
    /// GetFreePathInfo, which reads gridPos; the shared lists are static, so they keep the previous
    /// level's data until cleared here.
    /// </summary>
    public void Awake() {
        planeGrid = this;
		// Level id 1000 takes the seven-column Tutorial layout; every other level takes the
		// eight-column Common layout.
		if (SelectLevel.li.id == 1000) {
			Tutorial ();
		} else {
			Common ();
		}

        listEnd.Clear();
        MyPath.Clear();
        StaticFunctions.SetOffset();
        roadblocks.Clear();
		//先把roadblocks初始化为所有格子的下标
		SetRoadBlocks();
        freePathDic.Clear();
        freePathGrids.Clear();
        
        GetFreePathInfo();
		freeSpace.Clear ();
        freeListTest.Clear ();
        if(Global.freeSpaceInfo!=null)
            Global.freeSpaceInfo.Clear();

        // Once the path cells are unblocked, the free cells are unblocked too, so roadblocks ends
        // up holding the cells that are on no path and in no free space.
        freeListTest = Global.GetFreeInfo(SelectLevel.li.mapID);
        foreach (int i in freeListTest) {
            freeSpace.Add (i);
            roadblocks.Remove (i);
		} 
	}

	private void Start()
    {
	}

	/// <summary>
	/// With cellWidth 0.66667, leftTopPos lies four cell widths left of and five cell heights above
	/// the transform, raised 0.2 more. A cell's id is row*8 + column + 1, so row 1, column 2 is id
	/// 11, centred 2.5 cells right of and 1.5 cells below leftTopPos.
	/// </summary>
	private void Common() {
		cellWidth = 0.66667f;
		cellHeight = 0.66667f;
		cellWidthHalf = cellWidth * 0.5f;
		cellHeightHalf = cellHeight * 0.5f;
		cellWidthHalfHalf = cellWidth * 0.25f;
		cellHeightHalfHalf = cellHeight * 0.25f;
		//固定为横向8列，竖向10行
		columnCount = 8;
		rowCount = 10;
		// 80 cells need 81 slots because ids start at 1.
		gridPos = new Vector3[columnCount * rowCount + 1];

		// 0是无效数据
		int id = 1;
		leftTopPos = transform.position + new Vector3(-cellWidthHalf * columnCount, cellHeightHalf * rowCount, 0)
		+ new Vector3( 0f,0.2f, 0);

		// Flattens z so every cell centre has z 0; Tutorial skips this and keeps the transform's
		// z.
		leftTopPos.z = 0f;
		//先固定行，往下遍历列
		for (int i = 0; i < rowCount; i++) {
			for (int j = 0; j < columnCount; j++) {
				float offsetx = (j % columnCount) * cellWidth + cellWidthHalf;
				float offsety = - ((i % rowCount) * cellHeight + cellHeightHalf);
				Vector3 pos = leftTopPos + new Vector3(offsetx, offsety, 0f);
				gridPos[id++] = pos;
			}
		}
	}
	 
	/// <summary>
	/// Same layout rule as Common, but with 7 columns and a 0.34 upward shift, so ids run row*7 +
	/// column + 1 and row 1, column 2 is id 10.
	/// </summary>
	private void Tutorial() {
		cellWidth = 0.66667f;
		cellHeight = 0.66667f;
		cellWidthHalf = cellWidth * 0.5f;
		cellHeightHalf = cellHeight * 0.5f;
		cellWidthHalfHalf = cellWidth * 0.25f;
		cellHeightHalfHalf = cellHeight * 0.25f;
		columnCount = 7;
		rowCount = 10;
		gridPos = new Vector3[columnCount * rowCount + 1];

		// 0是无效数据
		int id = 1;
		leftTopPos = transform.position + new Vector3(-cellWidthHalf * columnCount, cellHeightHalf * rowCount, 0)
		+ new Vector3( 0f,0.34f, 0);

		for (int i = 0; i < rowCount; i++) {
			for (int j = 0; j < columnCount; j++) {
				float offsetx = (j % columnCount) * cellWidth + cellWidthHalf;
				float offsety = - ((i % rowCount) * cellHeight + cellHeightHalf);
				Vector3 pos = leftTopPos + new Vector3(offsetx, offsety, 0f);
				gridPos[id++] = pos;
			}
		}

		//让grid下所有子物体上移
		foreach (Transform t in transform) {
			// Moves each direct child up 0.54 in local space; gridPos is not changed by this.
			t.localPosition += new Vector3(0, 0.54f, 0);
		}
	}

	/// <summary>
	/// Adds ids 1 to rowCount*columnCount, so it has to run after the counts are set.
	/// </summary>
	private void SetRoadBlocks() {
		for (int i = 1; i <= rowCount * columnCount; i++) {
			roadblocks.Add(i);
		}
	}

	/// <summary>
	/// Returns a uniformly random point inside the cell holding pos; off the grid, AtWhichIndex
	/// gives 0 and the point falls around gridPos[0], which is the origin.
	/// </summary>
	public static Vector3 RandomPosition(Vector3 pos) {
		int index = AtWhichIndex (pos);
		float x = UnityEngine.Random.Range (gridPos [index].x - cellWidthHalf, gridPos [index].x + cellWidthHalf);
		float y = UnityEngine.Random.Range (gridPos [index].y - cellHeightHalf, gridPos [index].y + cellHeightHalf);
		return new Vector3 (x, y, 0);
	}

	/// <summary>
	/// Same as above for a known id; z is always 0.
	/// </summary>
	public static Vector3 RandomPosition(int idx) {
		float x = UnityEngine.Random.Range (gridPos [idx].x - cellWidthHalf, gridPos [idx].x + cellWidthHalf);
		float y = UnityEngine.Random.Range (gridPos [idx].y - cellHeightHalf, gridPos [idx].y + cellHeightHalf);
		return new Vector3 (x, y, 0);
	}

    /// <summary>
    /// Reads freePath, skips the header row and stops at the first empty row. Each row holds a map
    /// id, a path name, then cell ids, where a -1 opens or closes a raw section of x,y pairs in
    /// hundredths of a unit. For each row of this map it unblocks the path cells, builds three
    /// lanes, and records the button, end point and tokens.
    /// </summary>
    private void GetFreePathInfo()
    {
        int mapId = SelectLevel.li.mapID;
        string contentInfo = StaticFunctions.ReadText("freePath", true);
        string[] strInfos = contentInfo.Replace("\r", string.Empty).Split('\n');
        int len = strInfos.Length;

        //缓存当前路线的格子点
        List<int> tmpSavePointList = new List<int>();
        //无需遍历头行，头行标注数据@及各列含义 
        for (int i = 1; i < len; i++)
        {
            // Rows after an empty row are never read here, unlike GetPathInfo, which skips short
            // rows and goes on.
            if (string.IsNullOrEmpty(strInfos[i]))
                break;
            string[] tmpStrInfos = strInfos[i].Split(StaticFunctions.sepChar);

            if(int.Parse(tmpStrInfos[0]) == mapId)
            {
                //是否在白色格子中
                bool isWhiteGrid = false;

                // Field 0 is the map id and field 1 the path name, so cell data starts at field 2;
                // empty fields left by trailing separators are skipped.
                for(int j=2; j<tmpStrInfos.Length; j++)
                {
                    if (tmpStrInfos[j] != string.Empty)
                    {
                        int gridPoint = int.Parse(tmpStrInfos[j]);
                        tmpSavePointList.Add(gridPoint);
                        // Each -1 flips the flag, so the values between a pair of -1 markers are
                        // raw coordinates and stay out of freePathGrids.
                        if (gridPoint == -1)
                            isWhiteGrid = !isWhiteGrid;
                        if (!isWhiteGrid && !freePathGrids.Contains(gridPoint) && gridPoint != -1)
                            freePathGrids.Add(gridPoint);
                    }
                }
                // tmpSavePointList is reused across rows and cleared at the end of each matching
                // row, so these calls see only this row's tokens.
                CannelPathRoadBlocks (tmpSavePointList);
                // Paths whose name starts with B are built with zero start and end offsets;
                // BackOffset must run before the next row so later paths get the saved offsets
                // back.
                ZeroOffset(tmpStrInfos[1][0]);
                List<Vector3>[] pathListArray3 = CreateThreePathBaseGridIndexs(tmpSavePointList);
                int pathListArrayLength3 = pathListArray3.Length;
                for (int k = 0; k < pathListArrayLength3; k++)
                {
                    // A row named A2 yields paths A2_1, A2_2 and A2_3, one per lane.
                    MyPath.AddPath(tmpStrInfos[1] + "_" + (k + 1).ToString(), pathListArray3[k].ToArray());
                }
                BackOffset(tmpStrInfos[1][0]);

                SetPreButtonPosition(tmpStrInfos[1], tmpSavePointList);
                // Only paths whose name starts with A get a monster end position at their last
                // token.
                if(tmpStrInfos[1][0] == 'A')  
                    SetMonsterEndPosition(tmpSavePointList[tmpSavePointList.Count - 1]);

                
                List<int> oneList = new List<int>(tmpSavePointList);
                // A copy is stored because tmpSavePointList is cleared next; the same path name
                // twice for one map makes Dictionary.Add throw.
                freePathDic.Add(tmpStrInfos[1], oneList);
                tmpSavePointList.Clear();

            }
        }
    }

    /// <summary>
    /// Saves and then zeroes both path offsets, only for names starting with B; other letters leave
    /// the offsets as they are.
    /// </summary>
    private void ZeroOffset(char c)
    {
        if (c != 'B')
            return;
        
        tmpOffsetPathStart = StaticFunctions.offsetPathStart;
        tmpOffsetPathEnd = StaticFunctions.offsetPathEnd;

        StaticFunctions.offsetPathStart = Vector2.zero;
        StaticFunctions.offsetPathEnd = Vector2.zero;
    }

    /// <summary>
    /// Restores the saved offsets for B names only, so each call has to follow a ZeroOffset call
    /// for the same letter.
    /// </summary>
    private void BackOffset(char c)
    {
        if (c != 'B')
            return;
        StaticFunctions.offsetPathStart = tmpOffsetPathStart;
        StaticFunctions.offsetPathEnd = tmpOffsetPathEnd;
    }

    /// <summary>
    /// 删掉路线上的roadblocks，方便下面创建寻路网格数据
    /// </summary>
    /// <param name="list"></param>
    private void CannelPathRoadBlocks(List<int> list)
    {
        // Removes each cell id from roadblocks. When a -1 opens a raw section, the index moves
        // past it and then steps in pairs to the closing -1, which the loop's own increment then
        // skips, so raw x,y values are never taken as cell ids.
        int count = list.Count;
        for (int i = 0; i < count; i++)
        {
            if (list[i] == -1)
            {
                i++;
                while (list[i] != -1)
                {
                    i = i + 2;
                }
            }
            else
            {
                roadblocks.Remove(list[i]);
            }
        }
    }

    /// <summary>
    /// For A paths only, puts the path's button at its first cell, pushed away from the first move:
    /// if the path goes up from there the button moves down by offsetPreButton.y, and if it goes
    /// right it moves left by offsetPreButton.x. The button's z is 2.
    /// </summary>
    private void SetPreButtonPosition(string pathName, List<int> list1)
    {
        if(pathName[0] == 'A')
        {
            float _offsetX = 0;
            float _offsetY = 0;
            // If the second token is -1 or not a neighbouring id, the direction is none and the
            // button sits on the cell centre.
            Dir node1Node2Dir = WhichDirection(list1[0], list1[1]);
            switch (node1Node2Dir)
            {
                case Dir.up:
                    _offsetY = -StaticFunctions.offsetPreButton.y;
                    break;
                case Dir.down:
                    _offsetY = StaticFunctions.offsetPreButton.y;
                    break;
                case Dir.left:
                    _offsetX = StaticFunctions.offsetPreButton.x;
                    break;
                case Dir.right:
                    _offsetX = -StaticFunctions.offsetPreButton.x;
                    break;
            }
            MyPath.preButtonGrids.Add(pathName, new Vector3(gridPos[list1[0]].x + _offsetX, gridPos[list1[0]].y + _offsetY,2f));
        }
    }

    /// <summary>
    /// Adds one end point per distinct end cell, placed offsetEndPoint.y below the cell centre.
    /// </summary>
    private void SetMonsterEndPosition(int endNode)
    {
        if (!listEnd.Contains(endNode))
        {
            MyPath.monsterEndPosition.Add(new Vector3(gridPos[endNode].x, gridPos[endNode].y - StaticFunctions.offsetEndPoint.y, 0));
            listEnd.Add(endNode);
        }
    }

    /// <summary>
    /// For every A row of this map, builds the same three lanes in reverse and names them Z plus
    /// the row's number shifted by pathCount; sets MyPath.hasAddReversePath after all rows.
    /// </summary>
    public void AddReversePath(int pathCount)
    {
        int mapId = SelectLevel.li.mapID;
        string contentInfo = StaticFunctions.ReadText("freePath", true); 
        string[] strInfos = contentInfo.Replace("\r", string.Empty).Split('\n');
        int len = strInfos.Length;
        List<int> tmpSavePointList = new List<int>();
        for (int i = 1; i < len; i++)
        {
            if (string.IsNullOrEmpty(strInfos[i]))
                break;
            string[] tmpStrInfos = strInfos[i].Split(StaticFunctions.sepChar);

            if (int.Parse(tmpStrInfos[0]) == mapId && tmpStrInfos[1][0]=='A')
            {
                // Reading the cells back to front gives the route in reverse; raw pairs keep their x,y order.
                bool inRaw = false;
                bool pairOpen = false;
                // Tokens 5, 6, -1, 150, -230, -1, 14 are read as 14, -1, -230, 150, -1, 6, 5: -230
                // is appended and opens a pair, then 150 is inserted before it, giving 14, -1,
                // 150, -230, -1, 6, 5.
                for (int j = tmpStrInfos.Length - 1; j >= 2 ; j--)
                {
                    if (tmpStrInfos[j] != string.Empty)
                    {
                        int v = int.Parse(tmpStrInfos[j]);
                        if (v == -1)
                        {
                            inRaw = !inRaw;
                            pairOpen = false;
                            tmpSavePointList.Add(v);
                        }
                        else if (inRaw && pairOpen)
                        {
                            tmpSavePointList.Insert(tmpSavePointList.Count - 1, v);
                            pairOpen = false;
                        }
                        else
                        {
                            tmpSavePointList.Add(v);
                            pairOpen = inRaw;
                        }
                    }
                }
                List<Vector3>[] pathListArray3 = CreateThreePathBaseGridIndexs(tmpSavePointList);
                int pathListArrayLength3 = pathListArray3.Length;
                // The number after the leading letter plus pathCount, so row A2 with pathCount 3
                // gives Z5_1 to Z5_3; a name whose tail is not an integer makes int.Parse throw.
                int i1 = int.Parse(tmpStrInfos[1].Substring(1, tmpStrInfos[1].Length-1)) + pathCount;
                for (int k = 0; k < pathListArrayLength3; k++)
                {
                    MyPath.AddPath("Z" + i1.ToString() + "_" + (k + 1).ToString(), pathListArray3[k].ToArray());
                }
                tmpSavePointList.Clear();
            }
        }
        MyPath.hasAddReversePath = true;

    }

    /// <summary>
    /// Returns 0 when pos lies outside the rectangle from the left edge of cell 1 to the right edge
    /// of cell columnCount, and from the top of cell 1 to the bottom of the last cell.
    /// </summary>
    public static int AtWhichIndex(Vector3 pos) {
        //如果超出网格范围，则返回0
        if (pos.x > gridPos[columnCount].x + cellWidthHalf || pos.x < gridPos[1].x - cellWidthHalf || pos.y > gridPos[1].y + cellHeightHalf || pos.y < gridPos[columnCount * rowCount].y - cellHeightHalf) {
			return 0;
		}

		float basex = 0 + leftTopPos.x + cellWidthHalf;
		float basey = 0 + leftTopPos.y - cellHeightHalf;

		float posx = pos.x;
		float posy = pos.y;
		// Rounds the offset from the centre of cell 1 to whole cells: with 8 columns, a point two
		// cells right of and one cell below that centre gives xidx 2, yidx 1 and id 1*8 + 2 + 1 =
		// 11.
		int xidx = (int)Mathf.Round ((posx - basex) / cellWidth);
		int yidx = -(int)Mathf.Round ((posy - basey) / cellHeight);

		//最终计算的下标
		int idx = yidx * columnCount + xidx + 1;
		if (idx <= 0 || idx > columnCount * rowCount) {
			return 0;
		}

		return idx;
    }

    /// <summary>
    /// Decides the direction from the id difference alone: with 8 columns, 12 to 4 is up, 12 to 20
    /// down, 12 to 11 left and 12 to 13 right; ids outside the grid, such as the -1 marker, or any
    /// other gap give none.
    /// </summary>
    private Dir WhichDirection(int node1, int node2)
    {

		if (node1 <= 0 || node1  > columnCount * rowCount) {
			return Dir.none;
		}
		if (node2 <= 0 || node2 > columnCount * rowCount) {
			return Dir.none;
		}
		if (node2 - node1 == -columnCount) {
			return Dir.up;
		} else if (node2 - node1 == columnCount) {
			return Dir.down;
		} else if (node2 - node1 == -1) {
			return Dir.left;
		} else if (node2 - node1 == 1) {
			return Dir.right;
		}

		return Dir.none;
    }

	

    /// <summary>
    /// Turns a token list into three parallel waypoint lists. A cell adds a point only when the
    /// move direction changes, plus one start and one closing point, while raw x,y pairs go into
    /// all three lanes as they are. With 8 columns, 3, 11, 19, 20 moves down, down, right, so each
    /// lane gets a start point at 3, a down-to-right corner at 19 and an end point at 20.
    /// </summary>
    private List<Vector3>[] CreateThreePathBaseGridIndexs(List<int> _nodes)
    {
        Dir preDir = Dir.none;
        Dir curDir;
        List<Vector3>[] pathListArray3 = new List<Vector3>[3];
        int l1 = pathListArray3.Length;
        for (int k = 0; k < l1; k++)
        {
            if (pathListArray3[k] != null)
            {
                pathListArray3[k].Clear();
            }
            else
            {
                pathListArray3[k] = new List<Vector3>();
            }
        }

        l1 = _nodes.Count;
        for (int k = 0; k < l1 - 1; k++)
        {
            // In a raw section each pair is scaled by 0.01, so 150, -230 becomes (1.5, -2.3); k
            // stops on the closing -1 and the for loop's increment steps past it.
            if (_nodes[k] == -1)
            {
                k++;
                while (_nodes[k] != -1)
                {
                    float _x = _nodes[k] * 0.01f;
                    float _y = _nodes[k + 1] * 0.01f;
                    k = k + 2;
                    for (int j = 0; j < pathListArray3.Length; j++)
                    {
                        pathListArray3[j].Add(new Vector3(_x, _y, 0));
                    }
                }
            }
            else
            {
                // A cell just before a -1 gets direction none, which closes an open leg with an
                // end point and resets preDir, so the cell after the raw section starts a new leg.
                curDir = WhichDirection(_nodes[k], _nodes[k + 1]);
                if (curDir != preDir)
                {
                    CreatePathNode(preDir, curDir, _nodes[k], pathListArray3);
                    preDir = curDir;
                }
            }
        }
        // The last token always adds a closing point with direction none; this call reads gridPos,
        // so the list has to end with a cell id.
        CreatePathNode(preDir, Dir.none, _nodes[l1 - 1], pathListArray3);
        return pathListArray3;
    }

    //传入怪物位置，获得由其位置跳转到随机路线的路线
    public string CreateRandomPath(Vector3 _pos, int pNum)
    {
        // Finds the monster's cell in path A<pNum> of this map and builds the rest of that path
        // from the cell's first occurrence; if the cell is not on the path, allLen2 stays 0 and
        // the whole path is used.
        int posToIndex = AtWhichIndex(_pos);

        bool isFindFreePoint = false;

        // pathInfos is filled on first use and reused after that; Awake does not reset it.
        if (pathInfos == null)
            pathInfos = GetPathInfo();
        List<int> pathList123456;
        // Keys are field 0 and field 1 joined, so map 12 with the name A3 gives 12A3.
        if (!pathInfos.TryGetValue(SelectLevel.li.mapID.ToString() + 'A' + pNum.ToString(), out pathList123456))
        {
            print("not found road");
            return null;
        }

        int allLen2 = 0;
        for (int i = 0; i < pathList123456.Count; i++)
        {
            if (pathList123456[i] == posToIndex)
            {
                isFindFreePoint = true;
                allLen2 = i;
                break;
            }
        }
        if (!isFindFreePoint)
        {
            print("grid not found");
        }

        List<int> needAddToOneList = new List<int>();
        if (pathList123456 != null)
        {
            for (int i = allLen2; i < pathList123456.Count; i++)
            {
                needAddToOneList.Add(pathList123456[i]);
            }
            if (allLen2 >= pathList123456.Count)
            {
                needAddToOneList.Add(pathList123456[pathList123456.Count - 1]);
            }
            List<Vector3>[] pathListArray3 = CreateThreePathBaseGridIndexs(needAddToOneList);
            int l1 = pathListArray3.Length;
            if (l1 == 0)
                return null;

            // The int overload of Range excludes the upper bound, so index is 0, 1 or 2; drawing
            // again until it differs from prePoint keeps two calls in a row off the same lane.
            int index = UnityEngine.Random.Range(0, l1);
            while (index == prePoint)
            {
                index = UnityEngine.Random.Range(0, l1);
            }
            prePoint = index;

            // The time in milliseconds plus a running count keeps each random path name distinct
            // from earlier ones.
            string oneRandomPathName = "C"+pNum.ToString()+"_" + DateTime.Now.TimeOfDay.TotalMilliseconds.ToString() + "_" + (randomPathSerial++).ToString();
            // The first waypoint is replaced by the monster's own position so it starts where it
            // stands; a one-point lane keeps that point as the second entry, so the path still has
            // both ends.
            if (pathListArray3[index].Count == 1)
            {
                pathListArray3[index].Add(pathListArray3[index][0]);
                pathListArray3[index][0] = _pos;
            }
            else
            {
                pathListArray3[index][0] = _pos;
            }

            MyPath.AddPath(oneRandomPathName, pathListArray3[index].ToArray());
            return oneRandomPathName;
            
        }
        return null;
    }

    /// <summary>
    /// Cache of every freePath row for all maps, keyed by map id plus path name, each value holding
    /// the tokens from field 2 onward.
    /// </summary>
    public static Dictionary<string, List<int>> pathInfos = null;
    /// <summary>
    /// Unlike GetFreePathInfo, keeps reading past empty rows and skips any row with fewer than
    /// three fields; a repeated map id and name pair makes Dictionary.Add throw.
    /// </summary>
    private Dictionary<string, List<int>> GetPathInfo()
    {
        string contentInfo = StaticFunctions.ReadText("freePath", true); 
        string[] strInfos = contentInfo.Replace("\r", string.Empty).Split('\n');
        int len = strInfos.Length;

        Dictionary<string, List<int>> dic = new Dictionary<string, List<int>>();
        for (int i = 1; i < len; i++)
        {
            string[] tmpStrInfos = strInfos[i].Split(StaticFunctions.sepChar);
            if (tmpStrInfos.Length >= 3)
            {
                string oneKey = tmpStrInfos[0] + tmpStrInfos[1];
                List<int> oneValue = new List<int>();
                for (int j = 2; j < tmpStrInfos.Length; j++)
                {
                    if (tmpStrInfos[j] != string.Empty)
                    {
                        oneValue.Add(int.Parse(tmpStrInfos[j]));
                    }
                }
                dic.Add(oneKey, oneValue);
            }
        }
        return dic;
    }

    /// <summary>
    /// 根据传入的行走方向及格子下标生成相对于此格子的点集合
    /// </summary>
    /// <param name="_preDir">到达当前格子的行走方向</param>
    /// <param name="_curDir">从当前格子行走到下一个格子的方向</param>
    /// <param name="node">当前格子的下标</param>
    /// <param name="path123">存储三条路径的点信息</param>
    private void CreatePathNode(Dir _preDir, Dir _curDir, int node, List<Vector3>[] path123)
    {
        // Points sit 0.05 below the cell centre. Lane 0 keeps to the right of the direction of
        // travel, lane 1 on the centre line and lane 2 to the left: moving up, lane 0 is at +x,
        // moving down at -x, moving right at -y. Direction pairs not listed below, such as a turn
        // from up straight to down, add no point.
        float offsetY = 0.05f;
        float x = gridPos[node].x;
        float y = gridPos[node].y - offsetY;

        if (_preDir == Dir.none && _curDir == Dir.none)
        {
            // A lone cell with no move is handled like a path that starts upward: points at the
            // bottom edge, lowered further by offsetPathStart.y.
            path123[0].Add(new Vector3(x + cellWidthHalfHalf, y - cellHeightHalf - StaticFunctions.offsetPathStart.y, 0));
            path123[1].Add(new Vector3(x, y - cellHeightHalf - StaticFunctions.offsetPathStart.y, 0));
            path123[2].Add(new Vector3(x - cellWidthHalfHalf, y - cellHeightHalf - StaticFunctions.offsetPathStart.y, 0));
        }//下个方向是上
        if (_preDir == Dir.none && _curDir == Dir.up)
        {
            //亡灵开始方向为上
            path123[0].Add(new Vector3(x + cellWidthHalfHalf, y - cellHeightHalf - StaticFunctions.offsetPathStart.y, 0));
			path123[1].Add(new Vector3(x, y - cellHeightHalf - StaticFunctions.offsetPathStart.y, 0));
			path123[2].Add(new Vector3(x - cellWidthHalfHalf, y - cellHeightHalf - StaticFunctions.offsetPathStart.y, 0));
        }
        //下个方向是下
        if (_preDir == Dir.none && _curDir == Dir.down)
        {
			// Starting downward: points at the top edge, raised by offsetPathStart.y.
			path123[0].Add(new Vector3(x - cellWidthHalfHalf, y + cellHeightHalf + StaticFunctions.offsetPathStart.y, 0));
			path123[1].Add(new Vector3(x, y + cellHeightHalf + StaticFunctions.offsetPathStart.y, 0));
			path123[2].Add(new Vector3(x + cellWidthHalfHalf, y + cellHeightHalf + StaticFunctions.offsetPathStart.y, 0));
        }
        //下个方向是右
        if (_preDir == Dir.none && _curDir == Dir.right)
        {
			// Starting rightward: points at the left edge, pushed further left by
			// offsetPathStart.x.
			path123[0].Add(new Vector3(x - cellWidthHalf - StaticFunctions.offsetPathStart.x, y - cellHeightHalfHalf, 0));
			path123[1].Add(new Vector3(x - cellWidthHalf - StaticFunctions.offsetPathStart.x, y, 0));
			path123[2].Add(new Vector3(x - cellWidthHalf - StaticFunctions.offsetPathStart.x, y + cellHeightHalfHalf, 0));
        }
        //下个方向是左
        if (_preDir == Dir.none && _curDir == Dir.left)
        {
			// Starting leftward: points a quarter cell right of centre, plus offsetPathStart.x.
			path123[0].Add(new Vector3(x + cellWidthHalfHalf + StaticFunctions.offsetPathStart.x, y + cellHeightHalfHalf, 0));
			path123[1].Add(new Vector3(x + cellWidthHalfHalf + StaticFunctions.offsetPathStart.x, y, 0));
			path123[2].Add(new Vector3(x + cellWidthHalfHalf + StaticFunctions.offsetPathStart.x, y - cellHeightHalfHalf, 0));
        }

        //当前方向是上下个方向是左
        if (_preDir == Dir.up && _curDir == Dir.left)
        {
			// Each corner point is offset a quarter cell on both axes, so a lane keeps its side of
			// the route through the turn while lane 1 passes through the cell centre.
			path123[0].Add(new Vector3(x + cellWidthHalfHalf, y + cellHeightHalfHalf, 0));
			path123[1].Add(new Vector3(x, y, 0));
			path123[2].Add(new Vector3(x - cellWidthHalfHalf, y - cellHeightHalfHalf, 0));
        }
        //当前方向是上下个方向是右
        if (_preDir == Dir.up && _curDir == Dir.right)
        {
			path123[0].Add(new Vector3(x + cellWidthHalfHalf, y - cellHeightHalfHalf, 0));
			path123[1].Add(new Vector3(x, y, 0));
			path123[2].Add(new Vector3(x - cellWidthHalfHalf, y + cellHeightHalfHalf, 0));
        }
         
        //当前方向为下且下个方向为左
        if (_preDir == Dir.down && _curDir == Dir.left)
        {
			path123[0].Add(new Vector3(x - cellWidthHalfHalf, y + cellHeightHalfHalf, 0));
			path123[1].Add(new Vector3(x, y, 0));
			path123[2].Add(new Vector3(x + cellWidthHalfHalf, y - cellHeightHalfHalf, 0));
        }
        //当前方向为下且下个方向为右
        if (_preDir == Dir.down && _curDir == Dir.right)
        {
			path123[0].Add(new Vector3(x - cellWidthHalfHalf, y - cellHeightHalfHalf, 0));
			path123[1].Add(new Vector3(x, y, 0));
			path123[2].Add(new Vector3(x + cellWidthHalfHalf, y + cellHeightHalfHalf, 0));
        }
         
        //当前方向是左下个方向为上
        if (_preDir == Dir.left && _curDir == Dir.up)
        {
			path123[0].Add(new Vector3(x + cellWidthHalfHalf, y + cellHeightHalfHalf, 0));
			path123[1].Add(new Vector3(x, y, 0));
			path123[2].Add(new Vector3(x - cellWidthHalfHalf, y - cellHeightHalfHalf, 0));
        }
        //当前方向是左下个方向为下
        if (_preDir == Dir.left && _curDir == Dir.down)
        {
			path123[0].Add(new Vector3(x - cellWidthHalfHalf, y + cellHeightHalfHalf, 0));
			path123[1].Add(new Vector3(x, y, 0));
			path123[2].Add(new Vector3(x + cellWidthHalfHalf, y - cellHeightHalfHalf, 0));
        }
         
        //当前方向是右下个方向是上
        if (_preDir == Dir.right && _curDir == Dir.up)
        {
			path123[0].Add(new Vector3(x + cellWidthHalfHalf, y - cellHeightHalfHalf, 0));
			path123[1].Add(new Vector3(x, y, 0));
			path123[2].Add(new Vector3(x - cellWidthHalfHalf, y + cellHeightHalfHalf, 0));
        }
        //当前方向是右下个方向是下
        if (_preDir == Dir.right && _curDir == Dir.down)
        {
			path123[0].Add(new Vector3(x - cellWidthHalfHalf, y - cellHeightHalfHalf, 0));
			path123[1].Add(new Vector3(x, y, 0));
			path123[2].Add(new Vector3(x + cellWidthHalfHalf, y + cellHeightHalfHalf, 0));
        }

		//当前方向是上下个方向是none
		if (_preDir == Dir.up && _curDir == Dir.none) {
			// Ending upward: points at the top edge with no extra offset.
			path123[0].Add(new Vector3(x + cellWidthHalfHalf, y + cellHeightHalf, 0));
			path123[1].Add(new Vector3(x, y + cellHeightHalf, 0));
			path123[2].Add(new Vector3(x - cellWidthHalfHalf, y + cellHeightHalf, 0));
		}
		//当前方向是下下个方向是none
		if (_preDir == Dir.down && _curDir == Dir.none) {
			// Ending downward: points at the bottom edge, pushed further by offsetPathEnd.y, which
			// ZeroOffset has set to zero for B paths.
			path123[0].Add(new Vector3(x - cellWidthHalfHalf, y - cellHeightHalf - StaticFunctions.offsetPathEnd.y, 0));
			path123[1].Add(new Vector3(x, y - cellHeightHalf - StaticFunctions.offsetPathEnd.y , 0));
			path123[2].Add(new Vector3(x + cellWidthHalfHalf, y - cellHeightHalf - StaticFunctions.offsetPathEnd.y, 0));
		}
		//当前方向是左下个方向是none
		if (_preDir == Dir.left && _curDir == Dir.none) {
			// Ending leftward: points a quarter cell left of centre.
			path123[0].Add(new Vector3(x - cellWidthHalfHalf, y + cellHeightHalfHalf, 0));
			path123[1].Add(new Vector3(x - cellWidthHalfHalf, y, 0));
			path123[2].Add(new Vector3(x - cellWidthHalfHalf, y - cellHeightHalfHalf, 0));
		}
		//当前方向是右下个方向是none
		if (_preDir == Dir.right && _curDir == Dir.none) {
			// Ending rightward: points at the right edge.
			path123[0].Add(new Vector3(x + cellWidthHalf, y - cellHeightHalfHalf, 0));
			path123[1].Add(new Vector3(x + cellWidthHalf, y, 0));
			path123[2].Add(new Vector3(x + cellWidthHalf, y + cellHeightHalfHalf, 0));
		}
    }


    /// <summary>
    /// Collects into list, depth first, the ids of placed towers joined to index through chains of
    /// neighbours with gameO's tag; the list also serves as the visited set. The level test reads
    /// gameO's own TowerManager2 each time, so a gameO at its max level, other than tower id 61,
    /// collects nothing.
    /// </summary>
    public void CheckAll(int index, GameObject gameO, List<int> list)
    {
        TowerManager2 tm = gameO.GetComponent<TowerManager2>();
        if (tm.towerID != 61 && tm.level >= tm.maxLevel)
        {
            return;
        }
        CheckUp(index, gameO, list);
        CheckRight(index, gameO, list);
        CheckDown(index, gameO, list);
        CheckLeft(index, gameO, list);
    }

    /// <summary>
    /// index % columnCount == 1 marks the leftmost column (ids 1, 9, 17 and so on with 8 columns),
    /// which has no left neighbour.
    /// </summary>
    private void CheckLeft(int index, GameObject gameO, List<int> list)
    {
        GameObject g = null;
        if ((index % columnCount - 1 != 0) && Global.placedTower.TryGetValue(index - 1, out g))
        {
            foreach (int i in list)
            {
                if (index - 1 == i)
                {
                    return;
                }
            }
            // The cell holding gameO itself is not collected.
            if (g == gameO)
            {
                return;
            }

            if (g.tag != gameO.tag)
            {
                return;
            }
            list.Add(index - 1);
            CheckAll(index - 1, gameO, list);
        }
    }

    /// <summary>
    /// Ids in the top row have index - columnCount &lt;= 0, so they have no upper neighbour.
    /// </summary>
    private void CheckUp(int index, GameObject gameO, List<int> list)
    {
        GameObject g = null;
        if ((index - columnCount > 0) && Global.placedTower.TryGetValue(index - columnCount, out g))
        {
            if (g == gameO)
            {
                return;
            }
            if (g.tag != gameO.tag)
            {
                return;
            }
            foreach (int i in list)
            {
                if (index - columnCount == i)
                {
                    return;
                }
            }
            list.Add(index - columnCount);
            CheckAll(index - columnCount, gameO, list);
        }
    }

    /// <summary>
    /// index % columnCount == 0 marks the rightmost column (ids 8, 16 and so on with 8 columns).
    /// </summary>
    private void CheckRight(int index, GameObject gameO, List<int> list)
    {
        GameObject g = null;
        if (((index % columnCount) != 0) && Global.placedTower.TryGetValue(index + 1, out g))
        {
            foreach (int i in list)
            {
                if (index + 1 == i)
                {
                    return;
                }
            }
            if (g == gameO)
            {
                return;
            }
            if (g.tag != gameO.tag)
            {
                return;
            }

            list.Add(index + 1);
            CheckAll(index + 1, gameO, list);
        }
    }

    /// <summary>
    /// For the bottom row, index + columnCount exceeds the cell count, so the search stops there.
    /// </summary>
    private void CheckDown(int index, GameObject gameO, List<int> list)
    {
        GameObject g = null;
        if ((index + columnCount <= columnCount * rowCount) && Global.placedTower.TryGetValue(index + columnCount, out g))
        {
            if (g.tag != gameO.tag)
            {
                return;
            }
            if (g == gameO)
            {
                return;
            }
            foreach (int i in list)
            {
                if (index + columnCount == i)
                {
                    return;
                }
            }
            list.Add(index + columnCount);
            CheckAll(index + columnCount, gameO, list);
        }
    }


    /**
     * new pathFind function 
     */
    List<ShortestPathStep> openList = new List<ShortestPathStep>();
    List<ShortestPathStep> closeList = new List<ShortestPathStep>();
    /// <summary>
    /// Best-first search over the cells GetAdjacents allows: each step costs cellWidth and the
    /// estimate is the straight-line distance between cell centres. The open list is sorted by
    /// fScore after every insert, so the lowest is taken from the front. It stops once end reaches
    /// the closed list and returns the ids from start to end, or null when the open list runs out.
    /// </summary>
    public int[] AStar(int start, int end)
    {
        openList.Clear();
        closeList.Clear();

        List<int> indexArray = new List<int>();
        // start is never tested by Walkable, but end must be walkable because GetAdjacents returns
        // only walkable cells.
        float dis = Vector3.Distance(PlaneGrid.gridPos[start],PlaneGrid.gridPos[end]);
        ShortestPathStep point = new ShortestPathStep(start, 0, dis, null);
        openList.Add(point);


        ShortestPathStep curStep = new ShortestPathStep();
        do
        {
            curStep = openList[0];
            closeList.Add(curStep);
            openList.Remove(curStep);
            if (ListContains(closeList, end) != -1)
            {
                ShortestPathStep step = curStep;
                // Follows the parent links back to start, then reverses; with 8 columns in an open
                // row, start 1 and end 3 give 1, 2, 3.
                do
                {
                    indexArray.Add(step.idx);
                    step = step.parent;
                } while (step != null);

                openList.Clear();
                closeList.Clear();

                indexArray.Reverse();
                return indexArray.ToArray();
            }

            int[] adjacents = GetAdjacents(curStep.idx);
            foreach (int adjacent in adjacents)
            {
                if (ListContains(closeList, adjacent) != -1)
                {
                    continue;
                }

                ShortestPathStep one = new ShortestPathStep();
                int oneIndex = ListContains(openList, adjacent);
                if (oneIndex == -1)
                {
                    one.idx = adjacent;
                    one.parent = curStep;
                    one.gScore = curStep.gScore + PlaneGrid.cellWidth;
                    one.hScore = Vector3.Distance(gridPos[adjacent], gridPos[end]);
                    one.fScore = one.gScore + one.hScore;
                    openList.Add(one);
                    openList.Sort(new Comparison<ShortestPathStep>(CompareByFScore));
                }
                else
                {
                    if (curStep.gScore + PlaneGrid.cellWidth < one.gScore)
                    {
                        openList[oneIndex].gScore = curStep.gScore + PlaneGrid.cellWidth;
                    }
                }
            }
        } while (openList.Count > 0);

        return null;
    }

    /// <summary>
    /// Sorts the given list in place, so the open list's order changes on every call, and returns
    /// its first entry; an empty list throws.
    /// </summary>
    private ShortestPathStep MinFPoint(List<ShortestPathStep> list)
    {
        list.Sort(new Comparison<ShortestPathStep>(CompareByFScore));
        return list[0];
    }

    /// <summary>
    /// Returns the first step with the given id, or null.
    /// </summary>
    private ShortestPathStep ListContainer(List<ShortestPathStep> list, int id)
    {
        foreach (ShortestPathStep o in list)
        {
            if (o.idx == id)
            {
                return o;
            }
        }
        return null;
    }

    /// <summary>
    /// A second search whose step cost is the distance between cell centres. MinFPoint takes the
    /// lowest fScore from the open list. It returns as soon as end appears in the open list, before
    /// end is expanded, or null when no open cells remain.
    /// </summary>
    public int[] FindPathAStar(int start, int end)
    {
        openList.Clear();
        closeList.Clear();

        ShortestPathStep point = new ShortestPathStep(start, 0, Vector3.Distance(gridPos[start], gridPos[end]), null);
        openList.Add(point);

        while (openList.Count != 0)
        {
            ShortestPathStep minPoint = MinFPoint(openList);
            openList.Remove(minPoint);
            closeList.Add(minPoint);

            List<ShortestPathStep> surroundingPoint = new List<ShortestPathStep>();
            int[] topPointIndexes = GetAdjacents(minPoint.idx);
            foreach (int topPointIndex in topPointIndexes)
            {
                if (ListContainer(closeList, topPointIndex) != null)
                {
                    continue;
                }

                if (!Walkable(topPointIndex))
                {
                    continue;
                }

                ShortestPathStep s = ListContainer(openList, topPointIndex);
                if (s == null)
                {
                    s = new ShortestPathStep(topPointIndex, minPoint.gScore + Vector3.Distance(gridPos[minPoint.idx], gridPos[topPointIndex]), Vector3.Distance(gridPos[topPointIndex], gridPos[end]), minPoint);
                }

                surroundingPoint.Add(s);
            }

            foreach (ShortestPathStep s in surroundingPoint)
            {
                if (ListContainer(openList, s.idx) != null)
                {
                    if (s.gScore > minPoint.gScore + Vector3.Distance(gridPos[minPoint.idx], gridPos[s.idx]))
                    {
                        s.parent = minPoint;
                    }
                }
                else
                {
                    s.parent = minPoint;
                    openList.Add(s);
                }
            }

            // Checking the open list after each expansion ends the search the moment end is
            // discovered.
            foreach (ShortestPathStep one in openList)
            {
                if (one.idx == end)
                {
                    ShortestPathStep current = one;
                    List<int> indexArray = new List<int>();
                    indexArray.Add(current.idx);
                    while (current.parent != null)
                    {
                        current = current.parent;
                        indexArray.Add(current.idx);
                    }
                    openList.Clear();
                    closeList.Clear();
                    indexArray.Reverse();
                    return indexArray.ToArray();
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Ascending order, so index 0 holds the lowest fScore.
    /// </summary>
    private int CompareByFScore(ShortestPathStep x, ShortestPathStep y)
    {
        return x.fScore.CompareTo(y.fScore);
    }

    /// <summary>
    /// Linear scan for the lowest fScore; returns null when the list is empty or every fScore is at
    /// least 100000.
    /// </summary>
    private ShortestPathStep GetLowestFromOpenList()
    {
        float lowest = 100000.0f;
        ShortestPathStep stepNode = null;
        foreach (ShortestPathStep step in openList)
        {
            if (step.fScore < lowest)
            {
                lowest = step.fScore;
                stepNode = step;
            }
        }

        return stepNode;
    }

    //注意是否越界
    private int[] GetAdjacents(int cur)
    {
        List<int> indexes = new List<int>();

        // Neighbours come out in the order left, right, down, up. The modulo tests keep left and
        // right moves from wrapping into another row: with 8 columns, 9 has no left and 16 no
        // right, while up and down moves off the grid fail Walkable's range test.
        if (Walkable(cur - 1) && (cur % columnCount) != 1)
        {
            indexes.Add(cur - 1);
        }

        if (Walkable(cur + 1) && (cur % columnCount) != 0)
        {
            indexes.Add(cur + 1);
        }

        if (Walkable(cur + columnCount))
        {
            indexes.Add(cur + columnCount);
        }

        if (Walkable(cur - columnCount))
        {
            indexes.Add(cur - columnCount);
        }

        return indexes.ToArray();
    }

    /// <summary>
    /// A cell is walkable when its id is in 1 to rowCount*columnCount and it is not in roadblocks;
    /// the lookup takes time linear in the list's length.
    /// </summary>
    public static bool Walkable(int _idx)
    {
        if (_idx < 1 || _idx > rowCount * columnCount)
        {
            return false;
        }

        if (roadblocks.Contains(_idx))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the position in list of the first step with that id, or -1; AStar uses it both to
    /// test membership and to reach the step in the open list.
    /// </summary>
    private int ListContains(List<ShortestPathStep> list, int _idx)
    {
        foreach (ShortestPathStep o in list)
        {
            if (o.idx == _idx)
            {
                return list.IndexOf(o);
            }
        }
        return -1;
    }
}
