/*
 * Evaluates a cubic Bezier curve from four control points.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle {
public class BezierCurve
{
	public Vector3 p0,p1,p2,p3;
	
	public BezierCurve(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3)
	{
		this.p0 = v0;
		this.p1 = v1;
		this.p2 = v2;
		this.p3 = v3;
	}
	
	//BezierCurveから時刻tの点を返す
	//引数 : 時刻t ( 0 ~ 1 )
	public Vector3 GetPointAtTime(float t)
	{
	    // Bernstein weights: t = 0 gives p0, t = 1 gives p3, and t = 0.5 weights the points 0.125,
	    // 0.375, 0.375, 0.125.
	    var r   = 1f - t;
	    var a   = r * r;
		var b   = t * t;
		var aa  = a * r;
		var aaa = a * t * 3f;
		var bbb = b * r * 3f;
		var bb  = b * t;
		return p0 * aa + p1 * aaa + p2 * bbb + p3 * bb;
	}
};



}
