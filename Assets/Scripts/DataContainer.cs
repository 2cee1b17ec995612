using System.IO;
using UnityEngine;

/// <summary>
/// Loads T once from the TextAsset Resources/(type name + Director.dataPostfix) through DataBuilder
/// and keeps it.
/// </summary>
public static class DataContainer<T> where T : class
{
	private static T _data;

	public static T Data
	{
		get
		{
			if (_data == null)
			{
				TextAsset asset = Resources.Load(typeof(T).Name + Director.dataPostfix) as TextAsset;
				using (MemoryStream stream = new MemoryStream(asset.bytes))
				{
					_data = new DataBuilder().Deserialize(stream, null, typeof(T)) as T;
				}
			}
			return _data;
		}
	}
}
