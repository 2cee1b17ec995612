// Stand-in for the JsonFx JSON library, handing on to System.Text.Json: a plain stand-in so the game's scripts run here.
using System.Text.Json;

namespace JsonFx.Json
{
	public static class JsonReader
	{
		public static T Deserialize<T>(string json)
		{
			return JsonSerializer.Deserialize<T>(json, JsonWriter.Options);
		}
	}

	public static class JsonWriter
	{
		// Unity-style data classes keep their state in public fields.
		internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

		public static string Serialize(object value)
		{
			return JsonSerializer.Serialize(value, Options);
		}
	}
}
