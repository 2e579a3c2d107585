/*
 * Mirrors one static string to disk: Save writes it as plain text and as a flagged binary copy,
 * and Load restores it from the binary copy only.
 */
using UnityEngine;
using System.IO;

public static class CopyTextToExternalFile {

	public static string Text;

	public static void Save() {

		File.WriteAllText(Application.persistentDataPath + "/LiveText.txt", Text);

		FileStream file = File.Create (Application.persistentDataPath + "/LiveText.obccs");
		BinaryWriter writer = new BinaryWriter(file);

		// A leading bool tells null apart from any string, so Load can give back null.
		writer.Write(Text != null);
		if (Text != null) {
			writer.Write(Text);
		}

		writer.Flush();
		file.Close();
	}

	public static void Load() {

		if(File.Exists(Application.persistentDataPath + "/LiveText.obccs")) {

			FileStream file = File.Open(Application.persistentDataPath + "/LiveText.obccs", FileMode.Open);
			BinaryReader reader = new BinaryReader(file);

			Text = reader.ReadBoolean() ? reader.ReadString() : null;

			file.Close();

		}

	}

}
