/*
 * Reads an XSD schema embedded as a manifest resource, so the DataSet has the Vertex and Primitive
 * tables before data is loaded. CreateEntity builds a User from those tables.
 */
using System.Collections;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Xml;

namespace CALSANOR.Render3D
{
	public class RenderData : DataSet
	{
		public RenderData()
		{
			var resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(this.GetType(), "RenderData.xsd");
			var xmlSchemaReader = new XmlTextReader(resourceStream);
			ReadXmlSchema(xmlSchemaReader);
			xmlSchemaReader.Close();
			resourceStream.Close();
		}

		public Entity CreateEntity()
		{
			var entity = new User();

			foreach (DataRow vertexRow in Tables["Vertex"].Rows)
				entity.vertices.Add(new Vertex((float)vertexRow["x"], (float)vertexRow["y"], (float)vertexRow["z"]));

			foreach (DataRow primitiveRow in Tables["Primitive"].Rows)
			{
				var indices = new ArrayList();
				// Indices come from the child rows of the Primitive_Index relation, in row order;
				// a null colour becomes black.
				foreach (DataRow indexRow in primitiveRow.GetChildRows("Primitive_Index"))
					indices.Add((int)indexRow["Index_Column"]);
				entity.primitives.Add(
					new Primitive
					(
						(int[])indices.ToArray(typeof(int)),
						(primitiveRow.IsNull("colour")) ? Color.Black : Color.FromArgb((int)primitiveRow["colour"])
					)
				);
			}
			return entity;
		}
	}
}
