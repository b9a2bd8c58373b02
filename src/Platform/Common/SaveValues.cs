using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/**
 * Represents a boolean save value.
 */
public class SaveBool : SaveValue, IBinarizable
{
	// default constructor
	public SaveBool()
	{
	}
	
	// create from value
	public SaveBool(bool val)
	{
		Value = val;
	}
	
	// value
	public bool Value { get; set; }
	
	// writes binarily
	public void WriteBinary(BinaryWriter writer)
	{
		// The type byte comes first. The containing object or array reads it to pick the class, so
		// ReadBinary starts at the payload.
		writer.Write((byte) Types.BoolValue);
		writer.Write(Value);
	}
	
	// reads a binary format
	public void ReadBinary(BinaryReader reader)
	{
		Value = reader.ReadBoolean();
	}
	
	// converts to bool
	public static implicit operator SaveBool(bool val)
	{
		return new SaveBool(val);
	}
	
	// converts to bool
	public static implicit operator bool(SaveBool val)
	{
		// A null SaveBool throws NullReferenceException here.
		return val.Value;
	}
}

public class SaveString : SaveValue, IBinarizable
{
	// default constructor
	public SaveString()
	{
		Value = string.Empty;
	}
	
	// create from value
	public SaveString(string val)
	{
		Value = val;
	}
	
	// value
	public string Value { get; set; }
	
	// writes binarily
	public void WriteBinary(BinaryWriter writer)
	{
		writer.Write((byte) Types.StringValue);
		// A null Value is written as an empty string and reads back as "" rather than null.
		writer.Write(Value != null ? Value : string.Empty);
	}
	
	// reads a binary format
	public void ReadBinary(BinaryReader reader)
	{
		Value = reader.ReadString();
	}
	
	// converts to string
	public static implicit operator SaveString(string val)
	{
		return new SaveString(val);
	}
	
	// converts to string
	public static implicit operator string(SaveString val)
	{
		return val.Value;
	}
}

/**
 * Represents an object SaveValue.
 */
public class SaveObject : SaveValue, IEnumerable<KeyValuePair<string, SaveValue>>, IBinarizable
{
	// storage
	private Dictionary<string, SaveValue> _items;
	
	// constructor
	public SaveObject()
	{
		_items = new Dictionary<string, SaveValue>();
	}
	
	// non generic enumerator
	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
	
	/**
	 * Gets/set an item.
	 */
	public SaveValue this[string key]
	{
		// Missing keys return null rather than throwing.
		get
		{
			SaveValue val;
			
			if (_items.TryGetValue(key, out val))
			{
				return val;
			}
			
			return null;
		}
		
		set
		{
			// Storing null is allowed, but such entries are neither counted nor written.
			_items[key] = value;
		}
	}
	/**
	 * Has an key.
	 *
	 * @param key key name
	 * @return true if key is vailable.
	 */
	public bool Has(string key)
	{
		return _items.ContainsKey(key);
	}
	
	// implementation of ienumerable
	public IEnumerator<KeyValuePair<string, SaveValue>> GetEnumerator()
	{
		return _items.GetEnumerator();
	}
	
	// Writes the data to a binary writer.
	public void WriteBinary(BinaryWriter writer)
	{
		writer.Write((byte) Types.Object);
		// Counts only IBinarizable values, so the count matches the entries written below.
		writer.Write(_items.Count(kv => kv.Value is IBinarizable));
		
		foreach(KeyValuePair<string, SaveValue> kv in _items)
		{
			IBinarizable ibin = kv.Value as IBinarizable;
			
			if(ibin != null)
			{
				writer.Write(kv.Key);
				ibin.WriteBinary(writer);
			}
		}
	}
	
	// Reads the data from a binary reader.
	public void ReadBinary(BinaryReader reader)
	{
		// Reads the payload only; the type byte was consumed by the caller.
		int itemsCount = reader.ReadInt32();
		
		for(int i = 0; i < itemsCount; i++)
		{
			string key = reader.ReadString();
			byte type = reader.ReadByte();
			
			SaveValue val = SaveValue.Instantiate((int) type);
			
			IBinarizable ibin = val as IBinarizable;
			
			if(ibin != null)
			{
				ibin.ReadBinary(reader);
				// For a duplicate key in the data, the later value wins.
				_items[key] = val;
			}
		}	
	}
}

/**
 * Represents an array SaveValue.
 */
public class SaveArray : SaveValue, IEnumerable<SaveValue>, IBinarizable
{
	// storage
	private List<SaveValue> _items;
	
	// constructor
	public SaveArray()
	{
		_items = new List<SaveValue>();
	}
	
	// non generic enumerator
	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
	
	/**
	 * Adds an item.
	 *
	 * @param val item to add
	 */
	public void Add(SaveValue val)
	{
		_items.Add(val);
	}
	
	/**
	 * Gets an item.
	 *
	 * @param index item index
	 */
	public SaveValue this[int index]
	{
		get
		{
			return _items[index];
		}
	}
	
	/**
	 * Gets the item count.
	 */
	public int Count
	{
		get
		{
			return _items.Count;
		}
	}
	
	// implementation of ienumerable
	public IEnumerator<SaveValue> GetEnumerator()
	{
		return _items.GetEnumerator();
	}
	
	// Writes the data to a binary writer.
	public void WriteBinary(BinaryWriter writer)
	{
		writer.Write((byte) Types.Array);
		// Null and non-IBinarizable items are skipped, so indices can shift. Example: [a, null, b]
		// writes count 2 and reads back as [a, b].
		writer.Write(_items.Count(v => v is IBinarizable));
		
		foreach(SaveValue val in _items)
		{
			IBinarizable ibin = val as IBinarizable;
			
			if(ibin != null)
			{
				ibin.WriteBinary(writer);
			}
		}
	}
	
	// Reads the data from a binary reader.
	public void ReadBinary(BinaryReader reader)
	{
		int itemsCount = reader.ReadInt32();
		
		for(int i = 0; i < itemsCount; i++)
		{
			byte type = reader.ReadByte();		
			SaveValue val = SaveValue.Instantiate((int) type);
			
			IBinarizable ibin = val as IBinarizable;
			
			if(ibin != null)
			{
				ibin.ReadBinary(reader);
				_items.Add(val);
			}
		}	
	}
}
