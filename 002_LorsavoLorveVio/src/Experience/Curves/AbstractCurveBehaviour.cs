/*
 * A Unity component that holds serialized control points and the Curve built from them; subclasses
 * supply addition and scalar multiplication for their point type. The curve is rebuilt after Unity
 * deserializes the component and whenever ControlPoints is assigned. It is drawn as gizmo lines in
 * the object's local space.
 */
using UnityEngine;
using System;

namespace Lorsavo.LorveVio.Experience.Curves
{	
	[Serializable]
	public abstract class AbstractCurveBehaviour<TCurvePoint, TControlPoint> : MonoBehaviour, ISerializationCallbackReceiver 
		where TCurvePoint : ICurvePoint 
		where TControlPoint : IControlPoint<TCurvePoint>
	{
		
		[HideInInspector][SerializeField] protected bool closedCurve = false;

		[SerializeField] protected TControlPoint[] controlPoints; // it is an array and not a list for serialization purposes

		protected Curve<TCurvePoint> curve;

		protected abstract TCurvePoint Summation(TCurvePoint a, TCurvePoint b);
		protected abstract TCurvePoint Multiplication(float scalar, TCurvePoint b);

		/// <summary>
		/// Needs at least two control points, otherwise any existing curve, or null, is left as it
		/// is. The first call builds the Curve with the subclass operations; later calls only
		/// replace its points.
		/// </summary>
		protected void InitialiseCurve () {
			if(controlPoints.Length > 1) 
			{
				if(curve == null) 
				{
					curve = new Curve<TCurvePoint>(Summation, Multiplication, Array.ConvertAll(controlPoints, cp => (IControlPoint<TCurvePoint>)cp), closedCurve);
				} 
				else 
				{
					curve.SetControlPoints(controlPoints, closedCurve);
				}
			}
		}

		#region ISerializationCallbackReceiver implementation

		public virtual void OnBeforeSerialize() {}

		public virtual void OnAfterDeserialize()
		{
			InitialiseCurve();
		}
		#endregion

		public TControlPoint[] ControlPoints {
			get {
				return controlPoints;
			}
			set {
				controlPoints = value;
				// If no curve exists yet, InitialiseCurve builds it from these points, and
				// SetControlPoints then applies them a second time.
				if(controlPoints.Length > 1) 
				{
					if(curve == null) 
					{
						InitialiseCurve();		
					} 
					curve.SetControlPoints(controlPoints, closedCurve);
				}
			}
		}

		public Curve<TCurvePoint> Curve {
			get {
				return curve;
			}
			set {
				curve = value;
			}
		}

		protected virtual void OnDrawGizmos () {	
			if(curve != null && curve.SegmentCount > 0 && curve.Length > 0f) 
			{
				Gizmos.color = Color.white;
				Gizmos.matrix = transform.localToWorldMatrix;
				// Each segment is drawn as lines joining the successive points from its
				// enumerator.
				for(int j = 0; j < curve.SegmentCount; j++) 
				{
					var curveEnumerator = curve.GetEnumerator(j);
					var prev = curveEnumerator.Current;
					foreach(var c in curveEnumerator) 
					{
						Gizmos.DrawLine(prev.Position, curveEnumerator.Current.Position);
						prev = curveEnumerator.Current;
					}
				}
			}
		}
	}
}
