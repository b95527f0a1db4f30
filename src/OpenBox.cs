/*
 * Shows one entry by playing the same animation index on the icon, name and explanation sprites.
 */
using UnityEngine;

public class OpenBox : PlaneManager
{
	public PackedSprite openIconPs;
	public PackedSprite openNamePs;
	public PackedSprite openExplainPs;
	
	protected override void Start ()
	{
		base.Start();
	}
	
	public void SetOpenPlane (int index)
	{
		openIconPs.PlayAnim(index);
		openNamePs.PlayAnim(index);
		openExplainPs.PlayAnim(index);
	}
}
