/*
 * Keeps a list of point lights and an ambient colour, and shades a colour at one vertex from them.
 * VertexColour adds up, over every light, the dot product of the vertex normal with the normalised
 * direction from the vertex to that light. It clamps that sum to 0..1 and adds it per channel, as
 * a diffuse share, on top of an ambient share. Transform returns a new Lighting holding moved
 * copies of the lights, so this set keeps its positions.
 */
using System;
using System.Collections;
using System.Drawing;

namespace CALSANOR.Render3D
{
	public class Lighting : ILighting
	{
		private ArrayList lights = new ArrayList();
		public class Light
		{
			public Vertex position;
			public Light(Vertex position) { this.position = position; }
		}
		public Color ambient = Color.FromArgb(128,128,128);
		public Lighting() {}
		public Lighting(Light[] lights) { this.lights.AddRange(lights); }
		public Light Add(Vertex position)
		{
			var light = new Light(position);
			lights.Add(light);
			return light;
		}
		public Light[] Lights
		{
			get { return lights.ToArray(typeof(Light)) as Light[]; }
		}

		public Lighting Transform(Matrix3D matrix)
		{
			Light[] result = Lights;
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = new Light(result[i].position);	// Leave this set's lights where they are
				matrix.TransformVector(ref result[i].position.vector);
			}
			return new Lighting(result);
		}

		/// <summary>
		/// Ambient share plus diffuse share, capped at 255. Example: base 200, ambient 128,
		/// reflectance 0.5 gives 200*128/255 ≈ 100.4 plus 100, which rounds to 200. With
		/// reflectance 1 the sum is about 300.4, so the result is 255.
		/// </summary>
		private byte ColourComponent(byte baseComponent, byte ambient, float reflectance)
		{
			int total = (int) Math.Round((baseComponent * (ambient / 255f)) + (baseComponent * reflectance));
			return (total <= 255) ? (byte)total : (byte)255;
		}


		public Color VertexColour(ref Vertex vertex, Color colour)
		{
			float reflectance = 0f;
			// A zero normal adds no light, so the vertex gets the ambient share only.
			if ((vertex.normal.x != 0) || (vertex.normal.y != 0) || (vertex.normal.z != 0))
				foreach (Light light in lights)
					reflectance += Vector.DotProduct(Vector.Normalise(light.position.vector - vertex.vector), vertex.normal);
			// Several lights facing the vertex can push the sum above 1, and a light behind it
			// gives a negative sum; both are clamped.
			if (reflectance < 0)
				reflectance = 0;
			else if (reflectance > 1)
				reflectance = 1;
			return Color.FromArgb(
				ColourComponent(colour.R, ambient.R, reflectance),
				ColourComponent(colour.G, ambient.G, reflectance),
				ColourComponent(colour.B, ambient.B, reflectance) );
		}
	}
}
