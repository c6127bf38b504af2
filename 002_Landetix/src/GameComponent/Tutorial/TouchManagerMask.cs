/*
 * Blocks TouchManager input everywhere except inside one 2D collider during a tutorial step.
 * Initialize records the collider and its layer. Mask puts the root on that layer, guards NGUI
 * under this class's key and enables TouchManager. It then turns the box or polygon outline into
 * points offset by the collider's local position. Finally it builds one PolygonCollider2D under
 * the root, with four paths that each run from a corner of a square at ±100 along the outline to
 * the next corner. Unmask releases the NGUI guard and destroys that object. Update raises
 * WidgetDestroyed once the mask object reads as null.
 */
using UnityEngine;
using Landetix.GameComponent.Common;
using System.Collections.Generic;
using TeldaRel.Touch;

namespace Landetix.GameComponent.Tutorial
{
	public class TouchManagerMask : GameBehaviour, ITutorialMask
	{
		public event System.Action WidgetDestroyed = ()=>{};
		
		private string nguiGuardKey = "TouchManagerMask.NguiGuardKey";
		
		private GameObject collider2DGameObject;
		
		private int layer;
		
		private Collider2D collider2D;
		
		private GameObject maskObject;
		
		private GameObject rootObject;
		
		bool widgetDestroyedCalled=false;
		
		void Start()
		{
		}
		
		void Update()
		{
			if(maskObject==null)
			{
				if(!widgetDestroyedCalled)
				{
					this.WidgetDestroyed();
					widgetDestroyedCalled = true;
				}
			}
		}
		
		public void Initialize(GameObject collider2DGameObject)
		{
			this.collider2DGameObject = collider2DGameObject;
			// This layer is applied to both the root and the generated collider object in Mask.
			this.layer = collider2DGameObject.layer;
			collider2D = this.collider2DGameObject.GetComponent<Collider2D>();
		}
		
		
		public Vector3 GetMaskedCenter()
		{
			return collider2DGameObject.transform.position;
		}
		
		public void Mask(GameObject rootObject)
		{
			this.rootObject = rootObject;
			this.rootObject.gameObject.layer = this.layer;
			TurnOffNGUITouch();
			TeldaRel.Touch.TouchManager.IsEnabled = true;
			// The switch matches on the runtime type name. Only PolygonCollider2D and
			// BoxCollider2D build a mask object; any other collider type leaves NGUI guarded and
			// builds nothing.
			switch(collider2D.GetType().Name)
			{
				case "PolygonCollider2D":
					CreateColliders((PolygonCollider2D)collider2D);
					break;
				case "BoxCollider2D":
					CreateColliders((BoxCollider2D)collider2D);
					break;

			}
		}
		
		private void TurnOffNGUITouch()
		{
			TouchGuardManager.GuardNGUI(nguiGuardKey);
		}
		
		private void TurnOnNGUITouch()
		{
			TouchGuardManager.UnguardNGUI(nguiGuardKey);
		}
		

		
		public void Unmask()
		{
			TurnOnNGUITouch();
			Destroy(this.maskObject);
		}
		
		/// <summary>
		/// Wraps a closed ring of vertices and walks it forward with wrap-around, so index length-1
		/// is followed by 0.
		/// </summary>
		public class PolygonVertex
		{	
			private Vector2[] vertex;
			private int length;
			
			public PolygonVertex(Vector2[] vertex)
			{
				this.vertex = vertex;
				length = vertex.Length;
			}
			
			public Vector2[] Points
			{
				get{ return vertex;}
			}
			
			
			private void ValidateIndex(uint index)
			{
				// The index is unsigned, so only the upper bound is checked; valid indices are 0
				// to length-1.
				if(index > length-1)
				{
					throw new System.ArgumentOutOfRangeException("out of index");
				}
			}

			public uint GetNextIndex(uint index)
			{	
				ValidateIndex(index);
				if(index == length-1)
				{
					return 0;	
				}
				return ++index;
			}
			
