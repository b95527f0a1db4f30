/*
 * Plain settings holder that ScrollPlane reads: the row prefab, row spacing, the number of visible
 * and total rows, tap handlers keyed by name fragment, and the refill callback used when rows are
 * recycled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ScrollInfo {
	public GameObject scrollPrefabObj = null;
	public Vector3 startLocalPos = Vector3.zero;
	public float yRate = 0;
	public float dragOffsetY = 0;
	public int instantiateNum = 0;
	public int scrollNum = 0;
	public Action closeAction = null;
	public Dictionary<string, Action<GameObject>> scrollActionDic = null;
	public bool isOptimization = false;
	public float startWorldPosY = 0;
	public Action<GameObject,int> showScrollObj = null;
	public Camera planeCam = null;
	public Camera scrollCam = null;
}
