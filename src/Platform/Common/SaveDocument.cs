using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/**
 * Represents the save file.
 */
public class SaveDocument
{
	// version for documents that don't have any version
	public const int UndefinedVersion = 0;
	
	// binary tag
	private static readonly byte[] BinaryTag = new byte[] { (byte) 'G', (byte) 'L', (byte) 'U', (byte) '2' };
	
	// whether to read only the properties
	private static bool _onlyReadProperties;
	
	// constructor
	public SaveDocument()
	{
		Version = UndefinedVersion;
		Properties = new SaveObject();
		Root = new SaveObject();
	}
	
	// constructor
	public SaveDocument(int version)
	{
		Version = version;
		Properties = new SaveObject();
		Root = new SaveObject();
	}
	
	// constructor
	public SaveDocument(int version, SaveObject root)
	{
		Version = version;
		Properties = new SaveObject();
		Root = root;
	}
	
	// constructor
	public SaveDocument(SaveObject root)
	{
		Version = UndefinedVersion;
		Properties = new SaveObject();
		Root = root;
	}
	
	// root object
	public SaveObject Root { get; set; }
	
	// document version
	public int Version { get; set; }
	
	// document properties
	public SaveObject Properties { get; set; }
	
	// writes the document as a binary file
	private void WriteBinary(BinaryWriter writer)
	{
		// Layout is version, then Properties, then Root, each object starting with its type byte.
		writer.Write(Version);
		Properties.WriteBinary(writer);
		Root.WriteBinary(writer);
	}
	
	// reads the document from a binary file
	private void ReadBinary(BinaryReader reader)
	{
		Version = reader.ReadInt32();
		// Skips the type byte that SaveObject.WriteBinary writes, since SaveObject.ReadBinary
		// expects the caller to consume it. The byte is not checked.
		reader.ReadByte();
		Properties.ReadBinary(reader);
		
		// _onlyReadProperties is static, so every caller sets it right before ReadBinary.
		if(_onlyReadProperties)
		{
			return;
		}
		
		reader.ReadByte();
		Root.ReadBinary(reader);
	}
	
	// saves the document as a binary file, no encryption
	public bool SaveToBinary(string savePath)
	{
		return SaveToBinary(savePath, null);
	}
	
	// saves the document as a binary file with the .bin extension
	public bool Save(string savePath, byte[] key)
	{
		return SaveToBinary(savePath + ".bin", key);
	}
	
	public bool Save(string savePath)
	{
		// Writes without a key. Load also uses no key, so files saved through Save(path, key) load
		// as null from Load.
		return SaveToBinary(savePath + ".bin");
	}
	
	// saves the document as a binary file
	public bool SaveToBinary(string savePath, byte[] encryptionKey)
	{
		try
		{
			// File layout: 4-byte tag, 4-byte CRC placeholder, 1-byte encryption flag, then the
			// body through SaveStream. The CRC covers only the body as stored, after encryption.
			using(FileStream fileStream = File.Create(savePath))
			{
				// header
				fileStream.Write(BinaryTag, 0, 4);
				
				// skip 4 bytes (for the CRC)
				byte[] crcBytes = new byte[4];
				fileStream.Write(crcBytes, 0, crcBytes.Length);
				
				// encryption flag
				fileStream.WriteByte(encryptionKey != null ? (byte) 1 : (byte) 0);
				
				// save stream
				using(SaveStream stream = new SaveStream(fileStream, encryptionKey))
				{
					using(BinaryWriter writer = new BinaryWriter(stream))
					{
						WriteBinary(writer);
					}
					
					// crc is xored with the first 4 bytes of the key
					uint keyInt = encryptionKey != null ? BitConverter.ToUInt32(encryptionKey, 0) : 0;
					// Keys shorter than 4 bytes make ToUInt32 throw, which the catch turns into
					// false.
					crcBytes = BitConverter.GetBytes(stream.Crc ^ keyInt);
				}
				
				// return to the crc bytes and overwrite
				fileStream.Seek(4, SeekOrigin.Begin);
				// Seeking works because disposing SaveStream leaves fileStream open.
				fileStream.Write(crcBytes, 0, crcBytes.Length);
			}
		}
		catch(System.Exception ex)
		{
			Debug.LogError("Error writing savegame: " + ex.Message);
			return false;
		}
		
		return true;
	}
	
