/*
 * Deserializes JSON text into an object of the given runtime type through JsonFx's JsonReader.
 */
using System;
using JsonFx.Json;

public static class JsonParser
{
	public static object ParseJson(string json, Type type)
	{
		return JsonReader.Deserialize(json, type);
	}
}
