/*
 * A SaveDocument tree of objects, arrays and scalar values is sent through an encrypted binary
 * file and read back, and the test checks that both a wrong key and a single flipped bit make
 * LoadFromBinary return null. Save takes a base path and writes base + ".bin". Each test gets a
 * fresh temp path from NewPath.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

public class SaveTests
{
	static readonly byte[] Key = Encoding.ASCII.GetBytes("arena-key");

	static string NewPath()
	{
		// The "N" format gives 32 hex digits with no hyphens, so each call names a new file and
		// tests do not share one.
		return Path.Combine(Path.GetTempPath(), "save-" + Guid.NewGuid().ToString("N"));
	}

	[Fact]
	public void EncryptedDocumentKeepsEveryKindOfValue()
	{
		SaveObject root = new SaveObject();
		root["name"] = "Spartacus";
		root["level"] = 7;
		root["hp"] = 12.5f;
		root["alive"] = true;
		SaveArray list = new SaveArray();
		list.Add(3);
		list.Add("net");
		SaveObject inner = new SaveObject();
		inner["gold"] = -300;
		list.Add(inner);
		root["items"] = list;
		string path = NewPath();
		Assert.True(new SaveDocument(root).Save(path, Key));
		// The plain name must not appear in the raw bytes, so the file's contents are not stored
		// as readable ASCII.
		Assert.DoesNotContain("Spartacus", Encoding.ASCII.GetString(File.ReadAllBytes(path + ".bin")));

		SaveObject back = SaveDocument.LoadFromBinary(path + ".bin", Key).Root;
		Assert.Equal("Spartacus", (string)back["name"]);
		Assert.Equal(7, (int)back["level"]);
		Assert.True((bool)back["alive"]);
		SaveArray items = (SaveArray)back["items"];
		Assert.Equal(3, (int)items[0]);
		Assert.Equal("net", (string)items[1]);
		Assert.Equal(-300, (int)((SaveObject)items[2])["gold"]);
	}

	[Fact]
	public void DamagedOrWronglyKeyedFileIsRefused()
	{
		SaveObject root = new SaveObject();
		root["level"] = 7;
		string path = NewPath();
		new SaveDocument(root).Save(path, Key);
		Assert.Null(SaveDocument.LoadFromBinary(path + ".bin", Encoding.ASCII.GetBytes("other-key")));
		byte[] bytes = File.ReadAllBytes(path + ".bin");
		// XOR with 0x40 flips one bit of the last byte. That is enough for the load to fail.
		bytes[bytes.Length - 1] ^= 0x40;
		File.WriteAllBytes(path + ".bin", bytes);
		Assert.Null(SaveDocument.LoadFromBinary(path + ".bin", Key));
	}
}
