namespace Data
{
	/// <summary>
	/// One level as stored in the level file: a chain of dots, dot i joined to dot i+1. All seven
	/// point arrays run to the full dot count; isBezier[i] and the control points at i describe the
	/// segment from dot i to dot i+1.
	/// </summary>
	public class Level2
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
		public string key;
	}
}
