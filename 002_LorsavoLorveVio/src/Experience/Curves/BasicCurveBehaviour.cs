/*
 * A concrete curve component for plain CurvePoint values, passing CurvePoint's static sum and
 * scalar helpers to the base class, which uses them to build its Curve.
 */
using UnityEngine;
using System;

namespace Lorsavo.LorveVio.Experience.Curves
{	
	[Serializable]
	public class BasicControlPoint : GenericControlPoint<CurvePoint>
	{
	}
	
	public class BasicCurveBehaviour : AbstractCurveBehaviour<CurvePoint, BasicControlPoint> 
	{
		protected override CurvePoint Summation(CurvePoint a, CurvePoint b)
		{
			return CurvePoint.Sum(a, b);
		}

		protected override CurvePoint Multiplication(float scalar, CurvePoint b)
		{
			return CurvePoint.Scalar(scalar, b);
		}
	}
}
