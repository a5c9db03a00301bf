// Stand-in of the JSON parser add-on (an outside add-on, not the project's own code), written from its callers in src/; System.Text.Json does the parsing.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

// Objects decode to Hashtable, arrays to ArrayList, numbers to double, and strings, bools and null
// as themselves. A failed decode returns null and keeps the error's index into the text.
public static class JSON
{
	static string lastDecode = "";
	static int lastErrorIndex = -1;

	public static object JsonDecode(string json)
	{
		lastDecode = json ?? "";
		lastErrorIndex = -1;
		if (json == null)
		{
			lastErrorIndex = 0;
			return null;
		}
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				return Convert(doc.RootElement);
		}
		catch (JsonException e)
		{
			lastErrorIndex = IndexOf(json, e.LineNumber ?? 0, e.BytePositionInLine ?? 0);
			return null;
		}
	}

	public static bool LastDecodeSuccessful()
	{
		return lastErrorIndex == -1;
	}

	public static int GetLastErrorIndex()
	{
		return lastErrorIndex;
	}

	// Up to 5 characters before the error and 15 after it.
	public static string GetLastErrorSnippet()
	{
		if (lastErrorIndex == -1) return "";
		int start = Math.Max(0, lastErrorIndex - 5);
		int end = Math.Min(lastDecode.Length - 1, lastErrorIndex + 15);
		return end < start ? "" : lastDecode.Substring(start, end - start + 1);
	}

	static object Convert(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = Convert(p.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray()) list.Add(Convert(item));
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				return double.Parse(e.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture);
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}

	// The reader counts lines by '\n' and positions in UTF-8 bytes; walk the text to the same place.
	static int IndexOf(string text, long line, long bytePosition)
	{
		int i = 0;
		for (long n = 0; n < line && i < text.Length; i++)
			if (text[i] == '\n') n++;
		long bytes = 0;
		while (i < text.Length && bytes < bytePosition)
		{
			if (char.IsHighSurrogate(text[i]) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
			{
				bytes += 4;
				i += 2;
			}
			else
			{
				bytes += Encoding.UTF8.GetByteCount(text.Substring(i, 1));
				i++;
			}
		}
		return i;
	}
}
