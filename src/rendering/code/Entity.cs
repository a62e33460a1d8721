using System;
using System.Collections;

namespace CALSANOR.Render3D
{
	/// <summary>
	/// Instances of the Entity class can be included in scenes (or other entities) and supply
	/// their own vertices and primitives.  Transformation matrices transform the vertices of the entity and
	/// any enclosed entities when the scene is rendered.
	/// </summary>
	public class Entity : PrimitiveCollection, IRenderNode, IEntity, ITickHandler, IEnumerable
	{
		public Matrix3D translate = new Matrix3D(), rotate = new Matrix3D();
		public Matrix3D transformation = new Matrix3D();
		public ArrayList children = new ArrayList();
		object renderState = null;		// Store previous vertex transformation results here

		public Entity() {}

		public virtual void Tick()
		{
			// Iterates over a copy, so a child's Tick can add or remove children without
			// disturbing the loop.
			var children = this.children.Clone() as ArrayList;
			for (int i = 0; i < children.Count; i++)
				if (children[i] is ITickHandler)
					(children[i] as ITickHandler).Tick();
		}

		#region IEntity Virtual Methods and Implementation

		void IEntity.Render(IPrimitiveCollection renderPrimitives, Matrix3D baseTransform)
		{
			// Cloned so the parent's matrix is left alone. Vertices are rotated first, then
			// translated, then taken through the parent's transform.
			Matrix3D transform = (baseTransform != null) ? baseTransform.Clone() : new Matrix3D();
			transform.MultiplyBy(translate);
			transform.MultiplyBy(rotate);

			// Transform this entity's vertices
			Vertex[] result = Vertices;
			transform.TransformVertices(ref result);
			// The offset at which this entity's vertices start: with 8 vertices already added,
			// local index 2 becomes 10.
			int rpVerticesIndex = renderPrimitives.AddVertices(result);

			// Convert local to global indices and add primitive
			int count = primitives.Count;
			for (int i=0; i < count; i++)
			{
				var primitive = primitives[i] as IPrimitive;
				var localIndices = primitive.Indices;
				var globalIndices = new int[localIndices.Length];
				for (int j = 0; j < localIndices.Length; j++)
					globalIndices[j] = rpVerticesIndex + localIndices[j];
				renderPrimitives.Add(new Primitive(globalIndices, primitive.Colour));
			}

			// Render children, clean up weak references first
			var childList = children.Clone() as ArrayList;
			for (int i = 0; i < childList.Count; i++)
			{
				object entity = childList[i];
				if ((entity is WeakReference) && !(entity as WeakReference).IsAlive)
					children.Remove(entity);
			}
			childList = null;
			for (int i = 0; i < children.Count; i++)
			{
				object entity = children[i];
				// A target collected since the cleanup comes back null and is skipped by the
				// IEntity test.
				if (entity is WeakReference)
					entity = (entity as WeakReference).Target;
				if (entity is IEntity)
					(entity as IEntity).Render(renderPrimitives, transform);
			}
		}
		public IUserEventHandler EventHandler
		{
			// Depth first, this entity before its children; the first handler found wins.
			get
			{
				// Is this object an event handler?
				if (this is IUserEventHandler)
					return this as IUserEventHandler;
				// Check the child nodes for the same thing
				foreach (object child in children)
				{
					object entity = (child is WeakReference) ? (child as WeakReference).Target : child;
					IUserEventHandler handler = (entity is IEntity) ? (entity as IEntity).EventHandler : null;
					if (handler != null)
						return handler;
				}
				// No handler found
				return null;
			}
		}

		#endregion

		#region Entity Properties

		/// <summary>
		/// The entity's origin through its own rotate and translate only; no parent's transform is
		/// applied.
		/// </summary>
		virtual public Vector WorldPosition
		{
			get
			{
				var position = new Vector(0, 0, 0);
				rotate.TransformVector(ref position);
				translate.TransformVector(ref position);
				return position;
			}
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return children.GetEnumerator();
		}

		#endregion

		#region Protected Support Methods

		/// <summary>
		/// Moves step toward zero by dampRatio of its size: 2 with ratio 0.1 becomes 1.8. Zero
		/// stays zero.
		/// </summary>
		protected void Damp(ref float step, float dampRatio)
		{
			float rStep = Math.Abs(step);
			float diff = rStep * dampRatio;
			if (step < 0)
				step += diff;
			else if (step > 0)
				step -= diff;
		}

		#endregion

		#region IRenderNode Members

		IRenderNode[] IRenderNode.Children
		{
			get
			{
				// Weak references stand for their live targets
				var nodes = new ArrayList();
				foreach (object child in children)
				{
					object node = (child is WeakReference) ? (child as WeakReference).Target : child;
					if (node is IRenderNode)
						nodes.Add(node);
				}
				return nodes.ToArray(typeof(IRenderNode)) as IRenderNode[];
			}
		}

		Matrix3D IRenderNode.Transformation
		{
			get
			{
				// Rebuilt from translate and rotate on every read, so a value given to the setter
				// is replaced on the next get.
				transformation = new Matrix3D(translate);
				transformation.MultiplyBy(rotate);
				return transformation;
			}
			set { transformation = value; }
		}

		object IRenderNode.RenderState
		{
			get { return renderState; }
			set { renderState = value; }
		}

		IPrimitiveCollection IRenderNode.PrimitiveCollection
		{
			get
			{
				// Creating a primitive collection from a rendered Entity object seems odd, but it works.
				IPrimitiveCollection result = new PrimitiveCollection();
				(this as IEntity).Render(result, null);
				return result;
			}
		}
		#endregion
	}
}
