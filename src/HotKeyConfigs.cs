/*
 * Keeps ten per-slot text style settings in static arrays and persists them to one binary file.
 * Save writes the seven arrays in a fixed order through the Write helpers, and Load reads them
 * back in that same order through the matching Read helpers, so the two sequences must change
 * together. Each array is stored as an Int32 count, -1 for a null array, followed by its elements.
 * A missing file leaves the defaults in place.
 */
using UnityEngine;
using System.IO;

public static class HotKeyConfigs {

	/// <summary>
	/// Slots are indexed 0 to 9 in every array, but Load may replace an array with one of whatever
	/// length was stored.
	/// </summary>
	public static string[] UserText_TEXTPREF = new string[10];
	public static float[] UserTextSize_TEXTPREF = new float[10] { 60, 60, 60, 60, 60, 60, 60, 60, 60, 60 };
	public static float[] TextColor_Shadow_Distance_TEXTPREF = new float[10] { 4, 4, 4, 4, 4, 4, 4, 4, 4, 4 };
	public static float[] TextColor_Border_Size_TEXTPREF = new float[10] { 2, 2, 2, 2, 2, 2, 2, 2, 2, 2 };
	public static Color32[] TextColor_TEXTPREF = new Color32[10] { new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255) };
	public static Color32[] TextColor_Shadow_TEXTPREF = new Color32[10] { new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255) };
	public static Color32[] TextColor_Border_TEXTPREF = new Color32[10] { new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 255) };

	public static void Save() {

		FileStream file = File.Create (Application.persistentDataPath + "/UserText_TEXTPREF.obccs");
		BinaryWriter writer = new BinaryWriter(file);

		WriteStrings(writer, UserText_TEXTPREF);
		WriteFloats(writer, UserTextSize_TEXTPREF);
		WriteFloats(writer, TextColor_Shadow_Distance_TEXTPREF);
		WriteFloats(writer, TextColor_Border_Size_TEXTPREF);

		WriteColors(writer, TextColor_TEXTPREF);
		WriteColors(writer, TextColor_Shadow_TEXTPREF);
		WriteColors(writer, TextColor_Border_TEXTPREF);

		writer.Flush();
		file.Close();
	}

	/// <summary>
	/// If the file ends early, BinaryReader throws EndOfStreamException; arrays already read stay
	/// replaced while the rest keep their old values.
	/// </summary>
	public static void Load() {

		if(File.Exists(Application.persistentDataPath + "/UserText_TEXTPREF.obccs")) {

			FileStream file = File.Open(Application.persistentDataPath + "/UserText_TEXTPREF.obccs", FileMode.Open);
			BinaryReader reader = new BinaryReader(file);

			UserText_TEXTPREF = ReadStrings(reader);
			UserTextSize_TEXTPREF = ReadFloats(reader);
			TextColor_Shadow_Distance_TEXTPREF = ReadFloats(reader);
			TextColor_Border_Size_TEXTPREF = ReadFloats(reader);

			TextColor_TEXTPREF = ReadColors(reader);
			TextColor_Shadow_TEXTPREF = ReadColors(reader);
			TextColor_Border_TEXTPREF = ReadColors(reader);

			file.Close();

		}

	}

	/// <summary>
	/// Each element gets a presence bool, then a length-prefixed string; for example a null entry
	/// costs 1 byte and "Hi" costs 1 + 1 + 2 = 4 bytes.
	/// </summary>
	static void WriteStrings(BinaryWriter writer, string[] values) {
		writer.Write(values == null ? -1 : values.Length);
		if (values == null) {
			return;
		}
		foreach (string value in values) {
			writer.Write(value != null);
			if (value != null) {
				writer.Write(value);
			}
		}
	}

	static string[] ReadStrings(BinaryReader reader) {
		int length = reader.ReadInt32();
		// A negative count is the null marker written by WriteStrings.
		if (length < 0) {
			return null;
		}
		string[] values = new string[length];
		for (int i = 0; i < length; i++) {
			values[i] = reader.ReadBoolean() ? reader.ReadString() : null;
		}
		return values;
	}

	/// <summary>
	/// Ten floats take 4 bytes for the count plus 4 bytes each, 44 bytes in all.
	/// </summary>
	static void WriteFloats(BinaryWriter writer, float[] values) {
		writer.Write(values == null ? -1 : values.Length);
		if (values == null) {
			return;
		}
		foreach (float value in values) {
			writer.Write(value);
		}
	}

	static float[] ReadFloats(BinaryReader reader) {
		int length = reader.ReadInt32();
		if (length < 0) {
			return null;
		}
		float[] values = new float[length];
		for (int i = 0; i < length; i++) {
			values[i] = reader.ReadSingle();
		}
		return values;
	}

	/// <summary>
	/// Each Color32 is four bytes in r, g, b, a order, which ReadColors must match.
	/// </summary>
	static void WriteColors(BinaryWriter writer, Color32[] values) {
		writer.Write(values == null ? -1 : values.Length);
		if (values == null) {
			return;
		}
		foreach (Color32 value in values) {
			writer.Write(value.r);
			writer.Write(value.g);
			writer.Write(value.b);
			writer.Write(value.a);
		}
	}

	static Color32[] ReadColors(BinaryReader reader) {
		int length = reader.ReadInt32();
		if (length < 0) {
			return null;
		}
		Color32[] values = new Color32[length];
		for (int i = 0; i < length; i++) {
			// C# evaluates arguments left to right, so the four ReadByte calls map to r, g, b, a
			// in the written order.
			values[i] = new Color32(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
		}
		return values;
	}

}