	// loads the document from a binary file
	public static SaveDocument LoadFromBinary(string savePath)
	{
		return LoadFromBinary(savePath, null, false);
	}
	
	public static SaveDocument Load(string savePath)
	{
		return LoadFromBinary(savePath + ".bin");
	}
	
	
	// loads the document from a binary file
	public static SaveDocument LoadFromBinary(string savePath, byte[] encryptionKey)
	{
		return LoadFromBinary(savePath, encryptionKey, false);
	}
	
	public static SaveDocument LoadFromBinary(string savePath, bool onlyReadProperties)
	{
		return LoadFromBinary(savePath, null, onlyReadProperties);
	}
	
	/// <summary>
	/// Returns null for a missing file, a wrong tag, an encrypted file without a key, a CRC
	/// mismatch, or any exception while reading.
	/// </summary>
	public static SaveDocument LoadFromBinary(string savePath, byte[] encryptionKey, bool onlyReadProperties)
	{
		if(File.Exists(savePath) == false)
		{
			return null;
		}
		
		SaveDocument doc = new SaveDocument();
		
		try
		{
			using(FileStream fileStream = File.OpenRead(savePath))
			{
				// validate header
				byte[] headerData = new byte[4];
				fileStream.Read(headerData, 0, 4);
				
				if(headerData.SequenceEqual(BinaryTag) == false)
				{
					// not valid
					return null;
				}
				
				// get crc
				byte[] crcData = new byte[4];
				fileStream.Read(crcData, 0, 4);
				
				// if encrypted, assert the encryption key is available
				bool encrypted = fileStream.ReadByte() == 1;
				
				// Any flag value other than 1 counts as unencrypted, and the key is then ignored.
				if(encrypted && encryptionKey == null)
				{
					// not enough permissions to decrypt
					return null;
				}
				
				// if not encrypted, don't use the key
				if(encrypted == false)
				{
					encryptionKey = null;
				}
				
				// xor the crc with the first four bytes of the key
				uint keyInt = encryptionKey != null ? BitConverter.ToUInt32(encryptionKey, 0) : 0;
				uint loadedCrc = BitConverter.ToUInt32(crcData, 0) ^ keyInt;
				
				// verify CRC (skipping the header)
				uint crc = SaveStream.GetCrc(fileStream);
				
				// GetCrc read from offset 9 to the end and restored the position, so the
				// SaveStream below starts at the body.
				if(loadedCrc != crc)
				{
					// not valid
					return null;
				}
				
				// read the actual save
				using(SaveStream stream = new SaveStream(fileStream, encryptionKey))
				{
					using(BinaryReader reader = new BinaryReader(stream))
					{
						_onlyReadProperties = onlyReadProperties;
						doc.ReadBinary(reader);
					}
				}
			}
		}
		catch(System.Exception ex)
		{
			Debug.LogError("Error reading savegame: " + ex.Message);
			return null;
		}
		
		return doc;
	}
	
	// save document as raw binary
	public byte[] ToRawBytes()
	{
		// Writes Version, Properties and Root only, with no tag, CRC or flag. ToArray still works
		// after the writer closes the stream.
		using(MemoryStream memStream = new MemoryStream())
		{
			using(BinaryWriter writer = new BinaryWriter(memStream))
			{
				WriteBinary(writer);
			}
			
			return memStream.ToArray();
		}
	}
	
	// load document from raw binary
	public static SaveDocument FromRawBytes(byte[] data)
	{
		using(MemoryStream memStream = new MemoryStream(data))
		{
			using(BinaryReader reader = new BinaryReader(memStream))
			{
				// Reset here because the static flag may still hold a LoadFromBinary setting.
				_onlyReadProperties = false;
				SaveDocument doc = new SaveDocument();
				doc.ReadBinary(reader);
				return doc;
			}
		}
	}
}