			/// <summary>
			/// Returns the vertices from 'from' to 'to', inclusive, walking forward with
			/// wrap-around. With 5 vertices, 3 to 1 gives indices 3, 4, 0 and 1. When from equals
			/// to, the result is just that one vertex.
			/// </summary>
			public Vector2[] GetVertex(uint from, uint to)
			{
				ValidateIndex(from);
				ValidateIndex(to);
				var index = from;
				List<Vector2> path = new List<Vector2>();
				while(index != to)
				{
					path.Add(vertex[index]);
					index = this.GetNextIndex(index);
				}
				path.Add(vertex[to]);
				Vector2[] pathArray = new Vector2[path.Count];
				var i=0;
				foreach(Vector2 point in path)
				{
					pathArray[i] = point;
					i++;
				}
				return pathArray;
			}
		}
		
		private void CreateColliders(BoxCollider2D boxCollider2d)
		{
			var pos = new Vector2(boxCollider2d.transform.localPosition.x, boxCollider2d.transform.localPosition.y);
			var scale = new Vector2(boxCollider2d.transform.localScale.x, boxCollider2d.transform.localScale.y); 
			
			// Each corner is position + offset ± half the size times the local scale, listed
			// top-right, top-left, bottom-left, bottom-right. That is the same counter-clockwise
			// order as the mask square's corners. For a box at (1,2) with size (2,2), scale (1,1)
			// and zero offset, this gives (2,3), (0,3), (0,1) and (2,1).
			var points= new Vector2[4];
			points[0] = pos + boxCollider2d.offset +  new Vector2(0.5f*boxCollider2d.size.x*scale.x, 0.5f*boxCollider2d.size.y*scale.y);
			points[1] = pos + boxCollider2d.offset + new Vector2(-0.5f*boxCollider2d.size.x*scale.x, 0.5f*boxCollider2d.size.y*scale.y);
			points[2] = pos + boxCollider2d.offset + new Vector2(-0.5f*boxCollider2d.size.x*scale.x, -0.5f*boxCollider2d.size.y*scale.y);
			points[3] = pos + boxCollider2d.offset + new Vector2(0.5f*boxCollider2d.size.x*scale.x, -0.5f*boxCollider2d.size.y*scale.y);
		
			CreatePolygonCollider2D(points);
		}
		
		private void CreateColliders(PolygonCollider2D polygonCollider2d)
		{
			var points = polygonCollider2d.points;
			// Only the transform's local position is added to the polygon's points; the box case
			// above also applies the local scale.
			var offset = new Vector2(polygonCollider2d.transform.localPosition.x, polygonCollider2d.transform.localPosition.y);
			
			// Every point is moved by the offset;
			// the array holds copies of the collider's points.
			for(int i = 0; i<points.Length; i++)
			{
				points[i]+= offset;
				Debug.Log(points[i]);
			}
			
			CreatePolygonCollider2D(points);
		}
		
		private void CreatePolygonCollider2D(Vector2[] points)
		{
			maskObject = new GameObject("CustomPolygonCollider2D");
			maskObject.transform.parent = rootObject.transform;
			maskObject.gameObject.layer = layer;
			
			var localP = maskObject.transform.localPosition;
			// The mask object is placed at z = -0.01 relative to the root.
			localP.z = -0.01f;
			maskObject.transform.localPosition=localP;
			
			var polyCollider2D = maskObject.AddComponent<PolygonCollider2D>();
			
			var pointLength=points.Length;
			// newPoints holds the outline followed by the four corners. Assigning it to points
			// defines path 0, which SetPath(0, ...) later overwrites once pathCount is 4.
			var newPoints = new Vector2[pointLength+4];
			for(int i = 0; i<pointLength;i++)
			{
				newPoints[i] = points[i];
			}
			// The corners run counter-clockwise from top-right; only the area inside this square
			// is masked.
			var maskPoints= new Vector2[4]{new Vector2(100,100), new Vector2(-100,100), new Vector2(-100,-100), new Vector2(100,-100)};
			newPoints[pointLength+0] = maskPoints[0];
			newPoints[pointLength+1] = maskPoints[1];
			newPoints[pointLength+2] = maskPoints[2];
			newPoints[pointLength+3] = maskPoints[3];
			
			var vertices = new PolygonVertex(points);
			
			// Each corner is paired with its nearest outline vertex. For the box example,
			// (100,100) picks (2,3) at index 0, and (-100,100) picks (0,3) at index 1.
			var nearest0 = this.GetNearestPoint(vertices.Points,maskPoints[0]);
			var nearest100 = this.GetNearestPoint(vertices.Points,maskPoints[1]);
			var nearest_100 = this.GetNearestPoint(vertices.Points,maskPoints[2]);
			var nearest_10 = this.GetNearestPoint(vertices.Points,maskPoints[3]);
			
			// Each path is a corner, then the outline arc from one nearest vertex forward to the
			// next, then the following corner. For the box, path0 is (100,100), (2,3), (0,3),
			// (-100,100). Adjacent paths share their end vertices, so together they enclose the
			// outline.
			Vector2[] path0 = this.CreatePath(maskPoints[0],vertices.GetVertex(nearest0,nearest100),maskPoints[1]);
			Vector2[] path1 = this.CreatePath(maskPoints[1],vertices.GetVertex(nearest100,nearest_100),maskPoints[2]);
			Vector2[] path2 = this.CreatePath(maskPoints[2],vertices.GetVertex(nearest_100,nearest_10),maskPoints[3]);
			Vector2[] path3 = this.CreatePath(maskPoints[3],vertices.GetVertex(nearest_10,nearest0),maskPoints[0]);
			
			polyCollider2D.points = newPoints;
			polyCollider2D.pathCount = 4;
			
			polyCollider2D.SetPath(0,path0);
			polyCollider2D.SetPath(1,path1);
			polyCollider2D.SetPath(2,path2);
			polyCollider2D.SetPath(3,path3);
		}
		
