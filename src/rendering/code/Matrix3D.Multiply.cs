namespace CALSANOR.Render3D
{
	public partial class Matrix3D
	{
		/// <summary>
		/// Returns mult x values.  Vectors are rows, so a vector transformed by the result goes through
		/// mult first and then through values: each MultiplyBy applies its matrix before those already held.
		/// </summary>
		protected internal static float[,] Multiply(ref float[,] values, float[,] mult)
		{
			var result = new float[4, 4];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					for (int k = 0; k < 4; k++)
						result[i, j] += mult[i, k] * values[k, j];
			return result;
		}
	}
}
