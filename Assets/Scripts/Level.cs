/*
 * Stores a path as parallel arrays of integer points, each with a curve flag and two float control
 * points. RemoveDupp drops consecutive repeated points from all seven arrays in step, then
 * measures the points' bounding box. When align is set, it shifts points and control points by the
 * gap between the box centre and offsetx/offsety.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Level
{
	public int[] x;
	public int[] y;
	public bool[] isBezier;
	public float[] bezierax;
	public float[] bezieray;
	public float[] bezierbx;
	public float[] bezierby;
	public float offsetx;
	public float offsety;
	public string tag;
	public int[] forbidden;
	public int[] dualWay;

	public Level(){}

	/// <summary>
	/// Gives the seven point arrays equal length; forbidden and dualWay stay null.
	/// </summary>
	public Level(int size)
	{
		x = new int[size];
		y = new int[size];
		isBezier = new bool[size];
		
		bezierax = new float[size];
		bezieray = new float[size];
		
		bezierbx = new float[size];
		bezierby = new float[size];
	}

	public void RemoveDupp(bool align = false)
	{
		List<int> tX = x.ToList();
		List<int> tY = y.ToList();
		List<bool> tB = isBezier.ToList();
		
		List<float> tax = bezierax.ToList();
		List<float> tay = bezieray.ToList();
		
		List<float> tbx = bezierbx.ToList();
		List<float> tby = bezierby.ToList();
		
		List<int> todelete = new List<int>();
		
		// Marks the first of each equal neighbouring pair, so a run of three identical points
		// keeps one.
		for (int i = 0; i < tX.Count - 1; i++)
		{
			if (tX[i] == tX[i + 1] && tY[i] == tY[i + 1])
			{
				todelete.Add(i);
			}
		}

		// Removes from the highest index down so earlier removals don't shift the indices still to
		// remove.
		for (int i = todelete.Count - 1; i >= 0; i--)
		{
			int index = todelete[i];
			tX.RemoveAt(index);
			tY.RemoveAt(index);
			tB.RemoveAt(index);
			
			tax.RemoveAt(index);
			tay.RemoveAt(index);
			
			tbx.RemoveAt(index);
			tby.RemoveAt(index);
		}
		
		x = tX.ToArray();
		y = tY.ToArray();
		isBezier = tB.ToArray();
		
		bezierax = tax.ToArray();
		bezieray = tay.ToArray();
		
		bezierbx = tbx.ToArray();
		bezierby = tby.ToArray();

		//BOUNDS
		float minX = 100f;
		float maxX = 0f;
		float maxY = 0f;
		float minY = 100f;

		for (int i = 0; i < x.Length; i++)
		{
			if (x[i] < minX)
			{
				minX = x[i];
			}
			if (x[i] > maxX)
			{
				maxX = x[i];
			}
			if (y[i] < minY)
			{
				minY = y[i];
			}
			if (y[i] > maxY)
			{
				maxY = y[i];
			}
		}

		// Example: x spanning 2 to 10 gives 6; with offsetx 1, each x later drops by 5.
		float offx = (maxX - minX) / 2f + minX; //Half
		float offy = (maxY - minY) / 2f + minY; //Half

		float finalOffsetX = offx - offsetx;
		// The y centre is lowered by 3 and truncated before offsety is subtracted.
		float finalOffsetY = (int)(offy - 3) - offsety;

		if (align)
		{
			for (int i = 0; i < x.Length; i++)
			{
				x[i] -= (int)finalOffsetX;
				y[i] -= (int)finalOffsetY;
				bezierax[i] -= (int)finalOffsetX;
				bezierbx[i] -= (int)finalOffsetX;
				
				bezieray[i] -= (int)finalOffsetY;
				bezierby[i] -= (int)finalOffsetY;
			}
		}
	}
}