		/// <summary>
		/// Puts start first, then middle in order, then end, so a middle of n points gives n + 2.
		/// </summary>
		private Vector2[] CreatePath(Vector2 start, Vector2[] middle, Vector2 end)
		{
			var middleLength = middle.Length;
			var returnPath = new Vector2[middleLength+2];
			returnPath[0] = start;
			returnPath[middleLength+1] = end;
			for(int i=1;i<middleLength+1;++i)
			{
				returnPath[i] = middle[i-1];
			}
			return returnPath;
		}
		
		private uint GetNearestPoint(Vector2[] vertices, Vector2 point)
		{
			// distance starts at 0, so the first vertex is always taken. After that, for nonzero
			// distances, a later vertex wins only when it is strictly closer, so ties keep the
			// earlier index.
			var vertexCount = (uint)vertices.Length;
			float distance=0;
			uint index = 0;
			for(uint i=0;i<vertexCount;++i)
			{
				var d = (vertices[i] - point).magnitude;
				if(distance == 0 || d<distance)
				{
					distance = d;
					index = i;
				}
					
			}
			return index;
		}
		
		private void CreateMesh(Vector2[] points)
		{
			maskObject = new GameObject("CustomPanel");
			maskObject.transform.parent=this.rootObject.transform;
			maskObject.AddComponent<MeshRenderer>();
			var meshFilter = maskObject.AddComponent<MeshFilter>();
			meshFilter.mesh = new Mesh();
			var mesh = meshFilter.sharedMesh;
			mesh.name = "CustomPanel";
		

			// 頂点を作る
			var pointLength=points.Length;
		
			var vertices = new Vector3[pointLength+4];
			for(int i = 0; i<pointLength;i++)
			{
				vertices[i] = new Vector3(points[i].x,points[i].y,0);
			}
			var maskPoints= new Vector2[4]{new Vector2(100,100), new Vector2(-100,100), new Vector2(-100,-100), new Vector2(100,-100)};
			vertices[pointLength+0] = new Vector3(maskPoints[0].x,maskPoints[0].y,0.01f);
			vertices[pointLength+1] = new Vector3(maskPoints[1].x,maskPoints[1].y,0.01f);
			vertices[pointLength+2] = new Vector3(maskPoints[2].x,maskPoints[2].y,0.01f);
			vertices[pointLength+3] = new Vector3(maskPoints[3].x,maskPoints[3].y,0.01f);
			mesh.vertices = vertices;
			
			// 頂点を結んで三角形の面を定義する
			int[] triangles = new int[]{
				0, 5, 4, 
				0, 1, 5,
				1, 6, 5,
				1,2,6,
				2,7, 6,
				2, 3, 7,
				3, 4, 7,
				0, 4, 3};
			
			mesh.triangles=triangles;
			mesh.RecalculateBounds();
			mesh.RecalculateNormals();
			mesh.Optimize();

			
			maskObject.AddComponent<MeshCollider>();
		
		}
	}
}
